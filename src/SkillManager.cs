/*
 * Holds one character's skill instances: a list of support skills and a single passive skill, each
 * cloned from templates loaded from Resources and tied to an owner object. Apply and Update
 * forward to every support skill and then to the passive skill. ApplyPlayerSkill builds a separate
 * PlayerSkill from an id-to-level map. SetSupportSkillByID attaches an already added support skill
 * to whichever controller the player object carries.
 */
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

public class SkillManager : ScriptableObject
{
	public List<BaseSkill> supportSkills = new List<BaseSkill>();
	public BaseSkill passiveSkill;

	/// <summary>
	/// Template caches, loaded on first use and kept for the life of this manager.
	/// </summary>
	private BaseSkill[] srcSupportSkills;
	private BaseSkill[] srcPassiveSkills;

	public PlayerSkill playerSkill;

	/// <summary>
	/// Skipped on a headless server. An id already present is ignored, so each support skill is
	/// added at most once. An id with no template adds nothing.
	/// </summary>
	public void AddSupportSkillByID(int _id, GameObject owner)
	{
		if (OverloadSFS.isServerHeadless)
			return;

		if (supportSkills.Find(r => r.id == _id) != null)
			return;

		if (srcSupportSkills == null)
			srcSupportSkills = Resources.LoadAll<BaseSkill>("Ability/SupportSkill/");

		var supportSkill = srcSupportSkills.FirstOrDefault(r => r.id == _id);

		if (supportSkill != null)
		{
			// Cloned so the Caster and any runtime state belong to this owner and not to the
			// shared template.
			var newSP = (BaseSkill)Instantiate(supportSkill);
			newSP.Caster = owner;

			supportSkills.Add(newSP);
		}
	}

	/// <summary>
	/// Id 0 means no passive skill. A valid id replaces any previous passive skill, since only one
	/// is kept.
	/// </summary>
	public void AddPassiveSkillByID(int _id, GameObject owner)
	{
		if (OverloadSFS.isServerHeadless)
			return;

		if (_id == 0)
			return;

		if (srcPassiveSkills == null)
			srcPassiveSkills = Resources.LoadAll<BaseSkill>("Ability/PassiveSkill/");

		var passiveSkill = srcPassiveSkills.FirstOrDefault(r => r.id == _id);

		if (passiveSkill != null)
		{
			var newSP = (BaseSkill)Instantiate(passiveSkill);
			newSP.Caster = owner;

			this.passiveSkill = newSP;
		}
	}

	public void Apply()
	{
		for (int i = 0; i < supportSkills.Count; i++)
		{
			supportSkills[i].Apply();
		}

		if (passiveSkill != null)
			passiveSkill.Apply();
	}

	public void ApplyPlayerSkill(PlayerController pOffline, Dictionary<int, int> dictSkill)
	{
		// Each call creates a new PlayerSkill, replacing the previous one. Entries with value 0
		// are skipped.
		playerSkill = new PlayerSkill(pOffline);
		foreach (var skill in dictSkill)
		{
			if (skill.Value == 0)
				continue;

			playerSkill.Apply(skill.Key, skill.Value);
		}
	}

	public void ApplyPlayerSkill(PlayerControllerNetwork pOnline, Dictionary<int, int> dictSkill)
	{
		playerSkill = new PlayerSkill(pOnline);
		foreach (var skill in dictSkill)
		{
			if (skill.Value == 0)
				continue;

			playerSkill.Apply(skill.Key, skill.Value);
		}
	}

	public void Update()
	{
		for (int i = 0; i < supportSkills.Count; i++)
		{
			supportSkills[i]._Update();
		}

		if (passiveSkill != null)
			passiveSkill._Update();
	}

	public void SetSupportSkillByID(int id, GameObject goPlayer)
	{
		var skill = supportSkills.Find(r => r.id == id);

		if (skill != null)
		{
			// Components are checked in this order — network player, offline player, AI — and only
			// the first one found receives the skill.
			if (goPlayer.GetComponent<PlayerControllerNetwork>() != null)
				goPlayer.GetComponent<PlayerControllerNetwork>().ActiveSkill = skill;
			else if (goPlayer.GetComponent<PlayerController>() != null)
				goPlayer.GetComponent<PlayerController>().SupportSkill = skill;
			else if (goPlayer.GetComponent<AIController>() != null)
				goPlayer.GetComponent<AIController>().SupportSkill = skill;

			// Only the object tagged "Player" gets the skill icon added to the main UI.
			if (goPlayer.CompareTag("Player"))
				ManualSingletonMono<MainUI>.Instance.AddSupportSkillImage(SpriteRepository.GetSkillSprite(skill.iconName));
		}
	}

	public void ActivePassiveSkill(SkillCondition _skillCondition, object param)
	{
		if (passiveSkill == null)
			return;

		// A null param picks the overload without a parameter.
		if (param == null)
			passiveSkill.DoActivePassiveSkill(_skillCondition);
		else
			passiveSkill.DoActivePassiveSkill(_skillCondition, param);
	}
}
