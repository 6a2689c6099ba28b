// Stand-in for UnityEngine.UI's layout and effect components (GridLayoutGroup, LayoutElement, LayoutUtility, Mask, Outline):
// no layout pass runs; they keep what is set on them. LayoutUtility answers an element's preferred size from its
// LayoutElement, else its Text, else its RectTransform's size.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect) => Preferred(rect, 0);
        public static float GetPreferredHeight(RectTransform rect) => Preferred(rect, 1);

        static float Preferred(RectTransform rect, int axis)
        {
            var le = rect.gameObject.GetComponents<LayoutElement>();
            if (le.Length > 0 && le[0].enabled && (axis == 0 ? le[0].preferredWidth : le[0].preferredHeight) >= 0)
                return axis == 0 ? le[0].preferredWidth : le[0].preferredHeight;
            var text = rect.gameObject.GetComponents<Text>();
            if (text.Length > 0) return axis == 0 ? text[0].preferredWidth : text[0].preferredHeight;
            return rect.sizeDelta[axis];
        }
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public class Outline : UIBehaviour { }

    public class GraphicRaycaster : UIBehaviour { }
}
