using UnityEngine;

/// <summary>
/// MonoBehaviour 单例: the component of type T in the scene; when there is none, a new GameObject named after T
/// holding it (kept across scene loads, since no scene owns it).
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {
    private static T instance;

    public static T Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<T>();
                if (instance == null) {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
            }
            return instance;
        }
    }

    public virtual void Awake() {
        instance = this as T;
    }
}
