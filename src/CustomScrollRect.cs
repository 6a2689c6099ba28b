/*
 * Sizes a grid ScrollRect's content to fit its items, then culls items that are far from the
 * viewport each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomScrollRect : MonoBehaviour {
	public ScrollRect scrollRect;
	public List<GameObject> ListItem;

	private float distance;
	public float startingTime = 0.2f;

	public void Init() {
		// Integer division plus one gives the row count. For example, 10 items in 3 columns gives
		// 3 + 1 = 4 rows, and with cellSize.y 100 and spacing.y 10 the height is 4 × 110 = 440.
		int rowMaxItemCount = ListItem.Count/scrollRect.content.GetComponent<GridLayoutGroup>().constraintCount + 1;		
		float itemHeightSize = scrollRect.content.GetComponent<GridLayoutGroup>().cellSize.y + scrollRect.content.GetComponent<GridLayoutGroup>().spacing.y;
		float sizeDelta = rowMaxItemCount * itemHeightSize;
		
		Vector2 temp = scrollRect.content.sizeDelta;
		temp.y = sizeDelta;
		scrollRect.content.sizeDelta = temp;

		// The grid is enabled just long enough to position the items and is then disabled, so
		// items keep fixed positions while they are toggled on and off.
		scrollRect.content.GetComponent<GridLayoutGroup>().enabled = true;
		StartCoroutine(DisableGrid());
	}

	private void Update() {
		for ( int i = 0; i < ListItem.Count; i++ ) {
			distance = GetVerticalDistance(ListItem[i].transform, scrollRect.viewport.transform);
			// Deactivating an item keeps its transform position, so it can be measured again and
			// reactivated when it scrolls back into range.
			ListItem[i].gameObject.SetActive(Mathf.Abs(distance) < GetBound());
		}
	}

	private float GetVerticalDistance(Transform obj, Transform origin) {
		return obj.transform.position.y - origin.position.y;
	}

	private float GetBound() {
		// This is half the viewport height plus half a row. For example, a 600-high viewport with
		// a 100 cell and 10 spacing gives 300 + 55 = 355.
		return scrollRect.viewport.sizeDelta.y/2 + GetItemHeightSpacing();
	}

	private float GetItemHeightSpacing() {
		float sizeSpacing = scrollRect.content.GetComponent<GridLayoutGroup>().spacing.y/2;
		float sizeLayout = scrollRect.content.GetComponent<GridLayoutGroup>().cellSize.y/2;
		return sizeSpacing + sizeLayout;
	}

	private IEnumerator DisableGrid() {
		yield return new WaitForSeconds(startingTime);
		scrollRect.content.GetComponent<GridLayoutGroup>().enabled = false;
	}

	public void SetList<T>( List<T> list ) where T : MonoBehaviour {
		ListItem.Clear();
		for ( int i = 0; i < list.Count; i++ ) {
			ListItem.Add(list[i].gameObject);
		}
		Init();
	}
}
