/*
 * Chase camera that trails a target from behind at a set distance and height, easing yaw, height
 * and distance each frame. Awake records the configured distance, height and height damping as the
 * normal values. Update scales distance and height with the car's speed, and LateUpdate places and
 * aims the camera. On the object tagged MainCamera, LateUpdate also casts an occlusion line and
 * copies the resulting distance and occlusion flag to the SmoothFollow on the CamTarget object,
 * which then pauses its own speed scaling.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
	[SerializeField] public Transform target;
	[SerializeField] public float distance = 10.0f;
	[SerializeField] public float height = 5.0f;
	[SerializeField] public float rotationDamping;
	[SerializeField] public float heightDamping;
	[SerializeField] public float lookPosY;
	[SerializeField] public float distanceDamping = 3;
	[SerializeField] private float distanceOnStand = 5.5f;
	[SerializeField] private float distanceOnNitro = 8f;
	[SerializeField] private float heightOnStand = 2f;
	[SerializeField] private float heightOnNitro = 2.5f;
	
	private Transform trans;
	private float originDistance;
	private float originHeight;
	private float originHeightDamping;
	private float currentDistance;
	private bool isNitroCam;
	[HideInInspector] public bool isOccluding;
	private RCCCarControllerV2 carController;
	private Vector3 camMask;
	public LayerMask CamOcclusion;
	private SmoothFollow camSmoothTarget;

	public Transform Target
	{
		get { return target; }
		set 
		{ 
			target = value; 

			// Only targets with the car controller get speed-based framing; other targets keep the
			// configured distance and height.
			if( target != null && target.GetComponent<RCCCarControllerV2>() != null )
			{
				carController = target.GetComponent<RCCCarControllerV2> ();
			}
		}
	}

	void Awake()
	{
		trans = transform;
		originDistance = distance;
		originHeight = height;
		originHeightDamping = heightDamping;
		currentDistance = distance;

		if( target != null && target.GetComponent<RCCCarControllerV2>() != null )
		{
			carController = target.GetComponent<RCCCarControllerV2> ();
		}

		if( CompareTag( "MainCamera" ) ) {
			// This lookup runs once here, and occludeRay uses the result every frame, so a main
			// camera needs a CamTarget object with this component.
			camSmoothTarget = GameObject.FindGameObjectWithTag( "CamTarget" ).GetComponent<SmoothFollow>();
		}
	}

	void Update()
	{
		if( carController != null && !isNitroCam && !isOccluding )
		{
			float progress = Mathf.Clamp01( carController.speed / carController.maxspeed );

			if( progress < 0.1f )
			{
				distance = distanceOnStand;
				height = heightOnStand;
			}
			else
			{
				// Example: originDistance 10, stand 5.5 and progress 0.5 give 5.5 + 4.5 × 0.5 =
				// 7.75. Because of the absolute value, distance grows from the stand value even
				// when the configured value is smaller.
				distance = distanceOnStand + Mathf.Abs( originDistance - distanceOnStand ) * progress;
				height = heightOnStand + Mathf.Abs( originHeight - heightOnStand ) * progress;
			}
		}
	}
	
	void LateUpdate()
	{
		if( target )
		{
			var wantedRotationAngle = target.eulerAngles.y;
			var wantedHeight = target.position.y + height;

			var currentRotationAngle = trans.eulerAngles.y;
			var currentHeight = trans.position.y;

			currentRotationAngle = Mathf.LerpAngle( currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime );
			currentHeight = Mathf.Lerp( currentHeight, wantedHeight, heightDamping * Time.deltaTime );

			var currentRotation = Quaternion.Euler( 0, currentRotationAngle, 0 );

			// Changes to distance from speed, nitro or occlusion reach the camera gradually, at a
			// rate set by distanceDamping.
			currentDistance = Mathf.Lerp( currentDistance, distance, distanceDamping * Time.deltaTime );

			trans.position = target.position;
			trans.position -= currentRotation * Vector3.forward * currentDistance;
			trans.position = new Vector3( trans.position.x, currentHeight, trans.position.z );
			trans.LookAt( target.position + new Vector3( 0, lookPosY, 0 ) );

			if( CompareTag( "MainCamera" ) ) {
				occludeRay();
			} 
		}
	}

	public void SwitchToNitroCam() {
		distance = distanceOnNitro;
		height = heightOnNitro;
		heightDamping = originHeightDamping / 2;
		isNitroCam = true;
	}

	public void SwitchToNormalCam() {
		distance = originDistance;
		height = originHeight;
		heightDamping = originHeightDamping;
		isNitroCam = false;
	}
	
	private void occludeRay() {
		RaycastHit hit = new RaycastHit();
		Vector3 carSpot = target.position + new Vector3( 0f, 1.5f, 0f );
		// The probe runs from 1.5 above the target to 4.5 behind it along the target's forward,
		// not to the camera's actual position.
		Vector3 camSpot = carSpot - target.forward * 4.5f;
		//	casting line between camera and car
		if (Physics.Linecast(carSpot, camSpot, out hit, CamOcclusion)) {
			//	Line of sight check
			float tempDist = Vector3.Distance(carSpot, hit.point);
			// For example, a hit 2 away gives distance 2. This holds every frame while
			// blocked and stays within 1..originDistance.
			distance = tempDist;
			distance = Mathf.Clamp(distance, 1, originDistance);
			isOccluding = true;
			camSmoothTarget.distance = distance;
			camSmoothTarget.isOccluding = true;
		}
		else {
			//	If line of sight is restored
			if( !isNitroCam ) {
				// Nitro keeps its own distance here; otherwise the next Update may replace this
				// value with the speed-based one.
				distance = originDistance;
				camSmoothTarget.distance = distance;
			}
			isOccluding = false;
			camSmoothTarget.isOccluding = false;
		}
	}
}
