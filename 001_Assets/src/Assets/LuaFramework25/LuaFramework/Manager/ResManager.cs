using System;
using UnityEngine;

// Creates, caches and deletes the panels PanelManager opens, by panel id.
public class ResManager {

    // Panel ids named by their screens (the ModuleID they stand for).
    public static class RESOURCE {
        public const int FAMILYCENTER = (int)ModuleID.FamilyCenterUI;
        public const int CONFIRMBUY = (int)ModuleID.ConfirmBuyUI;
        public const int VIPEND = (int)ModuleID.PayUI;
        public const int COVER = (int)ModuleID.CoverUI;
        public const int ABOUTOUR = (int)ModuleID.ContactInfoUI;
    }

    private static ResManager instance;

    public static ResManager GetInstance() {
        if (instance == null) {
            instance = new ResManager();
        }
        return instance;
    }

    // Loads the prefab at path under the canvas the flags choose; cached by id when cache is set.
    public GameObject CreateGameObject(int id, string path, bool cache, bool isTopCanvas, bool isTTopCanvas, bool isBottomCanvas) {
        throw new NotImplementedException("see issue 4");
    }

    public GameObject GetGameObject(int id) {
        throw new NotImplementedException("see issue 4");
    }

    public T GetCompentForID<T>(int id) where T : Component {
        throw new NotImplementedException("see issue 4");
    }

    public void DeleteObj(int id) {
        throw new NotImplementedException("see issue 4");
    }
}
