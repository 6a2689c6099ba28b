/*
 * Turns SmartFox invitations into CWInvitation events for other code and acts on replies to
 * invitations this client sent. Start waits for the shared connection before listening, and
 * OnDestroy removes the same three listeners. Accepted replies either send a friend request or
 * remove the invitee from the custom room's invite list, depending on a key in the reply data.
 */
using UnityEngine;
using System.Collections;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests.Buddylist;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Entities.Variables;
using Sfs2X.Exceptions;
using Sfs2X.Requests;

public class InvitationController : MonoBehaviour {

    public delegate void DelegateNewInvitation(CWInvitation invitation);
    public event DelegateNewInvitation OnNewInvitation;

    private SmartFox sfs;

	IEnumerator Start()
    {
        // Without the OverloadSFS singleton, the coroutine ends at once and this component never
        // handles invitation events.
        if (OverloadSFS.Instance == null)
        {
            yield break;
        }
        while (!OverloadSFS.Instance.SFS.IsConnected)
        {
            yield return null;
        }
        sfs = OverloadSFS.Instance.SFS;

        sfs.AddEventListener(SFSEvent.INVITATION, OnInvitationReceived);
        sfs.AddEventListener(SFSEvent.INVITATION_REPLY, OnInvitationReply);
        sfs.AddEventListener(SFSEvent.INVITATION_REPLY_ERROR, OnInvitationReplyError);

        yield return null;
    }

    void OnDestroy()
    {
        if (sfs != null)
        {
            sfs.RemoveEventListener(SFSEvent.INVITATION, OnInvitationReceived);
            sfs.RemoveEventListener(SFSEvent.INVITATION_REPLY, OnInvitationReply);
            sfs.RemoveEventListener(SFSEvent.INVITATION_REPLY_ERROR, OnInvitationReplyError);
        }
    }

    // event handlers
    void OnInvitationReceived(BaseEvent evt)
    {
        // Invitations are dropped while the last joined room belongs to the customsolo group.
        // LastJoinedRoom is read directly, so a room must already be joined when an invitation
        // arrives.
        if (sfs.LastJoinedRoom.GroupId == "customsolo")
        {
            return;
        }

        Invitation invitation = (Invitation)evt.Params["invitation"];

        CWInvitation cwInvitation = new CWInvitation(Time.time, invitation);

        // With no subscriber to OnNewInvitation, the wrapped invitation is dropped.
        if (OnNewInvitation != null)
            OnNewInvitation(cwInvitation);
    }

    void OnInvitationReply(BaseEvent evt)
    {
        InvitationReply reply = (InvitationReply)evt.Params["reply"];
        User invitee = (User)evt.Params["invitee"];
        SFSObject data = (SFSObject)evt.Params["data"];

        if (reply == InvitationReply.ACCEPT)
        {
            // IsAddFriend is checked first, so reply data with both keys only sends the buddy
            // request. Data with neither key, or null data, does nothing.
            if (data != null && data.ContainsKey("IsAddFriend"))
            {
                sfs.Send(new AddBuddyRequest(invitee.Name));
            }
            else if (data != null && data.ContainsKey("JoinCustomRoom"))
            {
                ManualSingletonMono<GarageSceneController>.Instance.customRoomUI.RemoveUserFromInviteeList(invitee);
            }
        }
        else if (reply == InvitationReply.REFUSE)
        {
        }
    }

    void OnInvitationReplyError(BaseEvent evt)
    {
        Debug.LogError("Failed to reply to invitation due to the following problem: " + (string)evt.Params["errorMessage"]);
    }
}
