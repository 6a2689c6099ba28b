/*
 * Represents one row of the lobby ranking list. It holds a player's display fields and stats, and
 * a click opens the other-player profile dialog filled from them; the stats are kept as strings
 * and passed through unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RankingLobbyItem : MonoBehaviour
{
	public Text lbRank;
	public Text lbLevel;
    public Text lbNickname;
	public Text lbKDA;
	public Text lbScore;
	public Image imgRank;
	public Image bg;
	public Image country;
	private string _countKill;
	private string _countDead;
	private string _countAssist;
	private string _killStreak;
	private string _matchesPlayed;
	private string _matchWin;
	private int _exp;
	private string _fbid;

	public string countKill{
		get { return _countKill; }
		set { _countKill = value; }
	}

	public string countDead{
		get { return _countDead; }
		set { _countDead = value; }
	}

	public string countAssist{
		get { return _countAssist; }
		set { _countAssist = value; }
	}

	public string killStreak{
		get { return _killStreak; }
		set { _killStreak = value; }
	}

	public string matchesPlayed{
		get { return _matchesPlayed; }
		set { _matchesPlayed = value; }
	}

	public string matchesWin{
		get { return _matchWin; }
		set { _matchWin = value; }
	}

	public int exp{
		get { return _exp; }
		set { _exp = value; }
	}

	public string fbid{
		get { return _fbid; }
		set { _fbid = value; }
	}

	public  Dictionary<int, int> listMostCharacterPlayed = new Dictionary<int, int>();
	/// <summary>
	/// The dialog is shown before its Instance is used. The level is parsed from lbLevel.text, so a
	/// non-integer label makes int.Parse throw FormatException after the performance stats are set
	/// but before the player info is set.
	/// </summary>
	public void OnClickedItem ()
	{
		UIManager.ShowDialog (UIDialogName.OtherPlayerProfile);
		OtherPlayeProfileUI.Instance.SetPerformance (	matchesPlayed, matchesWin, killStreak, countKill, countDead, countAssist);
		OtherPlayeProfileUI.Instance.SetPlayerInfo (fbid, lbNickname.text, int.Parse(lbLevel.text), exp);
		OtherPlayeProfileUI.Instance.ShowMostCharacterPlayed (listMostCharacterPlayed);
	}
}
