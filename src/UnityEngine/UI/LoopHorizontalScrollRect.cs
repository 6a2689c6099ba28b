/*
 * Horizontal LoopScrollRect that sizes items by preferred width plus spacing and reads the x axis.
 * It adds or removes items at either end as the view's edges cross the content's edges.
 */
using UnityEngine;

namespace UnityEngine.UI
{
	public class LoopHorizontalScrollRect : LoopScrollRect
	{
		protected override float GetSize(RectTransform item)
		{
			float size = LayoutUtility.GetPreferredWidth(item);
			return size + contentSpacing;
		}

		protected override float GetDimension(Vector2 vector)
		{
			return vector.x;
		}

		protected override Vector2 GetVector(float value)
		{
			// Turns a scalar into an x-only offset with its sign reversed.
			return new Vector2(-value, 0);
		}

		protected override void Awake()
		{
			base.Awake();

			directionSign = 1;
			GridLayoutGroup layout = content.GetComponent<GridLayoutGroup>();
			// Other grid constraints are only logged, and setup continues.
			if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedRowCount)
				Debug.LogError("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
		}

		/// <summary>
		/// Checks each end once per call, so at most one item per end changes; returns true if
		/// anything was added or removed.
		/// </summary>
		protected override bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
		{
			bool changed = false;
			if (viewBounds.max.x > contentBounds.max.x)
			{
				float size = NewItemAtEnd();
				if (size > 0)
				{
					// adjust content so that content items don't move
					if (threshold < size)
						threshold = size * 1.1f;

					changed = true;
				}
			}
			else if (viewBounds.max.x < contentBounds.max.x - threshold)
			{
				// Removal needs a gap wider than threshold, which is raised past each added size
				// (100 becomes 110) so a newly added item is not removed at once.
				float size = DeleteItemAtEnd();
				if (size > 0)
				{

					changed = true;
				}
			}

			if (viewBounds.min.x < contentBounds.min.x)
			{
				float size = NewItemAtStart();
				if (size > 0)
				{
					// adjust content so that content items don't move
					if (threshold < size)
						threshold = size * 1.1f;

					changed = true;
				}
			}
			else if (viewBounds.min.x > contentBounds.min.x + threshold)
			{
				float size = DeleteItemAtStart();
				if (size > 0)
				{

					changed = true;
				}
			}


			return changed;
		}
	}
}
