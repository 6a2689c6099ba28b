/*
 * One player slot that switches between filled and empty looks; clicking a filled slot for someone
 * other than the local player opens a user actions popup placed at the slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotActivePlayer : MonoBehaviour
{
	public Text lbName;

	public Text lbLevel;

	public Image rankIcon;

	public GameObject socialInfo;
	public GameObject hostKey;

	public GameObject emptyObj;

	public GameObject activeObj;

	public string hostName;
	public string uid;

	public void SetActiveObj()
	{
		activeObj.SetActive(true);
		emptyObj.SetActive(false);
	}

	public void SetEmptyObj()
	{
		activeObj.SetActive(false);
		emptyObj.SetActive(true);
		hostKey.SetActive(false);
		lbName.text = string.Empty;
	}

	public void OnClickedSocialInfo()
	{
		if (!(Singleton<SGPlayersManager>.Instance.PlayerMe.Nickname == lbName.text))
		{
			UIManager.ShowDialog(UIDialogName.PopupUserActions, null);
			// Uses the second entry of Camera.allCameras, so at least two cameras must be active.
			Vector3 pos = RectTransformUtility.WorldToScreenPoint(Camera.allCameras[1], base.transform.position);
			UserActionPopup.Instance.SetInfo(pos, lbName.text, uid, hostName, lbLevel.text);
		}
	}

	public void OnClickedHideSocialInfo()
	{
		socialInfo.SetActive(false);
	}
}
