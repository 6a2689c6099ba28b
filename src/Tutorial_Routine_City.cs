/*
 * Runs a scripted city driving tutorial as a chain of coroutines, Step1 to Step21, that show
 * localized hints, highlight controls and freeze or release the car through the static
 * RCCCarControllerV2.isStop and MainUI.Instance.autoMove. NPC dialog pages come first; once the
 * last page is dismissed, the coroutine named "Step" + StartingStep is started. Timed steps start
 * the next step after their wait. Steps 4, 7, 11, 14, 17 and 20 end without starting another step,
 * so the flow resumes only from checkpoint triggers, enemy death events or the player's HP update
 * event. While a checkpoint is active, Update keeps its flag icon on screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using Facebook.Unity;

public class Tutorial_Routine_City : MonoBehaviour {

	public CustomTutorialUI_City UITutorial;


	/// <summary>
	/// Durations are seconds passed to WaitForSeconds. Steps 6 and 16 wait their duration twice,
	/// while steps 9 and 21 split theirs into two halves.
	/// </summary>
	[Header("Steps")]
	public float duration_step1 = 4f;

	//Move Press Up
	public string keyID_1 = "tutorial_Welcome";
	public float duration_step2 = 2f;

	//Move Press Down
	public string keyID_2 = "tutorial_Accelerate";
	public float duration_step3 = 2f;

	//Move To CheckPoint #1
	public string keyID_3 = "tutorial_Brake";
	public string keyID_4 = "tutorial_DriveToCheckPoint";
	/// <summary>
	/// With no initializer this is 0 unless set in the inspector. Step4 then finishes on the next
	/// frame, and Step5 arrives only through the CheckPoint1 trigger.
	/// </summary>
	public float duration_step4;

	//CheckPoint #1 Arrived
	public string keyID_5 = "tutorial_Done";
	public float duration_step5 = 4f;

	//Move Steer
	public string keyID_6 = "tutorial_Steering";
	public float duration_step6 = 2f;

	//Move To CheckPoint #2
	public string keyID_7 = "tutorial_DriveToCheckPoint";
	public float duration_step7 = 2f;

	//CheckPoint #2 Arrived
	public string keyID_8 = "tutorial_Good";
	public float duration_step8 = 2f;

	//Choose Projectile 1
	public string keyID_9 = "tutorial_ProjectileSlot";
	public float duration_step9 = 2f;

	//Choose Mine
	public string keyID_10 = "tutorial_MineSlot";
	public float duration_step10 = 2f;

	//Move To CheckPoint #3
	public string keyID_11 = "tutorial_TakeTheHomingMissile";
	public float duration_step11;

	//CheckPoint #3 Arrived
	public string keyID_12 = "tutorial_Completed";
	public float duration_step12 = 3f;

	//Enemy Arrived
	public string keyID_13 = "tutorial_AimEnemy";
	public float duration_step13 = 3f;

	//Fire At Enemy
	public string keyID_14 = "tutorial_DestroyEnemy";
	public float duration_step14;

	//Enemy Died
	public string keyID_15 = "tutorial_Completed";
	public float duration_step15 = 2f;

	//Support Skills
	public string keyID_16 = "tutorial_SupportSkill";
	public float duration_step16 = 2f;

	//Collect Reward to Repair
	public string keyID_17 = "tutorial_Repair";
	public float duration_step17;

	//Player HP Changed
	public string keyID_18 = "tutorial_Completed";
	public float duration_step18 = 2f;

	//Choose Special Skill
	public string keyID_19 = "tutorial_SpecialSkill";
	public float duration_step19 = 2f;

	//Spawn Enemy
	public string keyID_20 = "tutorial_DestroyThatEnemy";
	public float duration_step20;

	//Enemy Died
	public string keyID_21 = "tutorial_Completed";
	public float duration_step21 = 2f;

	/// <summary>
	/// Pages shown in order before the first step. Start reads index 0, so an empty array throws
	/// IndexOutOfRangeException.
	/// </summary>
	public string[] NPCDialogKeyID;

	/// <summary>
	/// Filled lazily by MoveToPos. Steps 16 and 17 dereference it directly, so they rely on an
	/// earlier MoveToPos call, as made in Step11 or Step14.
	/// </summary>
	GameObject player;
	NPCChatBox NPCDialog;
	/// <summary>
	/// Index of the next dialog page to show. SetNPCDialog advances it and OnNextText compares it
	/// against the array length.
	/// </summary>
	int NPC_Chat_Index;

	/// <summary>
	/// White at alpha 96/255. It is the dimmed tint for controls that are shown but not currently
	/// highlighted (highlighted ones are set to Color.white).
	/// </summary>
	Color NormalColor = new Color(1,1,1,0.3764706f);

	Camera camTarget;
	/// <summary>
	/// Stays null until Step4, so Update does nothing during the intro steps. Steps 7 and 11
	/// repoint it, together with posTarget, to the next flag and checkpoint.
	/// </summary>
	RectTransform statusIcon;
	Transform posTarget;

	/// <summary>
	/// Must match an existing StepN coroutine, because OnNextText starts the step by building its
	/// name as a string.
	/// </summary>
	public int StartingStep = 1;

	/// <summary>
	/// Split evenly by ChangeText: half for fading out, half for fading back in.
	/// </summary>
	float fadeTime = 1f;

	/// <summary>
	/// Listeners are removed before being added so a handler is never subscribed twice to the
	/// static events.
	/// </summary>
	void Start(){

		camTarget = Camera.main;

		GameObject dialog = Instantiate (UITutorial.NPCDialog) as GameObject;
		NPCDialog = dialog.GetComponent<NPCChatBox> ();
		// SetParent keeps world position by default, so local position and scale are reset
		// afterwards to centre the dialog unscaled under its new parent.
		NPCDialog.transform.SetParent (UITutorial.RaycastBlocker.transform.parent);
		NPCDialog.transform.localPosition = Vector3.zero;
		NPCDialog.transform.localScale = Vector3.one;
		NPCDialog.Resize ();

		RemoveListeners ();
		AddListeners ();

		// Active blocker stops touches reaching the game while the intro plays; the driving steps
		// switch it off.
		UITutorial.RaycastBlocker.SetActive (true);
		UITutorial.CheckPoint1.SetActive (false);
		UITutorial.Flag1.SetActive (false);
		UITutorial.Fader.SetActive (false);
		UITutorial.ControllerGroup.alpha = 0;
		SetNPCDialog ();
	}

	void OnDestroy(){
		RemoveListeners ();
	}

	/// <summary>
	/// Projects a point 5 units above the current checkpoint into the viewport and places the flag
	/// icon there, keeping it inside the screen margins.
	/// </summary>
	void Update(){

		if (camTarget != null && statusIcon != null)
		{
			Vector3 target = camTarget.transform.InverseTransformPoint (posTarget.localPosition + (Vector3.up * 5f));
			// Forcing camera-space depth to at least 1 keeps a target behind the camera projecting
			// toward its side instead of mirrored; e.g. z = -10 becomes 1.
			target.z = Mathf.Max (target.z, 1f);			
			Vector3 screenpos = camTarget.WorldToViewportPoint(camTarget.transform.TransformPoint(target));
			// Keeps a 3% margin on every edge, so viewport (1.4, -0.2) becomes (0.97, 0.03).
			Vector2 screenpos2 = new Vector2 (Mathf.Clamp (screenpos.x, 0.03f, 0.97f), Mathf.Clamp (screenpos.y, 0.03f, 0.97f));


			// Pushes the icon out of blocked zones near the bottom corners and bottom edge. For
			// example, (0.95, 0.2) is raised to (0.95, 0.4), and (0.8, 0.05) is moved to (0.7,
			// 0.05). Only the first matching case applies.
			if (screenpos2.y <= 0.4f && screenpos2.x > 0.9f) {
				screenpos2 = new Vector3 (screenpos2.x, 0.4f, 0f);
			} else if (screenpos2.y <= 0.1f && screenpos2.x >= 0.7f) {
				screenpos2 = new Vector3 (0.7f, screenpos2.y, 0f);
			} else if (screenpos2.y <= 0.1f && screenpos2.x <= 0.3f) {
				screenpos2 = new Vector3 (0.3f, screenpos2.y, 0f);
			} else if (screenpos2.y <= 0.4f && screenpos2.x <= 0.1f) {
				screenpos2 = new Vector3 (screenpos2.x, 0.4f, 0f);
			}

			// Uses the unclamped position to decide visibility. On screen the icon snaps into
			// place; off screen it eases 5% per frame toward the clamped edge point.
			if (screenpos.x > 0f && screenpos.x < 1f && screenpos.y > 0f && screenpos.y < 1f)
			{
				// Anchored coordinates are relative to screen centre. On 1920x1080, viewport
				// (0.97, 0.4) gives (902.4, -108).
				statusIcon.anchoredPosition = new Vector2 (screenpos2.x * Screen.width - (Screen.width / 2), screenpos2.y * Screen.height - (Screen.height / 2));
			}else {
				statusIcon.anchoredPosition = Vector2.Lerp(statusIcon.anchoredPosition, new Vector2 (screenpos2.x * Screen.width - (Screen.width / 2), screenpos2.y * Screen.height - (Screen.height / 2)),0.05f);


			}

		}
	}

	/// <summary>
	/// Raised by the chat box when a page is dismissed. After the last page it hides the dialog and
	/// starts the configured step.
	/// </summary>
	void OnNextText(){
		if (NPC_Chat_Index < NPCDialogKeyID.Length) {
			NPCDialog.Chat_Content.text = string.Empty;
			SetNPCDialog ();
		} else {
			StartCoroutine ("Step" + StartingStep);
			NPCDialog.gameObject.SetActive(false);
		}
	}

	#region Steps
	/// <summary>
	/// Shows the welcome text directly without a fade, freezes the car and hides the selector.
	/// </summary>
	IEnumerator Step1(){
		UITutorial.TextTrainingObject.SetActive(true);
		UITutorial.TextTraining.text = SGLocalizationManager.GetString (keyID_1);;
		UITutorial.ButtonSelector.SetActive (false);
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;

		yield return new WaitForSeconds (duration_step1);

		StartCoroutine (Step2());
	}

	IEnumerator Step2(){

		ChangeText (keyID_2);
		ShowUIByStep (2);
		// Each teaching step follows the same pattern: ShowUIByStep dims earlier controls, then
		// the one being taught is tinted white and given the selector. The next ShowUIByStep dims
		// it again.
		UITutorial.SetSelector (UITutorial.UIObjects [UITutorial.MOVE_FORWARD]);
		UITutorial.UIObjects [UITutorial.MOVE_FORWARD].GetComponent<Image> ().color = Color.white;


		yield return new WaitForSeconds (duration_step2);

		UITutorial.Fader.SetActive (false);
		UITutorial.UIObjects [UITutorial.MOVE_FORWARD].GetComponent<Image> ().color = NormalColor;

		StartCoroutine (Step3());
	}

	IEnumerator Step3(){
		ChangeText (keyID_3);
		ShowUIByStep (3);
		UITutorial.SetSelector (UITutorial.UIObjects [UITutorial.MOVE_BACKWARD]);
		UITutorial.UIObjects [UITutorial.MOVE_BACKWARD].GetComponent<Image> ().color = Color.white;

		yield return new WaitForSeconds (duration_step3);

		UITutorial.Fader.SetActive (false);
		StartCoroutine (Step4());
	}

	/// <summary>
	/// Releases the car and reveals checkpoint 1 with its flag, then ends. Step5 starts only when
	/// PlayerEnterCheckPoint receives "CheckPoint1".
	/// </summary>
	IEnumerator Step4(){

		ChangeText (keyID_4);
		ShowUIByStep (4);
		UITutorial.ButtonSelector.SetActive (false);
		UITutorial.UIObjects [UITutorial.MOVE_BACKWARD].SetActive (false);
		UITutorial.SetSelector (UITutorial.UIObjects [UITutorial.MOVE_FORWARD]);
		UITutorial.Fader.SetActive (false);
		UITutorial.CheckPoint1.SetActive (true);
		UITutorial.Flag1.SetActive (true);

		// Both fields must be set together, because Update uses posTarget whenever statusIcon is
		// non-null.
		posTarget = UITutorial.CheckPoint1.transform;
		statusIcon = UITutorial.Flag1.GetComponent<RectTransform> ();
		UITutorial.RaycastBlocker.SetActive (false);
		RCCCarControllerV2.isStop = false;
		MainUI.Instance.autoMove = false;
		yield return new WaitForSeconds (duration_step4);
	}

	/// <summary>
	/// Freezes the car again and hides checkpoint 1 once it is reached.
	/// </summary>
	IEnumerator Step5(){
		ChangeText (keyID_5);
		ShowUIByStep (5);
		UITutorial.UIObjects [UITutorial.MOVE_BACKWARD].SetActive (true);
		UITutorial.ButtonSelector.SetActive (false);
		UITutorial.CheckPoint1.SetActive (false);
		UITutorial.Flag1.SetActive (false);
		UITutorial.RaycastBlocker.SetActive (false);
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;

		yield return new WaitForSeconds (duration_step5);

		StartCoroutine (Step6());
	}

	/// <summary>
	/// Highlights left, then right, each for the full duration_step6, so the default is 4 seconds
	/// in total.
	/// </summary>
	IEnumerator Step6(){

		ShowUIByStep (6);
		ChangeText (keyID_6);
		UITutorial.UIObjects [UITutorial.MOVE_LEFT].GetComponent<Image> ().color = Color.white;
		UITutorial.SetSelector (UITutorial.UIObjects [UITutorial.MOVE_LEFT]);

		yield return new WaitForSeconds (duration_step6);

		UITutorial.SetSelector (UITutorial.UIObjects [UITutorial.MOVE_RIGHT]);
		UITutorial.UIObjects [UITutorial.MOVE_RIGHT].GetComponent<Image> ().color = Color.white;
		yield return new WaitForSeconds (duration_step6);
		UITutorial.Fader.SetActive (false);

		StartCoroutine (Step7());
	}

	/// <summary>
	/// Hands control back for the drive to checkpoint 2. Step8 follows from the "CheckPoint2"
	/// trigger.
	/// </summary>
	IEnumerator Step7(){

		ChangeText (keyID_7);
		ShowUIByStep (7);
		UITutorial.ButtonSelector.SetActive (false);
		UITutorial.CheckPoint2.SetActive (true);
		UITutorial.Flag2.SetActive (true);
		posTarget = UITutorial.CheckPoint2.transform;
		statusIcon = UITutorial.Flag2.GetComponent<RectTransform> ();
		UITutorial.RaycastBlocker.SetActive (false);
		RCCCarControllerV2.isStop = false;
		MainUI.Instance.autoMove = false;
		yield return new WaitForSeconds (duration_step7);
	}

	IEnumerator Step8(){
		ChangeText (keyID_8);
		ShowUIByStep (8);
		UITutorial.CheckPoint2.SetActive (false);
		UITutorial.Flag2.SetActive (false);
		UITutorial.RaycastBlocker.SetActive (true);
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;


		yield return new WaitForSeconds (duration_step8);

		StartCoroutine (Step9());
	}


	/// <summary>
	/// Halving the duration gives each of the two item slots equal highlight time; the default 2
	/// seconds gives 1 second each.
	/// </summary>
	IEnumerator Step9(){
		ChangeText (keyID_9);
		ShowUIByStep (9);
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;

		UITutorial.SetSelector (UITutorial.UIObjects [UITutorial.SLOT_ITEM_1]);
		UITutorial.UIObjects [UITutorial.SLOT_ITEM_1].GetComponent<Image> ().color = Color.white;

		yield return new WaitForSeconds (duration_step9/2);

		UITutorial.SetSelector (UITutorial.UIObjects [UITutorial.SLOT_ITEM_2]);
		UITutorial.UIObjects [UITutorial.SLOT_ITEM_2].GetComponent<Image> ().color = Color.white;


		yield return new WaitForSeconds (duration_step9/2);
		UITutorial.Fader.SetActive (false);

		StartCoroutine(Step10());
	}

	IEnumerator Step10(){
		ChangeText (keyID_10);
		ShowUIByStep (10);
		UITutorial.SetSelector (UITutorial.UIObjects [UITutorial.SLOT_ITEM_3]);
		UITutorial.UIObjects [UITutorial.SLOT_ITEM_3].GetComponent<Image> ().color = Color.white;
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;
		yield return new WaitForSeconds (duration_step10);

		UITutorial.Fader.SetActive (false);

		StartCoroutine (Step11());
	}

	/// <summary>
	/// Teleports the player to SpawnPoint_CheckPoint2 before releasing the car toward checkpoint 3.
	/// Step12 follows from the "CheckPoint3" trigger.
	/// </summary>
	IEnumerator Step11(){

		ChangeText (keyID_11);
		ShowUIByStep (11);
		UITutorial.ButtonSelector.SetActive (false);
		UITutorial.CheckPoint3.SetActive (true);
		UITutorial.Flag3.SetActive (true);
		posTarget = UITutorial.CheckPoint3.transform;
		statusIcon = UITutorial.Flag3.GetComponent<RectTransform> ();
		UITutorial.RaycastBlocker.SetActive (false);
		MoveToPos (UITutorial.SpawnPoint_CheckPoint2);
		RCCCarControllerV2.isStop = false;
		MainUI.Instance.autoMove = false;
		yield return new WaitForSeconds (duration_step11);

	}

	IEnumerator Step12(){
		ChangeText (keyID_12);
		ShowUIByStep (12);
		UITutorial.CheckPoint3.SetActive (false);
		UITutorial.Flag3.SetActive (false);
		UITutorial.RaycastBlocker.SetActive (true);
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;
		yield return new WaitForSeconds (duration_step12);

		StartCoroutine (Step13());
	}

	IEnumerator Step13(){
		ChangeText (keyID_13);
		ShowUIByStep (13);
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;
		yield return new WaitForSeconds (duration_step13);

		StartCoroutine (Step14());
	}

	/// <summary>
	/// Teleports the player and spawns Enemy1 while the car is still frozen; the car is released
	/// only after duration_step14. Step15 starts from OnEnemy1Die.
	/// </summary>
	IEnumerator Step14(){

		ChangeText (keyID_14);
		ShowUIByStep (14);
		UITutorial.RaycastBlocker.SetActive (false);
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;
		MoveToPos(UITutorial.SpawnPoint_CheckPoint3);
		SpawnEnemy(1);
		yield return new WaitForSeconds (duration_step14);
		RCCCarControllerV2.isStop = false;
	}

	IEnumerator Step15(){
		ChangeText (keyID_15);
		ShowUIByStep (15);
		UITutorial.RaycastBlocker.SetActive (true);
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;

		yield return new WaitForSeconds (duration_step15);
		StartCoroutine(Step16());
	}


	/// <summary>
	/// After the first wait it moves the selector to the support slot and gives the player the
	/// support skill with ID 2. After the second wait the support panel is hidden.
	/// </summary>
	IEnumerator Step16(){
		ChangeText (keyID_16);
		UITutorial.SupportSkills.SetActive (true);
		ShowUIByStep (16);
		UITutorial.UIObjects [UITutorial.SLOT_SUPPORT].GetComponent<Image> ().color = Color.white;
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;

		yield return new WaitForSeconds (duration_step16);
		UITutorial.SetSelector (UITutorial.UIObjects [UITutorial.SLOT_SUPPORT]);
		player.GetComponent<PlayerController> ().carProps.skillManager.SetSupportSkillByID (2, player);

		yield return new WaitForSeconds (duration_step16);
		UITutorial.SupportSkills.SetActive (false);
		StartCoroutine (Step17());
	}

	/// <summary>
	/// Subscribes to the player's HP update. The first HP change of any amount starts Step18
	/// through OnPlayerRepair.
	/// </summary>
	IEnumerator Step17(){
		ChangeText (keyID_17);
		ShowUIByStep (17);
		UITutorial.Fader.SetActive (false);
		UITutorial.RaycastBlocker.SetActive (false);
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;
		player.GetComponent<PlayerController> ().carEvent.OnUpdateHPEvent += OnPlayerRepair;

		yield return new WaitForSeconds (duration_step17);
	}

	IEnumerator Step18(){
		ChangeText (keyID_18);
		ShowUIByStep (18);
		UITutorial.ButtonSelector.SetActive (false);
		UITutorial.RaycastBlocker.SetActive (true);
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;

		yield return new WaitForSeconds (duration_step18);
		StartCoroutine (Step19());
	}

	/// <summary>
	/// Teleports back to SpawnPoint_CheckPoint3 and highlights the special skill slot.
	/// </summary>
	IEnumerator Step19(){
		ChangeText (keyID_19);
		ShowUIByStep (19);
		UITutorial.SetSelector (UITutorial.UIObjects [UITutorial.SLOT_SPECIAL]);
		UITutorial.UIObjects [UITutorial.SLOT_SPECIAL].GetComponent<Image> ().color = Color.white;
		MoveToPos (UITutorial.SpawnPoint_CheckPoint3);
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;
		yield return new WaitForSeconds (duration_step19);
		UITutorial.Fader.SetActive (false);
		StartCoroutine (Step20());
	}

	/// <summary>
	/// Releases the car and spawns Enemy2. Step21 starts from OnEnemy2Die.
	/// </summary>
	IEnumerator Step20(){

		ChangeText (keyID_20);
		ShowUIByStep (20);
		UITutorial.ButtonSelector.SetActive (false);
		UITutorial.RaycastBlocker.SetActive (false);
		RCCCarControllerV2.isStop = false;
		MainUI.Instance.autoMove = false;
		SpawnEnemy(2);
		yield return new WaitForSeconds (duration_step20);
	}

	/// <summary>
	/// Final step: records tutorial step 1 on the server, logs the completion event if the Facebook
	/// SDK is initialized, fades out, resets car selection and the tutorial flag, and loads the
	/// garage scene.
	/// </summary>
	IEnumerator Step21(){
		ChangeText (keyID_21);
		ShowUIByStep (21);
		UITutorial.RaycastBlocker.SetActive (true);
		RCCCarControllerV2.isStop = true;
		MainUI.Instance.autoMove = false;
		// The request is asynchronous and nothing waits for it, so the garage scene loads whether
		// or not the save has completed.
		SaveStepTutorial (1);

		// Facebook event
		if (FB.IsInitialized) {
			FB.LogAppEvent (
				"fb_mobile_tutorial_completion_city", 1f, null
			);
		}
		yield return new WaitForSeconds (duration_step21/2);

		UITutorial.anim.SetTrigger ("Fade");

		yield return new WaitForSeconds (duration_step21/2);
		RCCCarControllerV2.isStop = false;
		CarListComp.selectedIdxCar = 0;
		SpawnManager.Instance.isTutorial = false;
		SGSceneManager.LoadLevel ("scene_garage");
	}
	#endregion

	#region Helpers
	/// <summary>
	/// Shows the current page, then advances the index. With 3 keys, Start shows page 0, two
	/// dismissals show pages 1 and 2, and the third dismissal finds 3 &lt; 3 false and starts the
	/// step.
	/// </summary>
	public void SetNPCDialog(){
		NPCDialog.SetContent (SGLocalizationManager.GetString (NPCDialogKeyID [NPC_Chat_Index]));
		NPC_Chat_Index++;
	}

	public void SaveStepTutorial(int _step)
	{
		// The callback only logs: it prints the error code once the request completes, and prints
		// the saved step when that code is 0.
		OverloadSFS.Instance.Request<SaveStepTutorialResponse >(new SaveStepTutorialRequest (_step), 
			(res, state, unit) => 
			{
				if (state == RALNEREX.SFS2X.Network.SGSFRequestUnit.State.Completed)
				{
					Debug.Log (res.ErrorCode);
					if( (int)res.ErrorCode == 0){
						Debug.Log("Step tutorial " + res.stepTutorial);
					}
				}
			}, null, 15);
	}

	/// <summary>
	/// Index 2 selects Enemy2 and any other value selects Enemy1. Detaching the enemy from its
	/// parent lets it move freely in the world. The matching death handler is then subscribed and
	/// removes itself when it runs.
	/// </summary>
	public void SpawnEnemy(int index){
		AIController enemy = UITutorial.Enemy1;
		if (index == 2) {
			enemy = UITutorial.Enemy2;
		}
		enemy.transform.parent = null;
		enemy.gameObject.SetActive (true);
		enemy.SetGunID (1);
		SpawnManager.Instance.AddEnemy (enemy);
		if (index == 2) {
			enemy.carEvent.OnDieEvent += OnEnemy2Die;
		} else {
			enemy.carEvent.OnDieEvent += OnEnemy1Die;
		}
	}

	/// <summary>
	/// Finds the player by the "Player" tag on first use, then copies the target's position and
	/// facing direction.
	/// </summary>
	public void MoveToPos(Transform targetPos){
		if (!player) {
			player = GameObject.FindGameObjectWithTag ("Player");
		}
		player.transform.position = targetPos.position;
		player.transform.forward = targetPos.forward;
	}
	#endregion

	private void AddListeners(){
		CheckPointTrigger.PlayerEnteredTrigger += PlayerEnterCheckPoint;
		NPCChatBox.A_NextText += OnNextText;
	}

	private void RemoveListeners(){
		CheckPointTrigger.PlayerEnteredTrigger -= PlayerEnterCheckPoint;
		NPCChatBox.A_NextText -= OnNextText;
	}

	/// <summary>
	/// DOComplete finishes any fade still running, including its text swap, before the new fade-out
	/// and fade-in start. This keeps quick successive calls from leaving the text half faded.
	/// </summary>
	void ChangeText(string keyID){
		UITutorial.TextTraining.DOComplete ();
		UITutorial.TextTraining.DOFade (0, fadeTime/2).SetEase(Ease.Linear).OnComplete(() => {
			UITutorial.TextTraining.text = SGLocalizationManager.GetString (keyID);
			UITutorial.TextTraining.DOFade (1, fadeTime/2).SetEase(Ease.Linear);
		});

	}

	/// <summary>
	/// Unsubscribing first means a repeated death event cannot start Step15 a second time.
	/// </summary>
	public void OnEnemy1Die(){
		UITutorial.Enemy1.carEvent.OnDieEvent -= OnEnemy1Die;
		StartCoroutine (Step15());
	}

	public void OnEnemy2Die(){
		UITutorial.Enemy2.carEvent.OnDieEvent -= OnEnemy2Die;
		StartCoroutine (Step21());
	}

	/// <summary>
	/// The HP values are ignored; any HP update ends the repair step.
	/// </summary>
	public void OnPlayerRepair(short HP, short MaxHP){
		player.GetComponent<PlayerController> ().carEvent.OnUpdateHPEvent -= OnPlayerRepair;
		StartCoroutine (Step18());
	}

	/// <summary>
	/// Rebuilds the control panel from scratch: everything is hidden, then each control introduced
	/// up to this step is re-enabled and, once taught, dimmed. Steps outside 2..21 leave everything
	/// hidden. At step 10, for example, move forward, backward, left and right and item slots 1 to
	/// 3 are shown, but only slot 3 is left undimmed.
	/// </summary>
	public void ShowUIByStep(int step){
		UITutorial.ControllerGroup.alpha = 1;

		UITutorial.SetActiveAll (false);
		if (step < 2 || step > 21)
			return;

		// each step keeps the controls introduced by the steps before it
		if (step >= 19) {
			UITutorial.UIObjects [UITutorial.SLOT_SPECIAL].SetActive (true);
		}
		if (step >= 17) {
			UITutorial.UIObjects [UITutorial.SLOT_SUPPORT].GetComponent<Image> ().color = NormalColor;
		}
		if (step >= 16) {
			UITutorial.UIObjects [UITutorial.SLOT_SUPPORT].SetActive (true);
		}
		if (step >= 11) {
			UITutorial.UIObjects [UITutorial.SLOT_ITEM_3].GetComponent<Image>().color = NormalColor;
		}
		if (step >= 10) {
			UITutorial.UIObjects [UITutorial.SLOT_ITEM_1].GetComponent<Image>().color = NormalColor;
			UITutorial.UIObjects [UITutorial.SLOT_ITEM_2].GetComponent<Image>().color = NormalColor;
			UITutorial.UIObjects [UITutorial.SLOT_ITEM_3].SetActive (true);
		}
		if (step >= 9) {
			UITutorial.UIObjects [UITutorial.SLOT_ITEM_1].SetActive (true);
			UITutorial.UIObjects [UITutorial.SLOT_ITEM_2].SetActive (true);
		}
		if (step >= 7) {
			UITutorial.UIObjects [UITutorial.MOVE_LEFT].GetComponent<Image>().color = NormalColor;
			UITutorial.UIObjects [UITutorial.MOVE_RIGHT].GetComponent<Image>().color = NormalColor;
		}
		if (step >= 6) {
			UITutorial.UIObjects [UITutorial.MOVE_LEFT].SetActive (true);
			UITutorial.UIObjects [UITutorial.MOVE_RIGHT].SetActive (true);
		}
		if (step >= 4) {
			UITutorial.UIObjects [UITutorial.MOVE_BACKWARD].GetComponent<Image>().color = NormalColor;
		}
		if (step >= 3) {
			UITutorial.UIObjects [UITutorial.MOVE_FORWARD].GetComponent<Image>().color = NormalColor;
			UITutorial.UIObjects [UITutorial.MOVE_BACKWARD].SetActive (true);
		}
		// Move forward is shown for every step from 2 to 21.
		UITutorial.UIObjects [UITutorial.MOVE_FORWARD].SetActive (true);
	}

	/// <summary>
	/// Maps checkpoint trigger names to the steps that follow them. Any other name is ignored.
	/// </summary>
	public void PlayerEnterCheckPoint(string triggerName){
		if (triggerName == "CheckPoint1") {
			StartCoroutine (Step5 ());
		}
		if (triggerName == "CheckPoint2") {
			StartCoroutine (Step8 ());
		}
		if (triggerName == "CheckPoint3") {
			StartCoroutine (Step12 ());
		}
	}
}
