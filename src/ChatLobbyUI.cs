/*
 * Lobby chat dialog that rebuilds one label per line of the shared static chat log and lets lines
 * naming a room be clicked to join it. Start caches the SmartFox connection, starts a
 * once-per-second refresh of the in-room user count and subscribes to OnClickJoinRoom, so a room
 * click closes this dialog. AddChatContent splits logChat on newlines and reuses or clones line
 * objects from the lbChatContent template. It wires a line's Button when a token that follows one
 * containing "Room" parses as an integer. OnSubmitChatLobby sends the typed text as a public
 * message.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Requests;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class ChatLobbyUI : UIDialog
{
    /// <summary>
    /// Static, so it outlives this dialog; OnDestroy unsubscribes so the event does not call a
    /// destroyed instance.
    /// </summary>
    public static Action<int> OnClickJoinRoom;

    public InputField inputChatLobby;
    public Text lbCountPlayers;
    public Text lbChatContent;
    public Scrollbar bar;
    public GridLayoutGroup gridContent;

    /// <summary>
    /// Set only in Start, and only when already connected; otherwise it stays null, the count label
    /// stays empty and submits are not sent.
    /// </summary>
    private SmartFox sfs;

    public static string logChat;
    public static string latestChat;
    float originContentHeight;

    List<GameObject> ChatLines = new List<GameObject>();

    void Start() {
        originContentHeight = gridContent.cellSize.y;
        if (OverloadSFS.Instance != null && OverloadSFS.Instance.SFS.IsConnected) {
            sfs = OverloadSFS.Instance.SFS;
        }
        // Invoked by name, so renaming IvkRefreshCountPlayers stops the refresh without a compile
        // error.
        InvokeRepeating("IvkRefreshCountPlayers", 1, 1);
        OnClickJoinRoom += JoinedRoom;
    }

    void OnEnable() {
        AddChatContent(string.Empty, true);
    }

    void OnDestroy() {
        OnClickJoinRoom -= JoinedRoom;
    }

    void IvkRefreshCountPlayers() {
        if (sfs != null && sfs.IsConnected) {
            lbCountPlayers.text = "In Garage: " + SFSUtils.CountAllUsersInJoinedRoom(sfs.RoomManager);
        }
        else {
            lbCountPlayers.text = string.Empty;
        }
    }

    void JoinedRoom(int roomId) {
        CloseDialog();
    }

    public override void Shown() {
        base.Shown();
        lbChatContent.text = logChat;
    }

    /// <summary>
    /// Clones the template label on demand, parents the clone beside the template and moves it to
    /// the first sibling position; the clone copies whatever text the template holds at that
    /// moment.
    /// </summary>
    GameObject getChatLineObj(int index) {
        if (index >= ChatLines.Count) {
            ChatLines.Add(Instantiate(lbChatContent.gameObject));
            ChatLines[ChatLines.Count - 1].transform.SetParent(lbChatContent.transform.parent);
            ChatLines[ChatLines.Count - 1].transform.SetAsFirstSibling();
            ChatLines[ChatLines.Count - 1].transform.localScale = lbChatContent.transform.localScale;
            return ChatLines[ChatLines.Count - 1];
        }
        return ChatLines[index];
    }

    public void AddChatContent(string content, bool isItMe = false) {
        // Nothing is built until other code fills logChat.
        if (logChat == null) {
            return;
        }

        if (isItMe) {
            bar.value = 0f;
        }

        string[] logSplit = logChat.Split('\n');
        for (int i = 0; i < logSplit.Length; i++) {

            if (logSplit[i].Length > 0) {
                // Set before getChatLineObj so a newly cloned line carries this text; after the
                // loop the template holds the last non-empty line, whose height drives the resize
                // below.
                lbChatContent.text = logSplit[i];
                GameObject lineObj = getChatLineObj(i);
                lineObj.SetActive(true);
                // Declared once per line, so each click listener captures that line's own room ID.
                int RoomID = 0;
                var button = lineObj.GetComponent<Button>();

                string[] logSplitToken = logSplit[i].Split(' ');
                for (int u = 1; u < logSplitToken.Length; u++) {
                    // E.g. tokens "[Room" and "12]</color>" become "12", which parses to 12, and
                    // the button then joins room 12.
                    if (logSplitToken[u - 1].Contains("Room")) {
                        logSplitToken[u] = logSplitToken[u].Replace("]</color>", string.Empty);
                        if (int.TryParse(logSplitToken[u], out RoomID)) {
                            button.interactable = true;
                            button.onClick.RemoveAllListeners();
                            button.onClick.AddListener(() => {
                                if (OnClickJoinRoom != null) {
                                    OnClickJoinRoom(RoomID);
                                }
                            });
                        }
                    } else {
                        button.onClick.RemoveAllListeners();
                        button.interactable = false;
                    }
                    
                }
            }
        }

        // Grows the grid to the template's preferred height and shifts it up by the excess; e.g. a
        // cell height of 40 and a preferred height of 100 give height 100 and a y offset of 60.
        if (lbChatContent.preferredHeight > originContentHeight) {
            gridContent.transform.GetComponent<RectTransform>().SetHeight(lbChatContent.preferredHeight);
            gridContent.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, lbChatContent.preferredHeight - originContentHeight);
        }
    }

    public void OnSubmitChatLobby() {
        // Copies the displayed text into the field before the blank check.
        inputChatLobby.text = inputChatLobby.textComponent.text;
        if (inputChatLobby.text.Trim() != string.Empty && sfs != null) {
            sfs.Send(new PublicMessageRequest("0w" + inputChatLobby.text));
            inputChatLobby.text = string.Empty;
        }
    }
}
