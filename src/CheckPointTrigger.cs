/*
 * Raises static events carrying this object's TriggerName when the player starts or stops touching
 * it. Trigger contacts and solid collisions raise the same pair of events, so listeners get one
 * name whichever collider type is used.
 */
using UnityEngine;

public class CheckPointTrigger : MonoBehaviour 
{
	public static System.Action<string> PlayerEnteredTrigger;
	public static System.Action<string> PlayerExitTrigger;
	
	public string TriggerName = "TriggerAccelerate";
	
	void OnTriggerEnter(Collider other)
	{
		// The tag is checked on the touching object's parent, so the player's colliders sit on
		// children of the tagged object; the null check skips the call when nothing is subscribed.
		if (other.transform.parent.CompareTag ("Player") && PlayerEnteredTrigger != null)
		{
			PlayerEnteredTrigger(TriggerName);
		}
	}

	void OnCollisionEnter(Collision other)
	{
		if (other.transform.parent.CompareTag ("Player") && PlayerEnteredTrigger != null)
		{
			PlayerEnteredTrigger(TriggerName);
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.transform.parent.CompareTag ("Player") && PlayerExitTrigger != null)
		{
			PlayerExitTrigger(TriggerName);
		}
	}

	void OnCollisionExit(Collision other)
	{
		if (other.transform.parent.CompareTag ("Player") && PlayerExitTrigger != null)
		{
			PlayerExitTrigger(TriggerName);
		}
	}
}
