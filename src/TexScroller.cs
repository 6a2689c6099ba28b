/*
 * Slides the object from its start position and wraps it back every tile length, giving a looping
 * scroll along -X or +Z; X takes priority when both sizes are nonzero.
 */
using UnityEngine;

public class TexScroller : MonoBehaviour {
	public float scrollSpeed;
	public float tileSizeX;
	public float tileSizeZ;
	
	private Vector3 startPosition;
	// Use this for initialization
	void Start () {
		startPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		if (tileSizeX != 0) {
			// Example: speed 2, tile 10 and time 7 s give 14, which wraps to 4.
			float newPosition = Mathf.Repeat (Time.time * scrollSpeed, Mathf.Abs (tileSizeX));
			float sign = tileSizeX > 0 ? 1 : -1;
			transform.position = startPosition + Vector3.left * sign * newPosition;
		} else if (tileSizeZ != 0) {
			float newPosition = Mathf.Repeat (Time.time * scrollSpeed, Mathf.Abs (tileSizeZ));
			float sign = tileSizeZ > 0 ? 1 : -1;
			transform.position = startPosition + Vector3.forward * sign * newPosition;
		}

	}
}
