/*
 * Specializes LoopScrollRect for vertical scrolling: it measures items by preferred height plus
 * spacing and maps the scroll axis to y. On each update it adds or removes at most one item at
 * each edge so the content keeps covering the viewport.
 */
using UnityEngine;

namespace UnityEngine.UI
{
	public class LoopVerticalScrollRect : LoopScrollRect
	{
		protected override float GetSize (RectTransform item)
		{
			float size = LayoutUtility.GetPreferredHeight (item);
			// Spacing is part of each item's size, so a 40-unit item with 5 spacing measures 45.
			return size + contentSpacing;
		}

		protected override float GetDimension (Vector2 vector)
		{
			return vector.y;
		}

		protected override Vector2 GetVector (float value)
		{
			return new Vector2 (0, value);
		}
		
		protected override void Awake ()
		{
			base.Awake ();
			
			directionSign = -1;

			GridLayoutGroup layout = content.GetComponent<GridLayoutGroup> ();
			// Only a grid with a fixed column count is supported. Any other constraint is logged
			// but Awake carries on.
			if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedColumnCount) {
				Debug.LogError ("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
			}
		}

		protected override bool UpdateItems (Bounds viewBounds, Bounds contentBounds)
		{
			bool changed = false;
			// A 1-unit tolerance adds an item as soon as the viewport bottom comes near the
			// content bottom.
			if (viewBounds.min.y < contentBounds.min.y + 1) {
				// add one item at end
				float size = NewItemAtEnd ();
				if (size > 0) {
					// adjust threshold
					if (threshold < size) {
						// Raising the threshold to 1.1 times the largest added item makes removal
						// wait for a gap larger than one item, so an item just added is not
						// removed at once. For example, a 45-unit item raises a threshold of 10 to
						// 49.5.
						threshold = size * 1.1f;
					}

					changed = true;
				}
			} else if (viewBounds.min.y > contentBounds.min.y + threshold) {
				// remove one item at end
				float size = DeleteItemAtEnd ();
				if (size > 0) {
					changed = true;
				}
			}
			
			// The top edge follows the same add and remove rules.
			if (viewBounds.max.y > contentBounds.max.y - 1) {
				// add one item at beginning
				float size = NewItemAtStart ();
				if (size > 0) {
					// adjust threshold
					if (threshold < size) {
						threshold = size * 1.1f;
					}
					
					changed = true;
				}
			} else if (viewBounds.max.y < contentBounds.max.y - threshold) {
				// remove one item
				float size = DeleteItemAtStart ();
				if (size > 0) {
					changed = true;
				}
			}
			
			// True when any add or delete returned a positive size.
			return changed;
		}
	}
}
