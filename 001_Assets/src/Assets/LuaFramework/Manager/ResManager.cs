/*
 * Keeps one GameObject per panel id for PanelManager: CreateGameObject either reuses a cached
 * panel or loads its prefab from Resources, instantiates it under the canvas the flags pick, and
 * caches it when asked. GetGameObject drops entries whose objects Unity has already destroyed, so
 * GetCompentForID and DeleteObj only see live panels. Canvases are found by name in the current
 * scene on every call.
 */
using System.Collections.Generic;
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

    //场景中面板所在的Canvas
    public const string CANVAS = "Canvas";
    public const string TOP_CANVAS = "TopCanvas";
    public const string TTOP_CANVAS = "TTopCanvas";
    public const string BOTTOM_CANVAS = "BottomCanvas";

    private static ResManager instance;

    //已创建的面板，以面板ID为键
    private Dictionary<int, GameObject> dicObjList = new Dictionary<int, GameObject>();

    public static ResManager GetInstance() {
        if (instance == null) {
            instance = new ResManager();
        }
        return instance;
    }

    /// <summary>
    /// 创建面板：已缓存的面板直接显示（保留其状态），否则加载预制体并实例化到标志选中的Canvas下
    /// </summary>
    /// <param name="id">面板ID</param>
    /// <param name="path">Resources下的预制体路径</param>
    /// <param name="cache">是否以ID缓存</param>
    public GameObject CreateGameObject(int id, string path, bool cache, bool isTopCanvas, bool isTTopCanvas, bool isBottomCanvas) {
        // The canvas is resolved before the cache check so that a reused panel is moved under the
        // canvas these flags choose now.
        Transform canvas = GetCanvas(isTopCanvas, isTTopCanvas, isBottomCanvas);
        GameObject window = GetGameObject(id);
        if (window != null) {
            if (canvas != null && window.transform.parent != canvas) {
                window.transform.SetParent(canvas, false);
            }
            // Making it the last sibling draws the reused panel above the other panels on that
            // canvas.
            window.transform.SetAsLastSibling();
            window.SetActive(true);
            return window;
        }
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null) {
            Debug.LogError("面板预制体不存在: " + path);
            return null;
        }
        // When no canvas was found, canvas is null and the panel is instantiated at the scene
        // root.
        window = Object.Instantiate(prefab, canvas, false);
        window.name = prefab.name;
        window.SetActive(true);
        // An uncached panel can't be found by id afterwards, so GetGameObject, GetCompentForID and
        // DeleteObj return null or do nothing for it.
        if (cache) {
            dicObjList[id] = window;
        }
        return window;
    }

    //已创建且未销毁的面板，没有则为null
    public GameObject GetGameObject(int id) {
        GameObject window;
        if (!dicObjList.TryGetValue(id, out window)) {
            return null;
        }
        // Unity's overloaded == makes a destroyed object compare equal to null while the
        // dictionary still holds its reference.
        if (window == null) {
            //随场景一起销毁了
            dicObjList.Remove(id);
            return null;
        }
        return window;
    }

    public T GetCompentForID<T>(int id) where T : Component {
        GameObject window = GetGameObject(id);
        if (window == null) {
            return null;
        }
        return window.GetComponent<T>();
    }

    //销毁面板，下次打开时重新创建
    public void DeleteObj(int id) {
        GameObject window = GetGameObject(id);
        // The entry is removed even when its panel had already been destroyed.
        dicObjList.Remove(id);
        if (window != null) {
            Object.Destroy(window);
        }
    }

    //标志选中的Canvas：TTop > Top > Bottom > 默认
    private Transform GetCanvas(bool isTopCanvas, bool isTTopCanvas, bool isBottomCanvas) {
        string name = CANVAS;
        // For example, isTopCanvas and isTTopCanvas both true give TTopCanvas.
        if (isTTopCanvas) {
            name = TTOP_CANVAS;
        } else if (isTopCanvas) {
            name = TOP_CANVAS;
        } else if (isBottomCanvas) {
            name = BOTTOM_CANVAS;
        }
        GameObject canvas = GameObject.Find(name);
        if (canvas == null) {
            Debug.LogError("场景中没有 " + name);
            return null;
        }
        return canvas.transform;
    }
}
