using System;
using UnityEngine;

/// <summary>
/// Panel 17 ("UI_EquipmentShow"): trying on the shop's props.
/// </summary>
public class EquipmentShowView : MonoBehaviour {
    /// <summary>
    /// Called after a prop was tried on.
    /// </summary>
    public void OnClickChange() {
        throw new NotImplementedException("see issue 16");
    }
}
