/*
 * Names a scroll cell by index and cycles its preferred width through three values.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollIndexCallback2 : MonoBehaviour {
	private static float[] randomWidths = new float[]{ 100, 150, 50 };

	public Text text;
	public LayoutElement element;

	private void ScrollCellIndex(int idx){
		string s = "Cell " + idx;
		if (text != null) {
			text.text = s;
		}
		// Abs keeps negative indexes in range; index 4 gets width 150.
		element.preferredWidth = randomWidths [Mathf.Abs(idx) % 3];
		gameObject.name = s;
	}
}
