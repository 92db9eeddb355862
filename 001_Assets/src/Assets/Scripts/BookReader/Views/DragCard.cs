/*
 * Creates a draggable card image on start and links it to its parent game. OnStart finds the
 * parent in the page tree. Create then builds the image, positions it from the inherited center, x
 * and y, and attaches a DragManager that receives the card and the parent. Finally it adds the
 * image to the parent's childObjList so that the DragCardGame can destroy it when the game ends.
 */
using BookReader;
using UnityEngine;
using UnityEngine.UI;

public class DragCard : ViewNode
{
    public string src;
    public float endX;
    public float endY;
    public string audio;
    public float dis = 30;

    private GameObject drag_icon;
    private DragManager dragManager;
    private Node parentNode;
	public DragCard()
	{
    }

    protected override void OnStart()
    {
        base.OnStart();
        DebugLogManager.DebugInfo("DragCard=" + src);
        parentNode = ARPagesController.Instance.pageTree.GetParentNode(this);
        Create();

    }

    /// <summary>
    /// The parent must be a DragCardGame, because the as-cast gives null otherwise; the null check
    /// on displayObject means a restarted card does not build a second image.
    /// </summary>
    void Create()
    {
        if (displayObject == null)
        {
            Image icon_img = ARReadController.Instance.AddUIImage(src, true, null);
            RectTransform rect_icon = icon_img.GetComponent<RectTransform>();
            SingletonMonoBehaviour<ImageEffectManager>.Instance.GetCenterData(center, rect_icon, x, y);
            drag_icon = icon_img.gameObject;
            displayObject = icon_img.gameObject;
            dragManager = drag_icon.gameObject.AddComponent<DragManager>();
            dragManager.Init(this, parentNode);
            (parentNode as DragCardGame).childObjList.Add(displayObject);
        }
    }
}
