/*
 * A single instance, made on the first GetInstance call, serves every caller; AddCompent ignores a
 * null window and adds T only when the window lacks one.
 */
using UnityEngine;

// Adds a panel's view component to the panel's GameObject.
public class CompentManager {

    private static CompentManager instance;

    public static CompentManager GetInstance() {
        if (instance == null) {
            instance = new CompentManager();
        }
        return instance;
    }

    //面板再次打开时已有该组件，不重复添加
    public void AddCompent<T>(GameObject window) where T : Component {
        if (window == null) {
            return;
        }
        if (window.GetComponent<T>() == null) {
            window.AddComponent<T>();
        }
    }
}
