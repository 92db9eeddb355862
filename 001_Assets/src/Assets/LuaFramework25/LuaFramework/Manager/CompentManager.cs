using System;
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

    public void AddCompent<T>(GameObject window) where T : Component {
        throw new NotImplementedException("see issue 4");
    }
}
