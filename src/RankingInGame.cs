/*
 * Keeps in-match ranking state for online scenes: a per-player detail table keyed by network id,
 * the team-side layout of the score HUD, and a reordering of SGPlayersManager's player dictionary
 * twice per second. InitCarInfo snapshots a player's stats and main-gun figures the first time it
 * sees that id. UpdateRanking replaces the shared dictionary with a rank-sorted copy. In
 * deathmatch it also hands rank icons to the top three entries as it iterates.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using System;
using TMPro;

public class RankingInGame : ManualSingletonMono<RankingInGame> {
    public GameObject btnExitRanking, btnBackToGarage;
    public GameObject rankingObj, menuObj;
    public GameObject scoreTeamObj, scoreObj, countdownObj, captureBarObj;
    public GameObject iconTeamA, iconTeamB;
    public Text lbNotice, lbScoreTeamA, lbScoreTeamB, lbCaptureTeamA, lbCaptureTeamB;
    public TextMeshProUGUI lbMatchResult;
    public Text lbResultRanking;
    public Button btnMenuOption, btnClose;

    public Dictionary<uint, UserDetail> dictUserDetailInfo = new Dictionary<uint, UserDetail>();

    /// <summary>
    /// Objects in scenes whose name lacks "online" are destroyed. UpdateRanking first runs 0.5 s
    /// after Start and then every 0.5 s.
    /// </summary>
    void Start() {
        if (SceneManager.GetActiveScene().name.Contains("online") == false)
            Destroy(gameObject);

        InvokeRepeating("UpdateRanking", 0.5f, 0.5f);
    }

    /// <summary>
    /// When the local player is not on team A, swaps the anchored positions of the team A and team
    /// B score and capture labels. All four positions are read before any write, so the swap uses
    /// the original values. For team A nothing changes.
    /// </summary>
    public void SetTeamSideUI(bool isTeamA) {
        Vector2 posScoreA = lbScoreTeamA.rectTransform.anchoredPosition,
        posScoreB = lbScoreTeamB.rectTransform.anchoredPosition,
        posCaptureA = lbCaptureTeamA.rectTransform.anchoredPosition,
        posCaptureB = lbCaptureTeamB.rectTransform.anchoredPosition;

        if (!isTeamA) {
            // Scale is set to (1,1,1) for the bar and both capture labels only on this side; team
            // A keeps whatever scale the scene starts with.
            captureBarObj.transform.localScale = new Vector3(1, 1, 1);
            lbScoreTeamA.rectTransform.anchoredPosition = posScoreB;
            lbScoreTeamB.rectTransform.anchoredPosition = posScoreA;
            lbCaptureTeamA.rectTransform.anchoredPosition = posCaptureB;
            lbCaptureTeamB.rectTransform.anchoredPosition = posCaptureA;
            lbCaptureTeamA.transform.localScale = new Vector3(1, 1, 1);
            lbCaptureTeamB.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    public void InitCarInfo(PlayerControllerNetwork pNet) {
        // An id already present is skipped, so stats are captured once and later kills or deaths
        // are not reflected in this table.
        if (!dictUserDetailInfo.ContainsKey(pNet.unetId)) {
            UserDetail userD = new UserDetail();
            userD.userID = pNet.userID;
            userD.avatarName = pNet.charName;
            userD.nickname = pNet.nickName;
            userD.level = pNet.level;

            userD.countKill = pNet.countKilled;
            userD.countDead = pNet.countDead;
            userD.countAssist = pNet.countAssist;
            userD.maxKillstreak = pNet.maxKillStreak;

            userD.armor = pNet.maxHP;
            userD.speed = pNet.CarController.maxspeed;

            // Damage and fire rate come from the first main gun only. A machine gun shows its
            // FireRate, a particle gun shows "∞", and any other gun leaves fireRate at
            // UserDetail's default.
            userD.kineticDamage = pNet.carProps.gunner.mainGuns[0].bullet.kineticDamage;
            if (pNet.carProps.gunner.mainGuns[0] is MachineGun) {
                userD.fireRate = ((MachineGun)(pNet.carProps.gunner.mainGuns[0])).FireRate.ToString();
            }
            else if (pNet.carProps.gunner.mainGuns[0] is ParticleGun) {
                userD.fireRate = "∞";
            }

            userD.strCarChips = pNet.strCarChips;

            dictUserDetailInfo.Add(pNet.unetId, userD);
        }
    }

    public void ShowRanking() {
        rankingObj.SetActive(true);
    }

    public void UpdateRanking() {
        if (Singleton<SGPlayersManager>.Instance.unetPlayers != null) {
            if (MainGameObserver.gameMode == GameMode.DeathMatch) {
                // Drops players with no pNet, then sorts by kills descending and deaths ascending.
                // For example, A 5/2, B 5/1 and C 7/4 give the order C, B, A.
                Singleton<SGPlayersManager>.Instance.unetPlayers = Singleton<SGPlayersManager>.Instance.unetPlayers.Where(r => r.Value.pNet != null).OrderByDescending(r => r.Value.pNet.countKilled).ThenBy(r => r.Value.pNet.countDead).ToDictionary(x => x.Key, x => x.Value);
                // Icons change only with at least two players. The first three entries get indices
                // 0, 1 and 2, and the rest have their icon hidden.
                if (Singleton<SGPlayersManager>.Instance.unetPlayers.Count >= 2) {
                    int i = 0;
                    foreach (KeyValuePair<uint, PlayerModel> p in Singleton<SGPlayersManager>.Instance.unetPlayers) {
                        if (i < 3) {
                            p.Value.pNet.SetRankIcon(i);
                        }
                        else {
                            p.Value.pNet.HideRankIcon();
                        }
                        i++;
                    }
                }
            }
            else if (MainGameObserver.gameMode == GameMode.TeamDeathMatch ||
                    MainGameObserver.gameMode == GameMode.CaptureThePoint) {

                // Sorts by ascending team value when the local player is on team A, and by
                // descending team value otherwise, including when there is no local player. Within
                // each team, kills descend and deaths ascend.
                if (PlayerControllerNetwork.playerMeObject != null && PlayerControllerNetwork.playerMeObject.team == (byte)Team.TeamA) {
                    Singleton<SGPlayersManager>.Instance.unetPlayers = Singleton<SGPlayersManager>.Instance.unetPlayers.Where(r => r.Value.pNet != null)
                        .OrderBy(r => r.Value.pNet.team)
                        .ThenByDescending(r => r.Value.pNet.countKilled)
                        .ThenBy(r => r.Value.pNet.countDead)
                        .ToDictionary(x => x.Key, x => x.Value);
                }
                else {
                    Singleton<SGPlayersManager>.Instance.unetPlayers = Singleton<SGPlayersManager>.Instance.unetPlayers.Where(r => r.Value.pNet != null)
                        .OrderByDescending(r => r.Value.pNet.team)
                        .ThenByDescending(r => r.Value.pNet.countKilled)
                        .ThenBy(r => r.Value.pNet.countDead)
                        .ToDictionary(x => x.Key, x => x.Value);
                }
            }
        }
    }
}
