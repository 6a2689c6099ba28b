/*
 * Shows the selected car's stamina, its regeneration countdown, its damage and speed percentages
 * and the cost to refill, and sends gem or coin refill requests. Shown reads the car's stored
 * full-stamina time. It then either starts a once-a-second coroutine that redraws everything until
 * stamina reaches 100, or draws the full state directly. A shared stopCountdown flag ends that
 * loop: OnDisable, a successful refill and reaching full stamina all set it, and Shown clears it
 * before starting. The coroutine also drives the fill bar in CarListComp's info panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using RALNEREX.SFS2X.Network;

public class StaminaUIDialog : UIDialog
{
    public Text lbPrice;
    public Text lbPriceCoin;
    public Text lbDmg;
    public Text lbSpd;
    public Text lbTimeRegen;
    public Image fillRegen;
    public GameObject btnRefill;
    public GameObject btnRefillCoin;
    /// <summary>
    /// One WaitForSeconds is cached and yielded on every pass, so the loop does not allocate a new
    /// one each second.
    /// </summary>
    private WaitForSeconds delayCountdown = new WaitForSeconds(1f);
    private bool stopCountdown = false;

    public override void Shown()
    {
        base.Shown();
        btnRefill.SetActive(true);
        btnRefillCoin.SetActive(true);
        stopCountdown = false;
        if (SGPlayersManager.Instance.PlayerMe != null)
        {
            // Millisecond value stored for the car selected in CarListComp; the countdown and the
            // current stamina are both derived from it.
            long timeFullStamina = SGPlayersManager.Instance.PlayerMe.CarChip.listCarTimeStamina[CarListComp.selectedIdxCar];
            ConfigRefillStaminaRecord confRefill = SGConfigManager.configRefillStamina.GetConfigByLevel(SGPlayersManager.Instance.PlayerMe.Property.Level);
            // Without a refill config for the player's level nothing below runs. Labels and bars
            // then keep their previous state, apart from the two buttons shown above.
            if (confRefill != null)
            {
                int stamina = CarChipModel.GetMineStaminaByTime(timeFullStamina, SGPlayersManager.Instance.PlayerMe.Property.Level);
                // Below 100 the coroutine fills everything in on its first pass; at 100 or more
                // the full state is set here and both refill buttons are hidden.
                if (stamina < 100)
                    StartCoroutine(CountdownRegen_Coroutine(confRefill, timeFullStamina));
                else
                {
                    lbTimeRegen.text = "0:00";
                    fillRegen.fillAmount = 1;
                    fillRegen.color = ColorUtils.ColorRegenGreen;
                    CarListComp.Instance.refInfoUI.fillStamina.fillAmount = 1;
                    CarListComp.Instance.refInfoUI.fillStamina.color = ColorUtils.ColorRegenGreen;
                    lbDmg.text = "100%";
                    lbSpd.text = "100%";
                    lbSpd.color = lbDmg.color = Color.green;
                    btnRefill.SetActive(false);
                    btnRefillCoin.SetActive(false);
                }
            }
        }
    }

    void OnDisable()
    {
        stopCountdown = true;
    }
    
    private IEnumerator CountdownRegen_Coroutine(ConfigRefillStaminaRecord confRefill, long timeFullStamina)
    {
        while (!stopCountdown)
        {
            TimeSpan ts = Utils.GetTimeSpanFromNowByMilsec(timeFullStamina);
            // Minutes are wrapped by timeRefill: with 12 minutes 5 seconds left and timeRefill 5,
            // the label reads "2:05". Seconds under 10 get a leading zero.
            string minDisplay = ts.Minutes % confRefill.timeRefill + "";
            string secDisplay = ts.Seconds < 10 ? "0" + ts.Seconds : ts.Seconds + "";
            lbTimeRegen.text = minDisplay + ":" + secDisplay;
            int stamina = CarChipModel.GetMineStaminaByTime(timeFullStamina, confRefill);
            // At 100 the bars are set full and the flag is set, but the rest of this pass still
            // runs. Since nothing then needs refilling, that pass also hides both refill buttons
            // before the loop ends.
            if (stamina >= 100)
            {
                lbTimeRegen.text = "0:00";
                stopCountdown = true;
                fillRegen.fillAmount = 1;
                fillRegen.color = ColorUtils.ColorRegenGreen;
                CarListComp.Instance.refInfoUI.fillStamina.fillAmount = 1;
                CarListComp.Instance.refInfoUI.fillStamina.color = ColorUtils.ColorRegenGreen;
            }
            else
            {
                // The dialog bar turns red below 0.3, yellow below 0.8 and green otherwise, so
                // stamina 45 fills 0.45 and shows yellow.
                fillRegen.fillAmount = stamina / 100f;
                CarListComp.Instance.refInfoUI.fillStamina.fillAmount = stamina / 100f;
                if (fillRegen.fillAmount < 0.3f)
                {
                    fillRegen.color = ColorUtils.ColorRegenRed;
                    CarListComp.Instance.refInfoUI.fillStamina.color = ColorUtils.ColorRegenGreen;
                }
                else if (fillRegen.fillAmount < 0.8f)
                {
                    fillRegen.color = ColorUtils.ColorRegenYellow;
                    CarListComp.Instance.refInfoUI.fillStamina.color = ColorUtils.ColorRegenGreen;
                }
                else
                {
                    fillRegen.color = ColorUtils.ColorRegenGreen;
                    CarListComp.Instance.refInfoUI.fillStamina.color = ColorUtils.ColorRegenGreen;
                }
            }
            int needRefillStamina = 100 - stamina;
            if (needRefillStamina > 0)
            {
                // Integer division rounds down, with a floor of one refill. Stamina 45 with
                // quantity 20 needs 55, which gives 2 refills, and a timePerGem of 3 makes the gem
                // price 6.
                int numRefill = needRefillStamina / confRefill.quantity;
                if (numRefill <= 0)
                    numRefill = 1;
                int priceRefill = numRefill * confRefill.timePerGem;
                int coinRefil = numRefill * confRefill.timePerCoin;
                // A zero price leaves the label's earlier text in place.
                if(priceRefill > 0)
                    lbPrice.text = priceRefill.ToString();
                if(coinRefil > 0)
                    lbPriceCoin.text = coinRefil.ToString();
            }
            else
            {
                btnRefill.SetActive(false);
                btnRefillCoin.SetActive(false);
            }
            // Damage and speed both show the same statPercent for the current stamina: 90 or more
            // is green, 70 to 89 yellow and lower red. With no matching config the labels are left
            // unchanged.
            ConfigStatStaminaRecord confStatStamina = SGConfigManager.configStatStamina.GetConfigByStamina(stamina);
            if (confStatStamina != null)
            {
                lbDmg.text = confStatStamina.statPercent + "%";
                lbSpd.text = confStatStamina.statPercent + "%";
                if (confStatStamina.statPercent >= 90)
                    lbSpd.color = lbDmg.color = Color.green;
                else if (confStatStamina.statPercent >= 70)
                    lbSpd.color = lbDmg.color = Color.yellow;
                else
                    lbSpd.color = lbDmg.color = Color.red;
            }

            yield return delayCountdown;
        }
    }

    public void OnClickedRefillStamina()
    {
        // The first request argument is 0 here and 1 in the coin handler, matching the
        // NOT_ENOUGH_GEM and NOT_ENOUGH_COIN case each one checks. Responses that are not
        // Completed are ignored.
        OverloadSFS.Instance.Request<RefillStaminaResponse>(new RefillStaminaRequest(0, CarListComp.selectedIdxCar), (res, state, unit) =>
        {
            if (state == SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == SGSFErrorCode.OK)
                {
                    // On success the selected car's stored time is overwritten with a fixed
                    // constant. The dialog is then drawn full, both buttons are hidden and the
                    // countdown loop is stopped.
                    SGPlayersManager.Instance.PlayerMe.CarChip.listCarTimeStamina[CarListComp.selectedIdxCar] = 1000000000000;
                    lbTimeRegen.text = "0:00";
                    lbDmg.text = "100%";
                    lbSpd.text = "100%";
                    fillRegen.fillAmount = 1;
                    fillRegen.color = ColorUtils.ColorRegenGreen;
                    btnRefill.SetActive(false);
                    btnRefillCoin.SetActive(false);
                    stopCountdown = true;
                }
                else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_GEM)
                {
                    UIManager.ShowMessage("Not Enough gem", "Error");
                }
                else if (res.ErrorCode == SGSFErrorCode.FULL_STAMINA)
                {
                    UIManager.ShowMessage("Full Stamina Already", "Info");
                }
                else
                {
                    UIManager.ShowMessage("Network Error! ErrorCode = " + res.ErrorCode, "Error");
                }
            }
        });
    }
    public void OnClickedRefillStaminaByCoin()
    {
        OverloadSFS.Instance.Request<RefillStaminaResponse>(new RefillStaminaRequest(1, CarListComp.selectedIdxCar), (res, state, unit) =>
        {
            if (state == SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == SGSFErrorCode.OK)
                {
                    // Success is handled the same way as in the gem refill.
                    SGPlayersManager.Instance.PlayerMe.CarChip.listCarTimeStamina[CarListComp.selectedIdxCar] = 1000000000000;
                    lbTimeRegen.text = "0:00";
                    lbDmg.text = "100%";
                    lbSpd.text = "100%";
                    fillRegen.fillAmount = 1;
                    fillRegen.color = ColorUtils.ColorRegenGreen;
                    btnRefill.SetActive(false);
                    btnRefillCoin.SetActive(false);
                    stopCountdown = true;
                }
                else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_COIN)
                {
                    UIManager.ShowMessage("Not Enough coin", "Error");
                }
                else if (res.ErrorCode == SGSFErrorCode.FULL_STAMINA)
                {
                    UIManager.ShowMessage("Full Stamina Already", "Info");
                }
                else
                {
                    UIManager.ShowMessage("Network Error! ErrorCode = " + res.ErrorCode, "Error");
                }
            }
        });
    }

    public void OnClickedHide()
    {
        CloseDialog();
    }
}
