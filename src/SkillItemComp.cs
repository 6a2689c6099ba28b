/*
 * Represents one support-skill entry in a list where only one entry looks selected at a time. The
 * selection is tracked by the static SkillListComp.prevSkillName and matched against GameObject
 * names, so each entry's name must be unique within its parent. The two click handlers share the
 * dimming logic but report the choice differently: one sets a SmartFoxServer user variable in the
 * lobby room, the other sends a network command from the local player.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Variables;
using Sfs2X.Entities;
using Sfs2X.Requests;
using System.Collections.Generic;

public class SkillItemComp : MonoBehaviour {
	public Image icon;
    public Image refImgSelectedSkill;
    public Image border;
	public GameObject selectedIcon;
	public Text refSkillName;
	[HideInInspector] public Text refDescription;
	[HideInInspector] public string skillName;
	[HideInInspector] public string description;
	[HideInInspector] public int skillId;
	[HideInInspector] public int idxSkill;
	public void OnClickedItem () {
		// Clicking the entry that is already selected does nothing.
		if (SkillListComp.prevSkillName == this.name) {
			return;
		}

		// The previous entry is found by name among the siblings and dimmed to 0.75 scale and half
		// alpha; if no sibling has that name, nothing is dimmed.
		Transform _prevItem = this.transform.parent.FindChild(SkillListComp.prevSkillName);

		if (_prevItem != null)
		{
			_prevItem.GetComponent<SkillItemComp>().selectedIcon.SetActive (false);
			_prevItem.localScale = new Vector3(0.75f, 0.75f, 1);
			_prevItem.GetComponent<SkillItemComp> ().icon.color = new Color (1, 1, 1, 0.5f);
			_prevItem.GetComponent<SkillItemComp> ().border.color = new Color (1, 1, 1, 0.5f);
		}
		SkillListComp.prevSkillName = this.name;

       
        SkillListComp.idSkillChosen = skillId;

        if (OverloadSFS.Instance != null)
        {


            if (OverloadSFS.Instance.SFS.IsConnected == true)
            {
                Room _room = OverloadSFS.Instance.SFS.LastJoinedRoom;
                // support_skill is sent only when the client is connected and the last joined room
                // carries listPlayerInRoom.
                if (_room.ContainsVariable("listPlayerInRoom"))
                {
                    List<UserVariable> _lsProperty = new List<UserVariable>();
                    _lsProperty.Add(new SFSUserVariable("support_skill", skillId));
                    OverloadSFS.Instance.SFS.Send(new SetUserVariablesRequest(_lsProperty));
                }
            }
        }

		// Unlike the main-game handler, this one also updates the shared description, the name
		// label and the selected-skill image.
		refDescription.text = description;
		this.selectedIcon.SetActive (true);
		this.transform.localScale = Vector3.one;
		refImgSelectedSkill.sprite = this.icon.sprite;
		refSkillName.text = this.skillName;
		this.icon.color = new Color (1,1,1 );

        this.border.color = new Color(1, 1, 1);
	}

    public void OnClickedItemInMainGameUI()
    {
        if (SkillListComp.prevSkillName == this.name)
        {
            return;
        }
        Transform _prevItem = this.transform.parent.FindChild(SkillListComp.prevSkillName);

        if (_prevItem != null)
        {
            _prevItem.GetComponent<SkillItemComp>().selectedIcon.SetActive(false);
            _prevItem.localScale = new Vector3(0.75f, 0.75f, 1);
            _prevItem.GetComponent<SkillItemComp>().icon.color = new Color(1, 1, 1, 0.5f);
            _prevItem.GetComponent<SkillItemComp>().border.color = new Color(1, 1, 1, 0.5f);
        }

        SkillListComp.prevSkillName = this.name;
        SkillListComp.idSkillChosen = skillId;


        this.selectedIcon.SetActive(true);
        this.transform.localScale = Vector3.one;
        this.icon.color = new Color(1, 1, 1);
        this.border.color = new Color(1, 1, 1);


        // The selection is sent as a ChangeSupportSkillCommand JSON string only when the local
        // player's pNet exists; otherwise the choice stays local in idSkillChosen.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null)
        {
            Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.CallCmdUpdateSyncData(new UnetDefineData.ChangeSupportSkillCommand(SkillListComp.idSkillChosen).ParseToJsonString());
        }
   
    
    }
}
