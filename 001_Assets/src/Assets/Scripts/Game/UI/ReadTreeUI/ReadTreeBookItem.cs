using System;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// A leaf of the read tree (panel 47): one book read.
/// </summary>
public class ReadTreeBookItem : MonoBehaviour {
    /// <summary>
    /// Shows the book (from the read-tree reply) as a leaf of the tree.
    /// </summary>
    public void SetInfo(JObject book, ReadTreeView view) {
        throw new NotImplementedException("see issue 14");
    }
}
