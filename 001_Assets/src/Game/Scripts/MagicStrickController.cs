using UnityEngine;

// The magic mode's two flags: on, and the scanner's node search.
public class MagicStrickController : SingletonMonoBehaviour<MagicStrickController> {

    public bool Active;

    public bool SearchNodeEnable;
}
