/*
 * Attaches an empty component whose Start and Update do nothing.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
public class MapLevelManager : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
