/*
 * Names a scroll cell after its index, writes that name to its text and tints its image by index.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollIndexCallback1 : MonoBehaviour {

	public Image image;
	public Text text;

	private void ScrollCellIndex(int idx){
		string s = "Cell " + idx;
		if (text != null) {
			text.text = s;
		}
		if (image != null) {
			image.color = Rainbow (idx / 50f);
		}
		gameObject.name = s;
	}

	public static Color Rainbow(float progress) {
		progress = Mathf.Clamp01 (progress);
		float r = 0f;
		float g = 0f;
		float b = 0f;
		// Splits the range into six hue segments: i picks one and f runs from 0 to 1 within it, so
		// progress 0.5 gives i=3, f=0 and cyan.
		int i = (int)(progress * 6);
		float f = progress * 6.0f - i;
		float q = 1f - f;

		// Progress 1 gives i=6, which wraps to case 0 and yields red again.
		switch(i % 6){
		case 0: r = 1; g = f; b = 0; break;
		case 1: r = q; g = 1; b = 0; break;
		case 2: r = 0; g = 1; b = f; break;
		case 3: r = 0; g = q; b = 1; break;
		case 4: r = f; g = 0; b = 1; break;
		case 5: r = 1; g = 0; b = q; break;
		}

		Color c = new Color(r, g, b);
		return c;
	}
}
