// Stand-in for UnityEngine.UI.ScrollRect and for the base of the project's Loop*ScrollRect classes. Nothing is dragged and
// no layout runs. A ScrollRect keeps its settings and position; a change of normalizedPosition calls onValueChanged's
// listeners. LoopScrollRect keeps a run of cells (clones of prefabSource, told their index by the "ScrollCellIndex"
// message) in its content, and each LateUpdate lets the subclass's UpdateItems add or remove cells at either end.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        /// <summary>
        /// Kept as a plain value that starts at (0, 1); Unity's ScrollRect instead works it out
        /// from where the content sits in the viewport.
        /// </summary>
        Vector2 pos = new Vector2(0, 1);

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float scrollSensitivity { get; set; } = 1;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get { return pos; }
            // Here listeners hear the new value at once and no content moves; Unity's ScrollRect
            // moves the content and tells listeners on a later update.
            set { if (value == pos) return; pos = value; onValueChanged.Invoke(value); }
        }
        /// <summary>
        /// Read-only in this stub, while in Unity both axis positions can also be set.
        /// </summary>
        public float horizontalNormalizedPosition => pos.x;
        public float verticalNormalizedPosition => pos.y;
    }

    public abstract class LoopScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        public GameObject prefabSource { get; set; }
        public int totalCount { get; set; }

        protected int directionSign;
        protected float threshold;
        int itemStart, itemEnd;
        readonly List<RectTransform> cells = new List<RectTransform>();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        protected float contentSpacing
        {
            get
            {
                var grid = content == null ? null : content.gameObject.GetComponents<GridLayoutGroup>();
                return grid == null || grid.Length == 0 ? 0 : GetDimension(grid[0].spacing);
            }
        }

        protected abstract float GetSize(RectTransform item);
        protected abstract float GetDimension(Vector2 vector);
        protected abstract Vector2 GetVector(float value);
        protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds);

        protected float NewItemAtStart()
        {
            if (itemStart <= 0 || prefabSource == null) return 0;
            var cell = NewCell(--itemStart);
            cell.SetAsFirstSibling();
            cells.Insert(0, cell);
            return GetSize(cell);
        }

        protected float NewItemAtEnd()
        {
            if (itemEnd >= totalCount || prefabSource == null) return 0;
            var cell = NewCell(itemEnd++);
            cells.Add(cell);
            return GetSize(cell);
        }

        protected float DeleteItemAtStart()
        {
            if (cells.Count == 0) return 0;
            itemStart++;
            return DropCell(0);
        }

        protected float DeleteItemAtEnd()
        {
            if (cells.Count == 0) return 0;
            itemEnd--;
            return DropCell(cells.Count - 1);
        }

        RectTransform NewCell(int index)
        {
            var cell = Engine.ToRect((GameObject)Instantiate(prefabSource, content, false));
            cell.gameObject.SendMessage("ScrollCellIndex", index, SendMessageOptions.DontRequireReceiver);
            return cell;
        }

        float DropCell(int at)
        {
            var cell = cells[at];
            cells.RemoveAt(at);
            float size = GetSize(cell);
            Destroy(cell.gameObject);
            return size;
        }

        // The view is this object's rect; the content's rect is taken at the content's place below it.
        protected virtual void LateUpdate()
        {
            if (content == null) return;
            var own = ((RectTransform)transform).rect;
            var view = new Bounds(own.center, own.size);
            var r = content.rect;
            var box = new Bounds((Vector3)r.center + content.localPosition, r.size);
            for (int i = 0; i <= totalCount + 1 && UpdateItems(view, box); i++) { }
        }
    }
}
