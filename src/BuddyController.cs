/*
 * Keeps the SmartFox buddy list working for this client. Once the shared connection is up, Start
 * registers buddy event handlers and requests the list if the buddy manager is not yet
 * initialised. Initialising the list, and each added buddy, sends a request to mark this user
 * online. Online, variable, remove and block changes rebuild the custom lobby's invite list, but
 * only while the last joined room is a non-game room whose name contains "Custom". Messages are
 * only logged, and OnDestroy removes every listener added.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using System.Collections;
using UnityEngine;

public class BuddyController : MonoBehaviour {

    private SmartFox sfs;

    public CustomLobbyHandler refCustomLobby;

    IEnumerator Start()
    {
        // The coroutine polls once per frame. If the connection never comes up, no listener is
        // registered and OnDestroy has nothing to remove.
        while (!OverloadSFS.Instance.SFS.IsConnected)
        {
            yield return null;
        }

        sfs = OverloadSFS.Instance.SFS;
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_LIST_INIT, OnBuddyListInit);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_ERROR, OnBuddyError);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE, OnBuddyListUpdate);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_VARIABLES_UPDATE, OnBuddyListUpdate);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_ADD, OnBuddyAdded);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_REMOVE, OnBuddyListUpdate);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_BLOCK, OnBuddyListUpdate);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_MESSAGE, OnBuddyMessage);
        // BUDDY_VARIABLES_UPDATE is registered twice, so each such event runs both
        // OnBuddyListUpdate and OnBuddyVarUpdate.
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_VARIABLES_UPDATE, OnBuddyVarUpdate);
        // The list is asked for once a login, now that BUDDY_LIST_INIT has its listener.
        if (!sfs.BuddyManager.Inited)
        {
            sfs.Send(new InitBuddyListRequest());
        }
    }

    void OnDestroy()
    {
        if (sfs != null)
        {
            sfs.RemoveEventListener(SFSBuddyEvent.BUDDY_LIST_INIT, OnBuddyListInit);
            sfs.RemoveEventListener(SFSBuddyEvent.BUDDY_ERROR, OnBuddyError);
            sfs.RemoveEventListener(SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE, OnBuddyListUpdate);
            sfs.RemoveEventListener(SFSBuddyEvent.BUDDY_VARIABLES_UPDATE, OnBuddyListUpdate);
            sfs.RemoveEventListener(SFSBuddyEvent.BUDDY_ADD, OnBuddyAdded);
            sfs.RemoveEventListener(SFSBuddyEvent.BUDDY_REMOVE, OnBuddyListUpdate);
            sfs.RemoveEventListener(SFSBuddyEvent.BUDDY_BLOCK, OnBuddyListUpdate);
            sfs.RemoveEventListener(SFSBuddyEvent.BUDDY_MESSAGE, OnBuddyMessage);
            sfs.RemoveEventListener(SFSBuddyEvent.BUDDY_VARIABLES_UPDATE, OnBuddyVarUpdate);
        }
    }

    void OnBuddyError(BaseEvent evt)
    {
        Debug.LogError("BuddyError: " + (string)evt.Params["errorMessage"]);
    }

    void OnBuddyListInit(BaseEvent evt)
    {
        // Going online is sent before the first refresh. The refresh reuses the general update
        // handler with the init event, whose parameters that handler never reads.
        sfs.Send(new GoOnlineRequest(true));
        OnBuddyListUpdate(evt);
        Debug.Log("Nickname " + ((sfs.BuddyManager.MyNickName == null) ? string.Empty : sfs.BuddyManager.MyNickName));
        Debug.Log("My Online State: " + sfs.BuddyManager.MyOnlineState);
    }

    void OnBuddyAdded(BaseEvent evt)
    {
        Buddy buddy = (Buddy)evt.Params["buddy"];
        Debug.Log("New Buddy Added: " + buddy.Name);
        sfs.Send(new GoOnlineRequest(true));
    }

    void OnBuddyListUpdate(BaseEvent evt)
    {
        // The invite list only matters in the custom lobby, so the event is ignored in game rooms,
        // in other rooms, or before any room is joined.
        if (sfs.LastJoinedRoom != null && !sfs.LastJoinedRoom.IsGame && sfs.LastJoinedRoom.Name.Contains("Custom"))
        {
            refCustomLobby.CreateInviteListContent();
        }
    }

    void OnBuddyVarUpdate(BaseEvent evt)
    {
        if (sfs.LastJoinedRoom != null && sfs.LastJoinedRoom.Name.Contains("Custom") && !sfs.LastJoinedRoom.IsGame)
        {
            Buddy buddy = (Buddy)evt.Params["buddy"];
            bool isItMe = (bool)evt.Params["isItMe"];
            ArrayList changedVars = (ArrayList)evt.Params["changedVars"];

            if (!isItMe)
            {
                if (changedVars.Contains("BuddyLastJoinRoomName"))
                {
                    string roomName = (string)buddy.GetVariable("BuddyLastJoinRoomName").Value;
                    if (roomName != "lobby")
                    {
                    }
                }
            }
        }
    }

    void OnBuddyMessage(BaseEvent evt)
    {
        bool isItMe = (bool)evt.Params["isItMe"];
        Buddy buddy = (Buddy)evt.Params["buddy"];
        string message = (string)evt.Params["message"];
        Buddy sender;
        // For a message this user sent, the other party is looked up by the recipient name in the
        // message data. If that name is not a buddy, nothing is logged.
        if (isItMe)
        {
            ISFSObject data = evt.Params["data"] as ISFSObject;
            string recipient = data.GetUtfString("recipient");
            sender = sfs.BuddyManager.GetBuddyByName(recipient);
        }
        else
        {
            sender = buddy;
        }

        if (sender != null)
        {
            // The rich-text tags make the speaker's name, or "You" for own messages, bold and
            // green in the Unity console.
            Debug.Log("<color=#00ff00><b>" + ((!isItMe) ? sender.Name : "You") + ":</b></color> " + message);
        }
    }
}
