using System;
using UnityEngine;

/// <summary>
/// Panel 31 ("UI_FamilyCenter"): the parents' check in front of the family centre and of paying.
/// </summary>
public class FamilyCenterView : MonoBehaviour {
    /// <summary>
    /// Once the check is passed: closes and runs callBack, or opens the family settings when toFamilySet.
    /// </summary>
    public void SetCallBack(Action callBack, bool toFamilySet) {
        throw new NotImplementedException("see issue 15");
    }
}
