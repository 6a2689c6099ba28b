/*
 * Shows the list of custom rooms on the garage screen. Enabling the component clears the selection
 * and sends a "getCustomRooms" extension request. The server's reply, and its pushes for added or
 * removed rooms, are handled by OnExtensionResponse, which keeps listCustomRooms keyed by room id
 * and then redraws through LoadRoomObject. Row objects are pooled: each redraw hides every row and
 * reactivates one row per room. The selection lives in static fields that the join handlers read;
 * they send "joinCustomRoom" directly, or first open the password panel when the selected room is
 * protected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class ListCustomRoomUI : MonoBehaviour
{
    public static ListCustomRoomUI Instance;

    public GameObject btnBackRoomList;
    public GameObject roomItemPrefab;
    public GameObject roomContent;
    public GameObject roomPassUI;
    public GameObject loadingObj;
    /// <summary>
    /// Keyed by server room id. A "getCustomRooms" reply only adds or updates entries, so an entry
    /// is deleted only by a "customRoomRemoved" push.
    /// </summary>
    public Dictionary<int, CWCustomRoom> listCustomRooms = new Dictionary<int, CWCustomRoom>(); // list CustomRooms get from server

    public InputField inputSearchHost;
    public InputField inputEnterRoomPass;

    /// <summary>
    /// Static selection state shared with the code that picks a room. A roomIdSelected of -1 means
    /// nothing is selected, and both join handlers return early on it.
    /// </summary>
    public static bool roomPassProtected;
    public static int roomIdSelected;
    public static string titlePassRoom;

    /// <summary>
    /// Pool of instantiated row objects under roomContent, created on the first LoadRoomObject
    /// call.
    /// </summary>
    private List<GameObject> listRoomObj;

    private void Awake()
    {
        // The static Instance points at this component; if several exist, the one that woke last
        // wins.
        Instance = GetComponent<ListCustomRoomUI>();
    }

    private void OnEnable()
    {
        // The selection is cleared on every enable, so a room picked before the list was last
        // closed must be picked again before it can be joined.
        roomIdSelected = -1;
        ListCustomRoomUI.roomPassProtected = false;
        titlePassRoom = string.Empty;
        ManualSingletonMono<GarageSceneController>.Instance.characterList.SetActive(false);
        btnBackRoomList.SetActive(true);
        // The loading indicator stays visible until LoadRoomObject runs after the server reply.
        loadingObj.SetActive(true);
        var sendObject = new SFSObject();
        ExtensionRequest request = new ExtensionRequest("getCustomRooms", sendObject);
        OverloadSFS.Instance.SFS.Send(request); // request server and get list custom room
    }

    private void OnDisable()
    {
        // Also hides the password panel, so it is not left open the next time the list is shown.
        btnBackRoomList.SetActive(false);
        roomPassUI.SetActive(false);
    }

    /// <summary>
    /// Returns the first inactive pooled row and creates a new one only when every row is in use.
    /// Because LoadRoomObject deactivates all rows first, rows are reused in pool order. With 3
    /// pooled rows and 5 rooms, the 3 rows are reused and 2 are instantiated. With 5 pooled rows
    /// and 2 rooms, the last 3 rows stay hidden.
    /// </summary>
    private GameObject GetRoomObj()
    {
        for (int i = 0; i < listRoomObj.Count; i++)
        {
            if (!listRoomObj[i].activeInHierarchy)
            {
                return listRoomObj[i];
            }
        }
        listRoomObj.Add(SGGameObjectUtils.LoadGameObject(roomContent.transform, roomItemPrefab));
        return listRoomObj.Last();
    }

    /// <summary>
    /// Rebuilds the visible rows from listCustomRooms, one row per entry in dictionary enumeration
    /// order, then hides the loading indicator.
    /// </summary>
    public void LoadRoomObject()
    {
        int index = 0;
        if (listRoomObj == null)
        {
            listRoomObj = new List<GameObject>();
        }
        // Every row is hidden first, so rows for removed rooms disappear and GetRoomObj treats
        // them as free.
        for (int i = 0; i < listRoomObj.Count; i++)
        {
            listRoomObj[i].SetActive(false);
        }
        foreach(KeyValuePair<int,CWCustomRoom> cr in listCustomRooms)
        {
            CustomRoomItem roomItem = null;
            GameObject itemObj = GetRoomObj();
            itemObj.SetActive(true);
            // The row's GameObject name is the room id as text.
            itemObj.name = cr.Key + string.Empty;
            if (itemObj.GetComponent<CustomRoomItem>() != null)
            {
                roomItem = itemObj.GetComponent<CustomRoomItem>();
            }

            if (roomItem != null)
            {
                roomItem.roomId = cr.Key;
                roomItem.lbHostId.text = cr.Key + string.Empty;
                roomItem.lbPlayers.text = cr.Value.countUserInRoom + "/" + cr.Value.maxUserInRoom;

                // The first three children of modeParentObj are mode badges: index 0 for
                // "customsolo", 1 for "customteam" and 2 for "customteamcapture". Exactly one is
                // turned on. For any other groupId none of the three is touched, so a reused row
                // keeps the badges of its previous room.
                if (cr.Value.groupId == "customsolo")
                {
                    roomItem.modeParentObj.transform.GetChild(0).gameObject.SetActive(true);
                    roomItem.modeParentObj.transform.GetChild(1).gameObject.SetActive(false);
                    roomItem.modeParentObj.transform.GetChild(2).gameObject.SetActive(false);
                }
                else if (cr.Value.groupId == "customteam")
                {
                    roomItem.modeParentObj.transform.GetChild(0).gameObject.SetActive(false);
                    roomItem.modeParentObj.transform.GetChild(1).gameObject.SetActive(true);
                    roomItem.modeParentObj.transform.GetChild(2).gameObject.SetActive(false);
                }
                else if (cr.Value.groupId == "customteamcapture")
                {
                    roomItem.modeParentObj.transform.GetChild(0).gameObject.SetActive(false);
                    roomItem.modeParentObj.transform.GetChild(1).gameObject.SetActive(false);
                    roomItem.modeParentObj.transform.GetChild(2).gameObject.SetActive(true);
                }
                if (cr.Value.isPassProtected)
                {
                    roomItem.lockIcon.SetActive(true);
                }
                else
                {
                    roomItem.lockIcon.SetActive(false);
                }
            }

            // The map sprite is looked up by the room's mapId. When the map config has no entry,
            // the row keeps whatever sprite it already had.
            ConfigMapRecord configMapInfo = SGConfigManager.configMaps.GetMapByID(cr.Value.mapId);
            if (configMapInfo != null)
            {
                roomItem.imgMap.sprite = SpriteRepository.GetMapSprite(configMapInfo.iconName);
            }

            roomItem.gameObject.SetActive(true);
            index++;
        }
        loadingObj.SetActive(false);
    }

    /// <summary>
    /// Dispatches on the response's "cmd" value and reads "params" as an SFSObject. Commands other
    /// than the three below are ignored.
    /// </summary>
    public void OnExtensionResponse(Sfs2X.Core.BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        SFSObject dataParams = (SFSObject)evt.Params["params"];

        switch (cmd)
        {
            case "getCustomRooms":
                // Each array element is merged into listCustomRooms. A new id gets a fresh
                // CWCustomRoom. An existing id has its map, mode, counts and lock flag
                // overwritten, and its stored title is kept. The list is redrawn only when the
                // reply contains "arrRooms".
                if (dataParams.ContainsKey("arrRooms"))
                {
                    ISFSArray arrRooms = dataParams.GetSFSArray("arrRooms");
                    for (int i = 0; i < arrRooms.Size(); i++)
                    {
                        SFSObject objRoom = (SFSObject)arrRooms.GetElementAt(i);
                        int roomId = objRoom.GetInt("roomId");
                        int mapId = objRoom.GetInt("mapId");
                        int countUserInRoom = objRoom.GetInt("countUserInRoom");
                        int maxUsers = objRoom.GetInt("maxUsers");
                        bool isPassProtected = objRoom.GetBool("passProtected");
                        string groupId = objRoom.GetUtfString("groupId");
                        string roomTitle = objRoom.GetUtfString("roomTitle");
                        // mapName stays empty when the map id is not in the local config.
                        string mapName = string.Empty;
                        ConfigMapRecord configMapInfo = SGConfigManager.configMaps.GetMapByID(mapId);
                        if (configMapInfo != null)
                        {
                            mapName = configMapInfo.titleName;
                        }

                        if (!listCustomRooms.ContainsKey(roomId))
                        {
                            CWCustomRoom cr = new CWCustomRoom(roomId, mapId, countUserInRoom, maxUsers, mapName, roomTitle, groupId, isPassProtected);
                            listCustomRooms[roomId] = cr;
                        }
                        else
                        {
                            listCustomRooms[roomId].mapId = mapId;
                            listCustomRooms[roomId].groupId = groupId;
                            listCustomRooms[roomId].maxUserInRoom = maxUsers;
                            listCustomRooms[roomId].countUserInRoom = countUserInRoom;
                            listCustomRooms[roomId].maxUserInRoom = maxUsers;
                            listCustomRooms[roomId].mapName = mapName;
                            listCustomRooms[roomId].isPassProtected = isPassProtected;
                        }
                    }
                    LoadRoomObject();
                }
                break;

            case "customRoomAdded":
                if (dataParams.ContainsKey("roomId"))
                {
                    int roomId = dataParams.GetInt("roomId");
                    // A push for an id already in the list is logged as an error and does not
                    // trigger a redraw.
                    if (!listCustomRooms.ContainsKey(roomId))
                    {
                        int mapId = dataParams.GetInt("mapId");
                        int countUserInRoom = dataParams.GetInt("countUserInRoom");
                        int maxUsers = dataParams.GetInt("maxUsers");
                        bool isPassProtected = dataParams.GetBool("passProtected");
                        string groupId = dataParams.GetUtfString("groupId");
                        string roomTitle = dataParams.GetUtfString("roomTitle");
                        string mapName = string.Empty;
                        ConfigMapRecord configMapInfo = SGConfigManager.configMaps.GetMapByID(mapId);
                        if (configMapInfo != null)
                        {
                            mapName = configMapInfo.titleName;
                        }
                        CWCustomRoom cr = new CWCustomRoom(roomId, mapId, countUserInRoom, maxUsers, mapName, roomTitle, groupId, isPassProtected);
                        listCustomRooms[roomId] = cr;
                        // Add Room
                        LoadRoomObject();
                    }
                    else { UnityEngine.Debug.LogError("WTF!!! Room moi tao ma` da co san trong list???"); }
                }
                break;

            case "customRoomRemoved":
                if (dataParams.ContainsKey("roomId"))
                {
                    listCustomRooms.Remove(dataParams.GetInt("roomId")); // Remove Room
                }
                // The redraw runs even when the message has no "roomId", so every removal push
                // rebuilds the list.
                LoadRoomObject();
                break;
        }
    }

    /// <summary>
    /// Open rooms are joined at once with "joinCustomRoom", which carries the room id plus the car
    /// index and support skill from their static selections. Protected rooms only open the password
    /// panel, whose submit button goes to OnClickedJoinRoomPass.
    /// </summary>
    public void OnClickedJoinRoom()
    {
        if (roomIdSelected == -1)
        {
            return;
        }

        if (!ListCustomRoomUI.roomPassProtected)
        {
            ISFSObject args = new SFSObject();
            args.PutInt("RoomID", roomIdSelected);
            args.PutInt("car_chosen", CarListComp.selectedIdxCar);
            args.PutInt("support_skill", SkillListComp.idSkillChosen);
            ExtensionRequest request = new ExtensionRequest("joinCustomRoom", args);
            // With no SmartFox connection object, the request is not sent and a network error is
            // shown instead.
            if (OverloadSFS.Instance.SFS != null)
            {
                OverloadSFS.Instance.SFS.Send(request);
            }
            else
            {
                OverloadSFS.Instance.ShowNetworkError(string.Empty);
            }
        }
        else
        {
            roomPassUI.SetActive(true);
        }
    }

    /// <summary>
    /// Restores the garage model, menu button and skin-unlock button, then disables this object.
    /// Disabling runs OnDisable, which hides the back button and the password panel.
    /// </summary>
    public void OnClickedBack()
    {
        ManualSingletonMono<GarageSceneController>.Instance.SetActiveGarageModel(true);
        ManualSingletonMono<GarageSceneController>.Instance.btnMenu.SetActive(true);
        ManualSingletonMono<GarageSceneController>.Instance.OnShowUnlockSkinButton();

        this.gameObject.SetActive(false);
    }

    public void OnSubmitSearchHost()
    {
        if (inputSearchHost.text != string.Empty)
        {

        }
    }

    public void OnExitRoomPass()
    {
        roomPassUI.SetActive(false);
    }

    /// <summary>
    /// Sends the same request as OnClickedJoinRoom with the entered password added under "Pass". An
    /// empty password sends nothing. The field is cleared after a send or an empty entry, but with
    /// no room selected the method returns before clearing it.
    /// </summary>
    public void OnClickedJoinRoomPass()
    {
        string pass = inputEnterRoomPass.text;
        if (pass != string.Empty)
        {
            if(roomIdSelected == -1)
            {
                return;
            }
            ISFSObject args = new SFSObject();
            args.PutInt("RoomID", roomIdSelected);
            args.PutInt("car_chosen", CarListComp.selectedIdxCar);
            args.PutInt("support_skill", SkillListComp.idSkillChosen);
            args.PutUtfString("Pass", pass);
            ExtensionRequest request = new ExtensionRequest("joinCustomRoom", args);
            if (OverloadSFS.Instance.SFS != null)
            {
                OverloadSFS.Instance.SFS.Send(request);
            }
            else
            {
                OverloadSFS.Instance.ShowNetworkError(string.Empty);
            }
        }
        inputEnterRoomPass.text = string.Empty;
    }
}
