/*
 * Runs the pre-battle lobby panel, either for a joined SmartFox room or for offline practice.
 * OnEnable hides the garage UI and shows the map, skill and team panels; for online rooms it also
 * reads the last joined room and starts listening for user variable changes. In team modes,
 * OnLoadTeam rebuilds the teammate slots from room data every second. OnUserVarUpdate patches
 * those slots between polls when a car or skill changes. A countdown is fed either by
 * OnTimeCountdown or by the local ManualCountDown timer, which loads the online map scene at zero
 * and locks the back button near the end. OnDisable cancels all timers, removes the listener and
 * gives the garage UI back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using System;
using System.Text;

public class PrepareBattleUI : MonoBehaviour
{
    public GameObject btnBack;
    public GameObject chooseSkillPageUI;
    public GameObject chooseSkillUI;
    public GameObject inviteChatUI;
    public GameObject rightPracticeUI;
    public GameObject teamSelectionUI;
    public GameObject btnPrevSelectMap;
    public GameObject btnNextSelectMap;
    public GameObject glowPlayButton;

    public GameObject bgTeamA;
    public GameObject bgTeamB;

    public Button btnPlayPractice;
    public Image glowSelectedSkill;
    public Image imgIconSelectedSkill;
    public Image imgMap;
    public Image imgMapPractice;
    public Image imgSkinUI;

    public Mask maskCharacterList;

    public Text lbTimeCountdown;
    public Text lbMsgContent;
    public Text lbMapName;
    public Text lbMapNamePractice;
    public Text lbNumBest;
    public Text lbSkillSelected;
    public Text lbSkinName;
    public Text lbRole;
    public Text lbNoti;

    public InputField inputChat;

    public Scrollbar bar;

    /// <summary>
    /// Indexed by a skin record's type in LoadSkin, so it needs one entry for every type value the
    /// skin config uses.
    /// </summary>
    public Color[] carSkinNameColor;

    /// <summary>
    /// Wraps the same field that OnEnable overwrites with the connection's last joined room, so a
    /// value set from outside lasts only until the panel is next enabled.
    /// </summary>
    public Sfs2X.Entities.Room CurrentRoom
    {
        get { return currentRoom; }
        set { currentRoom = value; }
    }
    /// <summary>
    /// Stays null when no OverloadSFS instance exists, as in offline play; the room, listener and
    /// chat code reach it only through the online paths.
    /// </summary>
    SmartFox sfs;
    /// <summary>
    /// Its PageID is copied from the local player's selected skill table in Awake and again on each
    /// enable while online.
    /// </summary>
    public SkillPageItemComp selectedSkillPage;

    /// <summary>
    /// Practice map index, wrapped at both ends by OnClickedSelectMap. PlayPractice_Coroutine also
    /// uses it as a position in the MapName enum's values.
    /// </summary>
    int curSelectedIndexMap = 0;
    /// <summary>
    /// Slot 0 is kept for the local player. OnLoadTeam fills slots 1 and 2 with teammates and
    /// stores their user names in uid, which OnUserVarUpdate later matches against.
    /// </summary>
    public TeamSlotPrepareUI[] teamSlots;

    /// <summary>
    /// Index into the current skin group: LoadSkin reads it to set skinId, and practice launch
    /// copies it into SkinListComp.selectedIdxSkin.
    /// </summary>
    [System.NonSerialized]
    public int selectedSkinIndex;

    List<ConfigSkinRecord> configSkins;

    /// <summary>
    /// Seconds left as last shown. The back button's confirm handler compares it with
    /// timeLockQuitMatch, so before any countdown arrives the starting value of 20 decides whether
    /// quitting is still allowed.
    /// </summary>
    int currentTimeCountdown = 20;

    /// <summary>
    /// While true, OnTimeCountdown ignores outside countdown updates so the local timer alone
    /// drives the label; OnDisable clears it.
    /// </summary>
    public bool isManualCountdown { get; set; }
    /// <summary>
    /// Seconds left on the local timer, decremented once per tick by InvokeManualCountdown.
    /// </summary>
    int timeManualCountdown = 0;

    /// <summary>
    /// Room in current multiplay game
    /// </summary>
    Room currentRoom;
    /// <summary>
    /// ID of room which the player choose to enter
    /// </summary>
    int currentRoomID = 0;
    /// <summary>
    /// Result of skin's user of all teams
    /// </summary>
    public static int skinId = 0;
    /// <summary>
    /// Collects every chat line received while this component lives, so the label shows the whole
    /// history as one rich-text string.
    /// </summary>
    StringBuilder sbChat = new StringBuilder();

    /// <summary>
    /// Set on enable from the room's group; on quit it decides whether the garage menu button comes
    /// back.
    /// </summary>
    bool isQuickPlayRoom = false;
    /// <summary>
    /// Set once a leave request is sent so a second back press does nothing; OnQuitPrepareBattleUI
    /// clears it.
    /// </summary>
    public bool isQuittingRoom = false;

    /// <summary>
    /// Awake runs before the first OnEnable, so the connection reference is in place when OnEnable
    /// checks it.
    /// </summary>
    void Awake()
    {
        if (OverloadSFS.Instance != null)
            sfs = OverloadSFS.Instance.SFS;

        // Offline play has no player skill table to read, so the page is left hidden and
        // untouched.
        if (!GarageSceneController.Instance.isOfflineMode)
        {
            selectedSkillPage.PageID = SGPlayersManager.Instance.PlayerMe.selectedTableSkill;
            selectedSkillPage.gameObject.SetActive(true);
        }
    }
    
    void OnEnable()
    {
        // Only a joined room supplies map, mode and team data; without one, currentRoomID drops to
        // 0.
        if (sfs != null && sfs.LastJoinedRoom != null)
        {
            currentRoom = sfs.LastJoinedRoom;
            currentRoomID = currentRoom.Id;
            // Rooms in the "quicksolo" group are treated as quick play; every other group counts
            // as a custom room.
            isQuickPlayRoom = sfs.LastJoinedRoom.GroupId == "quicksolo" ? true : false;
            
            // Subscribe to UserVariablesUpdate
            sfs.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVarUpdate);

            GarageSceneController.Instance.SetActiveTopToggle(false);
            GarageSceneController.Instance.bgTopToggle.SetActive(false);
        }
        else
        {
            currentRoomID = 0;
        }

        // The notification label shows only in Practice; the offline branch below hides it again
        // even then.
        if (GarageSceneController.Instance.currentGameMode == GameMode.Practice)
            lbNoti.gameObject.SetActive(true);
        else lbNoti.gameObject.SetActive(false);

        // Update skill selected page
        if (!GarageSceneController.Instance.isOfflineMode)
        {
            selectedSkillPage.PageID = SGPlayersManager.Instance.PlayerMe.selectedTableSkill;
            GarageSceneController.Instance.carListComp.HideCarItemsByLevelUnlock();
        }
        else
        {
            // disable notification in training mode
            lbNoti.gameObject.SetActive(false);
        }
        // Resets the practice controls to off first; the practice branch further down turns the
        // map arrows and play button back on.
        btnPrevSelectMap.SetActive(false);
        btnNextSelectMap.SetActive(false);
        btnPlayPractice.interactable = false;
        glowPlayButton.SetActive(false);
        teamSelectionUI.SetActive(false);

        // Hides the garage screens behind this panel; OnDisable and OnQuitPrepareBattleUI restore
        // the parts they own.
        GarageSceneController.Instance.btnMenu.SetActive(false);
        GarageSceneController.Instance.gameModeUI.SetActive(false);
        GarageSceneController.Instance.quickPlayUI.gameObject.SetActive(false);
        GarageSceneController.Instance.customRoomUI.gameObject.SetActive(false);
        GarageSceneController.Instance.mainGarageUI.SetActive(false);
        GarageSceneController.Instance.modelGarage.SetActive(false);
        GarageSceneController.Instance.gameModeUI.SetActive(false);
        GarageSceneController.Instance.playerPropComp.gameObject.SetActive(false);
        GarageSceneController.Instance.lbPlayerName.gameObject.SetActive(false);

        imgMap.gameObject.SetActive(true);

        GarageSceneController.Instance.characterList.SetActive(true);
        GarageSceneController.Instance.cameraOrbit.enabled = true;
        btnBack.SetActive(true);

        maskCharacterList.showMaskGraphic = true;

        // The chosen support skill id is static state set elsewhere; an unknown id leaves the
        // previous icon and name in place.
        ConfigSupportSkillRecord selectedSk = SGConfigManager.configSupportSkill.GetSkillByID(SkillListComp.idSkillChosen);
        if (selectedSk != null)
        {
			imgIconSelectedSkill.sprite = SpriteRepository.GetSkillSprite (selectedSk.iconName);
            imgIconSelectedSkill.SetNativeSize();
            // SetNativeSize runs first, so the 1.5x scale applies to the sprite's own pixel size.
            imgIconSelectedSkill.transform.localScale = new Vector3(1.5f, 1.5f,1.5f);
            lbSkillSelected.text = selectedSk.name;
        }

        teamSelectionUI.gameObject.SetActive(false);
        // Practice needs no room or countdown: the countdown label reads PLAY, chat is hidden, and
        // the right panel with the map arrows is shown.
        if (GarageSceneController.Instance.currentGameMode == GameMode.Practice)
        {
            lbTimeCountdown.text = "PLAY";

            inviteChatUI.SetActive(false);
            rightPracticeUI.SetActive(true);
            
            btnNextSelectMap.SetActive(true);
            btnPrevSelectMap.SetActive(true);
            
            btnPlayPractice.interactable = true;
            glowPlayButton.SetActive(true);
            imgMap.gameObject.SetActive(false);
            // Appending string.Empty turns the stored best-kill integer into label text.
            lbNumBest.text = SGLocalDataManager.LoadData<int>(LocalDataType.BestKill) + string.Empty;
        }
        else
        {
            rightPracticeUI.SetActive(false);
            // With GameMode.None the team panel stays hidden and team polling never starts.
            if (GarageSceneController.Instance.currentGameMode != GameMode.None)
            {
                teamSelectionUI.SetActive(true);

                // Load Team
                InvokeRepeating("OnLoadTeam", 0, 1);
            }
            
            // This branch expects a joined room that carries a mapId variable; currentRoom was
            // taken from the connection's last joined room above.
            int mapID = currentRoom.GetVariable("mapId").GetIntValue();
            ConfigMapRecord m = SGConfigManager.configMaps.GetMapByID(mapID);
            if (m != null)
            {
                imgMap.sprite = SpriteRepository.GetMapSprite(m.iconName);
                lbMapName.text = m.titleName;
            }
            
            inviteChatUI.SetActive(true);
            lbTimeCountdown.text = string.Empty;

            if (currentRoom.ContainsVariable("gameMode"))
            {
                int gameMode = currentRoom.GetVariable("gameMode").GetIntValue();
                // Values 0, 1 and 2 set the mode label's text; any other value leaves the old text
                // but still shows the label.
                switch(gameMode)
                {
                    case 0:
                        GarageSceneController.Instance.lbGameMode.text = "DEATHMATCH";
                        break;
                    case 1:
                        GarageSceneController.Instance.lbGameMode.text = "TEAM DEATHMATCH";
                        break;
                    case 2:
                        GarageSceneController.Instance.lbGameMode.text = "CAPTURE THE POINT";
                        break;
                }
                GarageSceneController.Instance.lbGameMode.gameObject.SetActive(true);
            }
        }
    }

    void OnDisable()
    {
        // CancelInvoke without arguments stops both the OnLoadTeam poll and any running manual
        // countdown.
        CancelInvoke();
        // Cleared so the next session accepts countdown updates from OnTimeCountdown again.
        isManualCountdown = false;
        btnBack.SetActive(false);
        maskCharacterList.showMaskGraphic = false;
        GarageSceneController.Instance.carListComp.ShowCarItemsByLevelUnlock();
        GarageSceneController.Instance.playerPropComp.gameObject.SetActive(true);
        GarageSceneController.Instance.lbPlayerName.gameObject.SetActive(true);

        GarageSceneController.Instance.lbGameMode.gameObject.SetActive(false);

        if (sfs != null && sfs.LastJoinedRoom != null)
        {
            sfs.RemoveEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVarUpdate);
        }
    }
    
    /// <summary>
    /// Adds one colored line per message: green for the local player, blue for others, followed by
    /// the sender's NICK_NAME variable and the text.
    /// </summary>
    public void OnPublicMessage(BaseEvent evt, string msg)
    {
        User sender = (User)evt.Params["sender"];

        if (sender.IsItMe)
            sbChat.Append("<color=#00FF00>");
        else
            sbChat.Append("<color=#3B9EFFFF>");

        sbChat.Append( (sender.GetVariable("NICK_NAME").GetStringValue())); 
        sbChat.Append(":</color> ");
        sbChat.Append(msg);
        sbChat.Append("\n");

        lbMsgContent.text = sbChat.ToString();
        // The y position follows the text height; for example, a preferred height of 200 gives y =
        // 200 / 2 + 30 = 130.
        lbMsgContent.rectTransform.anchoredPosition = new Vector3(0, lbMsgContent.preferredHeight/2 + 30 );
    }

    /// <summary>
    /// Only "customRoomRemoved" is handled. It closes the panel when the removed room id equals the
    /// room joined on enable.
    /// </summary>
    public void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        switch (cmd)
        {
            case "customRoomRemoved":
                {
                    Debug.LogWarning("Prepare Custom Room Removed");
                    ISFSObject dataObj = (SFSObject)evt.Params["params"];
                    if (dataObj.ContainsKey("roomId"))
                    {
                        int roomId = dataObj.GetInt("roomId");
                        if (roomId == currentRoomID)
                        {
                            //room is removed
                            UIManager.ShowMessage("Others Players Left Room.\nBattle Cannot Start.");
                            // Called without the practice flag, so the garage model and menu
                            // button come back only through the online branch of the quit method.
                            OnQuitPrepareBattleUI();
                        }
                    }
                }
                break;


            default: break;
        }
        
    }

    /// <summary>
    /// Applies live changes to team, car and skill variables. Car and skill changes are shown only
    /// for users on the local player's team: the local player goes to slot 0, and others go to the
    /// slot whose uid OnLoadTeam assigned. A teammate without a matching slot waits for the next
    /// poll.
    /// </summary>
    void OnUserVarUpdate(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        ArrayList changedVars = (ArrayList)evt.Params["changedVars"];

        // Update team
        if( changedVars.Contains("team") )
        {
            // Only the local player's own team change is stored; other users' team changes are
            // picked up by the next OnLoadTeam pass.
            if (user.Name == sfs.MySelf.Name)
            {
                {
                    int teamIndex = user.GetVariable("team").GetIntValue();
                    SGPlayersManager.Instance.PlayerMe.Team = (byte)teamIndex;
                }
            }
        }

        // Update Car
        if (changedVars.Contains("car_chosen"))
        {
            {
                int charId = user.GetVariable("car_chosen").GetIntValue();

                if (user.ContainsVariable("team"))
                {
                    if (user.GetVariable("team").GetIntValue() == SGPlayersManager.Instance.PlayerMe.Team) //player's teammate
                    {
                        // The slot sprite name is the character's icon name with "_ranking"
                        // appended.
                        string charSprite = SGConfigManager.configCharacter.GetCharByID(charId).characterIcon + "_ranking";
                        // The self path fills slot 0 without setting its uid; OnLoadTeam sets that
                        // uid.
                        if (user.IsItMe)
                        {
                            teamSlots[0].gameObject.SetActive(true);
							teamSlots[0].imgCharacter.sprite = SpriteRepository.GetCharacterSprite(charSprite);
                        }
                        else
                        {
                            for (int charSlotIndex = 0; charSlotIndex < teamSlots.Length; charSlotIndex++)
                            {
                                if (teamSlots[charSlotIndex].uid == user.Name)
                                {
                                    teamSlots[charSlotIndex].gameObject.SetActive(true);
									teamSlots[charSlotIndex].imgCharacter.sprite = SpriteRepository.GetCharacterSprite( charSprite );
                                    teamSlots[charSlotIndex].lbNickname.text = (user.GetVariable("NICK_NAME").GetStringValue());
                                    teamSlots[charSlotIndex].lbLevel.text = (user.GetVariable("LEVEL").GetIntValue()).ToString();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Update Skill
        if (changedVars.Contains("support_skill"))
        {
            {
                int skillId = user.GetVariable("support_skill").GetIntValue();

                if (user.ContainsVariable("team"))
                {
                    if (user.GetVariable("team").GetIntValue() == SGPlayersManager.Instance.PlayerMe.Team) //player's teammate
                    {
                        // Looks up the icon from the skill config; SetNativeSize below then sizes
                        // the image to the new sprite.
                        string iconFile = SGConfigManager.configSupportSkill.GetSkillByID(skillId).iconName;
                        if (user.IsItMe)
                        {
                            teamSlots[0].gameObject.SetActive(true);
							teamSlots[0].imgSupportSkill.sprite = SpriteRepository.GetSkillSprite(iconFile);
                            teamSlots[0].imgSupportSkill.SetNativeSize();                           
                        }
                        else
                        {
                            for (int skillSlotIndex = 0; skillSlotIndex < teamSlots.Length; skillSlotIndex++)
                            {
                                if (teamSlots[skillSlotIndex].uid == user.Name)
                                {
                                    teamSlots[skillSlotIndex].gameObject.SetActive(true);
									teamSlots[skillSlotIndex].imgSupportSkill.sprite = SpriteRepository.GetSkillSprite( iconFile );
                                    teamSlots[skillSlotIndex].imgSupportSkill.SetNativeSize();
                                    teamSlots[skillSlotIndex].lbNickname.text = (user.GetVariable("NICK_NAME").GetStringValue());
                                    teamSlots[skillSlotIndex].lbLevel.text = (user.GetVariable("LEVEL").GetIntValue()).ToString();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }


    #region UI_EVENT
    public void OnClickedChooseSkillPage()
    {
        chooseSkillPageUI.SetActive(true);
    }

    public void OnClickedHideSkillPage()
    {
        chooseSkillPageUI.SetActive(false);
    }

    public void OnClickedChooseSkill()
    {
        chooseSkillUI.SetActive(true);
        // Full alpha lights the glow while the skill chooser is open.
        glowSelectedSkill.color = new Color(1, 1, 1, 1);
    }

    public void OnClickedHideChooseSkill()
    {
        chooseSkillUI.SetActive(false);
        // The alpha drops to a tiny non-zero value, so the glow looks hidden while its Image stays
        // enabled.
        glowSelectedSkill.color = new Color(1, 1, 1, 0.003921569f);
    }

    /// <summary>
    /// Outside practice, Yes leaves the room only while the countdown is still above
    /// timeLockQuitMatch. For example, with a lock of 5 and 4 seconds left, it just hides the back
    /// button. The panel is not closed here. In practice mode the panel closes at once.
    /// </summary>
    public void OnClickedBackPrepareBattleUI()
    {
        if (isQuittingRoom) return;

        if (GarageSceneController.Instance.currentGameMode != GameMode.Practice)
        {
            UIManager.ShowMessage("Are you sure to quit match?", "WARNING", MessageBox.Buttons.YesNo, (callback) =>
            {
                if (callback == MessageBox.DialogResult.Yes)
                {
                    // The lock is checked again inside the callback because the countdown may
                    // reach the lock while the dialog is open.
                    if (currentTimeCountdown <= SGConfigManager.configUtility.record.timeLockQuitMatch)
                    {
                        btnBack.gameObject.SetActive(false);
                        return true;
                    }

                    // Set before sending so repeated presses are ignored until the panel is
                    // closed.
                    this.isQuittingRoom = true;
                    sfs.Send(new LeaveRoomRequest(this.currentRoom));
                }
                return true;
            });
        }
        else
            OnQuitPrepareBattleUI(true);
    }

    public void OnClickedPlayPractice()
    {
        // Online rooms start through the countdown, so this button starts a game only in Practice.
        if (GarageSceneController.Instance.currentGameMode == GameMode.Practice)
        {
            StartCoroutine(PlayPractice_Coroutine());
        }

    }

    /// <summary>
    /// Steps the map index and wraps it without modulo: with 4 maps, 3 + 1 gives 0 and 0 - 1 gives
    /// 3, but 0 + 5 also gives 0. The index is then passed as the map id to GetMapByID.
    /// </summary>
    public void OnClickedSelectMap(int step)
    {
        curSelectedIndexMap += step;

        if (curSelectedIndexMap >= SGConfigManager.configMaps.Records.Count)
        {
            curSelectedIndexMap = 0;
        }
        else if (curSelectedIndexMap < 0)
        {
            curSelectedIndexMap = SGConfigManager.configMaps.Records.Count - 1;
        }

        ConfigMapRecord m = SGConfigManager.configMaps.GetMapByID(curSelectedIndexMap);
        if (m != null)
        {
            imgMapPractice.sprite = SpriteRepository.GetMapSprite(m.iconName);
            lbMapNamePractice.text = m.titleName;
        }
    }

    /// <summary>
    /// Deactivating this object triggers OnDisable, which stops the timers and the listener before
    /// the garage UI is restored.
    /// </summary>
    public void OnQuitPrepareBattleUI(bool isPracticeMode = false)
    {
        this.isQuittingRoom = false;
        imgMap.gameObject.SetActive(false);
        gameObject.SetActive(false);
        GarageSceneController.Instance.modelGarage.SetActive(true);

        if (isPracticeMode)
        {
            GarageSceneController.Instance.SetActiveGarageModel(true);
            GarageSceneController.Instance.btnMenu.SetActive(true);
        }
        GarageSceneController.Instance.OnShowUnlockSkinButton();
        if (!GarageSceneController.Instance.isOfflineMode)
        {
            // After a quick play room the menu button is restored as well; after a custom room
            // only the main garage and top toggle come back.
            if (isQuickPlayRoom)
                GarageSceneController.Instance.btnMenu.SetActive(true);
            GarageSceneController.Instance.mainGarageUI.SetActive(true);
            GarageSceneController.Instance.SetActiveTopToggle(true);
        }
    }
    #endregion

    /// <summary>
    /// Runs every second in team modes. It first finds the local player in the room's
    /// listPlayerInRoom array and takes the team from slot parity: slot 3 gives team 1, slot 4
    /// gives team 0. It then rebuilds teammate slots from the room's player list, showing at most
    /// two teammates.
    /// </summary>
    public void OnLoadTeam()
    {
        if (currentRoom.ContainsVariable("listPlayerInRoom"))
        {
            ISFSArray arrRoomVar = currentRoom.GetVariable("listPlayerInRoom").GetSFSArrayValue();
            for (int i = 0; i < arrRoomVar.Size(); i++)
            {
                ISFSObject obj = arrRoomVar.GetSFSObject(i);
                if (obj != null)
                {
                    // If the local uid is missing from the list, Team and SlotId keep their
                    // previous values.
                    if (obj.GetUtfString("uid") == sfs.MySelf.Name)
                    {
                        int slot = obj.GetByte("slot");
                        SGPlayersManager.Instance.PlayerMe.Team = (slot % 2) != 0 ? (byte)1 : (byte)0;
                        SGPlayersManager.Instance.PlayerMe.SlotId = (byte)slot;

                        if (SGPlayersManager.Instance.PlayerMe.Team == 0)
                        {
                            bgTeamA.SetActive(true);
                            bgTeamB.SetActive(false);
                        }
                        else
                        {
                            bgTeamA.SetActive(false);
                            bgTeamB.SetActive(true);
                        }
                        break;
                    }
                }
            }

            int charSlotIndex = 1;
            // Slot 0 is not cleared because the local player always owns it; the other slots are
            // blanked so players who left disappear.
            for (int s = 1; s < teamSlots.Length; s++)
            {
                teamSlots[s].gameObject.SetActive(false);
                teamSlots[s].uid = string.Empty;
            }
            for (int i = 0; i < currentRoom.PlayerList.Count; i++)
            {
                User user = currentRoom.PlayerList[i];
                if (user.ContainsVariable("team") && user.GetVariable("team").GetIntValue() == SGPlayersManager.Instance.PlayerMe.Team)
                {
                    if (user.ContainsVariable("car_chosen"))
                    {
                        int charId = user.GetVariable("car_chosen").GetIntValue();
                        string charSprite = SGConfigManager.configCharacter.GetCharByID(charId).characterIcon + "_ranking";
                        if (user.IsItMe)
                        {
                            teamSlots[0].gameObject.SetActive(true);
                            teamSlots[0].uid = user.Name;
							teamSlots[0].imgCharacter.sprite = SpriteRepository.GetCharacterSprite(charSprite);
                            teamSlots[0].lbNickname.text = (user.GetVariable("NICK_NAME").GetStringValue());
                            teamSlots[0].lbLevel.text = (user.GetVariable("LEVEL").GetIntValue()).ToString();
                        }
                        else
                            if (charSlotIndex < 3)
                            {
                                teamSlots[charSlotIndex].gameObject.SetActive(true);
                                teamSlots[charSlotIndex].uid = user.Name;
								teamSlots[charSlotIndex].imgCharacter.sprite = SpriteRepository.GetCharacterSprite(charSprite);
                                teamSlots[charSlotIndex].lbNickname.text = (user.GetVariable("NICK_NAME").GetStringValue());
                                teamSlots[charSlotIndex].lbLevel.text = (user.GetVariable("LEVEL").GetIntValue()).ToString();
                            }
                    }

                    {
                        // Player's skill
                        if (user.ContainsVariable("support_skill"))
                        {
                            int skillId = user.GetVariable("support_skill").GetIntValue();
                            string iconFile = SGConfigManager.configSupportSkill.GetSkillByID(skillId).iconName;
                            if (user.IsItMe)
                            {
                                teamSlots[0].gameObject.SetActive(true);
								teamSlots[0].imgSupportSkill.sprite = SpriteRepository.GetSkillSprite(iconFile);
                                teamSlots[0].imgSupportSkill.SetNativeSize();
                                
                            }
                            else
                                if (charSlotIndex < 3)
                                {
                                    teamSlots[charSlotIndex].gameObject.SetActive(true);
									teamSlots[charSlotIndex].imgSupportSkill.sprite = SpriteRepository.GetSkillSprite(iconFile);
                                    teamSlots[charSlotIndex].imgSupportSkill.SetNativeSize();
                                }
                        }
                    }

                    // Advances once per teammate whether or not they had a car or skill, so one
                    // user's car and skill always land in the same slot.
                    if (!user.IsItMe)
                    {
                        charSlotIndex++;
                    }
                }

            }

        }
    }

    #region SEND_MESSAGE
    public void OnSendChat()
    {
        // Copies the displayed text back into the field before checking it, so input of only
        // whitespace is dropped.
        inputChat.text = inputChat.textComponent.text;
        if (inputChat.text.Trim() != string.Empty)
        {
            // Sends the message as a public message with a leading "2" prefix, then empties the
            // field.
            sfs.Send(new PublicMessageRequest("2" + inputChat.text));
            inputChat.text = string.Empty;
        }
    }
    #endregion

    /// <summary>
    /// Loads the skins of a group and walks them by index. The entry at selectedSkinIndex sets the
    /// static skinId. The entry at SkinListComp.selectedIdxSkin fills the name, its color and the
    /// role line. The two indices can differ.
    /// </summary>
    public void LoadSkin(int groupSkinID)
    {
        configSkins = SGConfigManager.configSkin.GetSkinsByGroup(groupSkinID);
        if (configSkins != null)
        {
            for (int i = 0; i < configSkins.Count; i++)
            {                
                if (selectedSkinIndex == i)
                {
                    // Update skin ID
                    skinId = configSkins[i].id;
                }

                if (SkinListComp.selectedIdxSkin == i)
                {
                    lbSkinName.text = configSkins[i].skinName;
                    lbSkinName.color = carSkinNameColor[configSkins[i].type];

                    // A skin with a positive value shows its attribute's pros text formatted with
                    // that value in green; otherwise the selected car's class is shown.
                    if (configSkins[i].value > 0)
                    {
                        ConfigSkinAttributeRecord skillAtt = SGConfigManager.configSkinAttribute.GetSkinByID(configSkins[i].idAttribute);
                        lbRole.text = "<color=#00FF01FF>" + string.Format(skillAtt.pros, configSkins[i].value) + "</color>";
                    }
                    else
                    {
                        lbRole.text = SGConfigManager.configCharacter.GetCharByID(CarListComp.selectedIdxCar).charClass;

                        // Only Tanker, Fighter and Assassin get a color; any other class name is
                        // shown plain.
                        if (lbRole.text == "Tanker")
                            lbRole.text = "<color=#2991FFFF>" + lbRole.text + "</color>";
                        else
                            if (lbRole.text == "Fighter")
                                lbRole.text = "<color=#FFCE31FF>" + lbRole.text + "</color>";
                            else if (lbRole.text == "Assassin")
                                lbRole.text = "<color=#FD2929FF>" + lbRole.text + "</color>";
                    }
                }
            }
        }
    }

    public void ChangeSkin(int stepChanged)
    {

    }

    /// <summary>
    /// Shows a countdown pushed from outside, unless the manual timer owns the label. Zero-padded
    /// mm:ss: 75 gives "01:15" and 600 gives "10:00".
    /// </summary>
    public void OnTimeCountdown(int _time)
    {
        if (isManualCountdown) return;

        // Only reached when manual mode is off, so it stops a timer left over from an earlier
        // manual run.
        CancelInvoke("InvokeManualCountdown");
        int min = _time / 60;
        string strMin = min >= 10 ? min + string.Empty : "0" + min;

        int sec = _time % 60;
        string strSec = sec >= 10 ? sec + string.Empty : "0" + sec;

        lbTimeCountdown.text = strMin + ":" + strSec;
        currentTimeCountdown = _time;

        // The back button stays hidden once the time reaches the quit lock; only OnEnable turns it
        // back on.
        if (_time <= SGConfigManager.configUtility.record.timeLockQuitMatch) {
            btnBack.gameObject.SetActive(false);
        }
    }

    IEnumerator PlayPractice_Coroutine()
    {
        // Waits one frame before switching mode and loading the scene.
        yield return null;
        MainGameObserver.gameMode = GameMode.Practice;

        // The scene name comes from the enum value at the practice index, lowercased, giving
        // "scene_<name>_practice". The index must be within the enum's range.
        string _mapName = Enum.GetValues(typeof(MapName)).GetValue(curSelectedIndexMap).ToString();
        _mapName = _mapName.ToLower();

        OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(), OverloadAnalytics.Param.StartGame.PLAY_MODE.ToString(), "PRACTICE");
        SkinListComp.selectedIdxSkin = selectedSkinIndex;
        // Saves the chosen skin index for the selected car before leaving the garage, so the
        // choice survives the scene load.
        CarListComp.listSkin[CarListComp.selectedIdxCar] = SkinListComp.selectedIdxSkin;
        CarListComp.SaveSkin();
        SGSceneManager.LoadLevel("scene_" + _mapName + "_practice");
    }

    /** MANUAL COUNTDOWN **/
    public void ManualCountDown(int timeCountdown)
    {
        // Cancels any running manual timer first, so restarting does not leave two ticks running
        // each second. It then takes over the label from OnTimeCountdown.
        CancelInvoke("InvokeManualCountdown");
        isManualCountdown = true;
        timeManualCountdown = timeCountdown;
        // The first tick comes after one second and already decrements, so starting at 10 shows
        // "00:09" first.
        InvokeRepeating("InvokeManualCountdown", 1, 1);
    }

    public void InvokeManualCountdown()
    {
        timeManualCountdown--;
        // Mirrored into currentTimeCountdown so the back button's lock check also uses the local
        // timer.
        currentTimeCountdown = timeManualCountdown;
        int min = timeManualCountdown / 60;
        string strMin = min >= 10 ? min + string.Empty : "0" + min;

        int sec = timeManualCountdown % 60;
        string strSec = sec >= 10 ? sec + string.Empty : "0" + sec;

        lbTimeCountdown.text = strMin + ":" + strSec;

        // At zero the timer stops and the room's map scene loads. If the map id is not in the
        // config, it stops without loading.
        if (timeManualCountdown <= 0)
        {
            CancelInvoke("InvokeManualCountdown");

            int mapID = currentRoom.GetVariable("mapId").GetIntValue();
            ConfigMapRecord m = SGConfigManager.configMaps.GetMapByID(mapID);
            if (m != null)
            {
                // Rooms in the quick play group are logged as QUICK_PLAY and every other room as
                // CUSTOM.
                string playMode = currentRoom.GroupId == "quicksolo" ? "QUICK_PLAY" : "CUSTOM";
                OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(), OverloadAnalytics.Param.StartGame.PLAY_MODE.ToString(), playMode);
                CarListComp.listSkin[CarListComp.selectedIdxCar] = SkinListComp.selectedIdxSkin;
                CarListComp.SaveSkin();
                // Start Game
                SGSceneManager.LoadLevel(m.sceneNameOnline);
            }
        }
        else if (timeManualCountdown <= SGConfigManager.configUtility.record.timeLockQuitMatch) {
            // Above zero but inside the lock window, the back button is hidden.
            btnBack.gameObject.SetActive(false);
        }

    }

}
