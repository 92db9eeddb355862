using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A grid of items made from its template child (its first child, which holds a UILoopGridItem), each told its
/// index (UILoopGridItem.UpdateItem). After Initialize(count) the grid's children are exactly its count items
/// (the list views walk them by child index); with none, the template stays, hidden.
/// </summary>
public class UILoopGrid : MonoBehaviour {

    private GameObject template;

    /// <summary>
    /// Shows count items in columns, spacingX/spacingY apart. spareRows is how many rows a recycling grid keeps
    /// beyond the view: this grid makes every item, so it needs none.
    /// </summary>
    public void Initialize(int count, int columns = 1, int spacingX = 0, int spacingY = 0, int spareRows = 0) {
        // The template is taken once, from the first child, and is reused by later calls.
        if (template == null) {
            if (transform.childCount == 0) {
                Debug.LogError("UILoopGrid: no item template under " + name);
                return;
            }
            template = transform.GetChild(0).gameObject;
        }
        GridLayoutGroup grid = GetComponent<GridLayoutGroup>();
        if (grid != null) {
            // Columns are fixed, so a columns value of 3 and 7 items give rows of 3, 3 and 1.
            grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            grid.constraintCount = columns;
            grid.spacing = new Vector2(spacingX, spacingY);
        }
        //items past count go now (a later Destroy would leave them counted this frame)
        for (int i = transform.childCount - 1; i >= Mathf.Max(count, 1); i--) {
            GameObject extra = transform.GetChild(i).gameObject;
            extra.transform.SetParent(null, false);
            Destroy(extra);
        }
        // With a count of 0 the template is hidden, not destroyed, so a later call can still copy
        // it.
        template.SetActive(count > 0);
        for (int i = 0; i < count; i++) {
            // Existing children are reused in order, and the template itself becomes item 0.
            GameObject item = i < transform.childCount ? transform.GetChild(i).gameObject
                : Instantiate(template, transform, false);
            // Names run template, template1, template2 and so on.
            item.name = template.name + (i == 0 ? string.Empty : i.ToString());
            item.SetActive(true);
            UILoopGridItem gridItem = item.GetComponent<UILoopGridItem>();
            if (gridItem != null) {
                gridItem.UpdateItem(i, item);
            }
        }
    }
}
