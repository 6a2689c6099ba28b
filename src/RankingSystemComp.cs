/*
 * Fills a lobby leaderboard from two static SmartFox arrays: one with one ranked player per entry,
 * and one with per-player most-played car counts. It also fills a separate row for the local
 * player. On enable it either asks the server for fresh data (when requireUpdate is set) or
 * redraws straight away. Rows are child objects of content, reused by index or made from
 * prefabItem. While enabled it listens to GlobalTimer's reward-reset countdown, rewrites the label
 * text each tick and shifts the label so it stays anchored as its width changes.
 */
using System;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class RankingSystemComp : ManualSingletonMono<RankingSystemComp>
{
	public const string KEY_LEVEL = "LEVEL";
	public const string KEY_NICKNAME = "NICK_NAME";
	public const string KEY_FBID = "FBID";
	public const string KEY_EXP = "EXP";
	public const string KEY_COUNT_KILL = "COUNT_KILL";
	public const string KEY_COUNT_DEAD = "COUNT_DEAD";
	public const string KEY_COUNT_ASSIST = "COUNT_ASSIST";
	public const string KEY_KILL_STREAK = "KILL_STREAK";
	public const string KEY_MATCHES_PLAYED = "MATCHES_PLAYED";
	public const string KEY_MATCHES_WIN = "MATCHES_WIN";
	public const string KEY_SCORE = "SCORE";
	public const string KEY_COUNTRY = "COUNTRY";
	public const string KEY_CARID = "CAR_ID";
	public const string KEY_NUM_OF_PLAYED = "NUM_OF_PLAYED";

	/// <summary>
	/// Read here but not assigned in this class. Each element is read by the KEY_ constants above.
	/// </summary>
	public static ISFSArray arrTopRanking;
	public static ISFSArray arrTopRankingMCP;

	public GameObject content;
	public GameObject prefabItem;
	public GameObject rewardInfoPopup;
	public RankingLobbyItem rankingMe;
	public Sprite[] TopRankIcons;
	public Text lbUserMeRank;
	public Text lbUserMeScore;
	public Text lbTimeRemainReward;

	/// <summary>
	/// Placeholder values. Start replaces both with the label's real x position and preferred
	/// width, which CountdownRemainingReward uses as its baseline.
	/// </summary>
	float resetRank_PosXOffset = -833f;
	float resetRank_PreWid = 135f;

	private void Start()
	{
		resetRank_PosXOffset = lbTimeRemainReward.rectTransform.anchoredPosition.x;
		resetRank_PreWid = lbTimeRemainReward.preferredWidth;
	}

	private void OnEnable()
	{
		UpdateTopRanking();
		if (GlobalTimer.Instance != null)
		{
			GlobalTimer.Instance.secRemainRewardRankingChanged += CountdownRemainingReward;
		}
	}

	private void OnDisable()
	{
		if (GlobalTimer.Instance != null)
		{
			GlobalTimer.Instance.secRemainRewardRankingChanged -= CountdownRemainingReward;
		}
	}

	/// <summary>
	/// Static, so one flag covers every instance. The server round trip only happens while it is
	/// true, and it is cleared once a request completes.
	/// </summary>
	public static bool requireUpdate;
	public void UpdateTopRanking()
	{
		if (requireUpdate)
		{
			UIManager.ShowLoading();
			// Only the Completed state is handled. Loading is hidden and the flag cleared even
			// when ErrorCode is non-zero, but rows are only rebuilt on ErrorCode 0.
			OverloadSFS.Instance.Request<UpdateRankingResponse>(new UpdateRankingRequest(), (res, state, unit) =>
			{
				if (state == RALNEREX.SFS2X.Network.SGSFRequestUnit.State.Completed)
				{
					if (res.ErrorCode == 0)
						CreateRankingObjects();

					UIManager.HideLoading();
					requireUpdate = false;
				}
			}, null, 15);
		}
		else
		{
			CreateRankingObjects();
		}
	}

	/// <summary>
	/// Writes every ranking entry into the row at the same child index, then fills rankingMe.
	/// Children beyond the array's size are not touched and keep their previous state.
	/// </summary>
	private void CreateRankingObjects()
	{
		if (arrTopRanking == null)
			return;

		for (int i = 0; i < arrTopRanking.Size(); i++)
		{
			var sfsObj = arrTopRanking.GetSFSObject(i);

			int level = sfsObj.GetInt(KEY_LEVEL);
			string nickname = sfsObj.GetUtfString(KEY_NICKNAME);
			int countKill = sfsObj.GetInt(KEY_COUNT_KILL);
			int countDead = sfsObj.GetInt(KEY_COUNT_DEAD);
			int countAssist = sfsObj.GetInt(KEY_COUNT_ASSIST);
			int killStreak = sfsObj.GetInt(KEY_KILL_STREAK);
			int matchesPlayed = sfsObj.GetInt(KEY_MATCHES_PLAYED);
			int matchesWin = sfsObj.GetInt(KEY_MATCHES_WIN);
			int score = sfsObj.GetInt(KEY_SCORE);
			string fbid = sfsObj.GetUtfString(KEY_FBID);
			int exp = sfsObj.GetInt(KEY_EXP);
			string country = sfsObj.GetUtfString(KEY_COUNTRY);

			// Clamped so the KDA division never divides by zero. Example: 10 kills, 5 assists, 0
			// deaths gives (10+5)/1 = 15.
			if (countDead <= 0)
				countDead = 1;

			RankingLobbyItem rankingItem = null;
			// Existing children are reused in order; a new row is instantiated only when the array
			// is longer than the child count.
			if (i < content.transform.childCount)
			{
				rankingItem = content.transform.GetChild(i).GetComponent<RankingLobbyItem>();
			}
			else
			{
				rankingItem = SGGameObjectUtils.LoadGameObject(content.transform, prefabItem).GetComponent<RankingLobbyItem>();
			}

			// The local player is matched by nickname. Their row gets the blue background, and
			// their own row shows the top-three badge when they place in the first three.
			if (Singleton<SGPlayersManager>.Instance.PlayerMe.Nickname == nickname)
			{
				rankingItem.bg.color = new Color(0f, 127f / 255f, 1f, 200f / 255f);
				rankingMe.imgRank.gameObject.SetActive(i < 3);
				if (i < 3)
					rankingMe.imgRank.sprite = TopRankIcons[i];
			}
			else
			{
				rankingItem.bg.color = new Color(40f / 255f, 40f / 255f, 40f / 255f, 200f / 255f);
			}

			rankingItem.imgRank.gameObject.SetActive(i < 3);
			if (i < 3)
				rankingItem.imgRank.sprite = TopRankIcons[i];

			rankingItem.lbRank.text = (i + 1).ToString();
			rankingItem.lbLevel.text = level.ToString();
			rankingItem.lbNickname.text = nickname;
			// Rounded to one decimal. Example: 7 kills, 3 assists, 4 deaths gives 10/4 = 2.5.
			rankingItem.lbKDA.text = Math.Round((float)(countKill + countAssist) / countDead, 1).ToString();

			rankingItem.countKill = countKill.ToString();
			// Re-read from the entry, so this shows the raw death count (for example 0), not the
			// clamped value used for KDA.
			rankingItem.countDead = sfsObj.GetInt(KEY_COUNT_DEAD).ToString();
			rankingItem.countAssist = countAssist.ToString();
			rankingItem.killStreak = killStreak.ToString();
			rankingItem.matchesPlayed = matchesPlayed.ToString();
			rankingItem.matchesWin = matchesWin.ToString();
			rankingItem.lbScore.text = score.ToString();
			rankingItem.fbid = fbid;
			rankingItem.exp = exp;
			rankingItem.listMostCharacterPlayed.Clear();

			// Scans the whole MCP array for each ranked row and gathers car id to play count for
			// entries with the same nickname. A repeated car id keeps the last count seen.
			if (arrTopRankingMCP != null && arrTopRankingMCP.Size() > 0)
			{
				for (int j = 0; j < arrTopRankingMCP.Size(); j++)
				{
					var MCP = arrTopRankingMCP.GetSFSObject(j);
					string mcpNickname = MCP.GetUtfString(KEY_NICKNAME);
					if (nickname == mcpNickname)
					{
						int carID = MCP.GetInt(KEY_CARID);
						int numOfPlayed = MCP.GetInt(KEY_NUM_OF_PLAYED);

						if (!rankingItem.listMostCharacterPlayed.ContainsKey(carID))
						{
							rankingItem.listMostCharacterPlayed.Add(carID, numOfPlayed);
						}
						else
						{
							rankingItem.listMostCharacterPlayed[carID] = numOfPlayed;
						}
					}
				}
			}

			Sprite spriteFlag = null;
			// An empty country code maps to the "International" flag. An unknown code yields no
			// sprite, so the row's flag image is left as it was.
			if (string.IsNullOrEmpty(country))
			{
				spriteFlag = SpriteRepository.GetFlagSprite("International");
			}
			else
			{
				var configCountry = SGConfigManager.configCountry.GetConfigByCodeCountry(country);
				if (configCountry != null)
					spriteFlag = SpriteRepository.GetFlagSprite(configCountry.icon);
			}

			if (spriteFlag != null)
			{
				rankingItem.country.sprite = spriteFlag;
				rankingItem.country.gameObject.SetActive(true);
			}

			rankingItem.gameObject.SetActive(true);
		}

		// The local row is filled only when statistics exist. Its rank text is copied from
		// lbUserMeRank rather than computed from the array.
		if (Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics != null)
		{
			var statistics = Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics;

			rankingMe.lbRank.text = lbUserMeRank.text;
			rankingMe.lbLevel.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level.ToString();
			rankingMe.lbNickname.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Nickname;
			// Same zero-death clamp as the ranked rows, written inline.
			rankingMe.lbKDA.text = Math.Round((float)(statistics.CountKill + statistics.CountAssist) / (statistics.CountDead > 0 ? statistics.CountDead : 1), 1).ToString();
			rankingMe.lbScore.text = statistics.Score.ToString();

			if (!string.IsNullOrEmpty(Singleton<SGPlayersManager>.Instance.PlayerMe.Country))
			{
				var configCountry = SGConfigManager.configCountry.GetConfigByCodeCountry(Singleton<SGPlayersManager>.Instance.PlayerMe.Country);
				if (configCountry != null)
				{
					Sprite spriteFlag = SpriteRepository.GetFlagSprite(configCountry.icon);
					if (spriteFlag != null)
					{
						rankingMe.country.sprite = spriteFlag;
						rankingMe.country.gameObject.SetActive(true);
					}
				}
			}

			rankingMe.gameObject.SetActive(true);
		}
	}

	public void ShowRankingRewardPopup()
	{
		rewardInfoPopup.SetActive(true);
	}

	public void HideRankingRewardPopup()
	{
		rewardInfoPopup.SetActive(false);
	}

	/// <summary>
	/// Days and hours are shown when at least one full hour remains. Example: 90000 s is 1 day 1
	/// hour, giving "1d 1h"; 7200 s gives "2h"; anything under 3600 s shows "--".
	/// </summary>
	private void CountdownRemainingReward(int totalSec)
	{
		System.TimeSpan t = System.TimeSpan.FromSeconds(totalSec);
		if ((int)t.TotalHours > 0)
		{
			if (t.Days > 0)
				lbTimeRemainReward.text = string.Format("Updates every hour. Resets in <color=#ffff00>{0}d {1}h</color>", t.Days, t.Hours, t.Minutes, t.Seconds);
			else
				lbTimeRemainReward.text = string.Format("Updates every hour. Resets in <color=#ffff00>{1}h</color>", t.Days, t.Hours, t.Minutes, t.Seconds);
		}
		else
		{
			lbTimeRemainReward.text = "Updates every hour. Reset in --";
		}

		// Shifts x by half the width change so the label grows around its centre. Example:
		// baseline -833 and width 135, new width 175, gives -833 + 20 = -813.
		Vector2 newPos = lbTimeRemainReward.rectTransform.anchoredPosition;
		newPos.Set(resetRank_PosXOffset + (lbTimeRemainReward.preferredWidth - resetRank_PreWid) / 2, newPos.y);
		lbTimeRemainReward.rectTransform.anchoredPosition = newPos;
	}
}
