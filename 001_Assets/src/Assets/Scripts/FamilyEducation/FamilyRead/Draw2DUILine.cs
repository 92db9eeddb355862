using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The line chart of the family reading record: one point per day.
/// </summary>
public class Draw2DUILine : MonoBehaviour {
    /// <summary>The chart's points, one per day.</summary>
    public List<Vector2> listPoints = new List<Vector2>();
}
