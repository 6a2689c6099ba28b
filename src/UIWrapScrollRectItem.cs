/*
 * One reusable cell of UIWrapScrollRect. realIndex is the position set by the swaps and may be out
 * of range, while DataIndex wraps it into the data range; for example, realIndex -1 with 100 items
 * gives 99.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWrapScrollRectItem : UIDepth
{
    public UIWrapScrollRect myScrollRect;
    public int localIndex;
    public int realIndex;
    public UnityEngine.UI.Text lblPositon;

    public int DataIndex
    {
        get
        {
            var count = myScrollRect.totalItem;
            var result = realIndex % count;
            if (result < 0) result += count;
            return Mathf.Clamp(result, 0, myScrollRect.totalItem);
        }
    }

    void Update()
    {
        // Refreshes the label every frame with realIndex, local and world position, and DataIndex.
        var text = string.Format("<b><color=red>{2}</color></b>\nL: {0}\nW: {1}\nDataIdx {3}", transform.localPosition, transform.position, realIndex, DataIndex);
        lblPositon.text = text;
    }
}
