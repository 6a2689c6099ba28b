/*
 * Lets the player choose how many skill points to buy, priced in gems, up to a cap of
 * TOTAL_SKILL_POINT. Init fixes the starting point count and a purchase index. The plus and minus
 * buttons move the chosen count and that index together, so the price follows. The buy button
 * confirms, sends BuySkillPointRequest and, on success, updates SkillTreeUI. The price label's
 * text is later parsed back as the cost, so it must hold a plain integer.
 */
using UnityEngine;
using UnityEngine.UI;
using RALNEREX.SFS2X.Network;
public class BuySkillPopup : UIDialog
{
    public static BuySkillPopup Instance;

    private const int TOTAL_SKILL_POINT = 20;

    public Text TextSkillPointBuy;
    public Text TextSkillPointPrice;
    public Button ButtonMinus;
    public Button ButtonPlus;

    private int currentSkillPoint;
    /// <summary>
    /// Index into the skill-point price table: the previous purchase count plus the number of
    /// points now chosen.
    /// </summary>
    private int buyTimes;

    private int tempSkillPointForBuy = 1;
    void Awake()
    {
        Instance = GetComponent<BuySkillPopup>();
    }
    public override void Init()
    {
        base.Init();
        buyTimes = 0;
        tempSkillPointForBuy = 1;
        ButtonMinus.gameObject.SetActive(false);
        ButtonPlus.gameObject.SetActive(true);
        // Level is clamped to the number of level records, so GetLevelInfo is never asked for a
        // level beyond the table.
        int level = Mathf.Min(SGPlayersManager.Instance.PlayerMe.Property.Level, SGConfigManager.configLevel.Records.Count);
        ConfigLevelRecord ConfigLevelInfo = SGConfigManager.configLevel.GetLevelInfo(level);
        // currentSkillPoint becomes the larger of the level's configured total and the player's
        // current points.
        if (ConfigLevelInfo.totalSkillPoint < SGPlayersManager.Instance.PlayerMe.Property.CurSkillPoint)
        {
            currentSkillPoint = SGPlayersManager.Instance.PlayerMe.Property.CurSkillPoint;
        }
        else
        {
            currentSkillPoint = ConfigLevelInfo.totalSkillPoint;
        }
        if (TOTAL_SKILL_POINT - currentSkillPoint == 1)
        {
            ButtonPlus.gameObject.SetActive(false);
        }
        TextSkillPointBuy.text = 1 + "";
        if (SGPlayersManager.Instance.PlayerMe.Property.BuySkillPointTimes > 0)
        {
            // Both branches give 1 when no points were bought before; after 3 earlier purchases
            // the index starts at 4.
            buyTimes = SGPlayersManager.Instance.PlayerMe.Property.BuySkillPointTimes + 1;
        }
        else
        {
            buyTimes = 1;
        }
        ConfigPurchaseSkillPointRecord ConfigSkillPoint = SGConfigManager.configPurchaseSkillPoint.GetSkillPointPrice(buyTimes);
        TextSkillPointPrice.text = ConfigSkillPoint.gemCost.ToString();
    }

    public void OnMinusOrPlusSkillPoint(int tempNum)
    {
        ButtonPlus.gameObject.SetActive(true);
        ButtonMinus.gameObject.SetActive(true);
        // Count and index move together: starting from index 4 with one point, pressing plus twice
        // gives 3 points and index 6, and the shown price becomes record 6's gemCost.
        tempSkillPointForBuy += tempNum;
        TextSkillPointBuy.text = tempSkillPointForBuy + "";
        buyTimes += tempNum;
        ConfigPurchaseSkillPointRecord ConfigSkillPoint = SGConfigManager.configPurchaseSkillPoint.GetSkillPointPrice(buyTimes);
        TextSkillPointPrice.text = ConfigSkillPoint.gemCost.ToString();
        // Minus hides at a count of 1; plus hides once count plus currentSkillPoint reaches 20, so
        // a player holding 17 points can choose at most 3.
        if (tempSkillPointForBuy == 1)
        {
            ButtonMinus.gameObject.SetActive(false);
        }
        else if ((tempSkillPointForBuy + currentSkillPoint) == TOTAL_SKILL_POINT)
        {
            ButtonPlus.gameObject.SetActive(false);
        }
    }
    public void OnClickedBuySkillPointBtn()
    {
        // The cost is read back from the label set by Init or OnMinusOrPlusSkillPoint; when it
        // exceeds the player's gems, Yes opens the gem toggle through UserInfoController.
        if (int.Parse(TextSkillPointPrice.text) > SGPlayersManager.Instance.PlayerMe.Property.Gem)
        {
            UIManager.ShowMessage("Not Enough Gem! Do you want to buy more?", string.Empty, MessageBox.Buttons.YesNo, (call) =>
            {
                if (call == MessageBox.DialogResult.Yes)
                {
                    UserInfoController.Instance.OnClickedActionButton("ToggleGem");
                }
                return true;
            });
        }
        else
        {
            string strDescription = int.Parse(TextSkillPointBuy.text) > 1 ? "s" : string.Empty;
            UIManager.ShowMessage("Do you want to buy " + tempSkillPointForBuy + " Skill Point" + strDescription + " with " + TextSkillPointPrice.text + " Gems?", string.Empty, MessageBox.Buttons.YesNo, (call) =>
            {
                if (call == MessageBox.DialogResult.Yes)
                {
                    OverloadSFS.Instance.Request<BuySkillPointResponse>(new BuySkillPointRequest(tempSkillPointForBuy, buyTimes, currentSkillPoint), (res, state, unit) =>
                    {
                        if (state == SGSFRequestUnit.State.Completed && res.ErrorCode == SGSFErrorCode.OK)
                        {
                            // If the tree still shows the pre-purchase count, it is replaced with
                            // the player's updated total; otherwise the bought points are added to
                            // whatever it shows.
                            if (SkillTreeUI.Instance.SkillPoint == currentSkillPoint)
                            {
                                SkillTreeUI.Instance.SkillPoint = SGPlayersManager.Instance.PlayerMe.Property.CurSkillPoint;
                            }
                            else
                            {
                                SkillTreeUI.Instance.SkillPoint += tempSkillPointForBuy;
                            }
                            currentSkillPoint = SGPlayersManager.Instance.PlayerMe.Property.CurSkillPoint;

                            // currentSkillPoint is refreshed from the player first, so reaching
                            // the cap hides the tree's buy button.
                            if (currentSkillPoint == TOTAL_SKILL_POINT)
                            {
                                SkillTreeUI.Instance.buySkillPointBtn.SetActive(false);
                            }
                            CloseDialog();
                        }
                    });
                }
                return true;
            });
        }
    }
}
