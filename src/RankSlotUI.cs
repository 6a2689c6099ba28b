/*
 * One row of the ranking list, holding its images and labels and reporting its network ID to
 * whoever subscribed when its detail button is clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RankSlotUI : MonoBehaviour {
    public Action<uint> OnShowDetailInfo;
    public uint unetID { get; set; }

    public Image bgSlot;
    public Image bgMeSlot;
    public Image rankIcon;
    public Image iconPlayer;
    public Image iconSkill;

    public Text lbLevelPlayer;
    public Text lbPlayername;
    public Text lbKill;
    public Text lbDead;
    public Text lbAssist;

    public void OnClickedInfoDetail() {
        OnShowDetailInfo?.Invoke(unetID);
    }
}
