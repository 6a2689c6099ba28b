/*
 * Represents a numbered skill page button; a click raises the static OnSkillPageSelect event with
 * its page id, and the page's name is kept in PlayerPrefs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkillPageItemComp : MonoBehaviour {

	private const string PAGE_NAME = "PageName";
	public static Action<int> OnSkillPageSelect;

	public GameObject ImgHilight;
	public Text TextSkillPageId;
	[SerializeField] private int pageId;

	public int PageID {
		get { return pageId; }
		set { 
			pageId = value;
			TextSkillPageId.text = string.Empty + pageId;
		}
	}

	/// <summary>
	/// The key is "PageName" plus the id; for page 2 with no saved key, it saves and returns "Skill
	/// Page 2".
	/// </summary>
	public string LoadPageName() {
		var pageName = "Skill Page " + pageId;
		var key = PAGE_NAME + pageId;
		if (PlayerPrefs.HasKey (key)) {
			pageName = PlayerPrefs.GetString (key);
		} else {
			SavePageName(pageName);
		}
		return pageName;
	}

	public void SavePageName(string name) {
		var key = PAGE_NAME + pageId;
		PlayerPrefs.SetString (key, name);
		PlayerPrefs.Save ();
	}

	public void OnSkillPageClicked() {
		if (OnSkillPageSelect != null) OnSkillPageSelect (pageId);
	}
}
