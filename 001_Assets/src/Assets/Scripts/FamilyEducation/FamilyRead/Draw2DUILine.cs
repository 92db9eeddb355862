using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The line chart of the family reading record: a point per chart day (the week FamilyReadView shows), which the
/// view places; the line is drawn through them.
/// </summary>
public class Draw2DUILine : MonoBehaviour {
    /// <summary>The chart's points, one per day of the week.</summary>
    public List<Vector2> listPoints = new List<Vector2>(new Vector2[7]);
}
