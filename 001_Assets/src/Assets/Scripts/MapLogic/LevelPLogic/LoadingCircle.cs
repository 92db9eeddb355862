using UnityEngine;
using UnityEngine.SceneManagement;
public class LoadingCircle : MonoBehaviour
{
    public float rotateSpeed = 200f;
    private RectTransform rectComponent;

    // Use this for initialization
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        // Spins around Z at rotateSpeed degrees per second, independent of frame rate. At 200 that
        // is about 0.56 turns per second.
        rectComponent.Rotate(0f, 0f, rotateSpeed * Time.deltaTime);
    }
}
