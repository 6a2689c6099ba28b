/*
 * Keeps the scene references for the city tutorial and offers two helpers. One shows or hides
 * every object in UIObjects together. The other spotlights a control: it places the selector over
 * the control, raises the control in draw order and turns on the fader.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CustomTutorialUI_City : MonoBehaviour 
{
	[HideInInspector]
	public int SLOT_SUPPORT = 1;

	[HideInInspector]
	public int SLOT_ITEM_1 = 2;
	
	[HideInInspector]
	public int SLOT_ITEM_2 = 3;
	
	[HideInInspector]
	public int SLOT_ITEM_3 = 4;

	/// <summary>
	/// With no initializer this slot is 0, unlike the other slots, which start at 1.
	/// </summary>
	[HideInInspector]
	public int SLOT_SPECIAL;
	
	[HideInInspector]
	public int MOVE_LEFT = 5;
	
	[HideInInspector]
	public int MOVE_RIGHT = 6;
	
	[HideInInspector]
	public int MOVE_BACKWARD = 7;
	
	[HideInInspector]
	public int MOVE_FORWARD = 8;

	public CanvasGroup ControllerGroup;

	public GameObject[] UIObjects;
	public GameObject Fader;
	public GameObject ButtonSelector;
	public GameObject TextTrainingObject;

	public GameObject RaycastBlocker;

	public GameObject SupportSkills;

	public GameObject CheckPoint1;
	public GameObject CheckPoint2;
	public GameObject CheckPoint3;

	public GameObject Flag1;
	public GameObject Flag2;
	public GameObject Flag3;
	
	public GameObject NPCDialog;

	public Transform SpawnPoint_CheckPoint2;
	public Transform SpawnPoint_CheckPoint3;

	public AIController Enemy1;
	public AIController Enemy2;

	public Animator anim;

	public Text TextTraining;

	public void SetActiveAll(bool isActive)
	{
		for (int i=0; i<UIObjects.Length; i++) 
		{
			UIObjects[i].SetActive(isActive);
		}	
	}

	public void SetSelector(GameObject obj)
	{
		// The selector takes the control's world position, so both must sit where that position
		// lines up on screen.
		ButtonSelector.transform.position = obj.transform.position;
		ButtonSelector.SetActive(true);
		SetHilightControl(obj);
		Fader.SetActive(true);
	}

	public void SetHilightControl(GameObject obj)
	{
		// Moving the control to last and then back one place leaves it second from top. For
		// example, with five siblings and the control at index 1, it goes to 4 and then to 3, and
		// the former last child returns to 4. That child, likely the selector or fader, stays
		// drawn above the control.
		obj.transform.SetAsLastSibling();

		obj.transform.SetSiblingIndex(obj.transform.GetSiblingIndex()-1);
	}
}
