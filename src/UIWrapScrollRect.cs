/*
 * Reuses a fixed set of items to show totalItem entries in a ScrollRect. Start and Reposition sort
 * the items by Depth, number them, size the content for every line, and lay the items out in lines
 * of maxPerLine. During fast horizontal scrolling, OnScrolling moves a whole line from one end to
 * the other once the edge item leaves a margin around the view, giving it the next realIndex.
 * Unless movement is Unrestricted, this stops at the first and last entry. OnGUI draws debug
 * readouts and swap buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[AddComponentMenu("UISystem/Optimize/UIWrapScrollRect")]
public class UIWrapScrollRect : MonoBehaviour
{
    public ScrollRect scrollRect;
    /// <summary>
    /// Side length of one item cell in content units; together with gap, it sets the grid spacing.
    /// </summary>
    public int itemSize = 100;
    /// <summary>
    /// Number of data entries; the content width and the wrap in DataIndex depend on it.
    /// </summary>
    public int totalItem = 100;
    public UIWrapScrollRectItem[] items;
    public Vector2 gap;
    /// <summary>
    /// OnValidate clamps this to at least 1 when edited; the divisions in Reposition and in the
    /// swaps rely on that.
    /// </summary>
    public int maxPerLine;

    public RectTransform Content
    {
        get { return scrollRect.content; }
    }

    public bool IsInfinity
    {
        // Unrestricted movement counts as infinite: swaps then ignore the first and last entry
        // bounds, and DataIndex wraps.
        get { return scrollRect.movementType == ScrollRect.MovementType.Unrestricted; }
    }

    public Vector2 ScrollNormalizePos
    {
        get { return new Vector2(scrollRect.horizontalNormalizedPosition, scrollRect.verticalNormalizedPosition); }
        set { scrollRect.normalizedPosition = value; }
    }

    /// <summary>
    /// First and last children in sibling order; the swaps reorder siblings, so these track the
    /// current ends of the strip.
    /// </summary>
    public Transform FirstItem
    {
        get { return scrollRect.content.GetChild(0); }
    }

    public Transform LastItem
    {
        get { return scrollRect.content.GetChild(scrollRect.content.childCount - 1); }
    }

    /// <summary>
    /// Left is minus half the view width and Right is one and a half widths. For an 800-wide view,
    /// that gives -400 and 1200, so an item is recycled once it lies half a view beyond either
    /// edge.
    /// </summary>
    public float Left
    {
        get { return -scrollRect.transform.AsRectTransform().GetWidth() * 0.5f; }
    }

    public float Right
    {
        get { return scrollRect.transform.AsRectTransform().GetWidth() + scrollRect.transform.AsRectTransform().GetWidth() * 0.5f; }
    }

    void Start()
    {
        scrollRect.onValueChanged.AddListener(OnScrolling);

        items = scrollRect.content.GetComponentsInChildren<UIWrapScrollRectItem>(true);
        // Depth comes from the UIDepth base and sets the order in which items are numbered and
        // named 000, 001, and so on.
        Array.Sort(items, delegate(UIWrapScrollRectItem a, UIWrapScrollRectItem b) { return a.Depth.CompareTo(b.Depth); });

        for (int i = 0; i < items.Length; i++)
        {
            items[i].localIndex = i;
            items[i].realIndex = i;
            items[i].name = i.ToString("000");
        }

        Reposition();
    }

    void OnValidate()
    {
        maxPerLine = Mathf.Clamp(maxPerLine, 1, int.MaxValue);
        Reposition();
    }

    void Reposition()
    {
        // Width equals cell pitch times line count. For example, 100 items, maxPerLine 2, itemSize
        // 100 and gap.x 10 give 110 × 50 = 5500.
        Content.SetWidth((itemSize + gap.x) * Mathf.CeilToInt((float)totalItem / maxPerLine));
        // Re-collecting and renumbering here resets every realIndex to its local order, discarding
        // any earlier swaps.
        items = scrollRect.content.GetComponentsInChildren<UIWrapScrollRectItem>(true);
        Array.Sort(items, delegate(UIWrapScrollRectItem a, UIWrapScrollRectItem b) { return a.Depth.CompareTo(b.Depth); });
        for (int i = 0; i < items.Length; i++)
        {
            items[i].localIndex = i;
            items[i].realIndex = i;
            items[i].name = i.ToString("000");
        }


        int x = 0;
        int y = 0;
        for (int i = 0; i < items.Length; i++)
        {
            UIWrapScrollRectItem item = items[i];
            // Vertically, x is the column and y the row; horizontally they swap, so each column
            // fills top to bottom. Horizontal example with maxPerLine 2, itemSize 100 and gap
            // (10,10): item 3 has x=1 and y=1, which places it at (160, -110).
            Vector2 pivotPos = !scrollRect.horizontal ? new Vector2((itemSize + gap.x) * x + itemSize * 0.5f, -(itemSize + gap.y) * y) : new Vector2((itemSize + gap.x) * y + itemSize * 0.5f, -(itemSize + gap.y) * x);
            item.transform.AsRectTransform().SetPositionOfPivot(pivotPos);

            if (maxPerLine > 0)
            {
                ++x;
                if (x >= maxPerLine)
                {
                    x = 0;
                    ++y;
                }
            }
        }
    }

    void OnScrolling(Vector2 pos)
    {
        // Only horizontal scrolls faster than 1 unit per second recycle items.
        if (scrollRect.horizontal && Mathf.Abs(scrollRect.velocity.x) > 1)
        {
            // Combined with the check above, this means velocity below -1: the content is moving
            // left, so the first item is tested against Left.
            if (scrollRect.velocity.x < 1f)
            {
                if (FirstItem)
                {
                    // The item's position in the view's local space, measured from the view rect's
                    // min corner, so it is comparable with Left and Right.
                    var pos2 = scrollRect.transform.InverseTransformPoint(FirstItem.position) - (Vector3)scrollRect.transform.AsRectTransform().rect.min;
                    if (pos2.x < Left)
                    {
                        // A whole line of maxPerLine items moves together so that the rows stay
                        // aligned.
                        for (int i = 0; i < maxPerLine; i++)
                        {
                            SwapFirstToLast();
                        }
                    }
                }
            }

            if (scrollRect.velocity.x > 1f)
            {
                if (LastItem)
                {
                    var pos2 = scrollRect.transform.InverseTransformPoint(LastItem.position) - (Vector3)scrollRect.transform.AsRectTransform().rect.min;
                    if (pos2.x > Right)
                    {
                        for (int i = 0; i < maxPerLine; i++)
                        {
                            SwapLastToFirst();
                        }
                    }
                }
            }
        }
    }

    public void SwapFirstToLast()
    {
        UIWrapScrollRectItem firstItemInfo = FirstItem.GetComponent<UIWrapScrollRectItem>();
        UIWrapScrollRectItem lastItemInfo = LastItem.GetComponent<UIWrapScrollRectItem>();

        // In bounded mode, nothing moves once the last item already shows the final entry.
        if (!IsInfinity && lastItemInfo && lastItemInfo.realIndex >= totalItem - 1) return;

        // The first item takes the index after the last, with column realIndex / maxPerLine and
        // row DataIndex % maxPerLine. Example with maxPerLine 2, itemSize 100 and gap 10:
        // realIndex 7 gives column 3, so x = 3·110 + 50 = 380, and row 1, so y = -110.
        firstItemInfo.realIndex = lastItemInfo.realIndex + 1;
        Vector2 pos = new Vector2(Mathf.FloorToInt((float)firstItemInfo.realIndex / maxPerLine) * (itemSize + gap.x) + itemSize * 0.5f, 0);
        pos.y = (firstItemInfo.DataIndex % maxPerLine) * -(itemSize + gap.y);
        firstItemInfo.transform.localPosition = pos;
        // Taking the last item's sibling index moves this item to the end, so it becomes LastItem.
        firstItemInfo.transform.SetSiblingIndex(lastItemInfo.transform.GetSiblingIndex());
    }

    public void SwapLastToFirst()
    {
        UIWrapScrollRectItem firstItemInfo = FirstItem.GetComponent<UIWrapScrollRectItem>();
        UIWrapScrollRectItem lastItemInfo = LastItem.GetComponent<UIWrapScrollRectItem>();

        // In bounded mode, nothing moves once the first item already shows entry 0.
        if (!IsInfinity && firstItemInfo && firstItemInfo.realIndex <= 0) return;

        lastItemInfo.realIndex = firstItemInfo.realIndex - 1;
        Vector2 pos = new Vector2(Mathf.FloorToInt((float)lastItemInfo.realIndex / maxPerLine) * (itemSize + gap.x) + itemSize * 0.5f, 0);
        pos.y = (lastItemInfo.DataIndex % maxPerLine) * -(itemSize + gap.y);
        lastItemInfo.transform.localPosition = pos;
        // Taking the first item's sibling index moves this item to the front, so it becomes
        // FirstItem.
        lastItemInfo.transform.SetSiblingIndex(firstItemInfo.transform.GetSiblingIndex());
    }

    /// <summary>
    /// Every GUI pass draws the view and content rects, scroll positions, sensitivity and velocity,
    /// plus buttons that each run one swap.
    /// </summary>
    void OnGUI()
    {
        GUI.skin.label.normal.textColor = Color.red;
        RectTransform trans = scrollRect.transform as RectTransform;
        RectTransform content = scrollRect.content.transform as RectTransform;
        GUILayout.Label(new GUIContent(trans.rect.ToString()));
        GUILayout.Label(new GUIContent(content.rect.ToString()));

        GUILayout.Label(new GUIContent("cPos: " + scrollRect.normalizedPosition));
        GUILayout.Label(new GUIContent("vPos: " + ScrollNormalizePos));
        GUILayout.Label(new GUIContent("scrollSensitivity: " + scrollRect.scrollSensitivity));
        GUILayout.Label(new GUIContent("scrollVelocity: " + scrollRect.velocity));

        if (GUILayout.Button("Swap F-L"))
        {
            SwapFirstToLast();
        }
        if (GUILayout.Button("Swap L-F"))
        {
            SwapLastToFirst();
        }
    }
}
