/*
 * Represents one selectable server row: a click reports its id through OnChooseServer and moves
 * the row's highlight and buttons between three states.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerComp : MonoBehaviour {
	public Text lbServerName;
	public Image imgPingStatus;
	public Image highlightObj;
	public Button btnOk;

	[HideInInspector]public int id;
	[HideInInspector]public string host;
	[HideInInspector]public int port;
	[HideInInspector]public string zone;
	[HideInInspector]public ItemStatus itemStatus;
	public System.Action<int> OnChooseServer;

	public void OnClickedChooseServer() {
		if (OnChooseServer != null) 
			OnChooseServer (id);

		// A row already marked Selected stays Selected and non-interactive; any other row becomes
		// Selecting.
		if (itemStatus != ItemStatus.Selected)
			ActiveStatus (ItemStatus.Selecting);
		else
			ActiveStatus (itemStatus);
	}

	/// <summary>
	/// Selected hides the highlight and disables both the row and its OK button; Selecting shows a
	/// green highlight, and None hides it. The status is stored after the visuals change.
	/// </summary>
	public void ActiveStatus(ItemStatus status) {
		switch (status) {
		case ItemStatus.None:
			highlightObj.gameObject.SetActive (false);
			btnOk.interactable = true;
			GetComponent<Button> ().interactable = true;
			break;
		case ItemStatus.Selecting:
			highlightObj.gameObject.SetActive (true);
			highlightObj.color = Color.green;
			btnOk.interactable = true;
			GetComponent<Button> ().interactable = true;
			break;
		case ItemStatus.Selected:
			highlightObj.gameObject.SetActive (false);
			btnOk.interactable = false;
			GetComponent<Button> ().interactable = false;
			break;
		}
		itemStatus = status;
	}

	public enum ItemStatus : int {
		None,
		Selecting,
		Selected
	}
}
