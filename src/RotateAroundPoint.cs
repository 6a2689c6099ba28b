using UnityEngine;

public class RotateAroundPoint : MonoBehaviour {
	public Transform pointRotate;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Orbits at 60 degrees per second around world up through pointRotate. pointRotate must be
		// assigned.
		transform.RotateAround( pointRotate.position, Vector3.up, 60 * Time.deltaTime );
	}
}
