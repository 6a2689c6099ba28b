/*
 * Runs server-side flame traps, one per child of trapContents, and mirrors their state to clients
 * through two sync lists. Firing TrapTrigger with a child index waits a delay, then starts a
 * per-frame four-way raycast scan for that trap. A Player, Enemy or CarCollider hit stops the scan
 * and runs FlameTrap, which sets the trap's active flag and direction for a fixed time. Clients
 * react through sync list callbacks by showing or hiding the child and turning it toward the
 * stored direction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class TrapCoroutine
{
	public int index;
	public Coroutine coroutine;
}

public class ColosseumTrapHandler : NetworkBehaviour
{
	public static System.Action<int> TrapTrigger;
	public GameObject trapContents;
	public float TrapRange = 24;
	private List<GameObject> listTraps;
	private RaycastHit HitInfo;
	public LayerMask TrapDetectLayer;
	public SyncListBool listSyncTrapActive = new SyncListBool();
	public SyncListInt listSyncTrapDirection = new SyncListInt();
	private Vector3[] DIRECTIONS = new Vector3[] {Vector3.forward, Vector3.right, Vector3.back, Vector3.left};

	/// <summary>
	/// Scan coroutine handles tagged with their trap index, so a hit can stop the scan of its own
	/// trap.
	/// </summary>
	private List<TrapCoroutine> Coroutine_FlameTraps = new List<TrapCoroutine>();
	public override void OnStartServer ()
	{
		base.OnStartServer ();

		MainGameObserver.Instance.OnTimeCountdownEvent += HandleOnTimeCountdownEvent;

		for (int i = 0; i < trapContents.transform.childCount; i ++) {
			listSyncTrapActive.Add (false);
			listSyncTrapDirection.Add (0);
		}

		// Marks every entry as changed so clients receive the full initial state.
		for (int i = 0; i < listSyncTrapActive.Count; i++) {
			listSyncTrapActive.Dirty (i);
			listSyncTrapDirection.Dirty (i);
		}


		if (trapContents != null) {
			listTraps = new List<GameObject> ();
			for (int i = 0; i < trapContents.transform.childCount; i ++) {
				listTraps.Add (trapContents.transform.GetChild (i).gameObject);
			}
		}

		// Removing before adding keeps a single subscription of this instance on the static event,
		// even if server start runs more than once.
		TrapTrigger -= OnTrapTriggered;
		TrapTrigger += OnTrapTriggered;
	}

	void OnDestroy ()
	{
		TrapTrigger -= OnTrapTriggered;
	}

	void OnTrapTriggered (int i)
	{
		StartCoroutine (TrapActivateCoroutine (i));
	}

	private IEnumerator TrapActivateCoroutine (int i)
	{
		yield return new WaitForSeconds(GameLogic.TimeDelayActiveFlameTrap);

		TrapCoroutine trap = new TrapCoroutine ();

		trap.index = i;

		// Newest entry first, so a lookup by index finds the live scan before older ones.
		Coroutine_FlameTraps.Insert (0, trap);

		trap.coroutine = StartCoroutine (ActivatingFlameTrap (listTraps [i], i));
	}

	public override void OnStartClient ()
	{
		base.OnStartClient ();

		if (trapContents != null) {
			listTraps = new List<GameObject> ();
			for (int i = 0; i < trapContents.transform.childCount; i ++) {
				listTraps.Add (trapContents.transform.GetChild (i).gameObject);
			}
		}

		listSyncTrapActive.Callback = OnTriggerTrapChanged;
		listSyncTrapDirection.Callback = OnDirectionChanged;
	}

	void HandleOnTimeCountdownEvent (int timeRemaining)
	{
		int timeElapsed = GameLogic.GameTime - timeRemaining;
		if (timeElapsed > GameLogic.TimeStartFlameTrap) {
		}
	}

	void OnDirectionChanged(SyncList<int>.Operation op, int index){
		// The stored value indexes DIRECTIONS. For example, 1 picks Vector3.right, so the trap
		// looks at a point one unit along +X from itself.
		Vector3 direction = DIRECTIONS [listSyncTrapDirection [index]];
		listTraps [index].transform.LookAt (listTraps [index].transform.position + direction);
	}

	void OnTriggerTrapChanged(SyncList<bool>.Operation op, int index){
		listTraps [index].SetActive (listSyncTrapActive [index]);
	}

	/// <summary>
	/// Scans once per frame until TimeActiveFlameTrap seconds of frame time have passed. If nothing
	/// was hit in that time, it clears the active flag.
	/// </summary>
	IEnumerator ActivatingFlameTrap(GameObject trapObj, int index){

		float t = 0;
		// Lets the caller store this coroutine's handle before the first scan can stop it.
		yield return null;
		while (t < GameLogic.TimeActiveFlameTrap) {
			t += Time.deltaTime;
			CheckTrigger (trapObj, index);
			yield return null;
		}

		listSyncTrapActive [index] = false;
	}

	void CheckTrigger(GameObject trapObj, int index){
		for (int i = 0; i < DIRECTIONS.Length; i++) {
			if (Raycast (trapObj, DIRECTIONS [i])) {
				if (HitInfo.transform.CompareTag ("Player") || HitInfo.transform.CompareTag ("Enemy") || HitInfo.transform.CompareTag ("CarCollider")) {
					// The scan is stopped, but this call still checks the remaining directions, so
					// hits in two directions in the same frame start two FlameTrap runs.
					StopTrapCoroutine (index);
					StartCoroutine (FlameTrap (trapObj, i, index));
				}
			}
		}
	}

	IEnumerator FlameTrap(GameObject trapObj, int direction, int index){
		
		listSyncTrapActive [index] = true;
		listSyncTrapDirection [index] = direction;

		yield return new WaitForSeconds (GameLogic.TimeTriggerFlameTrap);

		listSyncTrapActive [index] = false;
	}

	bool Raycast(GameObject origin, Vector3 direction){
		
		Debug.DrawRay (origin.transform.position, direction * TrapRange, Color.black);

		// Writes the shared HitInfo field, which CheckTrigger reads right after a true result.
		// Hits are limited to TrapRange units and the TrapDetectLayer mask.
		return Physics.Raycast (origin.transform.position, direction, out HitInfo, TrapRange, (int)TrapDetectLayer);
	}

	void StopTrapCoroutine(int index){
		for (int i = 0; i < Coroutine_FlameTraps.Count; ++ i) {
			if (Coroutine_FlameTraps [i].index == index) {
				StopCoroutine (Coroutine_FlameTraps [i].coroutine);
				Coroutine_FlameTraps.RemoveAt (i);
				break;
			}
		}
	}
}
