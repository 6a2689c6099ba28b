/*
 * Popup of actions for one player in a lobby room. SetInfo stores the player's nickname, uid,
 * level and the host id, places the panel, and shows the kick and invite buttons only to the host;
 * the allow/deny label reflects whether the player's user id is in the room variable
 * "UsersAllowInvite". The info action fetches the profile by request and skips the request when
 * the same uid was fetched successfully last time. The invite toggle edits that id array and sends
 * it back as the room variable, and close plays a shrink animation before the panel is deactivated
 * and the dialog closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using DG.Tweening;
using Sfs2X.Requests;
using Sfs2X.Entities.Variables;
using Sfs2X.Entities;
using RALNEREX.SFS2X.Network;

public class UserActionPopup : UIDialog
{
    public static UserActionPopup Instance;
    public string NickName { get; set; }
    public string Level { get; set; }
    public string uid { get; set; }
    public string hostID { get; set; }
    public GameObject UserActionsObj;
    public Text lbAllowDeny;
    /// <summary>
    /// Order matters: the last entry's parent is the kick button and the second-to-last entry's
    /// parent is the invite button, so at least two entries are needed.
    /// </summary>
    public GameObject[] ButtonActions;

    public const string KEY_CARID = "CAR_ID";
    public const string KEY_NUM_OF_PLAYED = "NUM_OF_PLAYED";

    /// <summary>
    /// uid of the last successful profile fetch; it starts empty, so the first click always sends a
    /// request.
    /// </summary>
    private string tempUID = string.Empty;

    /// <summary>
    /// Car id to play count, built from the last profile response and passed to the profile UI.
    /// </summary>
    private Dictionary<int, int> listMCP;

    void Awake()
    {
        Instance = GetComponent<UserActionPopup>();
    }

    public void SetInfo(Vector3 position, string nickname, string uid, string hostname, string level)
    {
        hostID = hostname;
        NickName = nickname;
        Level = level;
        this.uid = uid;
        UserActionsObj.transform.position = position;
        UserActionsObj.SetActive(true);
        GameObject kickObj = ButtonActions[ButtonActions.Length - 1].transform.parent.gameObject;
        // Only the host sees the kick button.
        kickObj.SetActive(Singleton<SGPlayersManager>.Instance.PlayerMe.UserId == hostID);

        // The user is looked up by name using the uid string; if none is found, isAllowed stays
        // false.
        User user = OverloadSFS.Instance.SFS.UserManager.GetUserByName(uid);
        bool isAllowed = false;
        if (user != null && OverloadSFS.Instance.SFS.LastJoinedRoom.ContainsVariable("UsersAllowInvite"))
        {
            ISFSArray usersAllowInvite = OverloadSFS.Instance.SFS.LastJoinedRoom.GetVariable("UsersAllowInvite").GetSFSArrayValue();
            int pos = ExistUserInInvitableList(user, usersAllowInvite);
            if (pos != -1)
            {
                isAllowed = true;
            }
        }
        // The label is changed only for the host; other players keep whatever text it had before.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.UserId == hostID)
        {
            if (isAllowed)
            {
                lbAllowDeny.text = "Deny Invite";
                lbAllowDeny.color = Color.red;
            }
            else
            {
                lbAllowDeny.text = "Allow Invite";
                lbAllowDeny.color = Color.white;
            }
        }

        // The invite button appears only when the local player is host and the room has a
        // password.
        bool isInviteBtnShow = (Singleton<SGPlayersManager>.Instance.PlayerMe.UserId == hostID && OverloadSFS.Instance.SFS.LastJoinedRoom.IsPasswordProtected);
        ButtonActions[ButtonActions.Length - 2].transform.parent.gameObject.SetActive(isInviteBtnShow);
    }

    public void OnButtonInfoClicked()
    {
        OnButtonCloseClicked();
        // A repeated click for the same uid reopens the profile dialog without a request and
        // relies on it still holding that player's data. tempUID changes only on success, so a
        // failed fetch is retried on the next click.
        if (tempUID == uid)
        {
            UIManager.ShowDialog(UIDialogName.OtherPlayerProfile);
        }
        else
        {
            OverloadSFS.Instance.Request<GetUserInfoResponse>(new GetUserInfoRequest(uid), (res, state, unit) =>
            {
                if (state == SGSFRequestUnit.State.Completed)
                {
                    if (res.ErrorCode == SGSFErrorCode.NONE)
                    {
                        // Filled before the dialog is shown, so listMCP is ready for
                        // ShowMostCharacterPlayed below.
                        ParseArrayObject(res.userMostCharacterPlayed);
                        UIManager.ShowDialog(UIDialogName.OtherPlayerProfile);
                        OtherPlayeProfileUI.Instance.SetPerformance(res.userCountMatchesPlayed.ToString(), res.userCountMatchesWin.ToString(), res.userKillStreak.ToString(), res.userCountKill.ToString(), res.userCountDead.ToString(), res.userCountAssist.ToString());
                        // int.Parse throws a FormatException if the Level string from SetInfo is
                        // not integer text.
                        OtherPlayeProfileUI.Instance.SetPlayerInfo(res.userFbId, NickName, int.Parse(Level), res.userExp);
                        OtherPlayeProfileUI.Instance.ShowMostCharacterPlayed(listMCP);
                        tempUID = uid;
                    }
                }
            });
        }
    }

    public void OnButtonKickClicked()
    {
        OnButtonCloseClicked();
        // The host cannot be kicked; the panel still closes first.
        if (uid == hostID)
        {
            return;
        }
        CustomLobbyHandler.Instance.KickUser(NickName, uid);
    }

    public void OnButtonCloseClicked()
    {
        // Blocks further clicks while the closing animation runs.
        canvasGroup.interactable = false;
        for (int i = 0; i < ButtonActions.Length; i++)
        {
            // Finishing any running tween first makes the new tweens start from final values.
            ButtonActions[i].transform.DOComplete();
            RectTransform ButtonActionRectTransform = ButtonActions[i].GetComponent<RectTransform>();
            // Shrinks each button to zero width while keeping its height, over 0.05 s.
            ButtonActionRectTransform.DOSizeDelta(Vector2.up * ButtonActionRectTransform.GetHeight(), 0.05f).SetEase(Ease.InQuad);
        }
        UserActionsObj.transform.DOComplete();
        // The panel scale starts after the buttons finish (0.05 s delay, 0.1 s run), so the dialog
        // closes about 0.15 s after the click.
        UserActionsObj.transform.DOScale(Vector3.zero, 0.1f).SetEase(Ease.InQuad).SetDelay(0.05f).OnComplete(() =>
        {
            UserActionsObj.SetActive(false);
            CloseDialog();
        });
    }

    public void OnClickedInvitePermission()
    {
        User user = OverloadSFS.Instance.SFS.UserManager.GetUserByName(uid);
        if (user == null)
        {
            return;
        }
        ISFSArray usersAllowInvite = new SFSArray();
        bool isAllowed = false;
        // If the variable exists, the user's id is added when absent and removed at its found
        // position when present; if it does not exist, a new array holding only this id is sent.
        if (OverloadSFS.Instance.SFS.LastJoinedRoom.ContainsVariable("UsersAllowInvite"))
        {
            usersAllowInvite = OverloadSFS.Instance.SFS.LastJoinedRoom.GetVariable("UsersAllowInvite").GetSFSArrayValue();
            int pos = ExistUserInInvitableList(user, usersAllowInvite);
            if (pos == -1)
            {
                usersAllowInvite.AddInt(user.Id);
                isAllowed = true;
            }
            else
            {
                usersAllowInvite.RemoveElementAt(pos);
                isAllowed = false;
            }
        }
        else
        {
            isAllowed = true;
            usersAllowInvite.AddInt(user.Id);
        }

        // The label changes locally before the server has applied the new variable.
        if (!isAllowed)
        {
            lbAllowDeny.text = "Allow Invite";
            lbAllowDeny.color = Color.white;
        }
        else
        {
            lbAllowDeny.text = "Deny Invite";
            lbAllowDeny.color = Color.red;
        }
        // The whole array is sent as the room variable, replacing the previous list.
        RoomVariable roomVariable1 = new SFSRoomVariable("UsersAllowInvite", usersAllowInvite);
        List<RoomVariable> roomVars = new List<RoomVariable>();
        roomVars.Add(roomVariable1);
        OverloadSFS.Instance.SFS.Send(new SetRoomVariablesRequest(roomVars));
    }

    /// <summary>
    /// Rebuilds listMCP from scratch each time. An empty array gives an empty dictionary, and a
    /// repeated car id keeps the last count: entries {CAR_ID 3, 10} and {CAR_ID 3, 12} give {3:
    /// 12}.
    /// </summary>
    private void ParseArrayObject(ISFSArray arrMCP)
    {
        listMCP = new Dictionary<int, int>();
        if (arrMCP.Size() > 0)
        {
            for (int i = 0; i < arrMCP.Size(); i++)
            {
                ISFSObject sfsObj = arrMCP.GetSFSObject(i);
                int carid = sfsObj.GetInt(KEY_CARID);
                int numplayed = sfsObj.GetInt(KEY_NUM_OF_PLAYED);
                if (!listMCP.ContainsKey(carid))
                {
                    listMCP.Add(carid, numplayed);
                }
                else
                {
                    listMCP[carid] = numplayed;
                }
            }
        }
    }

    /// <summary>
    /// Searches from the end and returns the index of the last matching id, or -1 if there is none;
    /// the (int) cast throws if an element is not a boxed int.
    /// </summary>
    private int ExistUserInInvitableList(User u, ISFSArray arrUsersInvitable)
    {
        for (int i = arrUsersInvitable.Size() - 1; i >= 0; i--)
        {
            if (u.Id == (int)arrUsersInvitable.GetElementAt(i))
            {
                return i;
            }
        }
        return -1;
    }

}
