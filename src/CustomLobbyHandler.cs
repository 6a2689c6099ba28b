/*
 * Drives the custom-room screen of a SmartFox client: it shows the room's host, map, seats, chat
 * and invite list, and sends the host's and players' actions to the server as extension requests.
 * InitRoom fills every panel from the room's variables and must run first, because the event
 * handlers read currentRoom, hosterId and isMeHoster, which it sets. The SmartFox event handlers
 * are wired up outside this class, and OnRoomVarUpdate reacts to each changed room variable in
 * turn. The invite list is a dictionary of spawned rows keyed by user name, rebuilt or patched as
 * users enter and leave the lobby and the room.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Sfs2X.Core;
using System.Linq;

public class CustomLobbyHandler : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in Awake so other scripts can reach the active handler.
    /// </summary>
    public static CustomLobbyHandler Instance;

    public GameObject chatUI;
    public GameObject chatNoti;
    public GameObject inviteUI;
    public GameObject inviteNoti;
    public GameObject prefabInviteItem;
    public GameObject btnBackCustomRoom;
	public GameObject selectMapObject;
    public GameObject iconPrivateRoom;
    public GameObject inviteTab;
    public GameObject btnSendInvite;

    public GameObject nonGroupTeam;
    /// <summary>
    /// Solo-mode seat widgets, filled in the order of the room's PlayerList rather than by fixed
    /// seat numbers.
    /// </summary>
    public List<SlotActivePlayer> listSoloPlayers;

    public GameObject contentInvitee;
    public GameObject groupTeam;
    /// <summary>
    /// Team A seats: a server slot that is even maps to index slot / 2.
    /// </summary>
    public List<SlotActivePlayer> teamA = new List<SlotActivePlayer>();
    /// <summary>
    /// Team B seats: a server slot that is odd maps to index slot / 2.
    /// </summary>
    public List<SlotActivePlayer> teamB = new List<SlotActivePlayer>();

    public Button btnStartGame;
    public InputField inputChat;
    public InputField inputFindFriend;
    public Text lbMsg_Room;
    public Text lbMsg_World;
    public Text lbMapName;
    public Image imgMap;
    public GridLayoutGroup gridContentRoom;
    public GridLayoutGroup gridContentWorld;

    public Room RoomData { get { return currentRoom; } set { currentRoom = value; } }
    private Room currentRoom;

    /// <summary>
    /// The creator's user Name, not the numeric Id; it is matched against User.Name and the seat
    /// uids to place the host key.
    /// </summary>
    private string hosterId = string.Empty;

    /// <summary>
    /// Rich-text chat logs that are only ever appended to; the whole builder is re-rendered into
    /// its label on each message, and the world log is not cleared between rooms.
    /// </summary>
    private StringBuilder sbChatCustom_Room = new StringBuilder();
    private StringBuilder sbChatCustom_World = new StringBuilder();

    /// <summary>
    /// Position in configMaps.Records, starting at 0; OnClickedSelectMap sends it to the server
    /// under "mapId".
    /// </summary>
    private int curSelectedIndexMap = 0;
    private bool isMeHoster = false;
    /// <summary>
    /// True once the local user's Id has been seen in "UsersAllowInvite"; it lets OnRoomVarUpdate
    /// post the "disallowed" notice only when a permission is actually taken away.
    /// </summary>
    private bool isMeExistedInInviteList = false;
    [HideInInspector]
    public bool isQuittingRoom = false;

    /// <summary>
    /// Invite rows keyed by User.Name; the key check in AddUserToInviteeList keeps one row per
    /// user.
    /// </summary>
    private Dictionary<string, InviteCustomRoomItem> DictInvite = new Dictionary<string, InviteCustomRoomItem>();

    //=== SFS
    private SmartFox sfs;


    //=== const data
    private const float originRoomContentHeight = 508f;
    /// <summary>
    /// Visible chat height in UI units; once a label's preferred height exceeds it, the content
    /// grid is resized and shifted.
    /// </summary>
    private const float originWorldContentHeight = 508f;

    void Awake()
    {
        Instance = GetComponent<CustomLobbyHandler>();

        // Caches the shared SmartFox client; every request in this class is sent through it.
        sfs = OverloadSFS.Instance.SFS;

        // The start button and map picker stay hidden until InitRoom or a creator change shows
        // that the local user is the host.
        btnStartGame.interactable = false;
        btnStartGame.gameObject.SetActive(false);
		selectMapObject.gameObject.SetActive (false);
    }

    /// <summary>
    /// Rebuilds all room UI from r; the u parameter is not read.
    /// </summary>
    public void InitRoom(User u, Room r)
    {
        currentRoom = r;
		
		btnStartGame.interactable = false;
        btnStartGame.gameObject.SetActive(false);
        selectMapObject.gameObject.SetActive(false);
        // The room chat label returns to its empty position, while the kept world log is
        // re-rendered and placed by its height, e.g. a preferredHeight of 200 gives y = 130.
        lbMsg_Room.rectTransform.anchoredPosition = new Vector3(0, -50, 0);
        if (sbChatCustom_World.ToString() == string.Empty)
        {
            lbMsg_World.rectTransform.anchoredPosition = new Vector3(0, -50, 0);
        }
        else
        {
            lbMsg_World.text = sbChatCustom_World.ToString();
            lbMsg_World.rectTransform.anchoredPosition = new Vector3(0, lbMsg_World.preferredHeight / 2f + 30f, 0);
        }
        //----- HOST INFO
        hosterId = r.GetVariable("creator").GetStringValue();
        isMeHoster = false;
        // The host is looked up by name among the room's users; if the creator isn't in the room,
        // nobody gets host controls.
        User hoster = r.GetUserByName(hosterId);
        if (hoster != null && hoster.IsItMe)
        {
            isMeHoster = true;
            btnStartGame.interactable = true;
            btnStartGame.gameObject.SetActive(true);
            selectMapObject.gameObject.SetActive(true);
        }
        else
        {
            // Non-hosts see the invite tab only in public rooms; the host's tab is left as it was.
            inviteTab.SetActive(!currentRoom.IsPasswordProtected);
        }
        btnSendInvite.SetActive(!currentRoom.IsPasswordProtected);
        if (!currentRoom.IsPasswordProtected)
        {
            btnSendInvite.GetComponent<CustomButtonInteractable>().ResetValue();
        }

        //----- MAP SELECTED
        if (currentRoom.ContainsVariable("mapId"))
        {
            int selectedMapId = currentRoom.GetVariable("mapId").GetIntValue();
            ConfigMapRecord mapRecord = SGConfigManager.configMaps.GetMapByID(selectedMapId);
            if (mapRecord != null)
            {
                lbMapName.text = mapRecord.titleName;
                imgMap.sprite = SpriteRepository.GetMapSprite(mapRecord.iconName);
				imgMap.gameObject.SetActive(true);
            }
        }

        //----- TEAM SORT
        if (r.GroupId == "customsolo")
        {
            nonGroupTeam.SetActive(true);
            groupTeam.SetActive(false);
            SortListPlayerInSolo();
			GarageSceneController.Instance.lbGameMode.text = "DEATHMATCH";
        }
        else if (r.GroupId == "customteam")
        {
            nonGroupTeam.SetActive(false);
            groupTeam.SetActive(true);
			SortListPlayerInTeam(r);
			GarageSceneController.Instance.lbGameMode.text = "TEAM DEATHMATCH";
        }
        else if (r.GroupId == "customteamcapture")
        {
            nonGroupTeam.SetActive(false);
            groupTeam.SetActive(true);
            SortListPlayerInTeam(r);
            GarageSceneController.Instance.lbGameMode.text = "CAPTURE THE POINT";
        }

        GarageSceneController.Instance.lbRoomID.text = "Room "+ r.Id;

        iconPrivateRoom.SetActive(r.IsPasswordProtected);

        isMeExistedInInviteList = false;
        //----- INVITE LIST

        if (currentRoom.ContainsVariable("UsersAllowInvite"))
        {
            // Invite permission is matched by numeric user Id, unlike the host check, which
            // compares names.
            ISFSArray arr = currentRoom.GetVariable("UsersAllowInvite").GetSFSArrayValue();
            for (int i = 0; i < arr.Size(); i++)
            {
                if (sfs.MySelf.Id == arr.GetInt(i))
                {
                    isMeExistedInInviteList = true;
                    break;
                }
            }
        }
        // The invite list is rebuilt from lobby users who are not in this room.
        CreateInviteListContent();
    }

    void OnEnable()
    {
        // Hides garage controls while the room panel is shown; OnCloseCustomGame restores part of
        // them.
        GarageSceneController.Instance.btnMenu.SetActive(false);
        GarageSceneController.Instance.lbGameMode.gameObject.SetActive(true);
        GarageSceneController.Instance.lbRoomID.gameObject.SetActive(true);
        GarageSceneController.Instance.cameraOrbit.enabled = false;
        GarageSceneController.Instance.playerPropComp.gameObject.SetActive(false);
        GarageSceneController.Instance.lbPlayerName.gameObject.SetActive(false);
        GarageSceneController.Instance.SetActiveTopToggle(false);
        btnBackCustomRoom.SetActive(true);
        imgMap.gameObject.SetActive(true);
    }

    void OnDisable()
    {
        lbMsg_Room.text = string.Empty;
        btnBackCustomRoom.SetActive(false);
        selectMapObject.SetActive(false);
        // Re-arms OnCloseCustomGame so the next room can be left.
        isQuittingRoom = false;
    }

    public void OnCloseCustomGame()
    {
        // Ignores the click if a leave request is already pending.
        if (isQuittingRoom)
            return;
        GarageSceneController.Instance.SetActiveTopToggle(true);
        GarageSceneController.Instance.playerPropComp.gameObject.SetActive(true);
        GarageSceneController.Instance.lbPlayerName.gameObject.SetActive(true);
        isQuittingRoom = true;
        // Only restores garage widgets and asks the server to leave; this panel is not deactivated
        // here.
        sfs.Send(new LeaveRoomRequest(currentRoom));
    }

    public void OnSendChat()
    {
        // Copies the displayed text into the field's value before checking it; whitespace-only
        // input sends nothing and stays in the field.
        inputChat.text = inputChat.textComponent.text;
        if (inputChat.text.Trim() != string.Empty)
        {
            Room lobby = null;
            ISFSObject param = new SFSObject();
            // Finds the lobby among joined rooms by name; if it isn't joined, the request carries
            // no target room, so SmartFox sends it to the last joined room.
            for (int i = 0; i < sfs.JoinedRooms.Count; i++)
            {
                if (sfs.JoinedRooms[i].Name.Equals("The Lobby"))
                {
                    lobby = sfs.JoinedRooms[i];
                    break;
                }
            }
            if (lobby != null)
            {
                // GetChatType's prefix lets receivers tell room chat from world chat.
                sfs.Send(new PublicMessageRequest(GetChatType() + inputChat.text, param, lobby));
            }
            else
            {
                sfs.Send(new PublicMessageRequest(GetChatType() + inputChat.text));
            }

            inputChat.text = string.Empty;
        }
    }

    public void OnSendInvite()
    {
        ISFSObject param = new SFSObject();
        for (int i = 0; i < sfs.JoinedRooms.Count; i++)
        {
            if (sfs.JoinedRooms[i].Name.Equals("The Lobby"))
            {
                // The invite goes only to the lobby; if the client hasn't joined the lobby,
                // nothing is sent.
                sfs.Send(new PublicMessageRequest("0wJoin my battle at <color=#8FB832FF>[Room " + currentRoom.Id + "]</color>", param, sfs.JoinedRooms[i]));
                break;
            }
        }
    }

    public void OnExtensionResponse(BaseEvent evt)
    {
        // Reads "code" and shows a message box for each listed error code; any other code is
        // ignored here.
        ISFSObject data = (SFSObject)evt.Params["params"];
        int code = data.GetInt("code");
        if (code == (int)StatusError.NOT_OK)
        {
            UIManager.ShowMessage("Something went wrong, pls try again!", "ERROR");
            return;
        }
        else if (code == (int)StatusError.NOT_ENOUGH_PLAYER)
        {
            UIManager.ShowMessage("Not enough players", "ERROR");
            return;
        }
        else if (code == (int)StatusError.PLZ_WAIT_FOR_USER)
        {
            // Only the host, who sends startGameCustomRoom, sees the wait message.
            if (sfs.MySelf.Name == hosterId)
            {
                UIManager.ShowMessage("Please wait for other team to join", "ERROR");
            }
            return;
        }
        else if (code == (int)StatusError.USER_HAS_SIT)
        {
            UIManager.ShowMessage("USER HAS ALREADY SIT", "ERROR");
            return; 
        }
    }
    
    public void OnRoomVarUpdate(BaseEvent evt)
    {
        // Several variables can change in one event, so each block below runs on its own, in this
        // order: creator, player list, map, instancing, countdown, prepare flag, invite list.
        ArrayList changedVars = (ArrayList)evt.Params["changedVars"];
        Room r = (Room)evt.Params["room"];
        if (changedVars.Contains("creator"))
        {
            // On a host change, only a local user who becomes host gets controls and a host key;
            // if someone else becomes host, nothing is redrawn here.
            hosterId = r.GetVariable("creator").GetStringValue();
            User userCreator = r.GetUserByName(hosterId);
            if (userCreator != null)
            {
                if (userCreator.IsItMe)
                {
                    isMeHoster = true;
                    btnStartGame.interactable = true;
                    btnStartGame.gameObject.SetActive(true);
                    selectMapObject.gameObject.SetActive(true);

                    inviteTab.SetActive(true);

                    // All three seat lists are searched, because which layout is visible isn't
                    // checked; only the first match in each list is marked.
                    for (int i = 0; i < listSoloPlayers.Count; i++)
                    {
                        SlotActivePlayer x = listSoloPlayers[i];
                        if (x.uid.Equals(hosterId))
                        {
                            x.hostKey.SetActive(true);
                            break;
                        }
                    }
                    for (int i = 0; i < teamA.Count; i++)
                    {
                        if (teamA[i].uid.Equals(hosterId))
                        {
                            teamA[i].hostKey.SetActive(true);
                            break;
                        }
                    }
                    for (int i = 0; i < teamB.Count; i++)
                    {
                        if (teamB[i].uid.Equals(hosterId))
                        {
                            teamB[i].hostKey.SetActive(true);
                            break;
                        }
                    }
                }
            }
        }

        if (changedVars.Contains("listPlayerInRoom"))
        {
            // Always sorted as a team layout, whatever the group; in solo rooms that panel is
            // hidden.
            SortListPlayerInTeam(r);
        }

        if (changedVars.Contains("mapId"))
        {
            ChangeMap(r.GetVariable("mapId").GetIntValue());
        }

        if (changedVars.Contains("roomInstanced"))
        {
            // With roomInstanced true, a true prepareBattle opens the prepare screen, and a false
            // one launches the match at once.
            if (r.GetVariable("roomInstanced").GetBoolValue())
            {
                if (r.GetVariable("prepareBattle").GetBoolValue())
                {
					GarageSceneController.Instance.prepareBattleUI.gameObject.SetActive(true);
                }
                else
                {
                    Debug.LogWarning("Game started roi ne");
                    int selectedMapId = r.GetVariable("mapId").GetIntValue();
                    ConfigMapRecord mapRecord = SGConfigManager.configMaps.GetMapByID(selectedMapId);
                    if (mapRecord != null)
                    {
                        var startEvent = OverloadAnalytics.Event.START_GAME;
                        OverloadAnalytics.AddCustomEvent(startEvent.ToString(), OverloadAnalytics.Param.StartGame.PLAY_MODE.ToString(), "CUSTOM");

						// The skin chosen on the prepare screen is stored for the selected car and
						// saved before the scene loads.
						SkinListComp.selectedIdxSkin = GarageSceneController.Instance.prepareBattleUI.selectedSkinIndex;
						CarListComp.listSkin[CarListComp.selectedIdxCar] = SkinListComp.selectedIdxSkin;
						CarListComp.SaveSkin();

                        SGSceneManager.LoadLevel(mapRecord.sceneNameOnline);
                    }
                    else
                    {
                        // With an unknown map id the game cannot load, and the message box's
                        // callback quits the application.
                        UIManager.ShowMessage("Error Load Map", "Error", (call) =>
                        {
                            Application.Quit();
                            return true;
                        });
                    }
                }
            }
        }
        if (changedVars.Contains("timeCountdown"))
        {
			// Passes the remaining countdown value to the prepare screen.
			GarageSceneController.Instance.prepareBattleUI.OnTimeCountdown(r.GetVariable("timeCountdown").GetIntValue());
        }
        if (changedVars.Contains("prepareBattle"))
        {
            // prepareBattle turning false is the launch signal after preparation; the steps match
            // the direct launch above.
            if (!r.GetVariable("prepareBattle").GetBoolValue())
            {
                int selectedMapId = r.GetVariable("mapId").GetIntValue();
                ConfigMapRecord mapRecord = SGConfigManager.configMaps.GetMapByID(selectedMapId);
                if (mapRecord != null)
                {
					OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(), OverloadAnalytics.Param.StartGame.PLAY_MODE.ToString(), "CUSTOM");

					SkinListComp.selectedIdxSkin = GarageSceneController.Instance.prepareBattleUI.selectedSkinIndex;

                    Debug.Log("Custom " + SkinListComp.selectedIdxSkin);

					CarListComp.listSkin[CarListComp.selectedIdxCar] = SkinListComp.selectedIdxSkin;
					CarListComp.SaveSkin();

                    SGSceneManager.LoadLevel(mapRecord.sceneNameOnline);
                }
                else
                {
                    UIManager.ShowMessage("Error Load Map", "Error", (call) =>
                    {
                        Application.Quit();
                        return true;
                    });
                }
            }
        }
        if (changedVars.Contains("UsersAllowInvite"))
        {
            if (r.ContainsVariable("UsersAllowInvite"))
            {
                ISFSArray arr = r.GetVariable("UsersAllowInvite").GetSFSArrayValue();
                bool isUserListContainsMe = false;
                // The host never scans the list, so the host's own invite state is not changed
                // here.
                if (!isMeHoster)
                {
                    for (int i = 0; i < arr.Size(); i++)
                    {
                        // Each element is cast to int and compared with the local user's numeric
                        // Id.
                        if (OverloadSFS.Instance.SFS.MySelf.Id == (int)arr.GetElementAt(i))
                        {
                            isUserListContainsMe = true;
                            isMeExistedInInviteList = true;
                            break;
                        }
                    }
                }
                if (!isMeHoster)
                {
                    // Every update that still lists the user posts "allowed" again, while
                    // "disallowed" is posted only on the change from listed to not listed.
                    if (isUserListContainsMe)
                    {
                        NoticeMeCanInvite(true);
                    }
                    else
                    {
                        if (isMeExistedInInviteList)
                        {
                            isMeExistedInInviteList = false;
                            NoticeMeCanInvite(false);
                        }
                    }
                }
            }
        }
    }

    public void OnUserEnterLobby(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        AddUserToInviteeList(user);
    }

    public void OnUserExitLobby(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        RemoveUserFromInviteeList(user);
    }

    public void OnUserEnterRoom(BaseEvent evt)
    {
        Room room = (Room)evt.Params["room"];
        // Only the solo layout depends on PlayerList; team seats are redrawn when
        // "listPlayerInRoom" changes.
        if (room.GroupId == "customsolo")
        {
            SortListPlayerInSolo();
        }
        
        // Rebuilt so the newcomer's invite row is removed.
        CreateInviteListContent();
    }

    public void OnUserExitRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        // The local user's own exit is ignored; leaving starts from OnCloseCustomGame.
        if (!user.IsItMe)
        {
            Room room = (Room)evt.Params["room"];
            if (room.GroupId == "customsolo")
            {
                SortListPlayerInSolo();
            }
            else if (room.GroupId == "customteam" || room.GroupId == "customteamcapture")
            {
                SortListPlayerInTeam(room);

            }

            // A departed player goes back on the invite list if the client still knows the user,
            // e.g. through the lobby.
            if (sfs.UserManager.ContainsUser(user))
            {
                AddUserToInviteeList(user);
            }
        }
    }

    public void OnPublicMessage(BaseEvent evt, String msg)
    {
        // The first character is a type tag: 'w' goes to the world log, while 'r' and 'i' go to
        // the room log and refresh it. 'i' lines carry no sender prefix, and other tags append to
        // the room log without redrawing it. msg must be non-empty.
        char type = msg[0];
        msg = msg.Remove(0, 1);
        StringBuilder sb = sbChatCustom_Room;
        if (type == 'w')
        {
            sb = sbChatCustom_World;
        }
        if (type != 'i')
        {
            User sender = (User)evt.Params["sender"];
            if (sender.IsItMe)
            {
                sb.Append("<color=#00FF00>");
            }
            else
            {
                sb.Append("<color=#3B9EFFFF>");
                // The unread badge is shown only while the chat panel is hidden.
                chatNoti.gameObject.SetActive(!chatUI.activeInHierarchy);
            }
            sb.Append(sender.GetVariable("NICK_NAME").GetStringValue());
            sb.Append(":</color> ");
        }
        sb.Append(msg);
        sb.Append("\n");
        if (type == 'r' || type == 'i')
        {
            lbMsg_Room.text = sb.ToString();

            // The label and grid cell grow to the text's preferred height.
            lbMsg_Room.rectTransform.SetHeight(lbMsg_Room.preferredHeight);
            gridContentRoom.cellSize = new Vector2(gridContentRoom.cellSize.x, lbMsg_Room.preferredHeight);
            if (lbMsg_Room.preferredHeight > originRoomContentHeight)
            {
                ((RectTransform)gridContentRoom.transform).SetHeight(lbMsg_Room.preferredHeight);
                // E.g. a preferredHeight of 700 gives a 700-tall grid at y = 700 - 508 - 10 = 182,
                // moving the content up so the newest lines stay in view.
                gridContentRoom.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, lbMsg_Room.preferredHeight - originRoomContentHeight - 10f);
            }
        }
        else if (type == 'w')
        {
            lbMsg_World.text = sb.ToString();

            lbMsg_World.rectTransform.SetHeight(lbMsg_World.preferredHeight);
            gridContentWorld.cellSize = new Vector2(gridContentWorld.cellSize.x, lbMsg_World.preferredHeight);
            if (lbMsg_World.preferredHeight > originWorldContentHeight)
            {
                ((RectTransform)gridContentWorld.transform).SetHeight(lbMsg_World.preferredHeight);
                gridContentWorld.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, lbMsg_World.preferredHeight - originWorldContentHeight - 10f);
            }
        }
    }

    public void OnClickStartGame()
    {
        // Clicks from non-hosts are ignored; the server judges the request and answers through
        // OnExtensionResponse.
        if (!isMeHoster)
        {
            return;
        }
        // The client checks only the total user count, not team balance.
        if (currentRoom.UserCount < 2)
        {
            UIManager.ShowMessage("Require at least 2 users to start game", "Error");
            return;
        }
        ISFSObject o = new SFSObject();
        ExtensionRequest startGameRequest = new ExtensionRequest("startGameCustomRoom", o);
        sfs.Send(startGameRequest);
    }

    public void OnClickedInviteTab()
    {
        inviteUI.SetActive(true);
        chatUI.SetActive(false);

        inviteNoti.SetActive(false);
    }

    public void OnClickedChatTab()
    {
        inviteUI.SetActive(false);
        chatUI.SetActive(true);

        chatNoti.gameObject.SetActive(false);
    }

    public void OnClickedSeat(int slotId)
    {
        // Only slots 0 to 6 are accepted.
        if (slotId < 0 || slotId > 6)
        {
            return;
        }
        // Reads LastJoinedRoom rather than currentRoom; in any group other than the two team
        // modes, solo included, the network-error prompt is shown.
        if (sfs != null && (sfs.LastJoinedRoom.GroupId == "customteam" || sfs.LastJoinedRoom.GroupId == "customteamcapture"))
        {
            ISFSArray listPlayerInRoom = sfs.LastJoinedRoom.GetVariable("listPlayerInRoom").GetSFSArrayValue();
            for (int i = 0; i < listPlayerInRoom.Size(); i++)
            {
                ISFSObject userInRoomData = listPlayerInRoom.GetSFSObject(i);
                if (userInRoomData.GetUtfString("uid") == sfs.MySelf.Name)
                {
                    int curSlot = userInRoomData.GetByte("slot");
                    // Parity marks the team: even is A, odd is B. From slot 4, clicking 3 sends
                    // changeTeam, while clicking 2 sends nothing, so there is no moving within a
                    // team.
                    if (curSlot % 2 != slotId % 2)
                    {
                        //Doi team
                        ISFSObject param = new SFSObject();
                        param.PutInt("slotId", slotId);
                        ExtensionRequest request = new ExtensionRequest("changeTeam", param);
                        sfs.Send(request);
                    }
                }
            }
        }
        else
        {
            OverloadSFS.Instance.ShowNetworkError(string.Empty);
        }
    }

    public void OnClickedSelectMap(int step)
    {
        // Wraps around: with 5 records, index 4 plus 1 becomes 0, and 0 minus 1 becomes 4.
        curSelectedIndexMap += step;
        if (curSelectedIndexMap >= SGConfigManager.configMaps.Records.Count)
        {
            curSelectedIndexMap = 0;
        }
        else if (curSelectedIndexMap < 0)
        {
            curSelectedIndexMap = SGConfigManager.configMaps.Records.Count - 1;
        }
        ISFSObject param = new SFSObject();
        // The index is sent as "mapId"; the picture changes only when the server updates the room
        // variable and ChangeMap looks it up by id.
        param.PutInt("mapId", curSelectedIndexMap);
        ExtensionRequest request = new ExtensionRequest("changeMap", param);
        sfs.Send(request);
    }

    public void OnFindFriend(string friend_name)
    {
        bool res = false;
        foreach (KeyValuePair<string, InviteCustomRoomItem> kvp in DictInvite)
        {
            if (kvp.Value != null)
            {
                // An empty filter shows every row; otherwise it keeps rows whose nickname contains
                // the text, ignoring case.
                res = friend_name == string.Empty || kvp.Value.lbUsername.text.ToLower().Contains(friend_name.ToLower());
                kvp.Value.gameObject.SetActive(res);
            }
        }
    }

    public void KickUser(string username, string uid)
    {
        // The kick is sent only after a Yes; the callback returns true either way.
        UIManager.ShowMessage("Kick " + username + "?", "Kick Player", MessageBox.Buttons.YesNo, (callback) =>
        {
            if (callback == MessageBox.DialogResult.Yes)
            {
                ISFSObject objOut = new SFSObject();
                // uid is the user's Name, turned into the numeric Id when the kick is confirmed.
                objOut.PutInt("id", currentRoom.GetUserByName(uid).Id);
                objOut.PutUtfString("reasonKick", string.Format("You've been kicked from the room", Singleton<SGPlayersManager>.Instance.PlayerMe.Nickname));
                OverloadSFS.Instance.SFS.Send(new ExtensionRequest("kickUserCustomRoom", objOut));
                Debug.Log("Kick " + username + ": " + uid);
            }
            return true;
        });
    }

    public void CreateInviteListContent()
    {
        if (sfs == null)
            return;
        Room lobby = sfs.RoomManager.GetRoomByName("The Lobby");
        // Removes all child rows and empties the dictionary, then adds back each lobby user not in
        // currentRoom.
        SGGameObjectUtils.ClearAllChild(contentInvitee);
        RemoveAllUserFromDict();
        for (int i = 0; i < lobby.UserList.Count; i++)
        {
            User user = lobby.UserList[i];
            if (currentRoom != null && user != null)
            {
                if (user.IsJoinedInRoom(currentRoom))
                    continue;
                AddUserToInviteeList(user);
            }
        }
    }

    public void AddUserToInviteeList(User u)
    {
        // A user who already has a row is skipped.
        if (!DictInvite.ContainsKey(u.Name))
        {
            InviteCustomRoomItem itementry = SGGameObjectUtils.LoadGameObject(prefabInviteItem.gameObject).GetComponent<InviteCustomRoomItem>();
            itementry.UserId = u.Name;
            itementry.name = u.Name;
            // The map name and password flag are copied when the row is made; later map changes
            // don't update existing rows.
            itementry.mapName = lbMapName.text;
            itementry.isPasswordProtected = currentRoom.IsPasswordProtected;
            itementry.lbUsername.text = u.GetVariable("NICK_NAME").GetStringValue();
            itementry.transform.SetParent(contentInvitee.transform);
            itementry.transform.localScale = Vector3.one;
            itementry.gameObject.SetActive(true);
            DictInvite.Add(itementry.name, itementry);

            // The invite badge lights up only when the invite panel is hidden.
            inviteNoti.SetActive(!inviteUI.activeInHierarchy);

            // Reapplies the search text so the new row follows the current filter.
            OnFindFriend(inputFindFriend.text);
        }
    }

    public void RemoveUserFromInviteeList(User u)
    {
        if (DictInvite.ContainsKey(u.Name))
        {
            if (DictInvite[u.Name] != null)
            {
                Destroy(DictInvite[u.Name].gameObject);
            }
            // The key is dropped even when its row object is already gone.
            DictInvite.Remove(u.Name);
        }
        OnFindFriend(inputFindFriend.text);
    }

    public void RemoveAllUserFromDict()
    {
        foreach (KeyValuePair<string, InviteCustomRoomItem> kvp in DictInvite)
        {
            if (kvp.Value != null)
            {
                Destroy(kvp.Value);
            }
        }
        // The dictionary is emptied after the rows are handled; CreateInviteListContent clears
        // contentInvitee's children itself.
        DictInvite.Clear();
        OnFindFriend(inputFindFriend.text);
    }

    private void SortListPlayerInSolo()
    {
        if (currentRoom != null)
        {
            // Clears MaxUsers seats, then fills them in PlayerList order, so seats follow the
            // list's order and not a fixed position.
            for (int i = 0; i < currentRoom.MaxUsers; i++)
            {
                listSoloPlayers[i].SetEmptyObj();
            }
            for (int i = 0; i < currentRoom.PlayerList.Count; i++)
            {
                SlotActivePlayer item = listSoloPlayers[i];
                User player = currentRoom.PlayerList[i];
                if (item != null)
                {
                    item.uid = player.Name;
                    item.hostName = hosterId;
                    item.lbName.text = player.GetVariable("NICK_NAME").GetStringValue();
                    item.lbLevel.text = player.GetVariable("LEVEL").GetIntValue().ToString();
                    item.SetActiveObj();
                    // The host key is set only when a seat holder matches hosterId; clearing a
                    // seat is left to SetEmptyObj.
                    if (player.Name == hosterId)
                    {
                        item.hostKey.SetActive(true);
                    }
                }
            }
        }
    }

    private void SortListPlayerInTeam(Room r)
    {
        for (int i = 0; i < teamA.Count; i++)
        {
            // Every seat gets the current host name before it is cleared, whether or not it will
            // be filled.
            teamA[i].hostName = hosterId;
            teamA[i].SetEmptyObj();
        }
        for (int i = 0; i < teamB.Count; i++)
        {
            teamB[i].hostName = hosterId;
            teamB[i].SetEmptyObj();
        }

        if (r.ContainsVariable("listPlayerInRoom"))
        {
            ISFSArray listPlayerInRoom = r.GetVariable("listPlayerInRoom").GetSFSArrayValue();
            for (int i = 0; i < listPlayerInRoom.Size(); i++)
            {
                ISFSObject userInRoomData = listPlayerInRoom.GetSFSObject(i);
                int slot = userInRoomData.GetByte("slot");
                int level = userInRoomData.GetInt("level");
                string nickname = userInRoomData.GetUtfString("nickname");
                string uid = userInRoomData.GetUtfString("uid");

                // E.g. server slot 5 is odd, so it goes to team B index 2, and slot 4 goes to team
                // A index 2.
                if (slot % 2 == 0)
                {
                    slot /= 2;
                    teamA[slot].uid = uid;
                    teamA[slot].lbName.text = nickname;
                    teamA[slot].lbLevel.text = level.ToString();
                    teamA[slot].SetActiveObj();
                    if (uid == hosterId)
                    {
                        teamA[slot].hostKey.SetActive(true);
                    }
                }
                else
                {
                    slot /= 2;
                    teamB[slot].uid = uid;
                    teamB[slot].lbName.text = nickname;
                    teamB[slot].lbLevel.text = level.ToString();
                    teamB[slot].SetActiveObj();
                    if (uid == hosterId)
                    {
                        teamB[slot].hostKey.SetActive(true);
                    }
                }
            }
        }
    }

    private void ChangeMap(int _mapId)
    {
        // An unknown id leaves the shown map unchanged.
        ConfigMapRecord map = SGConfigManager.configMaps.GetMapByID(_mapId);
        if (map != null)
        {
            imgMap.sprite = SpriteRepository.GetMapSprite(map.iconName);
			imgMap.gameObject.SetActive(true);
            lbMapName.text = map.titleName;
        }
    }

    string GetChatType()
    {
        // Defaults to world chat; a visible room label takes precedence over a visible world
        // label.
        string type = ((int)ChatType.WORLD_CHAT).ToString() + ChatType.World;
        if (lbMsg_Room.gameObject.activeInHierarchy)
        {
            type = ((int)ChatType.CUSTOM_ROOM_CHAT).ToString() + ChatType.Room;
        }
        else if (lbMsg_World.gameObject.activeInHierarchy)
        {
            type = ((int)ChatType.WORLD_CHAT).ToString() + ChatType.World;
        }
        return type;
    }

    void NoticeMeCanInvite(bool canInvite)
    {
        inviteTab.SetActive(canInvite);
        OnClickedChatTab();
        // Builds a green "allowed" or red "disallowed" notice naming the local player.
        string notice = string.Format("<color=#{0}>{1} is {2} to invite</color>", !canInvite ? "ff0000" : "00ff00", Singleton<SGPlayersManager>.Instance.PlayerMe.Nickname, !canInvite ? "disallowed" : "allowed");
        // Sent with no target room, so it goes to the last joined room, tagged as a notice.
        sfs.Send(new PublicMessageRequest("1" + ChatType.Noti + notice));
    }
}
