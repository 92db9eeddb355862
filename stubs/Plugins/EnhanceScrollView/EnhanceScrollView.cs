// Stand-in of the open-source EnhanceScrollView carousel (EnhanceScrollView, EnhanceItem): items arranged round a centre item; a click centres an item.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A horizontal carousel of listEnhanceItems: the centre item is largest and drawn on top, the others sit cellWidth
/// apart on both sides (the list wraps round), smaller the farther they are. Clicking an item glides it to the centre
/// over lerpDuration.
/// </summary>
public class EnhanceScrollView : MonoBehaviour
{
    public List<EnhanceItem> listEnhanceItems = new List<EnhanceItem>();
    public int startCenterIndex = 0;
    public float cellWidth = 200f;
    public float yFixedPositionValue = 0f;
    public float minScale = 0.5f;
    public float lerpDuration = 0.2f;

    private float position;          // the list position at the centre (an index, fractional while gliding)
    private float from, to, lerpTime;
    private bool lerping;

    public EnhanceItem curCenterItem { get; private set; }

    void Start()
    {
        for (int i = 0; i < listEnhanceItems.Count; i++) {
            listEnhanceItems[i].RealIndex = i;
            listEnhanceItems[i].ScrollView = this;
        }
        if (listEnhanceItems.Count == 0) return;
        startCenterIndex = Math.Max(0, Math.Min(startCenterIndex, listEnhanceItems.Count - 1));
        position = to = startCenterIndex;
        Arrange();
    }

    void Update()
    {
        if (!lerping) return;
        lerpTime += Time.deltaTime;
        float t = lerpDuration <= 0 ? 1f : Math.Min(1f, lerpTime / lerpDuration);
        position = from + (to - from) * t;
        if (t >= 1f) lerping = false;
        Arrange();
    }

    /// <summary>Glides the carousel so this item comes to the centre (the short way round).</summary>
    public void SetHorizontalTargetItemIndex(EnhanceItem selectItem)
    {
        int n = listEnhanceItems.Count;
        int index = listEnhanceItems.IndexOf(selectItem);
        if (n == 0 || index < 0) return;
        float d = Wrap(index - position, n);
        from = position;
        to = position + d;
        lerpTime = 0;
        lerping = true;
        if (lerpDuration <= 0) Update();
    }

    public void OnBtnRightClick() { if (listEnhanceItems.Count > 0) SetHorizontalTargetItemIndex(listEnhanceItems[Mod((int)Math.Round(to) + 1)]); }

    public void OnBtnLeftClick() { if (listEnhanceItems.Count > 0) SetHorizontalTargetItemIndex(listEnhanceItems[Mod((int)Math.Round(to) - 1)]); }

    private int Mod(int i) { int n = listEnhanceItems.Count; return ((i % n) + n) % n; }

    // offset in (-n/2, n/2]
    private static float Wrap(float d, int n)
    {
        d %= n;
        if (d > n / 2f) d -= n; else if (d <= -n / 2f) d += n;
        return d;
    }

    private void Arrange()
    {
        int n = listEnhanceItems.Count;
        EnhanceItem center = null;
        float best = float.MaxValue;
        List<KeyValuePair<float, EnhanceItem>> byDistance = new List<KeyValuePair<float, EnhanceItem>>();
        for (int i = 0; i < n; i++) {
            EnhanceItem item = listEnhanceItems[i];
            if (item == null) continue;
            float offset = Wrap(i - position, n);
            float scale = Math.Max(minScale, 1f - Math.Abs(offset) * (1f - minScale) / Math.Max(1f, n / 2f));
            item.transform.localPosition = new Vector3(offset * cellWidth, yFixedPositionValue, 0);
            item.transform.localScale = new Vector3(scale, scale, 1);
            byDistance.Add(new KeyValuePair<float, EnhanceItem>(Math.Abs(offset), item));
            if (Math.Abs(offset) < best) { best = Math.Abs(offset); center = item; }
        }
        // nearer items are drawn later (on top)
        byDistance.Sort((a, b) => b.Key.CompareTo(a.Key));
        foreach (KeyValuePair<float, EnhanceItem> p in byDistance) p.Value.transform.SetAsLastSibling();
        if (center != curCenterItem) {
            if (curCenterItem != null) curCenterItem.SetSelectState(false);
            curCenterItem = center;
            if (center != null) center.SetSelectState(true);
        }
    }
}

/// <summary>A carousel item: a click on its Button centres it.</summary>
public class EnhanceItem : MonoBehaviour
{
    public int RealIndex { get; set; }
    public bool IsCenter { get; private set; }
    public EnhanceScrollView ScrollView { get; set; }

    void Start()
    {
        Button button = GetComponent<Button>();
        if (button != null) button.onClick.AddListener(OnClickEnhanceItem);
    }

    public void OnClickEnhanceItem()
    {
        EnhanceScrollView view = ScrollView != null ? ScrollView : GetComponentInParent<EnhanceScrollView>();
        if (view != null) view.SetHorizontalTargetItemIndex(this);
    }

    public void SetSelectState(bool isCenter) { IsCenter = isCenter; }
}
