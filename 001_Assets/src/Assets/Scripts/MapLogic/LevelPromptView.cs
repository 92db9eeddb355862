/*
 * A prompt popup. Each time it is enabled, it shows MapModel.LevelPrompt. Both buttons hide it and
 * load a scene through MethodManager: the map scene when MapModel.IsEnterMap is set, otherwise the
 * scanner scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelPromptView : MonoBehaviour
{
    private Button CloseBtn;
    private Text Desc;
    private Button KnowBtn;

    void Awake()
    {
        CloseBtn = transform.Find("CloseBtn").GetComponent<Button>();
        Desc = transform.Find("Desc").GetComponent<Text>();
        KnowBtn = transform.Find("KnowBtn").GetComponent<Button>();

        CloseBtn.onClick.AddListener(OnClickClose);
        KnowBtn.onClick.AddListener(OnClickClose);
    }

    void OnEnable()
    {
        Desc.text = Singleton<MapModel>.Instance.LevelPrompt;
    }

    void OnClickClose()
    {
        // The popup is hidden before the scene load starts.
        this.gameObject.SetActive(false);
        //添加转场画面
        if (Singleton<MapModel>.Instance.IsEnterMap)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.MAP_SCENE);
        }
        else
        {
            SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE);
        }
    }
}
