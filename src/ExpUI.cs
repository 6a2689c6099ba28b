/*
 * Runs the post-match reward dialog. Callers first store the player's current exp, coin and level
 * and the reward breakdown through SetCurrentData and SetReward. OnEnable then either reports the
 * daily match limit or offers exp and coin boosts through GetDoubleUI. Boosts are paid with gems
 * or earned by watching a rewarded ad, and each success recomputes that tab's extra value. RunExp,
 * reached from the first escape press, fills the RewardUI tabs and animates the exp bar with the
 * boosted exp.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class ExpUI : UIDialog {
	/// <summary>
	/// Static so the reward can be stored before the dialog is enabled; ResetReward zeroes them.
	/// </summary>
	public static int rewardEXP, rewardCoin, baseRewardEXP = 0, baseRewardCoin = 0, bonusBoostItemEXP = 0, bonusBoostItemCoin = 0, bonusExpMembership = 0, bonusCoinMembership = 0, rewardSkill;
	public static int userLootLevelUp, userCurrentExp, userCurrentCoin, userCurrentLevel;
	/// <summary>
	/// Set by QuestCompleted for quest 1 and cleared after the bonus text has been shown once.
	/// </summary>
	private static bool isFirstWin = false;
	/// <summary>
	/// Which reward the current rewarded ad is for; HandleShowResult reads it.
	/// </summary>
	bool isCoin = false;

	[Header("UI")]
	public GetDoubleUI getDoubleUI;
	public RewardUI rewardUI;
	public ExpBarUI expBarUI;

	public Button ButtonContinue;
	public Text TextBonus;

	public Text LimitMatches;
	public Image iconMembership;

	[Header("Advertisement")]
	public Button ButtonAdsBoostExp;
	public Button ButtonAdsBoostCoin;

	void OnEnable() {
		LimitMatches.text = string.Empty;

		// At or above the daily limit, no boost panel is shown and the exp bar texts are cleared.
		if ( SGPlayersManager.Instance.PlayerMe.Property.LimitMatches >= GarageSceneController.Instance.LIMIT_MATCHES ) {
			//Out of match
			this.LimitMatches.text = "Daily Limit Reached";
			LimitMatches.gameObject.SetActive( true );
			ButtonContinue.interactable = true;
			expBarUI.TextCurrentExp.text = string.Empty;
			expBarUI.TextMaxExp.text = string.Empty;
		}
		else {
			getDoubleUI.gameObject.SetActive( true );
			getDoubleUI.GetCoinPriceInfo();
			getDoubleUI.GetExpPriceInfo();

			// Price info runs first because SetValue uses each tab's extraRate to compute the
			// preview value.
			getDoubleUI.SetValue( baseRewardCoin, baseRewardEXP );

			// Both ad buttons appear only when a rewarded video is ready.
			bool isReady = Advertisement.IsReady( "rewardedVideo" );
			ButtonAdsBoostExp.interactable = isReady;
			ButtonAdsBoostExp.gameObject.SetActive( isReady );

			ButtonAdsBoostCoin.interactable = isReady;
			ButtonAdsBoostCoin.gameObject.SetActive( isReady );

			//update
			SGPlayersManager.Instance.PlayerMe.Property.Exp = SGPlayersManager.Instance.PlayerMe.Property.Exp;
			SGPlayersManager.Instance.PlayerMe.Property.Level = SGPlayersManager.Instance.PlayerMe.Property.Level;
			SGPlayersManager.Instance.PlayerMe.Property.Coin = SGPlayersManager.Instance.PlayerMe.Property.Coin;
			iconMembership.gameObject.SetActive( SGPlayersManager.Instance.PlayerMe.Property.IsMembership );
			TextBonus.gameObject.SetActive( isFirstWin );

			if ( isFirstWin ) {
				isFirstWin = false;
			}
		}
	}

	public override void OnEscapePress() {
		// The first escape closes the boost panel and starts the reward animation. Later presses
		// use the dialog's default handling.
		if ( getDoubleUI.gameObject.activeInHierarchy ) {
			getDoubleUI.gameObject.SetActive( false );
			RunExp();
		}
		else {
			base.OnEscapePress();
		}
	}

	#region Reward Exp

	public void RunExp() {
		rewardUI.HideTabs();
		// Tab 1 is exp and tab 2 is coin. Each shows the base plus any granted extra, with
		// boost-item and membership bonuses in brackets.
		rewardUI.SetTabValue( 1, getDoubleUI.TabExp.GetBonusReward(), bonusBoostItemEXP, bonusExpMembership );
		// Each shown reward uses up one remaining boost match, never going below zero.
		if ( SGPlayersManager.Instance.PlayerMe.Property.BoostExpMatch > 0 ) {
			SGPlayersManager.Instance.PlayerMe.Property.BoostExpMatch = SGPlayersManager.Instance.PlayerMe.Property.BoostExpMatch - 1;
		}

		rewardUI.SetTabValue( 2, getDoubleUI.TabCoin.GetBonusReward(), bonusBoostItemCoin, bonusCoinMembership );
		if ( SGPlayersManager.Instance.PlayerMe.Property.BoostCoinMatch > 0 ) {
			SGPlayersManager.Instance.PlayerMe.Property.BoostCoinMatch = SGPlayersManager.Instance.PlayerMe.Property.BoostCoinMatch - 1;
		}

		// The skill tab appears only for a positive skill reward.
		if ( rewardSkill > 0 ) {
			rewardUI.SetTabValue( 3, rewardSkill, 0, 0 );
		}

		//Start anim
		expBarUI.RunExp( userCurrentExp, rewardEXP + getDoubleUI.TabExp.extraValue, userCurrentLevel );
	}

	/// <summary>
	/// Only quest 1 marks a first win, which shows TextBonus the next time the dialog opens.
	/// </summary>
	public static void QuestCompleted( int QuestID ) {
		//Quest 1: Win first match
		if ( QuestID == 1 ) {
			isFirstWin = true;
		}
	}

	public static void SetCurrentData( int exp, int coin, int level ) {
		userCurrentExp = exp;
		userCurrentCoin = coin;
		userCurrentLevel = level;
	}

	public static void SetReward( int _baseExp, int _baseCoin, int _rewardExp, int _rewardCoin, int _bonusBoostItemEXP, int _bonusBoostItemCoin, int _bonusExpMembership, int _bonusCoinMembership, int _skill ) {
		ResetReward();
		rewardEXP = _rewardExp;
		rewardCoin = _rewardCoin;
		rewardSkill = _skill;

		baseRewardEXP = _baseExp;
		baseRewardCoin = _baseCoin;
		bonusBoostItemEXP = _bonusBoostItemEXP;
		bonusBoostItemCoin = _bonusBoostItemCoin;
		bonusExpMembership = _bonusExpMembership;
		bonusCoinMembership = _bonusCoinMembership;
	}

	public static void ResetReward() {
		rewardEXP = 0;
		rewardCoin = 0;
		rewardSkill = 0;

		baseRewardEXP = 0;
		baseRewardCoin = 0;
		bonusBoostItemEXP = 0;
		bonusBoostItemCoin = 0;
		bonusExpMembership = 0;
		bonusCoinMembership = 0;
	}

	#endregion

	/// <summary>
	/// Runs the level-up check if one is registered and closes the dialog. It then asks for a
	/// review when isTurnOffRateGame is 0 and at least three matches are won.
	/// </summary>
	public void ButtonContinueClicked() {
		if ( OpenCubeUI.CheckLevelUp != null ) {
			OpenCubeUI.CheckLevelUp();
		}

		UIManager.HideDialog( UIDialogName.ExpUI );

		//ask review
		if ( AskReviewPopup.isTurnOffRateGame == 0 && AskReviewPopup.countWinMatch >= 3 ) {
			AskReviewPopup.Instance.ShowAskReviewPopup();
		}
	}

	public void OnClickedBuyBoostItem( string tabName ) {
		if ( OpenCubeUI.CheckLevelUp != null ) {
			OpenCubeUI.CheckLevelUp();
		}
		UIManager.HideDialog( UIDialogName.ExpUI );

		UserInfoController.Instance.OnClickedActionButton( tabName );
	}

	public void OnClickedInstantBoostExp() {
		RequestExpBoost( InstantBoost.Boost );
	}

	public void OnClickedInstantBoostCoin() {
		RequestCoinBoost( InstantBoost.Boost );
	}

	void RequestExpBoost( InstantBoost BoostType ) {
		OverloadSFS.Instance.Request<BoostExpResponse>( new BoostExpRequest( (int) BoostType ), ( res, state, unit ) => {
			// Only a completed request is handled. On success the exp ad button is hidden, and the
			// coin one too if no video is ready. Any error on a gem boost reports missing gems,
			// while an ad boost error shows nothing.
			if ( state == RALNEREX.SFS2X.Network.SGSFRequestUnit.State.Completed ) {
				if ( res.ErrorCode == 0 ) {
					ButtonAdsBoostExp.gameObject.SetActive( false );
					if ( !Advertisement.IsReady( "rewardedVideo" ) ) {
						ButtonAdsBoostCoin.gameObject.SetActive( false );
					}

					//update value if has reward
					this.getDoubleUI.TabExp.extraValue = Mathf.FloorToInt( baseRewardEXP * (this.getDoubleUI.TabExp.extraRate - 1) );
					this.getDoubleUI.TabExp.lbCurrentValue.text = string.Empty + this.getDoubleUI.TabExp.GetBonusReward();
					getDoubleUI.TabExp.GetReward();
				}
				else if ( BoostType == InstantBoost.Boost ) {
					UIManager.ShowMessage( "Not enough gem" );
				}
			}
		}, null, 15 );
	}

	void RequestCoinBoost( InstantBoost BoostType ) {
		OverloadSFS.Instance.Request<BoostCoinResponse>( new BoostCoinRequest( (int) BoostType ), ( res, state, unit ) => {
			if ( state == RALNEREX.SFS2X.Network.SGSFRequestUnit.State.Completed ) {
				if ( res.ErrorCode == 0 ) {
					ButtonAdsBoostCoin.gameObject.SetActive( false );
					if ( !Advertisement.IsReady( "rewardedVideo" ) ) {
						ButtonAdsBoostExp.gameObject.SetActive( false );
					}

					//udpate value if has reward
					this.getDoubleUI.TabCoin.extraValue = Mathf.FloorToInt( baseRewardCoin * (this.getDoubleUI.TabCoin.extraRate - 1) );
					this.getDoubleUI.TabCoin.lbCurrentValue.text = string.Empty + this.getDoubleUI.TabCoin.GetBonusReward();
					getDoubleUI.TabCoin.GetReward();
				}
				else if ( BoostType == InstantBoost.Boost ) {
					UIManager.ShowMessage( "Not enough gem" );
				}
			}
		}, null, 15 );
	}

	#region Ads

	public void OnClickViewAds( bool isCoin ) {
		// Disables the button for the chosen reward while the ad plays and enables the other.
		this.isCoin = isCoin;
		ButtonAdsBoostExp.interactable = isCoin;
		ButtonAdsBoostCoin.interactable = !isCoin;

		if ( Advertisement.IsReady( "rewardedVideo" ) ) {
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show( "rewardedVideo", options );
		}
	}

	public void HandleShowResult( ShowResult result ) {
		switch ( result ) {
			// A finished ad hides that reward's buttons and claims the boost from the server. A
			// skip re-enables the button, and a failure leaves it disabled.
			case ShowResult.Finished:
				if ( isCoin ) {
					ButtonAdsBoostCoin.gameObject.SetActive( false );
					this.getDoubleUI.TabCoin.boosterBtn.SetActive( false );
					RequestCoinBoost( InstantBoost.Advertise );
				}
				else {
					ButtonAdsBoostExp.gameObject.SetActive( false );
					this.getDoubleUI.TabExp.boosterBtn.SetActive( false );
					RequestExpBoost( InstantBoost.Advertise );
				}

				break;
			case ShowResult.Skipped:
				if ( isCoin ) {
					ButtonAdsBoostCoin.interactable = true;
				}
				else {
					ButtonAdsBoostExp.interactable = true;
				}
				break;
			case ShowResult.Failed:				
				break;
		}
	}
	#endregion
}
