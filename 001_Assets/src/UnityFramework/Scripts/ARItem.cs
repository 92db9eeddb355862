/*
 * Attaches a single string key to a scene object, set in the inspector.
 */
using UnityEngine;

public class ARItem : MonoBehaviour {
    public string key;
}
