/*
 * Drives the local player's in-match HUD: health and guard bars, a colour-coded HP label that
 * eases toward new values, kill, death and assist counters, hit-direction animations and up to two
 * teammate cards. Game code pushes values in through the Set methods. Update then animates the HP
 * label from the smoothHP and currentHP state that SetHP leaves behind. Teammate cards are kept in
 * dictTeammateUI by network ID. Each card's like, dislike and emoticon events are routed back
 * here, where they become notification commands sent through the local player's network
 * controller.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoUI : ManualSingletonMono<PlayerInfoUI> {
    public Image bloodBar;
    public Image guardBar;
    public GameObject hitArrow;
    public GameObject hitBroken;
    public TMPro.TextMeshProUGUI lbHP;
    public TMPro.TextMeshProUGUI numKilled;
    public TMPro.TextMeshProUGUI numDead;
    public TMPro.TextMeshProUGUI numAssist;
    public Image avatar;
    public Image teamBGAvatar;
    public GameObject redWarning;

    [Header("Teammate Info UI")]
    public Transform teammateParentObject;
    public TeammateInfoUI teammateUIPrefab;

    /// <summary>
    /// Teammate cards keyed by network ID; AddTeammateInfoUI keeps at most two entries, and
    /// RemoveTeammateInfoUI unhooks and destroys a card before dropping its key.
    /// </summary>
    public Dictionary<uint, TeammateInfoUI> dictTeammateUI = new Dictionary<uint, TeammateInfoUI>();

    private Image[] listHP;
    private Image[] listGuard;

    private float maxHP = default(float);
    private float currentHP = default(float);
    /// <summary>
    /// Stays negative until SetHP first sees full health; while negative, Update leaves the HP
    /// label alone.
    /// </summary>
    private float smoothHP = -1.0f;
    /// <summary>
    /// Shared by Update and SetHP; it is cleared with Length = 0 before each label is built.
    /// </summary>
    private StringBuilder sb = new StringBuilder();

    void Start() {
        // The fill of every child Image under both bars starts at 0.
        listHP = new Image[bloodBar.transform.childCount];
        for (int i = 0; i < bloodBar.transform.childCount; ++i) {
            listHP[i] = bloodBar.transform.GetChild(i).GetComponent<Image>();
            listHP[i].fillAmount = 0;
        }
        listGuard = new Image[guardBar.transform.childCount];
        for (int i = 0; i < guardBar.transform.childCount; ++i) {
            listGuard[i] = guardBar.transform.GetChild(i).GetComponent<Image>();
            listGuard[i].fillAmount = 0;
        }

        // Practice and SingleArena hide the assist counter's parent object; other modes activate
        // the counter itself.
        if (MainGameObserver.gameMode == GameMode.Practice || MainGameObserver.gameMode == GameMode.SingleArena) {
            numAssist.transform.parent.gameObject.SetActive(false);
        }
        else {
            numAssist.gameObject.SetActive(true);
        }
    }

    void Update() {
        // Each frame moves smoothHP 40% of the way toward currentHP and redraws the label, so 100
        // toward 50 shows 80, 68, 61 and so on, rounded.
        if (smoothHP != currentHP && smoothHP >= 0.0f) {
            smoothHP = Mathf.Lerp(smoothHP, currentHP, 0.4f);
            var roundHP = Mathf.RoundToInt(smoothHP);
            var percent = (float)roundHP / (float)maxHP;

            // The thresholds use the rounded shown value: 30 of 100 gives 0.3, which is yellow;
            // below 0.2 is red; 0.4 and up is white. Each string carries the closing '>' of the
            // colour tag.
            string color = percent < 0.2f ? "#FF0000>" : (percent < 0.4f ? "#FFFF00>" : "#FFFFFF>");

            sb.Length = 0;
            sb.Append("<color=");
            sb.Append(color);
            sb.Append(roundHP.ToString());
            sb.Append("/<size=32>");
            sb.Append(maxHP.ToString());
            sb.Append("</size></color>");
            lbHP.text = sb.ToString();
        }
    }

    public void SetHP(float _currentHP, float _maxHP) {
        // Seeds smoothHP and draws a white label only on the first call that reports full health.
        // Later changes are animated by Update.
        if (smoothHP < 0.0f && _currentHP == _maxHP) {
            smoothHP = _maxHP;
            sb.Length = 0;
            sb.Append("<color=#FFFFFF>");
            sb.Append(_currentHP.ToString());
            sb.Append("/<size=32>");
            sb.Append(_maxHP.ToString());
            sb.Append("</size></color>");
            lbHP.text = sb.ToString();
        }

        currentHP = _currentHP;
        maxHP = _maxHP;
        // For example, 20 of 100 gives 0.2, which fills a fifth of the bar and shows redWarning.
        // At exactly 0 the warning is hidden.
        var percent = (float)_currentHP / (float)_maxHP;

        bloodBar.fillAmount = percent;

        if (percent < 0.25f && percent > 0) {
            if (!redWarning.activeSelf)
                redWarning.SetActive(true);
        }
        else if (redWarning.activeSelf) {
            redWarning.SetActive(false);
        }
    }

    /// <summary>
    /// IDs with no card are ignored. At zero or below the icon is greyed; the icon goes back to
    /// white only in AddTeammateInfoUI's refresh branch.
    /// </summary>
    public void SetTeammateHP(uint unetID, float hpPercent) {
        if (dictTeammateUI.ContainsKey(unetID)) {
            var item = dictTeammateUI[unetID];
            item.fillHP.fillAmount = hpPercent;
            if (hpPercent <= 0) {
                item.icon.color = new Color(0.3137255f, 0.3137255f, 0.3137255f, 1.0f);
            }
        }
    }

    /// <summary>
    /// Only stores the time; TeammateInfoUI.Update counts it down and draws it.
    /// </summary>
    public void SetCountdown(uint unetID, float _time) {
        if (dictTeammateUI.ContainsKey(unetID)) {
            var item = dictTeammateUI[unetID];
            item.curTimeCountdown = _time;
        }
    }

    public void SetGuard(float _guard) {
        // Guard is scaled against 1000 and clamped: 250 fills a quarter and 1500 fills it fully.
        // The bar is shown once positive, but nothing here hides it again.
        var percent = Mathf.Clamp01(_guard/1000.0f);
        if (percent > 0) {
            guardBar.gameObject.SetActive(true);
        }
        guardBar.fillAmount = percent;
    }

    public void SetKillNumber(ushort number) {
        numKilled.text = number + string.Empty;
    }

    public void SetDeadNumber(ushort number) {
        numDead.text = number + string.Empty;
    }

    public void SetAssistNumber(ushort number) {
        numAssist.text = number + string.Empty;
    }

    /// <summary>
    /// Returns the character's icon name when the config knows the ID; otherwise it logs an error
    /// and returns an empty string.
    /// </summary>
    public string SetAvatarByIdInfo(int id) {
        var charInfo = SGConfigManager.configCharacter.GetCharByID(id);
        if (charInfo != null) {
            avatar.sprite = SpriteRepository.GetCharacterSprite(charInfo.characterIcon);
            avatar.gameObject.SetActive(true);
            return charInfo.characterIcon;
        }
        else {
            Debug.LogError("Error get avatar ne, id = " + id);
            return string.Empty;
        }
    }

    /// <summary>
    /// idx selects a child of hitArrow or hitBroken. The Animator is enabled first, then its state
    /// is played on the default layer from normalized time 0, which restarts it even if it is
    /// already running.
    /// </summary>
    public void SetDamageDirection(int idx, bool isBroken = false) {
        if (isBroken) {
            hitBroken.transform.GetChild(idx).GetComponent<Animator>().enabled = true;
            hitBroken.transform.GetChild(idx).GetComponent<Animator>().Play("HitBroken", -1, 0);
        }
        else {
            hitArrow.transform.GetChild(idx).GetComponent<Animator>().enabled = true;
            hitArrow.transform.GetChild(idx).GetComponent<Animator>().Play("HitArrow", -1, 0);
        }
    }

    public void OnSendLike(uint _unetID) {
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(_unetID)
            && Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null) {
            // Notification code 1 goes with like, 2 with dislike and 3 with emoticon. Nothing is
            // sent unless the target is a known player and the local player has a network
            // controller.
            Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.CallCmdSendNotification(1, _unetID);
        }
    }

    public void OnSendDislike(uint _unetID) {
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(_unetID)
            && Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null) {
            Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.CallCmdSendNotification(2, _unetID);
        }
    }

    public void OnSendEmoticon(uint _unetID) {
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(_unetID)
            && Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null) {
            Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.CallCmdSendNotification(3, _unetID);
        }
    }

    public void AddTeammateInfoUI(PlayerControllerNetwork _pnetTeammate) {
        if (_pnetTeammate == null)
            return;

        // When two cards exist, cards whose players have left unetPlayers are pruned first. If two
        // still remain, the new teammate gets no card.
        if (!dictTeammateUI.ContainsKey(_pnetTeammate.unetId)) {
            if (dictTeammateUI.Count >= 2) {
                // Keys are gathered first because removing from the dictionary while enumerating
                // it would throw.
                var removedKeys = new List<uint>();
                foreach(var item in dictTeammateUI) {
                    var find = Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(item.Key);
                    if (!find) {
                        removedKeys.Add(item.Key);
                    }
                }
                foreach (var key in removedKeys) {
                    RemoveTeammateInfoUI(key);
                }
                if (dictTeammateUI.Count >= 2) {
                    return;
                }
            }
            var obj = SGGameObjectUtils.LoadGameObject(teammateParentObject, teammateUIPrefab.gameObject);
            var component = obj.GetComponent<TeammateInfoUI>();
            component.transform.localScale = teammateUIPrefab.transform.localScale;
            // currentHP / maxHP, so a teammate at 60 of 120 starts half full.
            component.fillHP.fillAmount = (float)((float)_pnetTeammate.currentHP / (float)_pnetTeammate.maxHP);
            component.icon.sprite = SpriteRepository.GetCharacterSprite(_pnetTeammate.charName);
            component.icon.gameObject.SetActive(true);
            component.icon.color = Color.white;
            // Cards take the team colour from the local player's own avatar background.
            component.bgTeam.color = teamBGAvatar.color;
            component.lbCountdown.text = string.Empty;
            component.unetID = _pnetTeammate.unetId;
            component.OnSendLike += OnSendLike;
            component.OnSendDislike += OnSendDislike;
            component.OnSendEmoticon += OnSendEmoticon;
            component.gameObject.SetActive(true);
            dictTeammateUI.Add(_pnetTeammate.unetId, component);
        }
        else {
            var pnetTeammate = dictTeammateUI[_pnetTeammate.unetId];
            pnetTeammate.fillHP.fillAmount = (float)((float)_pnetTeammate.currentHP / (float)_pnetTeammate.maxHP);
            // A refresh that finds the teammate alive again undoes the grey icon and clears the
            // countdown text.
            if (pnetTeammate.fillHP.fillAmount > 0) {
                pnetTeammate.icon.color = Color.white;
                pnetTeammate.lbCountdown.text = string.Empty;
            }
        }
    }

    public void RemoveTeammateInfoUI(uint unetID) {
        // The key must exist, since the indexer throws otherwise. The handlers are removed before
        // the card is destroyed.
        dictTeammateUI[unetID].OnSendLike -= OnSendLike;
        dictTeammateUI[unetID].OnSendDislike -= OnSendDislike;
        dictTeammateUI[unetID].OnSendEmoticon -= OnSendEmoticon;
        Destroy(dictTeammateUI[unetID].gameObject);
        dictTeammateUI.Remove(unetID);
    }

    public void ResetDamageDirection() {
        // Touches the first four children of each container, so both need at least four.
        for (int i = 0; i < 4; ++i) {
            hitArrow.transform.GetChild(i).GetComponent<Animator>().StopPlayback();
            hitBroken.transform.GetChild(i).GetComponent<Animator>().StopPlayback();
        }
    }
}
