/*
 * Shows how long the player's EXP boost, coin boost, membership and car rental have left, as
 * labels on the garage screen. Start reads the player's properties once, writes match-count labels
 * and starts per-second countdowns through InvokeRepeating; each countdown reads GlobalTimer's
 * remaining value, formats it with ParseTime, and cancels itself when time runs out. Membership
 * and rental first show whole days, and switch to a per-second countdown only once a day or less
 * remains. The Update methods restart or refresh a countdown from outside. Invoke calls use string
 * method names, so renaming a countdown method silently breaks its scheduling.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class CountDownExpiredItemUI : MonoBehaviour
{
	[HideInInspector]
	public TimeSpan expTS;
	[HideInInspector]
	public TimeSpan coinTS;
	IEnumerator ExpCoroutine;
	IEnumerator CoinCoroutine;
	bool isExpCoroutineRunning = false;
	bool isCoinCoroutineRunning = false;

	public Text lbExpiredExpBoostItem;
	public Text lbExpiredCoinBoostItem;
	public Text lbExpiredMembership;
	public Text lbExpiredRentCar;
	/// <summary>
	/// Set by the first instance to wake; any later instance leaves it unchanged.
	/// </summary>
	public static CountDownExpiredItemUI instance;
	public string expExpiredString { get; set; }
	public string coinExpiredString { get; set; }
	public long expMilis { get; set; }
	public long coinMilis { get; set; }

	/// <summary>
	/// Remaining membership time. Start sets it as expiry minus login time, and the countdown then
	/// overwrites it each tick from GlobalTimer.
	/// </summary>
	long membershipCurMilis;
	long rentCarCurMilis;
	void Awake ()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	void Start ()
	{
        // Nothing is initialised when the manager or local player is missing, so the labels keep
        // their designer text and no countdown starts.
        if(Singleton<SGPlayersManager>.Instance != null && Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
			lbExpiredExpBoostItem.text = string.Empty;
			lbExpiredCoinBoostItem.text = string.Empty;
			if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch > 0)
			{
				lbExpiredExpBoostItem.text = "EXP Boost Expires In";
				lbExpiredExpBoostItem.text += " - " + Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch + " Matches";
			}

			if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch > 0)
			{
				lbExpiredCoinBoostItem.text = "Coin Boost Expires In";
				lbExpiredCoinBoostItem.text += " - " + Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch + " Matches";
			}
			// Timed boosts tick once a second, starting a second after Start; the match-count text
			// above stays visible until the first tick rewrites the label.
			if (GlobalTimer.Instance.SecRemainBoostExpByHour > 0)
			{
				InvokeRepeating("ExpiredExpCountDown", 1f, 1f);
			}

			if (GlobalTimer.Instance.SecRemainBoostCoinByHour > 0)
			{
				InvokeRepeating("ExpriedCoinCountDown", 1f, 1f);
			}

			// Both timestamps are treated as milliseconds, because CheckDayOfMembership passes the
			// difference to TimeSpan.FromMilliseconds.
			membershipCurMilis = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MembershipExpried - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAtForBoostItem;
			if (membershipCurMilis > 0)
			{
				CheckDayOfMembership(membershipCurMilis);
			}

			rentCarCurMilis = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CarRentalTimeExpired - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAtForBoostItem;
			if (rentCarCurMilis > 0)
			{
				CheckDayOfRentCar(rentCarCurMilis);
			}
		}
	}

	/// <summary>
	/// Refreshes the match count only when matches remain; at zero the previous text stays as it
	/// is.
	/// </summary>
	public void UpdateExpMatch()
	{
		if(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch > 0)
		{
			lbExpiredExpBoostItem.text = "EXP Boost Expires In";
			lbExpiredExpBoostItem.text += " - " + Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch + " Matches";
		}
	}

	public void UpdateCoinMatch()
	{
		if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch > 0)
		{
			lbExpiredCoinBoostItem.text = "Coin Boost Expires In";
			lbExpiredCoinBoostItem.text += " - " + Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch + " Matches";
		}
	}

	/// <summary>
	/// Rebuilds the label every tick in the order prefix, then match count if any, then the
	/// formatted time.
	/// </summary>
	void ExpiredExpCountDown()		
	{
		expMilis = GlobalTimer.Instance.SecRemainBoostExpByHour;
		expExpiredString = ParseTime(expMilis);
		lbExpiredExpBoostItem.text = "EXP Boost Expires In: ";
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null && Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch > 0)
        {
			lbExpiredExpBoostItem.text += " - " + Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch + " Matches";
		}
		lbExpiredExpBoostItem.text += expExpiredString;

		// The timer has run out but matches remain, so the label falls back to the match-only text
		// without a time.
		if (expMilis == 0 && Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch > 0)
		{
			expExpiredString = string.Empty;
			lbExpiredExpBoostItem.text = string.Empty;
			if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch > 0)
			{
				lbExpiredExpBoostItem.text = "EXP Boost Expires In";
				lbExpiredExpBoostItem.text += " - " + Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch + " Matches";
			}

			lbExpiredExpBoostItem.text += expExpiredString;
		}

		// Only when both the timer and the match count are used up does the boost end: its garage
		// icon is hidden and the repeating call stops.
		if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch == 0 && expMilis <= 0)
		{
			ManualSingletonMono<GarageSceneController>.Instance.boostExpIcon.gameObject.SetActive(false);
			lbExpiredExpBoostItem.text = string.Empty;
			CancelInvoke("ExpiredExpCountDown");
		}
	}

	/// <summary>
	/// Works like ExpiredExpCountDown, for the coin boost and its icon.
	/// </summary>
	void ExpriedCoinCountDown()		
	{
		coinMilis = GlobalTimer.Instance.SecRemainBoostCoinByHour;
		coinExpiredString = ParseTime(coinMilis);
		lbExpiredCoinBoostItem.text = "Coin Boost Expires In: ";
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null && Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch > 0)
        {
			lbExpiredCoinBoostItem.text += " - " + Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch + " Matches";
		}
		lbExpiredCoinBoostItem.text += coinExpiredString;

		if (coinMilis == 0 && Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch > 0)
		{
			coinExpiredString = string.Empty;
			lbExpiredCoinBoostItem.text = string.Empty;
			if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch > 0)
			{
				lbExpiredCoinBoostItem.text = "Coin Boost Expires In";
				lbExpiredCoinBoostItem.text += " - " + Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch + " Matches";
			}

			lbExpiredCoinBoostItem.text += coinExpiredString;
		}

		if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch == 0 && coinMilis <= 0)
		{
			ManualSingletonMono<GarageSceneController>.Instance.boostCoinIcon.gameObject.SetActive(false);
			lbExpiredCoinBoostItem.text = string.Empty;
			CancelInvoke("ExpriedCoinCountDown");
		}
	}

	/// <summary>
	/// Runs only after CheckDayOfMembership has handed the remaining time to GlobalTimer; it clears
	/// the label and stops itself at zero.
	/// </summary>
	void ExpriedMembershipCountDown()		
	{
		membershipCurMilis = GlobalTimer.Instance.SecRemainMembership;
		string membershipString = ParseTime(membershipCurMilis);
		if (membershipCurMilis > 0)
		{
			lbExpiredMembership.text = "Membership expired in: " + membershipString;
		}
		else
		{
			lbExpiredMembership.text = string.Empty;
			CancelInvoke("ExpriedMembershipCountDown");
		}
	}

	public void CheckDayOfMembership(long curMilis)
	{
		TimeSpan timeSpan = TimeSpan.FromMilliseconds(curMilis);
		// Example: 1.6 days left shows "2 Days", because Math.Round rounds to the nearest whole
		// day; exactly one day or less starts the live countdown.
		if (timeSpan.TotalDays > 1)
		{
			lbExpiredMembership.text = string.Format("Membership expired in: {0} Days", Math.Round(timeSpan.TotalDays));
		}
		else if (timeSpan.TotalDays <= 1)
		{
			GlobalTimer.Instance.SetCountDownForMembership(curMilis);
			// Cancelling first keeps repeated calls from stacking several one-second invokes.
			CancelInvoke("ExpriedMembershipCountDown");
			InvokeRepeating("ExpriedMembershipCountDown", 1f, 1f);
		}
	}

	void RentCarTimeCountDown()		
	{
		rentCarCurMilis = GlobalTimer.Instance.SecRemainRentCar;
		string remainString = ParseTime(rentCarCurMilis);
		if (rentCarCurMilis > 0)
		{
			lbExpiredRentCar.text = "Rent For: " + remainString;
		}
		else
		{
			lbExpiredRentCar.text = string.Empty;
			// When the rental ends, the rented flag is cleared and the car list is refreshed
			// before the countdown stops.
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsRentCar = false;
			ManualSingletonMono<GarageSceneController>.Instance.carListComp.UpdateRentCar(true);
			CancelInvoke("RentCarTimeCountDown");
		}
	}

	public void CheckDayOfRentCar(long curMilis)
	{
		TimeSpan timeSpan = TimeSpan.FromMilliseconds(curMilis);
		// Same day-or-countdown split as CheckDayOfMembership.
		if (timeSpan.TotalDays > 1)
		{
			lbExpiredRentCar.text = string.Format("Rent For {0} Days", Math.Round(timeSpan.TotalDays));
		}
		else if (timeSpan.TotalDays <= 1)
		{
			GlobalTimer.Instance.SetCountDownForRentCar(curMilis);
			CancelInvoke("RentCarTimeCountDown");
			InvokeRepeating("RentCarTimeCountDown", 1f, 1f);
		}
	}

	/// <summary>
	/// Restarts the EXP countdown, for example after a boost is bought while this screen is open;
	/// cancelling first avoids a duplicate invoke.
	/// </summary>
	public void UpdateExpriedExpTime()
	{
		CancelInvoke("ExpiredExpCountDown");
		InvokeRepeating("ExpiredExpCountDown", 1f, 1f);
	}

	public void UpdateExpriedCoinTime()
	{
		CancelInvoke("ExpriedCoinCountDown");
		InvokeRepeating("ExpriedCoinCountDown", 1f, 1f);
	}

	/// <summary>
	/// Treats the input as milliseconds and formats it as hours, minutes and seconds. Integer
	/// division on long truncates each part before it becomes a double; for example 3723000 gives
	/// 1, 2 and 3, returned as "01 : 02 : 03". Hours above 99 print with more digits.
	/// </summary>
	string ParseTime(long _milis)
	{
		string returnString = string.Empty;
		double hour = _milis / (3600 * 1000);
		double minute = (_milis % (3600 * 1000)) / (60 * 1000);

		double second = _milis % (3600 * 1000) % (60 * 1000) / 1000;

		returnString = hour.ToString("00") + " : " + minute.ToString("00") + " : " + second.ToString("00");

		return returnString;
	}
}
