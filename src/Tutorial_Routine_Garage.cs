/*
 * Runs a scripted garage tutorial in two tracks: equipping a chip, then learning a skill.
 * CheckStep picks the track from the player's saved tutorial step and level. The shared chat_index
 * walks NPCDialogKeyID: SetNPCDialog shows the entry at chat_index and then advances it, while
 * NextText does extra UI setup when the index reaches certain values. NextText is raised by
 * NPCChatBox.A_NextText and by the button handlers. The Chip_Step and Skill_Step methods toggle
 * faders, raycast blockers and highlights so that only the targeted control stays clickable, and
 * SaveStepTutorial stores progress on the server.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class Tutorial_Routine_Garage : MonoBehaviour {

	public const string TUTORIAL_EQUIP_CHIP = "TutorialEquipChip";
	public const string TUTORIAL_LEARN_SKILL = "TutorialLearnSkill";

	/// <summary>
	/// Static, so it persists across garage visits for the whole session; CheckStep sets it false
	/// once the saved step reaches 4.
	/// </summary>
	public static bool PlayTutorial = true;

	[Header("UI")]
	public CustomTutorialUI_Garage UITutorial;

	public GameObject TextTrainingObject;
	public Text TextTraining;

	public string[] NPCDialogKeyID;

	private Coroutine currentStepRoutine;
	private Coroutine changeTextFade;

	private NPCChatBox NPCDialog;

	[Header("Equip Chip Steps")]
	public int StartingChipStep = 1;

	[Header("Learn Skill Steps")]
	public int StartingSkillStep = 1;

	/// <summary>
	/// Index of the next dialog entry: 0 starts the chip track, 11 starts the skill track, and each
	/// SetNPCDialog call adds one.
	/// </summary>
	private int chat_index;

	private float fadeTime = 1.5f;

    // Use this for initialization
	void Start () {
		// NPCDialog is only assigned here; the chat box is placed beside the raycast blocker with
		// its position and scale reset.
		if (NPCDialog == null)
			NPCDialog = Instantiate(UITutorial.NPC).GetComponent<NPCChatBox>();
		NPCDialog.transform.SetParent (UITutorial.RaycastBlocker.transform.parent);
		NPCDialog.transform.localPosition = Vector3.zero;
		NPCDialog.transform.localScale = Vector3.one;
		NPCDialog.Resize ();
		// Removing first keeps NextText subscribed at most once to the static event, and OnDestroy
		// removes it so the event stops calling a destroyed component.
		RemoveListeners ();
		AddListeners ();
		// This must follow the dialog setup, because both starting steps call SetNPCDialog.
		CheckStep ();
	}

	void OnDestroy()
	{
		RemoveListeners ();
	}

	#region Chip

	private void Chip_Step1()
	{
		UITutorial.Fader.SetActive (true);
		UITutorial.RaycastBlocker.SetActive (true);
		UITutorial.MenuRaycastBlocker.SetActive (true);
		SetNPCDialog ();
	}

	private void Chip_Step2()
	{
		UITutorial.Fader.SetActive (true);
		UITutorial.SetActiveObj (UITutorial.ButtonChipInfo);
	}

	private void Chip_Step3()
	{
		UITutorial.Fader.SetActive (true);
		UITutorial.SetActiveObj (UITutorial.ButtonSocket);
	}

	private void Chip_Step4()
	{
		UITutorial.Hilight.SetActive (false);
		UITutorial.RaycastBlocker.SetActive (false);
		UITutorial.Fader.SetActive (false);
		UITutorial.FaderChipList.SetActive (true);

		NextText ();
	}

	private void Chip_Step5()
	{
		NextText ();
		UITutorial.SetActiveObj (UITutorial.ButtonEquipChip);
		UITutorial.Fader.SetActive (true);

		UITutorial.FaderChipList.SetActive (false);

		UITutorial.ButtonChip.SetActive (false);
		UITutorial.ButtonHilight.gameObject.SetActive (false);
		UITutorial.ChipList.SetSelectChip (120000);
	}

	private void Chip_Step6 ()
	{
		NextText ();
		UITutorial.ButtonEquipChip.SetActive (false);
		UITutorial.SetActiveObj (UITutorial.ButtonApplyChip);
	}

	private void Chip_Step7 ()
	{
		UITutorial.ButtonApplyChip.SetActive (false);
		UITutorial.MenuRaycastBlocker.SetActive (true);
		UITutorial.RaycastBlocker.SetActive (false);
		UITutorial.Fader.SetActive (true);

		NextText ();
	}
	#endregion

	#region Skill
	private void Skill_Step1()
	{
		UITutorial.Fader.SetActive (true);
		UITutorial.RaycastBlocker.SetActive (true);
		UITutorial.MenuRaycastBlocker.SetActive (true);
		SetNPCDialog ();
	}

	private void Skill_Step2()
	{
		UITutorial.SetActiveObj (UITutorial.ButtonSkill);
	}

	private void Skill_Step3()
	{
		UITutorial.SetActiveObj (UITutorial.Skills);
	}
	#endregion

	private void CheckStep () {
		if (PlayTutorial) 
		{
			// For example, a saved step of 2 starts the chip track. Step 3 at level 2 starts the
			// skill track. Step 3 at level 1 hides the object but leaves PlayTutorial true, so the
			// check runs again next visit.
			if (SGPlayersManager.Instance.PlayerMe.Property.StepTutorial < 3) 
			{
				chat_index = 0;
				Chip_Step1();
				return;
			} 
			else if (SGPlayersManager.Instance.PlayerMe.Property.StepTutorial < 4 && SGPlayersManager.Instance.PlayerMe.Property.Level >= 2) 
			{
				chat_index = 11;
				Skill_Step1();
				return;
			} 
			else 
			{
				// The static flag turns false once step 4 is saved and then stays false for the
				// session, so later garage visits skip the checks and hide the tutorial.
				PlayTutorial = SGPlayersManager.Instance.PlayerMe.Property.StepTutorial < 4;
				gameObject.SetActive (false);
				return;
			}
		}
		// Reached only when PlayTutorial is already false, so the tutorial object is hidden.
		gameObject.SetActive (PlayTutorial);
	}

	private void AddListeners ()
	{
		NPCChatBox.A_NextText += NextText;
	}

	private void RemoveListeners ()
	{
		NPCChatBox.A_NextText -= NextText;
	}

	private void NextText ()
	{
		// Once chat_index reaches the array length, further calls do nothing.
		if (chat_index < NPCDialogKeyID.Length) 
		{
			UITutorial.Hilight.SetActive(false);
			NPCDialog.Chat_Content.text = string.Empty;

			// The cases match the index of the line about to be shown, so each dialog line can
			// bring up its own UI target before the text appears.
			switch (chat_index) {

			case 2:
				Chip_Step2 ();
				break;

			case 3:
				Chip_Step3 ();
				break;

			case 5:
				// The coroutine needs this object active, which it is while the tutorial runs.
				StartCoroutine (SetPositionChipItem ());
				UITutorial.ButtonHilight.SetActive (true);
				UITutorial.Fader.SetActive (true);
				break;

			case 10:
				UITutorial.SetActiveObj (UITutorial.ButtonBack);
				UITutorial.Hilight.transform.position = UITutorial.PositionButtonBack.position;
				UITutorial.MenuRaycastBlocker.SetActive (false);
				UITutorial.RaycastBlocker.SetActive (true);
				UITutorial.Fader.SetActive (true);
				break;

			case 13:
				Skill_Step2 ();
				break;

			case 15:
				Skill_Step3 ();
				break;

			case 20:
				// With step 4 saved, CheckStep's last branch clears PlayTutorial on the next load;
				// SetNPCDialog below still runs for entry 20.
				SaveStepTutorial (4);
				gameObject.SetActive (false);
				if (Facebook.Unity.FB.IsInitialized)
				{
					Facebook.Unity.FB.LogAppEvent(
						"fb_mobile_tutorial_completion",
						4f);
				}
				break;
			}
			SetNPCDialog ();
		}
	}

	private void SetNPCDialog ()
	{
		// An empty key hides the chat box but still advances chat_index, so the step passes with
		// no visible text.
		NPCDialog.gameObject.SetActive (NPCDialogKeyID[chat_index] != string.Empty);
		if(NPCDialogKeyID[chat_index] != string.Empty)
			NPCDialog.SetContent (SGLocalizationManager.GetString(NPCDialogKeyID[chat_index]));
		chat_index ++;
	}

	private void SaveStepTutorial (int _step) 
	{
		// The half-second scale tween delays the request, which is sent in its completion
		// callback; the response is only logged.
		transform.DOScale(Vector3.one, 0.5f).OnComplete(() => {
			OverloadSFS.Instance.Request<SaveStepTutorialResponse>(new SaveStepTutorialRequest(_step),
				(res,state,unit) => {
					if (state == RALNEREX.SFS2X.Network.SGSFRequestUnit.State.Completed)
					{
						Debug.Log(res.ErrorCode);
						if (res.ErrorCode == RALNEREX.SFS2X.Network.SGSFErrorCode.SUCCESS)
						{
							Debug.Log("Update Sucessful step tutorial " + res.stepTutorial);
						}
					}
				},null);
		});
	}

	private void ChangeText (string keyID)
	{
		// fadeTime is split in two, so with 1.5 the text fades out over 0.75 s, the localized
		// string is swapped in, and it fades back in over 0.75 s.
		TextTraining.DOFade (0, fadeTime / 2).SetEase(Ease.Linear).OnComplete (() => {
			TextTraining.text = SGLocalizationManager.GetString (keyID);
			TextTraining.DOFade (1, fadeTime / 2).SetEase(Ease.Linear);
		});

	}
		
	#region Button
	public void OnButtonChipInfoClicked ()
	{
		NextText ();
	}

	public void OnButtonSocketClicked ()
	{
		UITutorial.ButtonSocket.SetActive (false);
		Chip_Step4 ();
	}

	public void OnButtonEquipChipClicked ()
	{
		Chip_Step6 ();
	}

	public void OnButtonApplyEquipChipClicked ()
	{
		Chip_Step7 ();
		OpenCubeUI.isTutorial = false;
		if (Facebook.Unity.FB.IsInitialized)
		{
			Facebook.Unity.FB.LogAppEvent(
				"fb_mobile_tutorial_completion_chip",
				3f);
		}
	}

	/// <summary>
	/// Saving step 3 here means the next CheckStep offers the skill track once the player reaches
	/// level 2.
	/// </summary>
	public void OnButtonBackClicked()
	{
		UITutorial.ButtonBack.SetActive (false);
		UITutorial.SetActiveObj (UITutorial.ButtonPlay);
		UITutorial.Hilight.transform.position = UITutorial.PositionButtonPlay.position;
		SaveStepTutorial(3);
	}

	public void OnButtonPlayClicked()
	{
		UITutorial.ButtonPlay.SetActive (false);
		UITutorial.SetActiveObj (UITutorial.ButtonPractice);
	}

	public void OnButtonPracticeClicked()
	{
		UITutorial.ButtonPractice.SetActive (false);
		gameObject.SetActive (false);
	}

	// skill
	public void OnButtonSkillClicked ()
	{
		NextText ();
	}

	public void OnSkillSelected()
	{
		UITutorial.Skills.SetActive (false);
		NextText ();
		UITutorial.SetActiveObj (UITutorial.ButtonLearn);
	}

	public void OnButtonLearnSkillClicked()
	{
		UITutorial.ButtonLearn.SetActive (false);
		NextText ();
		UITutorial.SetActiveObj (UITutorial.ButtonApplySkill);
	}

	public void OnButtonApplySkillChipClicked()
	{
		OpenCubeUI.isTutorial = false;
		UITutorial.ButtonApplySkill.SetActive (false);
		NextText ();
	}
	#endregion

	#region Event

	/// <summary>
	/// Raised by the highlighted chip item that case 5 places.
	/// </summary>
	public void OnHilightButtonClicked()
	{
		Chip_Step5 ();
	}

	#endregion

	/// <summary>
	/// SetParent keeps the world position by default. For one frame the chip button sits first in
	/// the chip list content so that it takes the position of the list's first slot. It then
	/// returns to its original parent at that spot before being highlighted.
	/// </summary>
	IEnumerator SetPositionChipItem () {
		Transform tempParent = UITutorial.ButtonChip.transform.parent;
		UITutorial.ButtonChip.transform.SetParent (UITutorial.ChipList.contentChipsParent);
		UITutorial.ButtonChip.transform.SetAsFirstSibling ();
		UITutorial.ButtonChip.SetActive (true);
		yield return new WaitForEndOfFrame ();
		UITutorial.ButtonChip.transform.SetParent (tempParent);
		UITutorial.SetActiveObj (UITutorial.ButtonChip);
	}
}
