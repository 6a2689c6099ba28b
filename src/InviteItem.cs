/*
 * Received-invitation row with a countdown. InviteListUI fills in the invitation and the seconds
 * left, and each tick here lowers the time; on expiry, accept or decline, the row removes the
 * invitation from the garage's dictionary, updates the invite count and destroys itself.
 */
using UnityEngine;
using Sfs2X.Entities.Invitation;
using UnityEngine.UI;
using Sfs2X.Requests.Game;
using Sfs2X.Entities.Data;

public class InviteItem : MonoBehaviour
{
	public Text lbRoomDescription;
	public Button btnOK;
	public GameObject inputPassEnterRoomUI;

	[HideInInspector]
	public Invitation invitation;
	[HideInInspector]
	public int time = 20;

	void OnEnable()
	{
		if (time > 0)
		{
			// A zero delay means the first tick runs right away and takes one second off.
			InvokeRepeating("TimeCountdown", 0f, 1f);
		}
		else
		{
			btnOK.interactable = false;
		}
	}

	void OnDisable()
	{
		// An invitation that expired while the row was disabled is dropped here, because
		// TimeCountdown cannot do it once it has been cancelled.
		if (time <= 0)
		{
			ManualSingletonMono<GarageSceneController>.Instance.dictInvitations.Remove(invitation.Id);
			ManualSingletonMono<GarageSceneController>.Instance.UpdateNumInviteList(false);
		}
		CancelInvoke("TimeCountdown");
	}

	void TimeCountdown()
	{
		time--;
		if (time <= 0)
		{
			btnOK.interactable = false;
			ManualSingletonMono<GarageSceneController>.Instance.dictInvitations.Remove(invitation.Id);
			ManualSingletonMono<GarageSceneController>.Instance.UpdateNumInviteList(false);
			CancelInvoke("TimeCountdown");
			Destroy(gameObject);
		}
	}

	public void OnClickedOK()
	{
		if (invitation.Id == -1)
		{
			Debug.LogError("WTF???");
			return;
		}
		int roomId = -1;
		if (invitation.Params.ContainsKey("roomId"))
		{
			roomId = invitation.Params.GetInt("roomId");
			// Stored statically so InviteListUI's password join can target this room.
			InviteListUI.roomIdSelected = roomId;
		}
		// Accepting does nothing when the invitation carries no room ID or the player is already
		// in that room.
		if (OverloadSFS.Instance.SFS.LastJoinedRoom.Id != roomId && roomId != -1)
		{
			ISFSObject isfsObject = new SFSObject();
			isfsObject.PutBool("JoinCustomRoom", true);
			OverloadSFS.Instance.SFS.Send(new InvitationReplyRequest(invitation, Sfs2X.Entities.Invitation.InvitationReply.ACCEPT, isfsObject));
			ManualSingletonMono<GarageSceneController>.Instance.UpdateNumInviteList(false);
			Destroy(gameObject);
			ManualSingletonMono<GarageSceneController>.Instance.dictInvitations.Remove(invitation.Id);
			ManualSingletonMono<GarageSceneController>.Instance.JoinRoom(roomId);
		}
	}

	public void OnClickedDecline()
	{
		if (invitation == null)
		{
			Debug.LogError("WTF???");
			return;
		}
		// OK is disabled only on expiry, so the refusal is sent only while the invitation is still
		// open.
		if (btnOK.interactable)
		{
			OverloadSFS.Instance.SFS.Send(new InvitationReplyRequest(invitation, Sfs2X.Entities.Invitation.InvitationReply.REFUSE));
		}
		ManualSingletonMono<GarageSceneController>.Instance.dictInvitations.Remove(invitation.Id);
		ManualSingletonMono<GarageSceneController>.Instance.UpdateNumInviteList(false);
		Destroy(gameObject);
	}
}
