/*
 * Builds the support-skill picker from configSupportSkill when it starts, skipping the record at
 * index 1. Each entry's GameObject name becomes the skill name, which SkillItemComp uses to find
 * the previously selected sibling.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SkillListComp : MonoBehaviour {
	public GameObject skillPrefab;
	public GameObject skillContent;
	public Text lbDescription;
	/// <summary>
	/// These fields are static, so the selection survives across list instances and is shared with
	/// every SkillItemComp.
	/// </summary>
	public static string prevSkillName;
	public static int idSkillChosen;

	void Start () {
		List<ConfigSupportSkillRecord> skills = SGConfigManager.configSupportSkill.GetAllSkills();

		for (int i = 0; i < skills.Count; i++) {
			// Index 1 is never listed, so an idSkillChosen of 1 leaves no entry selected.
			if (i == 1) continue;

			GameObject obj = SGGameObjectUtils.LoadGameObject (skillContent.transform, skillPrefab);
			if (obj.GetComponent<SkillItemComp> () != null) {
				SkillItemComp skillItemComp = obj.GetComponent<SkillItemComp> ();

                skillItemComp.icon.sprite = SpriteRepository.GetSkillSprite(skills[i].iconName);

                skillItemComp.icon.SetNativeSize ();
                skillItemComp.icon.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
				skillItemComp.skillId = skills [i].id;
				skillItemComp.idxSkill = i;
				skillItemComp.name = skills [i].name;
				skillItemComp.description = skills [i].description;
				skillItemComp.skillName = skills [i].name;
				skillItemComp.refDescription = lbDescription;
				obj.gameObject.SetActive (true);
				// The entry whose list index equals idSkillChosen starts selected at full size and
				// records its name in prevSkillName; all other entries start dimmed at 0.75 scale
				// and half alpha.
				if (i == idSkillChosen) {
					prevSkillName = skillItemComp.name;
					skillItemComp.refDescription.text = skills [i].description;
					skillItemComp.selectedIcon.SetActive (true);
					skillItemComp.refImgSelectedSkill.sprite = skillItemComp.icon.sprite;
					skillItemComp.refSkillName.text = skills [i].name;
					skillItemComp.transform.localScale = Vector3.one;
				} else {
					skillItemComp.transform.localScale = new Vector3 (0.75f, 0.75f, 1f);
					skillItemComp.icon.color = new Color (1, 1, 1, 0.5f);
                    skillItemComp.border.color = new Color(1, 1, 1, 0.5f);
				}
			}
		}
	}

	public void OnClickedClose () {
		this.gameObject.SetActive (false);
	}
}
