/*
 * Lets a UI card be dragged under the pointer and, on release, either snaps it into its target
 * slot or back to its start, reporting the outcome to the owning DragCardGame. Init must run
 * before any pointer event, since every handler reads the card data, RectTransform and parent it
 * stores.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using BookReader;

public class DragManager : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler
{
    private DragCard dragCard;
    private GameObject drag_icon;
    private RectTransform rect;

    private Vector3 dragPos;

    private Vector3 endPos;//结束位置

    private Node parentNode;

    private bool isCanDrag = true;

    public void Init(DragCard drag, Node node)
    {
        dragCard = drag;
        parentNode = node;
        drag_icon = gameObject;
        // Target in the same local space that OnEndDrag measures the card's position against.
        endPos = new Vector3(drag.endX, drag.endY, 0);
        rect = GetComponent<RectTransform>();

        // Re-enables dragging, so an object locked by an earlier correct drop can move again after
        // a new Init.
        isCanDrag = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isCanDrag)
            return;
        // Projects the screen point onto the card's own plane; if the projection fails, the card
        // keeps its last position for this event.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(drag_icon.GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out dragPos))
        {
            drag_icon.transform.position = dragPos;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!isCanDrag)
            return;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isCanDrag)
            return;
        // Example: with a target of (100, 50) and a release at (103, 54), the distance is 5, and
        // with dis 20 that counts as a hit.
        float dis = Vector3.Distance(rect.localPosition, endPos);
        // Only a distance strictly above dis fails; a drop at exactly dis still snaps to the
        // target.
        if (dis > dragCard.dis)
        {
            rect.anchoredPosition3D = new Vector3(dragCard.x, -dragCard.y, 0);//回到放置处（GetCenterData放在x,-y）
            (parentNode as DragCardGame).DragResult(false, dragCard.audio);
        }
        else
        {
            rect.anchoredPosition3D = new Vector3(dragCard.endX, dragCard.endY, 0);
            // Locks the card, so a placed card ignores all later drags and pointer-downs.
            isCanDrag = false;
            (parentNode as DragCardGame).DragResult(true, dragCard.audio);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!isCanDrag)
            return;
        DebugLogManager.DebugInfo("OnPointerDown");
        (parentNode as DragCardGame).ClickCard();
    }
}
