/*
 * Invite list dialog. Each time it opens, it builds one InviteItem per invitation stored on the
 * garage controller, and it clears them when closed. It also joins a password-protected room by
 * sending "joinCustomRoom" for the room most recently chosen in an InviteItem.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine.UI;
using Sfs2X.Entities.Variables;

public class InviteListUI : UIDialog
{
	public GameObject inviteItemPrefab;
	public GameObject inviteContent;
	public InputField inputPass;

	public static int roomIdSelected;

	void OnEnable()
	{
		foreach (var invitation in ManualSingletonMono<GarageSceneController>.Instance.dictInvitations)
		{
			GameObject gameObject = SGGameObjectUtils.LoadGameObject(inviteContent.transform, inviteItemPrefab);
			if (gameObject.GetComponent<InviteItem>() != null)
			{
				string gameMode = string.Empty;
				if (invitation.Value.invitation.Params.ContainsKey("mode"))
				{
					gameMode = invitation.Value.invitation.Params.GetUtfString("mode");
				}

				string gameMap = string.Empty;
				if (invitation.Value.invitation.Params.ContainsKey("map"))
				{
					gameMap = invitation.Value.invitation.Params.GetUtfString("map");
				}
				
				InviteItem inviteItem = gameObject.GetComponent<InviteItem>();
				// Nickname, mode and map are shown as rich-text lines; missing mode or map keys
				// show as empty.
				inviteItem.lbRoomDescription.text = "<color=#71A002>" + invitation.Value.invitation.Inviter.GetVariable("NICK_NAME").GetStringValue() + "</color>" + "\n" +
					"<color=#0998B5>Mode:</color> " + gameMode + "\n" + "<color=#0998B5>Map:</color> " + gameMap;
				float convertTime = Time.time - invitation.Value.timeReceive;
				inviteItem.invitation = invitation.Value.invitation;
				// Seconds left equal the answer window minus the whole seconds since receipt; for
				// example, 20 minus 7.8 truncated to 7 gives 13. Zero or less opens the row with
				// OK disabled.
				inviteItem.time = invitation.Value.invitation.SecondsForAnswer - (int)convertTime;
				gameObject.SetActive(true);
			}
		}
	}

	void OnDisable()
	{
		// Removing every row here means each opening rebuilds the list from the dictionary.
		SGGameObjectUtils.ClearAllChild(inviteContent);
	}

	public void OnClickedJoinRoomPass()
	{
		string textPass = inputPass.text;
		// An empty password sends nothing and only clears the field.
		if (textPass != string.Empty)
		{
			if (roomIdSelected == -1)
			{
				// Returns before the field is cleared, so the typed password stays.
				return;
			}
			ISFSObject sendData = new SFSObject();
			sendData.PutInt("RoomID", roomIdSelected);
			sendData.PutInt("car_chosen", CarListComp.selectedIdxCar);
			sendData.PutInt("support_skill", SkillListComp.idSkillChosen);
			sendData.PutUtfString("Pass", textPass);
			ExtensionRequest request = new ExtensionRequest("joinCustomRoom", sendData);
			if (OverloadSFS.Instance.SFS != null)
			{
				OverloadSFS.Instance.SFS.Send(request);
			}
			else
			{
				OverloadSFS.Instance.ShowNetworkError(string.Empty);
			}
	
		}

		inputPass.text = string.Empty;
	}

	public void OnClickedExit()
	{
		gameObject.SetActive(false);
	}
}
