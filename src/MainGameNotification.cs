/*
 * Drives the in-match HUD notices: a respawn countdown with a gem-paid instant respawn button, the
 * pre-match waiting, countdown and objective banner, a stack of small action notices, and one
 * central kill notice. Callers queue action notices through AddNotificationObject and kill notices
 * through AddKillNotice. Two coroutines started in Start drain them: one checks every 0.1 s and
 * shows pooled items while fewer than three are listed as showing, the other checks every 0.5 s
 * and shows one kill notice for a configured duration. The respawn members share countTimeRespawn
 * and costRespawnIdx, and Clear stops both coroutines and hides the respawn panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using DG.Tweening;
using Sfs2X.Entities;
using RALNEREX.SFS2X.Core;
using RALNEREX.SFS2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class MainGameNotification : ManualSingletonMono<MainGameNotification>
{
    [Header("Respawn Notification")]
    public Text lbTimeRespawn;
    public Text lbRespawnGemCost;
    public GameObject respawnObj;
	public GameObject textRespawn;
	public Image fillRespawn;
    public Button btnRespawnNow;
    [HideInInspector]
    public int countTimeRespawn = 0;
    /// <summary>
    /// Index into the semicolon-separated costRespawnByGem config string. It moves forward after
    /// each successful paid respawn and is clamped to the last entry, so the final price repeats.
    /// </summary>
    int costRespawnIdx = 0;


    [Header("GameStart Notification")]
    public GameObject gameStartNoticeObj;
	public Text lbGameStartNotification;

    [Header("Action Notification")]
    public Text killerNotifyObj;
    public Text killerRampageNotifyObj;
    public Text victimNotifyObj;
	public CanvasGroup killNoticeObj;
    public GameObject noticePanel;
	public Image iconKill;
	public Image iconLikeDislike;
	public Image iconCaptureFlag;
	public Image iconEmo;
    public Image[] listImgKillAssists;

    private Image imgKillerRampage;
    private Image imgKiller;
    private Image imgVictim;
    private Image imgBG;
    private GameObject iconObj;

    /// <summary>
    /// For KILL and CAPTURE_FLAG, a notice's isPlayerTeam flag means "on the player's side". For
    /// the other types it means "sender is on Team A", and the colour is then worked out against
    /// the local player's team.
    /// </summary>
    public enum TypeNotice
    {
        KILL = 0,
        LIKE = 1,
        DISLIKE = 2,
        EMOTICON = 3,
        CAPTURE_FLAG = 4
    }

    /// <summary>
    /// Left is the sender or actor and right is the receiver or target. Icon strings are character
    /// keys that get "_mini" appended when sprites are looked up.
    /// </summary>
    public class ActionNoticeObject
    {
        public string iconLeft;
        public string iconRight;
        public string nicknameLeft;
        public string nicknameRight;
        public List<string> listAssists;
        public bool isPlayerTeam;
        public MainGameNotification.TypeNotice typeNotice;

        public ActionNoticeObject(TypeNotice _typeNotice, string _iconLeft, string _iconRight, string _nicknameLeft, string _nicknameRight , List<string> _listAssists, bool _isPlayerTeam = false)
		{
            this.typeNotice = _typeNotice;
            this.iconLeft = _iconLeft;
            this.iconRight = _iconRight;
            this.nicknameLeft = _nicknameLeft;
            this.nicknameRight = _nicknameRight;
            this.listAssists = _listAssists;
            this.isPlayerTeam = _isPlayerTeam;
        }
    }
    /// <summary>
    /// Entries are stored in dictKillNotice keyed by unetID, so each id has at most one pending
    /// kill notice. Later reports for the same id are merged into it by AddKillNotice.
    /// </summary>
    public class KillNoticeObject
    {
        public uint unetID;
        public ushort curKillStreak;
        public string killerName;
        public string victimName;
        public string iconKiller;
        public List<string> listIconKiller;
        public string iconVictim;
        public bool isShutdown;
        public bool isPlayerTeamKill;
        public KillNoticeObject(uint _unetID, ushort _curKillStreak, string _killName, string _victimName, string _iconKiller, List<string> _listIconKiller, string _iconVictim, bool _isShutdown, bool _isPlayerTeamKill)
		{
            this.unetID = _unetID;
            this.curKillStreak = _curKillStreak;
            this.killerName = _killName;
            this.victimName = _victimName;
            this.iconKiller = _iconKiller;
            this.listIconKiller = _listIconKiller;
            this.iconVictim = _iconVictim;
            this.isShutdown = _isShutdown;
            this.isPlayerTeamKill = _isPlayerTeamKill;
        }
    }
    /// <summary>
    /// First-in, first-out backlog. Items wait here until the action coroutine finds a free slot
    /// among the three on screen.
    /// </summary>
    public Queue<ActionNoticeObject> queueContentNotice = new Queue<ActionNoticeObject>();
    /// <summary>
    /// Pending kill notices, one per unetID. The kill coroutine takes whichever entry enumeration
    /// yields first, and Dictionary does not promise insertion order.
    /// </summary>
    public Dictionary<uint, KillNoticeObject> dictKillNotice = new Dictionary<uint, KillNoticeObject>();
    [HideInInspector]
    public List<Transform> listNoticeShowing = new List<Transform>();

    /// <summary>
    /// Handles are kept so Clear can stop exactly these two loops.
    /// </summary>
    Coroutine actionNoticeCoroutine, killNoticeCoroutine;

	/// <summary>
	/// Caches child images by fixed child names, so the referenced objects must contain children
	/// named killerRampageAvatar, killerAvatar, victimAvatar, bg and Icon. Otherwise GetComponent
	/// is called on null and Start throws before the coroutines begin.
	/// </summary>
	void Start()
	{
        imgKillerRampage = killerRampageNotifyObj.transform.FindChild("killerRampageAvatar").GetComponent<Image>();
        imgKiller = killerNotifyObj.transform.FindChild("killerAvatar").GetComponent<Image>();
        imgVictim = victimNotifyObj.transform.FindChild("victimAvatar").GetComponent<Image>();
        imgBG = killNoticeObj.transform.FindChild("bg").GetComponent<Image>();
        iconObj = killNoticeObj.transform.FindChild("Icon").gameObject;
        if (MainGameObserver.gameMode == GameMode.TeamDeathMatch || MainGameObserver.gameMode == GameMode.CaptureThePoint) killerNotifyObj.GetComponent<Outline>().enabled = false;
        killNoticeCoroutine = StartCoroutine (KillNotification_Coroutine ());
		actionNoticeCoroutine = StartCoroutine (ActionNotification_Coroutine ());

        costRespawnIdx = 0;
        int cost = 1;
        // Reads the first price from the semicolon list; for "3;5;10" this gives 3. On a parse
        // failure TryParse writes 0 into cost, so the initial 1 does not survive a bad entry.
        int.TryParse(SGConfigManager.configGameLogic.Records[0].costRespawnByGem.Split(';')[costRespawnIdx], out cost);
        lbRespawnGemCost.text = cost.ToString();

        // The button is only disabled when the local player is already known. If PlayerMe is null
        // here, the button stays interactable and the price is checked again on click.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null && Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < cost) btnRespawnNow.interactable = false;
	}

    /// <summary>
    /// Clears only the action queue. Pending kill notices in dictKillNotice and any notices already
    /// on screen are left as they are.
    /// </summary>
    public void Clear()
	{
		queueContentNotice.Clear ();
        StopCoroutine(actionNoticeCoroutine);
        StopCoroutine(killNoticeCoroutine);
        HideRespawn();
    }

    IEnumerator ActionNotification_Coroutine()
	{
		// One WaitForSeconds instance is created and yielded on every pass, so no new wait object
		// is made per iteration.
		WaitForSeconds delay = new WaitForSeconds (0.1f);
		while (true) {
			yield return delay;
			// Dequeues only when a slot is free. With three notices listed as showing, new items
			// stay queued and are checked again 0.1 s later.
			if (queueContentNotice.Count > 0 && listNoticeShowing.Count < 3) {
				ActionNoticeObject objNotice = queueContentNotice.Dequeue ();
                // The item comes from the HUD_TEXT pool, so it may carry sprites, colours and icon
                // scale left over from an earlier notice. The steps below reset each of those.
                Transform actionNoticeTransform = PathologicalGames.PoolManager.Pools[DefinedPoolName.HUD_TEXT].Spawn("ActionNotificationPrefab");
                actionNoticeTransform.SetParent (noticePanel.transform);
				actionNoticeTransform.localScale = new Vector3 (1f, 1f, 1f);
				ActionNotifyItem actionNotice = actionNoticeTransform.GetComponent<ActionNotifyItem>();
				int count = listNoticeShowing.Count;
				// Slots stack downward by 90 units: count 0 goes to y 0, 1 to y -90, 2 to y -180.
				// Each item starts at x -200 and slides to -50 while its alpha tweens from 0 to 1
				// over 0.25 s.
				if (count == 0) {
					actionNoticeTransform.localPosition = new Vector3 (-200, 0, 0);
				} else if (count == 1) {
					actionNoticeTransform.localPosition = new Vector3 (-200, -90, 0);
				} else if (count == 2) {
					actionNoticeTransform.localPosition = new Vector3 (-200, -180, 0);
				}
                actionNoticeTransform.DOLocalMoveX (-50, 0.25f);
				actionNotice.canvasGroup.alpha = 0;
				DOTween.To(()=> actionNotice.canvasGroup.alpha,x=> actionNotice.canvasGroup.alpha = x, 1f, 0.25f);

                // Kill and capture notices carry whether they are on the player's side. The others
                // carry whether the sender is on Team A, which the team-colour branch below reads.
                if (objNotice.typeNotice == TypeNotice.KILL || objNotice.typeNotice == TypeNotice.CAPTURE_FLAG)
                {
                    if (objNotice.isPlayerTeam) actionNotice.bg.color = ColorUtils.GetColorByHex(ColorUtils.NOTI_SIDE_ALLY);
                    else actionNotice.bg.color = ColorUtils.GetColorByHex(ColorUtils.NOTI_SIDE_ENEMY);
                }
                else if ((Singleton<SGPlayersManager>.Instance.PlayerMe.Team == (byte)Team.TeamA && objNotice.isPlayerTeam) || (Singleton<SGPlayersManager>.Instance.PlayerMe.Team == (byte)Team.TeamB && !objNotice.isPlayerTeam))
                {
                    // Ally colour when the sender is on the same team as the player. For example,
                    // if PlayerMe is on TeamB and isPlayerTeam is false, the sender is on Team B
                    // as well, so the notice is tinted as ally.
                    actionNotice.bg.color = ColorUtils.GetColorByHex(ColorUtils.NOTI_SIDE_ALLY);
                }
                else actionNotice.bg.color = ColorUtils.GetColorByHex(ColorUtils.NOTI_SIDE_ENEMY);

                Sprite spr;
				// An empty key hides the icon. A key whose sprite is not found leaves the image in
				// whatever state the pooled item already had.
				if (objNotice.iconLeft != string.Empty) {
					spr = SpriteRepository.GetCharacterSprite (objNotice.iconLeft + "_mini");
					if (spr != null) {
						actionNotice.iconCharLeft.sprite = spr;
						actionNotice.iconCharLeft.gameObject.SetActive (true);
					}
				} else actionNotice.iconCharLeft.gameObject.SetActive (false);
                // At most two assist icons are shown; further entries are ignored. A null list
                // hides both.
                int i = 0;
                for (; i < 2 ; i++)
                {
                   if(objNotice.listAssists != null && i < objNotice.listAssists.Count)
                    {
                        actionNotice.listIconAssist[i].sprite = SpriteRepository.GetCharacterSprite(objNotice.listAssists[i]+"_mini");
                        actionNotice.listIconAssist[i].gameObject.SetActive(true);
                    } else actionNotice.listIconAssist[i].gameObject.SetActive(false);
                }

                if (objNotice.iconRight != string.Empty) {
					spr = SpriteRepository.GetCharacterSprite (objNotice.iconRight + "_mini");
					if (spr != null) {
						actionNotice.iconCharRight.sprite = spr;
						actionNotice.iconCharRight.gameObject.SetActive (true);
					}
				} else actionNotice.iconCharRight.gameObject.SetActive (false);
				// Names longer than eight characters are cut to their first eight, so "ABCDEFGHIJ"
				// is shown as "ABCDEFGH".
				int length = objNotice.nicknameLeft.Length;
				actionNotice.lbNameLeft.text = length <= 8 ? objNotice.nicknameLeft : objNotice.nicknameLeft.Substring(0,8);
                length = objNotice.nicknameRight.Length;
                actionNotice.lbNameRight.text = length <= 8 ? objNotice.nicknameRight : objNotice.nicknameRight.Substring(0, 8);
				// A pooled item may have been flipped by an earlier DISLIKE, so the y scale is
				// forced positive first. DISLIKE then reuses the like sprite and flips it upside
				// down.
				Vector3 scale = actionNotice.iconAction.transform.localScale;
				scale.y = Mathf.Abs (scale.y);
				actionNotice.iconAction.transform.localScale = scale;
				if (objNotice.typeNotice == MainGameNotification.TypeNotice.KILL) {
					actionNotice.iconAction.sprite = iconKill.sprite;
				} else if (objNotice.typeNotice == MainGameNotification.TypeNotice.EMOTICON) {
					actionNotice.iconAction.sprite = iconEmo.sprite;
				} else if (objNotice.typeNotice == MainGameNotification.TypeNotice.CAPTURE_FLAG) {
					actionNotice.iconAction.sprite = iconCaptureFlag.sprite;
				} else if (objNotice.typeNotice == MainGameNotification.TypeNotice.LIKE) {
					actionNotice.iconAction.sprite = iconLikeDislike.sprite;
				} else if (objNotice.typeNotice == MainGameNotification.TypeNotice.DISLIKE) {
					actionNotice.iconAction.sprite = iconLikeDislike.sprite;
					actionNotice.iconAction.transform.localScale = new Vector3 (scale.x, -scale.y, scale.z);
				}
                // The item is activated only after it has been fully set up, then recorded so
                // later items take the next slot.
                actionNoticeTransform.gameObject.SetActive(true);
                listNoticeShowing.Add(actionNoticeTransform);
            }
        }
	}

    /// <summary>
    /// Each pass waits 0.5 s. If a kill notice is pending, it fills the central panel, removes the
    /// entry and holds it on screen for midNoticeDuration. It then fades and hides the panel, so
    /// back-to-back notices are separated by the hide step and the next 0.5 s wait.
    /// </summary>
    IEnumerator KillNotification_Coroutine ()
    {
		WaitForSeconds delay = new WaitForSeconds(0.5f);
        // The display duration is read once when the coroutine starts. Config changes made later
        // in the match do not affect it.
        WaitForSeconds endDelay = new WaitForSeconds(SGConfigManager.configUtility.record.midNoticeDuration);
        while (true)
        {
            yield return delay;
            if (dictKillNotice.Count > 0)
            {
                KillNoticeObject _notify = null;
                // Takes only the first enumerated entry and leaves the loop at once. Other pending
                // notices wait for later passes.
                foreach (KeyValuePair<uint, KillNoticeObject> _kv in dictKillNotice)
                {
                    _notify = _kv.Value;
                    break;
                }
                if (_notify != null)
                {
                    string killNoticeContent = string.Empty;
                    Sprite spr = SpriteRepository.GetCharacterSprite(_notify.iconKiller + "_mini");
                    if (spr != null)
                    {
                        imgKiller.sprite = spr;
                        imgKiller.gameObject.SetActive(true);
                    }
                    string kill = _notify.killerName;
                    string victim = _notify.victimName;

                    // A kill by the player's team is blue (0, 161, 255). Other kills are orange
                    // (255, 105, 46) in team modes and red (255, 26, 0) otherwise.
                    if (MainGameObserver.gameMode == GameMode.TeamDeathMatch || MainGameObserver.gameMode == GameMode.CaptureThePoint)
                    {
                        if (_notify.isPlayerTeamKill) imgBG.color = new Color32(0, 161, 255, 255);
                        else imgBG.color = new Color32(255, 105, 46, 255);
                    }
                    else
                    {
                        if (_notify.isPlayerTeamKill) imgBG.color = new Color32(0, 161, 255, 255);
                        else imgBG.color = new Color32(255, 26, 0, 255);
                    }

                    // A shutdown uses the single-line rampage layout with the victim's icon and
                    // text such as "X Was Shutdown". The killer and victim lines are hidden.
                    if (_notify.isShutdown)
                    {
                        spr = SpriteRepository.GetCharacterSprite(_notify.iconVictim + "_mini");
                        if (spr != null)
                        {
                            imgKillerRampage.sprite = spr;
                            imgKillerRampage.gameObject.SetActive(true);
                        }

                        killNoticeContent = victim + " Was Shutdown";
                        killerRampageNotifyObj.text = killNoticeContent;
                        if (!killerRampageNotifyObj.gameObject.activeSelf) killerRampageNotifyObj.gameObject.SetActive(true);
                        if (killerNotifyObj.gameObject.activeSelf) killerNotifyObj.gameObject.SetActive(false);
                        if (victimNotifyObj.gameObject.activeSelf) victimNotifyObj.gameObject.SetActive(false);
                    }
                    else
                    {
                        // The victim image is hidden up front. Only the ordinary kill branch turns
                        // it back on.
                        imgVictim.gameObject.SetActive(false);
                        // Streaks of exactly 3, 6, 9, 12 and 15 use the single-line rampage layout
                        // with the killer's icon. For example, a streak of 9 shows "X is
                        // Unstoppable". Any other value, such as 4 or 18, uses the normal killer
                        // and victim layout.
                        if (_notify.curKillStreak == 15 || _notify.curKillStreak == 12 || _notify.curKillStreak == 9 || _notify.curKillStreak == 6 || _notify.curKillStreak == 3)
                        {
                            if (killerNotifyObj.gameObject.activeSelf)
                                killerNotifyObj.gameObject.SetActive(false);
                            if (victimNotifyObj.gameObject.activeSelf)
                                victimNotifyObj.gameObject.SetActive(false);

                            spr = SpriteRepository.GetCharacterSprite(_notify.iconKiller + "_mini");
                            if (spr != null)
                            {
                                imgKillerRampage.sprite = spr;
                                imgKillerRampage.gameObject.SetActive(true);
                            }

                            if (_notify.curKillStreak == 15) killNoticeContent = string.Format("{0} is Invincible!", kill);
                            else if (_notify.curKillStreak == 12) killNoticeContent = string.Format("{0} has a Mega Kill!", kill);
                            else if (_notify.curKillStreak == 9) killNoticeContent = string.Format("{0} is Unstoppable", kill);
                            else if (_notify.curKillStreak == 6) killNoticeContent = string.Format("{0} is on the Rampage", kill);
                            else if (_notify.curKillStreak == 3) killNoticeContent = string.Format("{0} is on a Killing Spree", kill);
                            killerRampageNotifyObj.text = killNoticeContent;
                            if (!killerRampageNotifyObj.gameObject.activeSelf) killerRampageNotifyObj.gameObject.SetActive(true);
                        }
                        else
                        {
                            killNoticeContent = kill;
                            killerNotifyObj.text = killNoticeContent;

                            spr = SpriteRepository.GetCharacterSprite(_notify.iconVictim + "_mini");
                            if (spr != null)
                            {
                                imgVictim.sprite = spr;
                                imgVictim.gameObject.SetActive(true);
                            }
                            victimNotifyObj.text = victim;
                            if (!victimNotifyObj.gameObject.activeSelf) victimNotifyObj.gameObject.SetActive(true);

                            if(!iconObj.activeSelf) iconObj.SetActive(true);
                            if (!killerNotifyObj.gameObject.activeSelf) killerNotifyObj.gameObject.SetActive(true);

                            // Fills the two assist slots from listIconKiller the same way action
                            // notices do. A null list hides both slots.
                            for (int i = 0; i < 2 ; i++)
                            {
                                if (_notify.listIconKiller != null && i < _notify.listIconKiller.Count)
                                {
                                    listImgKillAssists[i].sprite = SpriteRepository.GetCharacterSprite(_notify.listIconKiller[i] + "_mini");
                                    listImgKillAssists[i].gameObject.SetActive(true);
                                }
                                else listImgKillAssists[i].gameObject.SetActive(false);
                            }

                            killerNotifyObj.text = killNoticeContent;
                        }
                    }

                    // Fades in only when the panel was hidden. If it is already visible, only its
                    // content is changed and the alpha is left alone.
                    if (!killNoticeObj.gameObject.activeSelf)
                    {
                        killNoticeObj.gameObject.SetActive(true);
                        DOTween.To(() => killNoticeObj.alpha, x => killNoticeObj.alpha = x, 1f, 0.2f);
                    }
                    // Removal is by unetID. A later AddKillNotice with the same id creates a fresh
                    // entry instead of merging.
                    dictKillNotice.Remove(_notify.unetID);
                }
                yield return endDelay;
            }
            // This hide step runs on every pass, including idle ones, and the activeSelf checks
            // keep it from doing anything when nothing is shown. The panel is deactivated only in
            // the fade-out's OnComplete.
            if (killNoticeObj.gameObject.activeSelf)
            {
                DOTween.To(() => killNoticeObj.alpha, x => killNoticeObj.alpha = x, 0, 0.2f).OnComplete(()=>killNoticeObj.gameObject.SetActive(false));
            }
            if(killerRampageNotifyObj.gameObject.activeSelf)
            {
                killerRampageNotifyObj.gameObject.SetActive(false);
            }
            if (victimNotifyObj.gameObject.activeSelf)
            {
                victimNotifyObj.gameObject.SetActive(false);
            }
            if (iconObj.activeSelf)
            {
                iconObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The parameter order differs from the ActionNoticeObject constructor: sender and receiver
    /// names become the left and right nicknames, and bgTeamA is stored as isPlayerTeam.
    /// </summary>
    public void AddNotificationObject(TypeNotice _typeNotice, string _senderName, string _iconLeft, List<string> _listIconAssists, string _receiverName, string _iconRight, bool bgTeamA = false)
    {
        queueContentNotice.Enqueue(new ActionNoticeObject(_typeNotice, _iconLeft, _iconRight, _senderName, _receiverName, _listIconAssists, bgTeamA));
    }

    /// <summary>
    /// A new id adds a fresh entry. For an id that is still pending, the entry is merged instead:
    /// names, icons and the team flag keep their first values, while isShutdown and the assist list
    /// are always overwritten.
    /// </summary>
    public void AddKillNotice(uint _unetID, ushort _curKillStreak, string _killName, string _victimName, string _iconKiller, List<string> _listIconAssists, string _iconVictim, bool _isShutdown = false, bool _isPlayerKill = false)
    {
        if (!dictKillNotice.ContainsKey(_unetID))
            dictKillNotice.Add(_unetID, new KillNoticeObject(_unetID, _curKillStreak, _killName, _victimName, _iconKiller, _listIconAssists, _iconVictim, _isShutdown, _isPlayerKill));
        else
        {
            KillNoticeObject oldObj = dictKillNotice[_unetID];
            // The streak is replaced only by a milestone value. With a pending streak of 3, a
            // report of 5 keeps 3, while a report of 6 raises it to 6. A value above 15, such as
            // 18, is ignored.
            if(_curKillStreak % 3 == 0 && _curKillStreak <= 15)
            {
                oldObj.curKillStreak = _curKillStreak;
            }
            oldObj.isShutdown = _isShutdown;
            oldObj.listIconKiller = _listIconAssists;
        }
    }

    public void HideRespawn()
    {
        lbTimeRespawn.text = string.Empty;
        respawnObj.SetActive (false);
    }

	/// <summary>
	/// Each call shows the next second of the countdown. With TimeRespawn 10 and
	/// decreaseRespawnTime 1, the first call shows 10-0-2-1 = 7, the next shows 6, and the eighth
	/// call reaches 0 and shows "Respawning...", hiding the fill bar.
	/// </summary>
	public void CountTimeRespawn (byte decreaseRespawnTime) {
        if (!respawnObj.activeSelf)
        {
            respawnObj.SetActive(true);
        }
        int timeRespawn = (int)SGConfigManager.configGameLogic.record.TimeRespawn - countTimeRespawn - 2 - decreaseRespawnTime;
        countTimeRespawn++;
        if (timeRespawn > 0) {
			lbTimeRespawn.text = timeRespawn + string.Empty;
			textRespawn.SetActive(true);
        } else {
			lbTimeRespawn.text = "Respawning...";
			fillRespawn.gameObject.SetActive(false);
			textRespawn.SetActive(false);
        }
	}

	/// <summary>
	/// Uses iTween to animate a value linearly from TimeRespawn-2-d down to 0 over the same number
	/// of seconds. The "onupdate" option calls UpdateRespawnValue by name on this GameObject, so
	/// that method must keep its name and float parameter.
	/// </summary>
	public void DownFillRespawn (byte decreaseRespawnTime) {
		fillRespawn.gameObject.SetActive(true);
		iTween.ValueTo(gameObject,iTween.Hash("from", (float)(SGConfigManager.configGameLogic.record.TimeRespawn - 2f - decreaseRespawnTime), "to", 0f, "time", SGConfigManager.configGameLogic.record.TimeRespawn - 2f - decreaseRespawnTime, "easetype", iTween.EaseType.linear, "onupdate", "UpdateRespawnValue"));
	}

	void UpdateRespawnValue (float newVal) {
		// The divisor leaves out decreaseRespawnTime, so a reduced respawn starts with a partly
		// empty bar. With TimeRespawn 10 and d 1, the first value 7 gives a fill of 7/8 = 0.875.
		float valueFill = (newVal / (SGConfigManager.configGameLogic.record.TimeRespawn - 2f));
		fillRespawn.fillAmount = valueFill;
	}

    public void OnClickedRespawnNow()
    {
        string[] strCostRespawn = SGConfigManager.configGameLogic.Records[0].costRespawnByGem.Split(';');
        // Clamps the index in case the config list is shorter than the index already reached.
        if (costRespawnIdx >= strCostRespawn.Length) costRespawnIdx = strCostRespawn.Length - 1;

        int cost = 1;
        int.TryParse(strCostRespawn[costRespawnIdx], out cost);
        // A local gem check runs before any request is sent. When it fails, only the button is
        // disabled and nothing goes to the server.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < cost)
        {
            btnRespawnNow.interactable = false;
            return;
        }
        // The server decides the outcome. The callback runs only for a Completed state; any other
        // state leaves the UI unchanged here.
        OverloadSFS.Instance.Request<RespawnResponse>(new RespawnRequest(), (RespawnResponse res, SGSFRequestUnit.State state, SGSFRequestUnit unit) =>
        {
            if (state == SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == SGSFErrorCode.OK)
                {
                    // Cancels the automatic respawn scheduled with Invoke before respawning at
                    // once, so the player is not respawned a second time when that timer fires.
                    Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.CancelInvoke("RespawnPlayer");
                    Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.RespawnPlayer();
                    // The index moves to the next price and stays on the last one. With "3;5;10"
                    // it goes 0 → 1 → 2 → 2, so prices are 3, then 5, then 10 from then on.
                    costRespawnIdx = (costRespawnIdx + 1 < strCostRespawn.Length) ? costRespawnIdx + 1 : strCostRespawn.Length - 1;
                    int newCost = 1;
                    int.TryParse(strCostRespawn[costRespawnIdx], out newCost);
                    if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < newCost)
                    {
                        btnRespawnNow.interactable = false;
                    }
                    // The new price label is updated after 0.5 s instead of right away.
                    StartCoroutine(UpdateCostRespawn_Coroutine(newCost, 0.5f));
                }
                else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_GEM)
                {
                    UIManager.ShowMessage("Not Enough Gem");
                }
                else UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
                // Called for every completed response, including error codes.
                UIManager.HideLoading();
            }
        }, (Room)null, 15);
    }

    IEnumerator UpdateCostRespawn_Coroutine(int cost, float delay)
    {
        yield return new WaitForSeconds(delay);
        lbRespawnGemCost.text = cost.ToString();
    }

	public void ShowWaitingPlayers () {
		if (!gameStartNoticeObj.activeSelf) {
			gameStartNoticeObj.SetActive (true);
		}
		lbGameStartNotification.text = "Waiting For Players";
	}

	/// <summary>
	/// Formats seconds as mm:ss with leading zeros, so 75 gives "01:15" and 605 gives "10:05". Zero
	/// or a negative value shows "Battle Starts" and starts the objective banner.
	/// </summary>
	public void ShowCountdownGameStart (int _time) {
		if (!gameStartNoticeObj.activeSelf) {
			gameStartNoticeObj.SetActive (true);
		}
		if (_time > 0) {
            int min = _time / 60;
            string strMin = min >= 10 ? min + string.Empty : "0" + min;
            int minSec = _time % 60;
            string strMinSec = minSec >= 10 ? minSec + string.Empty : "0" + minSec;
            string strCountDownTime = strMin + ":" + strMinSec;
			lbGameStartNotification.text = string.Format ("Battle Starts in\n{0}",strCountDownTime);
		} else {
			lbGameStartNotification.text = string.Format ("Battle Starts");
			StartCoroutine (ShowObjective (MainGameObserver.gameMode));
		}
	}

	/// <summary>
	/// After 2 s it shows the current mode's objective and hides the banner 2 s later. For a mode
	/// not listed in the switch, the previous text stays up until the banner is hidden.
	/// </summary>
	public IEnumerator ShowObjective (GameMode _gameMode) {
        yield return new WaitForSeconds (2);
        if (!gameStartNoticeObj.activeSelf)
        {
            gameStartNoticeObj.SetActive (true);
        }
        switch (_gameMode)
        {
		case GameMode.SoloDeathMatch:
			lbGameStartNotification.text = "Eliminate All Enemies";
			break;
		case GameMode.TeamDeathMatch:
			lbGameStartNotification.text = "Eliminate Other Team";
			break;
		case GameMode.CaptureThePoint:
			lbGameStartNotification.text = "Capture The Point";
			break;
		}
        
        yield return new WaitForSeconds(2);
        gameStartNoticeObj.SetActive(false);
	}
}
