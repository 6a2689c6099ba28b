/*
 * Writes "Cell" plus the index into the text, if one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollIndexCallback3 : MonoBehaviour {
	public Text text;

	private void ScrollCellIndex(int idx){
		string s = "Cell " + idx;
		if (text != null) {
			text.text = s;
		}
	}
}
