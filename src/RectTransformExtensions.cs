using UnityEngine;

/// <summary>
/// Size and position shortcuts for UI transforms. Sizes are those of the rect, set through
/// sizeDelta (anchors that are not stretched); positions are in the parent's space.
/// </summary>
public static class RectTransformExtensions
{
    public static RectTransform AsRectTransform(this Transform transform)
    {
        return transform as RectTransform;
    }

    public static float GetWidth(this RectTransform trans)
    {
        return trans.rect.width;
    }

    public static float GetHeight(this RectTransform trans)
    {
        return trans.rect.height;
    }

    public static void SetWidth(this RectTransform trans, float width)
    {
        trans.sizeDelta = new Vector2(width, trans.sizeDelta.y);
    }

    public static void SetHeight(this RectTransform trans, float height)
    {
        trans.sizeDelta = new Vector2(trans.sizeDelta.x, height);
    }

    /// <summary>
    /// Moves the rect so that its pivot is at position.
    /// </summary>
    public static void SetPositionOfPivot(this RectTransform trans, Vector2 position)
    {
        trans.localPosition = new Vector3(position.x, position.y, trans.localPosition.z);
    }
}
