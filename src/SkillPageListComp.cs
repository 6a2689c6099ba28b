/*
 * Shows the player's skill pages and switches the selected one. Clicks arrive through the static
 * SkillPageItemComp.OnSkillPageSelect event, and the choice is written to the local player's
 * selectedTableSkill.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillPageListComp : MonoBehaviour {

	public static SkillPageListComp Instance;

	public Text TextSkillPageName;
	public SkillPageItemComp selectedPage;
	public List<SkillPageItemComp> skillPageList;

	void Awake() {
		Instance = GetComponent<SkillPageListComp> ();
	}

	/// <summary>
	/// Removing the handler before adding it keeps it from being registered twice; the panel then
	/// hides itself, so later shows go through OnEnable.
	/// </summary>
	void Start () {
		RemoveListeners ();
		AddListeners ();
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Unsubscribing stops the static event from calling a destroyed component.
	/// </summary>
	void OnDestroy() {
		RemoveListeners ();
	}

	void OnEnable() {
		ResetList ();

		if (SGPlayersManager.Instance.PlayerMe == null)
			return;

		LoadSelectedPage();

		// One page button is shown per entry in ListPlayerSkills, so skillPageList must hold at
		// least that many items.
		var count = SGPlayersManager.Instance.PlayerMe.ListPlayerSkills.Count;
		for (var i = 0 ; i < count ; ++i) {
			skillPageList [i].gameObject.SetActive (true);
			skillPageList [i].ImgHilight.SetActive (skillPageList [i].PageID == selectedPage.PageID);
		}
	}

	public void LoadSelectedPage() {
		Debug.Log ("Loaded skill page: " + SGPlayersManager.Instance.PlayerMe.selectedTableSkill);
		selectedPage.PageID = SGPlayersManager.Instance.PlayerMe.selectedTableSkill;
		TextSkillPageName.text = selectedPage.LoadPageName ();
	}

	void ResetList() {
		for (int i = 0; i < skillPageList.Count; i++)
			skillPageList [i].gameObject.SetActive (false);
	}

	void AddListeners() {
		SkillPageItemComp.OnSkillPageSelect += OnSkillPageSelect;
	}

	void RemoveListeners() {
		SkillPageItemComp.OnSkillPageSelect -= OnSkillPageSelect;
	}

	void OnSkillPageSelect(int id) {
		// khong select page hien tai
		if (selectedPage.PageID == id)
			return;

		SGPlayersManager.Instance.PlayerMe.selectedTableSkill = id;

		selectedPage.PageID = id;
		Debug.Log (selectedPage.PageID);
		TextSkillPageName.text = selectedPage.LoadPageName ();

		// Only the button whose PageID equals the new id keeps its highlight.
		for (int i = 0; i < skillPageList.Count; i++)
			skillPageList [i].ImgHilight.SetActive (skillPageList [i].PageID == id);

		selectedPage.ImgHilight.SetActive (true);
	}
}
