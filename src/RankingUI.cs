/*
 * Builds the in-match scoreboard each time the panel is enabled. It clears the old rows and
 * creates one row for every player in SGPlayersManager that has a network controller. In
 * SingleArena this is a solo list with top-three icons. In TeamDeathMatch and CaptureThePoint it
 * is a team list with colour-coded rows. Clicking a row fills userDetailInfo from RankingInGame's
 * detail dictionary, and closing that panel brings the close button back unless the game has
 * ended.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RankingUI : MonoBehaviour {
    [Header("Solo UI")]
    public GameObject rankingSoloObj;
    public GameObject rankingSoloContent;
    public RankSlotUI rankSlotSoloPrefab;

    [Header("Team UI")]
    public GameObject rankingTeamObj;
    public GameObject rankingTeamContent;
    public RankSlotUI rankSlotTeamPrefab;

    [Header("Icon Top 3")]
    public Image imgTop2;
    public Image imgTop3;
    
    public GameObject btnClose;
    public GameObject btnBackToGarage;
    public UserDetailInfo userDetailInfo;

    /// <summary>
    /// The detail panel's hide event is hooked once here; row events are hooked for each row as
    /// rows are built.
    /// </summary>
    void Start() {
        userDetailInfo.OnHideDetailInfo += OnHideDetailInfo;
    }

    void OnEnable() {
        if (MainGameObserver.gameMode == GameMode.SingleArena) {
            SGGameObjectUtils.ClearAllChild(rankingSoloContent);
            rankingSoloObj.SetActive(true);
            rankingTeamObj.SetActive(false);
            // Counts only rows that were created with a RankSlotUI, so skipped players leave no
            // gap in the layout.
            int idx = 0;
            foreach (var item in Singleton<SGPlayersManager>.Instance.unetPlayers) {
                if (item.Value.pNet == null)
                    continue;

                var obj = SGGameObjectUtils.LoadGameObject(rankingSoloContent.transform, rankSlotSoloPrefab.gameObject);
                var rankSlotUI = obj.GetComponent<RankSlotUI>();
                // RankingInGame may have no entry for this player yet; the level is left blank then.
                var dictUserDetail = ManualSingletonMono<RankingInGame>.Instance.dictUserDetailInfo;

                if (rankSlotUI != null) {
                    rankSlotUI.unetID = item.Value.pNet.unetId;
                    rankSlotUI.lbLevelPlayer.text = dictUserDetail.ContainsKey(item.Value.pNet.unetId) ? "Lv. " + dictUserDetail[item.Value.pNet.unetId].level : string.Empty;
                    rankSlotUI.lbPlayername.text = item.Value.pNet.nickName + string.Empty;
                    rankSlotUI.lbKill.text = item.Value.pNet.countKilled + string.Empty;
                    rankSlotUI.lbDead.text = item.Value.pNet.countDead + string.Empty;

                    if (item.Value.pNet.charName != string.Empty) {
                        rankSlotUI.iconPlayer.sprite = SpriteRepository.GetCharacterSprite(item.Value.pNet.charName + "_ranking");
                    }

                    var skillDescription = SGConfigManager.configSupportSkill.GetSkillByID(item.Value.pNet.idSkillSupport);
                    if (skillDescription != null) {
                        rankSlotUI.iconSkill.sprite = SpriteRepository.GetSkillSprite(skillDescription.iconName);
                        rankSlotUI.iconSkill.SetNativeSize();
                    }

                    // Offsets are zeroed first so the row takes its anchors' size, then it is
                    // moved down by 116 per row: row 0 at -74, row 1 at -190 and row 2 at -306.
                    RectTransform rt = (RectTransform)obj.transform;
                    rt.offsetMin = new Vector2(0.0f, 0.0f);
                    rt.offsetMax = new Vector2(0.0f, 0.0f);
                    rt.anchoredPosition = new Vector3(0, -74 - (148 - 32) * idx);

                    // Row 0 keeps the prefab's rank icon; rows 1 and 2 get the second and third
                    // icons, later rows hide it. Rows follow the dictionary, which RankingInGame keeps
                    // sorted by kills and then deaths.
                    if (idx == 1) {
                        rankSlotUI.rankIcon.sprite = imgTop2.sprite;
                    }
                    else if (idx == 2) {
                        rankSlotUI.rankIcon.sprite = imgTop3.sprite;
                    }
                    else if (idx > 2) {
                        rankSlotUI.rankIcon.gameObject.SetActive(false);
                    }

                    if (item.Value.pNet.isLocalPlayer) {
                        rankSlotUI.bgMeSlot.gameObject.SetActive(true);
                    }
                    else {
                        rankSlotUI.bgMeSlot.gameObject.SetActive(false);
                    }
                    rankSlotUI.OnShowDetailInfo += OnShowDetailInfo;

                    obj.SetActive(true);
                    idx++;
                }
            }
        }
        else if (MainGameObserver.gameMode == GameMode.TeamDeathMatch || MainGameObserver.gameMode == GameMode.CaptureThePoint) {
            SGGameObjectUtils.ClearAllChild(rankingTeamContent);
            rankingSoloObj.SetActive(false);
            rankingTeamObj.SetActive(true);

            int idx = 0;
            // Two passes order the list: first each player not tagged Enemy, then each player
            // tagged neither Ally nor Player.
            foreach (var player in Singleton<SGPlayersManager>.Instance.unetPlayers) {
                if (player.Value.pNet != null) {
                    if (!player.Value.pNet.CompareTag("Enemy")) {
                        AddTeamRankingItem(player, ref idx);
                    }
                }
            }

            foreach (var player in Singleton<SGPlayersManager>.Instance.unetPlayers) {
                if (player.Value.pNet != null) {
                    if (!player.Value.pNet.CompareTag("Ally") &&
                        !player.Value.pNet.CompareTag("Player")) {
                        AddTeamRankingItem(player, ref idx);
                    }
                }
            }
        }
    }

    /// <summary>
    /// idx is passed by reference so both passes share one running row counter and stack their rows
    /// without overlap.
    /// </summary>
    void AddTeamRankingItem(KeyValuePair<uint, PlayerModel> player, ref int idx) {
        var obj = SGGameObjectUtils.LoadGameObject(rankingTeamContent.transform, rankSlotTeamPrefab.gameObject);
        var rankSlotUI = obj.GetComponent<RankSlotUI>();
        var dictUserDetail = ManualSingletonMono<RankingInGame>.Instance.dictUserDetailInfo;

        if (rankSlotUI != null) {
            rankSlotUI.unetID = player.Value.pNet.unetId;
            rankSlotUI.lbLevelPlayer.text = dictUserDetail.ContainsKey(player.Value.pNet.unetId) ? "Lv. " + dictUserDetail[player.Value.pNet.unetId].level : string.Empty;
            rankSlotUI.lbPlayername.text = player.Value.pNet.nickName + string.Empty;
            rankSlotUI.lbKill.text = player.Value.pNet.countKilled + string.Empty;
            rankSlotUI.lbDead.text = player.Value.pNet.countDead + string.Empty;
            // Only team rows fill the assist label.
            rankSlotUI.lbAssist.text = player.Value.pNet.countAssist + string.Empty;

            if (player.Value.pNet.charName != string.Empty) {
                rankSlotUI.iconPlayer.sprite = SpriteRepository.GetCharacterSprite(player.Value.pNet.charName + "_ranking");
            }

            var skillDescription = SGConfigManager.configSupportSkill.GetSkillByID(player.Value.pNet.idSkillSupport);
            if (skillDescription != null) {
                rankSlotUI.iconSkill.sprite = SpriteRepository.GetSkillSprite(skillDescription.iconName);
                rankSlotUI.iconSkill.SetNativeSize();
            }

            RectTransform rt = (RectTransform)obj.transform;
            rt.offsetMin = new Vector2(0.0f, 0.0f);
            rt.offsetMax = new Vector2(0.0f, 0.0f);
            rt.anchoredPosition = new Vector3(0, -74 - (148 - 32) * idx);
            idx += 1;

            if (player.Value.pNet.CompareTag("Ally") || player.Value.pNet.CompareTag("Player")) {
                // Rows tagged Ally or Player get a translucent blue; every other row gets a
                // translucent orange, both at alpha 150/255.
                rankSlotUI.bgSlot.color = new Color(0, 161.0f / 255.0f, 1.0f, 150.0f / 255.0f);
            }
            else {
                rankSlotUI.bgSlot.color = new Color(1.0f, 115.0f / 255.0f, 60.0f / 255.0f, 150.0f / 255.0f);
            }

            // Team rows never show a rank icon.
            rankSlotUI.rankIcon.gameObject.SetActive(false);

            if (player.Value.pNet.isLocalPlayer) {
                rankSlotUI.bgMeSlot.gameObject.SetActive(true);
            }
            else {
                rankSlotUI.bgMeSlot.gameObject.SetActive(false);
            }
            rankSlotUI.OnShowDetailInfo += OnShowDetailInfo;

            obj.SetActive(true);
        }
    }

    void OnShowDetailInfo(uint unetID) {
        // Rows whose player has no detail entry in RankingInGame open nothing.
        if (ManualSingletonMono<RankingInGame>.Instance.dictUserDetailInfo.ContainsKey(unetID)) {
            var userDetail = ManualSingletonMono<RankingInGame>.Instance.dictUserDetailInfo[unetID];

            userDetailInfo.avatar.sprite = SpriteRepository.GetCharacterSprite(userDetail.avatarName + "_ranking");
            userDetailInfo.userID = userDetail.userID;
            userDetailInfo.lbNickname.text = userDetail.nickname;
            userDetailInfo.lbLevel.text = userDetail.level.ToString();
            userDetailInfo.lbNumKill.text = userDetail.countKill.ToString();
            userDetailInfo.lbNumDead.text = userDetail.countDead.ToString();
            userDetailInfo.lbNumAssist.text = userDetail.countAssist.ToString();
            userDetailInfo.lbNumBestKillstreak.text = userDetail.maxKillstreak.ToString();
            userDetailInfo.lbArmor.text = userDetail.armor.ToString();
            userDetailInfo.lbSpeed.text = userDetail.speed.ToString();
            userDetailInfo.lbBulletDamage.text = userDetail.kineticDamage.ToString();
            userDetailInfo.lbFireRate.text = userDetail.fireRate;

            // The car chips stay a single string here; userDetailInfo is left to interpret them.
            userDetailInfo.SetCarChipsInfo(userDetail.strCarChips);

            userDetailInfo.gameObject.SetActive(true);
        }
    }

    void OnHideDetailInfo() {
        // After the game has ended the close button stays hidden, leaving only the other exits.
        if (!MainGameObserver.Instance.isEndGame)
            btnClose.SetActive(true);
    }

    #region EVENT HANDLERS

    public void OnClickedExitRanking() {
        // Only hides the panel; the next enable rebuilds every row.
        gameObject.SetActive(false);
    }

    public void OnClickedBackToGarage() {
        SGSceneManager.LoadLevel("scene_garage");
    }

    #endregion
}
