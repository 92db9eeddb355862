using UnityEngine;

/// <summary>
/// Only holds an Animation reference set in the inspector. It has no behaviour of its own.
/// </summary>
public class dylAni : MonoBehaviour
{

    public Animation _animation;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
