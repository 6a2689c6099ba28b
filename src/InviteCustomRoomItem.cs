/*
 * One row in the invite list: its button sends a SmartFox invitation to the named user for the
 * room the local player last joined.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Requests.Game;
using Sfs2X;

public class InviteCustomRoomItem : MonoBehaviour 
{
	public Text lbUsername;
	public Button btnInvite;
	private string userId;
	[HideInInspector]
	public string mapName;
	[HideInInspector]
	public bool isPasswordProtected;
	/// <summary>
	/// Used as a user name for the UserManager lookup in OnSendInvite.
	/// </summary>
	public string UserId
	{
		get
		{
			return userId;
		}
		set
		{
			userId = value;
		}
	}
	public void OnSendInvite()
	{
		// Returns silently when not connected, and the row stays visible.
		if (!OverloadSFS.Instance.SFS.IsConnected)
		{
			// invite failed
			return;
		}

		SmartFox smartFox = OverloadSFS.Instance.SFS;
		User inviteeUser = smartFox.UserManager.GetUserByName(userId);

		List<object> users = new List<object>();
		users.Add(inviteeUser);

		ISFSObject inviteParams = new SFSObject();

		// The mode text comes from the garage's current mode; if it matches none of the three, no
		// "mode" key is sent and the receiver shows an empty mode.
		if(ManualSingletonMono<GarageSceneController>.Instance.currentGameMode == GameMode.SoloDeathMatch)
		{
			inviteParams.PutUtfString("mode", "Deatchmatch");
		}
		else if(ManualSingletonMono<GarageSceneController>.Instance.currentGameMode == GameMode.TeamDeathMatch)
		{
			inviteParams.PutUtfString("mode", "Team Deatchmatch");
		}
		else if(ManualSingletonMono<GarageSceneController>.Instance.currentGameMode == GameMode.CaptureThePoint)
		{
			inviteParams.PutUtfString("mode", "Capture The Point");
		}
		inviteParams.PutUtfString("map", mapName);
		inviteParams.PutInt("roomId", smartFox.LastJoinedRoom.Id);
		inviteParams.PutBool("passProtected", isPasswordProtected);
		// InviteUsersRequest's second argument is the number of seconds the invitee has to answer.
		smartFox.Send(new InviteUsersRequest(users, 20, inviteParams));

		gameObject.SetActive(false);
	}
}
