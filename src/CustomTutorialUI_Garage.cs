/*
 * Gathers references to garage menu buttons, blockers, faders and positions for a tutorial, and
 * offers one helper that shows a given object and marks it with the shared highlight.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CustomTutorialUI_Garage : MonoBehaviour 
{
	public GameObject Hilight;
	public GameObject ButtonHilight;

	public GameObject NPC;

	public ChipListUI ChipList;

	[Header("Raycast Blockers")]
	public GameObject MenuRaycastBlocker;
	public GameObject RaycastBlocker;
	public GameObject Fader;
	public GameObject FaderChipList;
	
	[Header("Tutorial Buttons")]
	public GameObject ButtonChipInfo;
	public GameObject ButtonSocket;
	public GameObject ButtonChip;
	public GameObject ButtonEquipChip;
	public GameObject ButtonApplyChip;
	public GameObject ButtonBack;
	public GameObject ButtonPlay;
	public GameObject ButtonPractice;

	public GameObject ButtonSkill;
	public GameObject Skills;
	public GameObject ButtonLearn;
	public GameObject ButtonApplySkill;

	[Header("Position")]
	public Transform PositionButtonBack;
    public Transform PositionButtonPlay;

    public void SetActiveObj(GameObject obj)
    {
        // There is a single Hilight object that is moved rather than copied, so each call takes
        // the mark away from the previous target.
        obj.SetActive(true);
        Hilight.SetActive(true);
        Hilight.transform.position = obj.transform.position;
    }
}
