/*
 * Kills any vehicle that enters the trigger: offline cars have their HP set to zero, and a
 * networked car's local owner resets its damage total and asks the server for 9000 damage.
 */
using UnityEngine;

public class RestrictArea : MonoBehaviour {

	void OnTriggerEnter(Collider col)
	{
		if (col.transform.root.GetComponent<BaseController> () != null) {
			if (col.transform.root.CompareTag ("Enemy")) {
				col.transform.root.GetComponent<AIController>().CurrentHP = 0;
			} else {
				col.transform.root.GetComponent<PlayerController>().CurrentHP = 0;
			}
		} else if (col.transform.root.GetComponent<PlayerControllerNetwork> () != null) {
			PlayerControllerNetwork pc = col.transform.root.GetComponent<PlayerControllerNetwork>();
			// Only the owning client's copy sends the command, and only while the car is alive, so
			// one death produces one request.
			if (pc.isLocalPlayer && !pc.carProps.IsDie) {
                pc.TotalDamage = 0;

                pc.CallCmdSendDamage(9000, pc.unetId);
            }
		}
	}
}
