/*
 * Turns trigger contacts into lock and unlock events for a target, deciding who counts as a target
 * by whether the root is player or AI driven, whether bots run without a network manager, and
 * whether the mode is solo deathmatch. Listeners subscribe through OnLockedTargetEvent.
 */
using UnityEngine;
using System;

public class RadarDetect : MonoBehaviour {

	public delegate void OnLockTargetDelegate(bool isLock, Transform targetObj);
	OnLockTargetDelegate atk;
	private bool isAIControl;
	private bool isBotOffline;
	private bool isSoloMode;
	private byte teamBot;
	private void Awake() {
		// Bots are offline when no bot network manager exists.
		isBotOffline = (BotUnetManager.Instance == null);
		isSoloMode = (MainGameObserver.gameMode == GameMode.SoloDeathMatch);
    }

	void Start()
	{
		// The AI check is made on the root object, so a radar anywhere in a vehicle's hierarchy
		// finds it.
		if (transform.root.GetComponent<AIController> () != null) {
			isAIControl = true;
			teamBot = transform.root.GetComponent<AIController> ().team;
		} else {
			isAIControl = false;
		}
	}
	public event OnLockTargetDelegate OnLockedTargetEvent
	{
		// Compare-and-swap retry: the combined delegate is stored only if no other thread changed
		// the field meanwhile, otherwise it reads again.
		add {
			OnLockTargetDelegate _atk;
			do
			{
				_atk = atk;
			}
			while ((object)System.Threading.Interlocked.CompareExchange(ref this.atk, (OnLockTargetDelegate)Delegate.Combine(_atk, value), _atk) != (object)_atk);
		}
		remove {
			OnLockTargetDelegate _atk;
			do
			{
				_atk = atk;
			}
			while ((object)System.Threading.Interlocked.CompareExchange(ref this.atk, (OnLockTargetDelegate)Delegate.Remove(_atk, value), _atk) != (object)_atk);
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if (atk != null) {
			if (!isAIControl) {
				
				if (col.transform.root.CompareTag ("Enemy") || col.transform.root.CompareTag ("Ally")) {
					atk (true, col.transform.root);
				}
			} else {
				if (isBotOffline) {
					// Offline bots lock anything not tagged Enemy, their own side.
					if (!col.transform.root.CompareTag ("Enemy")) {
						atk (true, col.transform.root);
					}
				} else {
					if (isSoloMode) {
						atk (true, col.transform.root);
					} else {
						// In team modes, online bots lock only players or bots of another team.
						if (col.transform.root.GetComponent<PlayerControllerNetwork> () != null) {
							if (col.transform.root.GetComponent<PlayerControllerNetwork> ().team != teamBot) {
								atk (true, col.transform.root);
							}
						} else if (col.transform.root.GetComponent<AIController> () != null) {
							if (col.transform.root.GetComponent<AIController> ().team != teamBot) {
								atk (true, col.transform.root);
							}
						}
					}
				}
			}
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (atk != null) {

			if (!isAIControl) {
				if (col.transform.root.CompareTag ("Enemy") || col.transform.root.CompareTag ("Ally")) {
					atk (false, col.transform.root);
				}
			} else {
				if (isBotOffline) {
					if (!col.transform.root.CompareTag ("Enemy")) {
						atk (false, col.transform.root);
					}
				} else {
					// Unlock is not filtered by team, so leaving the zone always reports to
					// listeners.
					atk (false, col.transform.root);
				}
			}
		}
	}
}
