/*
 * Each test starts the game through Play.Garage, which logs the guest into the garage and merges
 * the given server replies and user-data overrides into the guest's. It then feeds the clicks as
 * input lines, with "wait n" letting the replies arrive. Results are checked on the player model
 * read through Me, the texts Play.Shown finds at scene paths, and the request bodies Play.Sent
 * returns. Dispose resets the shared engine after every test.
 */
using System;
using System.Linq;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;
using SmartFoxStandIn;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The garage's jobs, each run from the guest login as the user clicks them, with the replies the job's requests get;
// the result is read from the player's model or the shown texts.
[Collection("StandIn engine")]
public class GarageTests : IDisposable
{
    /// <summary>
    /// Popup ends in a slash so that a child's name can be appended to form a full path, as with
    /// "lbTitle" or "lbContentMessage".
    /// </summary>
    const string Box = "UIRoot/uiMessageBox/lbMessage", Popup = "UIRoot/rectView/PopupMailContent(Clone)/";
    /// <summary>
    /// The [3] picks the third car item, and the per-car arrays in the user data hold it at index
    /// 2, as in the refill test's tb_car_chip.
    /// </summary>
    const string Hummer = "on CarListComp/content/carItemPrefab(Clone)[3] CarItemComp.OnItemClick"; // 200 gems or 2000 coins
    /// <summary>
    /// Play's merge goes member by member and item by item, so this replaces only GEM in the first
    /// tb_property row and keeps the guest's other properties.
    /// </summary>
    const string Rich = """{ "tb_property": [{ "GEM": 400 }] }""";
    /// <summary>
    /// The property is read again on every use, because each start clears PlayerMe and login builds
    /// a new model.
    /// </summary>
    static PlayerMeModel Me => Singleton<SGPlayersManager>.Instance.PlayerMe;

    /// <summary>
    /// The tests of the "StandIn engine" collection share static engine and server state, so xUnit
    /// runs them one at a time and each test clears that state after it runs.
    /// </summary>
    public void Dispose() { StandIn.Reset(); }

    [Fact]
    public void ACarIsBoughtWithGemsAndCoinsShortForItAreBoughtWithGems()
    {
        // The guest has 1500 coins, so the car's 2000 leaves it 500 short, which costs 5 gems. The
        // replies carry the totals the asserts expect: 400 gems less 5 is 395, then less the car's
        // 200 is 195.
        Play.Garage("""{ "PURCHASE_DIRECTLY": { "body": [2000, 25, 2, 395] }, "PURCHASE_CAR": { "body": [195, 2000, "0;1;2"] } }""", Rich);
        Play.Input(Hummer, "CarListComp.PurchaseCarByCoin");
        Assert.Equal("Not Enough Coin! Buy 500 Coin with 5 Gems?", Play.Shown(Box));
        // Button1 accepts the offer, and the coin total then comes from the PURCHASE_DIRECTLY
        // reply.
        Play.Input("UIMessageBox.OnClickedButton1", "wait 1");
        Assert.Equal(2000, Me.Property.Coin);

        // The gem purchase asks for its own confirmation, so Button1 is pressed again before the
        // reply.
        Play.Input("CarListComp.PurchaseCarByGem", "UIMessageBox.OnClickedButton1", "wait 1");
        Assert.Equal("0;1;2", Me.StrCarID);
        Assert.Equal("195", Play.Shown("PlayerPropComp/lbGem"));
    }

    [Fact]
    public void ASkinIsUnlockedWithGems()
    {
        Play.Garage("""{ "UNLOCK_SKIN": { "body": [0, 300, 2, "1;2"] } }""", Rich);
        // The first car item, with no index, is opened, then the second skin in its skin list.
        Play.Input("on CarListComp/content/carItemPrefab(Clone) CarItemComp.OnItemClick", "CarListComp.ButtonShowSkinList",
            "on SkinListComp/content/SkinItemPrefab(Clone)[2] SkinItemComp.OnItemClick", "SkinListComp.OnUnlockSkinByGem");
        Assert.Equal("Do you want to unlock this skin for 100 Gems?", Play.Shown(Box));
        Play.Input("UIMessageBox.OnClickedButton2", "SkinListComp.OnUnlockSkinByGem"); // No, then again
        Play.Input("UIMessageBox.OnClickedButton1", "wait 1");
        Assert.Equal("Skin Unlocked !", Play.Shown(Box));
        // Index 0 of ListCarSkins is the first car's entry, the one whose skin list was opened.
        Assert.Equal("1;2", Me.ListCarSkins[0]);
        // The owned skins sent hold the unlocked one once, though its first unlock was refused.
        var owned = Play.Sent(SGSFRequestType.UNLOCK_SKIN).Single().GetSFSArray(1);
        // Single on the sent requests also shows that the refused question sent no UNLOCK_SKIN.
        Assert.Equal(new[] { 2 }, Enumerable.Range(0, owned.Size()).Select(owned.GetInt));
    }

    [Fact]
    public void RefillingACarsStaminaFillsIt()
    {
        // The stamina is set to be full 25 minutes from now, which the dialog shows as 70%.
        long full = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 25 * 60000;
        // Two nulls keep the guest's first two tb_car_chip rows, so only the third car's stamina
        // time is overridden.
        Play.Garage("""{ "REFILL_CAR_STAMINA": { "body": [30] } }""", $$"""{ "tb_car_chip": [null, null, { "TIME_FULL_STAMINA:long": {{full}} }] }""");
        Play.Input(Hummer, "InfoUIController.ShowStaminaInfo", "wait 1");
        Assert.Equal("70%", Play.Shown("UIRoot/rectView/StaminaDialog(Clone)/lbDmg"));
        Play.Input("StaminaUIDialog.OnClickedRefillStamina", "wait 1");
        Assert.Equal("100%", Play.Shown("UIRoot/rectView/StaminaDialog(Clone)/lbDmg"));
        // After the refill the model holds the time the refill set, not the 25-minute value merged
        // in at login.
        Assert.Equal(1000000000000, Me.CarChip.listCarTimeStamina[2]);
    }

    [Fact]
    public void AChipIsUpgradedThenBrokenIntoScrap()
    {
        Play.Garage("""{ "UPGRADE_CHIP": { "body": [15, 1400, 100001, 2] }, "BREAK_CHIP": { "body": [30, 5, 100001] } }""",
            """{ "tb_inventory_chip": [{ "ID_CHIP": 100001, "LEVEL": 1 }] }""");
        // The chip's level goes from 1 to 2 as the UPGRADE_CHIP reply gives it, and "wait 2" lets
        // that reply arrive.
        Play.Input("on InventoryUI/contentChipsParent/prefabObj(Clone) ChipUI.OnChipSelected", "InventoryUI.OnActionButton ConfirmUpgrade", "wait 2");
        Assert.Equal(2, Me.InventoryChip.listChips[100001]);
        Assert.Equal("200", Play.Shown("UpgradeUI/coinRequired")); // the next level's price

        Play.Input("InventoryUI.OnActionButton ConfirmBreakChip", "UIMessageBox.OnClickedButton1", "wait 1");
        // Breaking the chip removes its key outright, so its level is not kept at zero, and the
        // scrap shown is the 30 from the BREAK_CHIP reply.
        Assert.False(Me.InventoryChip.listChips.ContainsKey(100001));
        Assert.Equal("30", Play.Shown("InventoryUI/lbScrapValue"));
    }

    [Fact]
    public void AChipEquippedOnTheChipScreenIsSavedAtItsBackOnYes()
    {
        Play.Garage(); // the guest's chip and the EQUIP_CHIP reply
        // The chip screen is opened and closed with nothing changed, so no save question appears.
        Play.Input("tap InventoryUI/Body", "GarageSceneController.OnButtonBackChipMenuClicked", "wait 1");
        // Shown returns null when nothing with text is found at the path, so ?? "" turns that into
        // the empty string the assert expects.
        Assert.Equal("", Play.Shown(Box) ?? ""); // nothing changed: no question
        Play.Input("tap InventoryUI/Body", "on ChipListUI/contentChipsParent/prefabObj(Clone) ChipUI.OnChipSelected",
            "ChipListUI.OnClickedActionButton Equip", "GarageSceneController.OnButtonBackChipMenuClicked");
        Assert.Equal("Do you want to save your changes?", Play.Shown(Box));
        Play.Input("UIMessageBox.OnClickedButton1", "wait 1");
        // The EQUIP_CHIP body holds its chip ids as an array at index 1, and the chip just
        // equipped comes first.
        Assert.Equal(100001, Play.Sent(SGSFRequestType.EQUIP_CHIP).Single().GetSFSArray(1).GetInt(0));
        Assert.True(Me.CarChip.listCarChip[2].GetEquippedChips().ContainsKey(100001));
        // Saving also closes the chip list.
        Assert.False(StandIn.AtPath("ChipListUI").activeSelf);
    }

    [Fact]
    public void AnEquippedStackChipShowsItsBonusOnTheChipScreen()
    {
        // A null replies argument keeps the guest's replies. The leading null in tb_inventory_chip
        // keeps the guest's first chip and adds the stack chip as the second.
        Play.Garage(null, """{ "tb_car_chip": [null, null, { "SPECIFIC_CHIP": "200002" }], "tb_inventory_chip": [null, { "ID_CHIP": 200002, "LEVEL": 1 }] }""");
        Play.Input("tap InventoryUI/Body", "wait 1");
        // The total bonus panel shows the stack chip's bonus as "(+1)" at the end of a colored
        // span.
        Assert.EndsWith("(+1)</color>", StandIn.AtPath("ChipListUI/TotalBonusUI").GetComponent<TotalBonusUI>().specialSkillUI.lbMaxStackValue.text);
    }

    [Fact]
    public void LearnedSkillsAreAppliedAndAResetEmptiesThePage()
    {
        Play.Garage("""{ "LEARN_SKILL": { "body": [1, "1:2"] }, "RESET_SKILL": { "body": [1] } }""");
        // Two learns on the first offense skill raise its shown level to 2 before anything is
        // applied.
        Play.Input("on SkillTreeUI/Offense/1 SkillItemUI.SelectSkill true", "SkillTreeUI.OnButtonLearnClicked", "SkillTreeUI.OnButtonLearnClicked");
        Assert.Equal("2", Play.Shown("SkillTreeUI/Offense/1/skillLevel"));
        Assert.Equal("1", Play.Shown("SkillTreeUI/TextSkillPoint"));
        Play.Input("SkillTreeUI.OnButtonApplyClicked", "wait 1");
        // Page 1 of the player's skills then holds the string from the LEARN_SKILL reply.
        Assert.Equal("1:2", Me.ListPlayerSkills[1]);

        Play.Input("SkillTreeUI.OnButtonResetClicked", "UIMessageBox.OnClickedButton1", "wait 1");
        // The reset empties the page string and shows the skill at level 0 again.
        Assert.Equal("", Me.ListPlayerSkills[1]);
        Assert.Equal("0", Play.Shown("SkillTreeUI/Offense/1/skillLevel"));
    }

    [Fact]
    public void RemovingEverySavedSkillIsAppliedAsAnEmptyPage()
    {
        // The first saved page starts with skill 1 at level 2, so Remove has something to clear.
        Play.Garage("""{ "RESET_SKILL": { "body": [1] } }""", """{ "tb_skill": [{ "LEARNED_SKILL": "1:2" }] }""");
        Play.Input("SkillTreeUI.OnButtonRemoveClicked");
        Assert.True(StandIn.AtPath("SkillTreeUI").GetComponent<SkillTreeUI>().ButtonApply.interactable);
        Play.Input("SkillTreeUI.OnButtonApplyClicked", "wait 1");
        // Applying a page emptied by hand sends exactly one RESET_SKILL.
        Assert.Single(Play.Sent(SGSFRequestType.RESET_SKILL));
        Assert.Equal("", Me.ListPlayerSkills[1]);
    }

    [Fact]
    public void ASkillPageAndSkillPointsAreBoughtWithGems()
    {
        // The gems go from 400 to 300 for the page and from 300 to 290 for the point, as the two
        // replies give them.
        Play.Garage("""{ "BUY_SKILL_PAGE": { "body": [2, 300] }, "BUY_SKILL_POINT": { "body": [1, 4, 290] } }""", Rich);
        Play.Input("SkillPageList.OnClikcedAddNewPage", "UIMessageBox.OnClickedButton1", "wait 1");
        // Buying a page makes the item for the second page visible.
        Assert.True(StandIn.AtPath("SkillPageList/2").activeSelf);
        Assert.Equal("200", Play.Shown("SkillPageList/TextPrice")); // the third page's price

        // The "Open" argument opens the point popup, and its buy button asks for a confirmation
        // first.
        Play.Input("SkillTreeUI.OnButtonOpenOrCloseBuySkillPointPopup Open", "BuySkillPopup.OnClickedBuySkillPointBtn", "UIMessageBox.OnClickedButton1", "wait 1");
        Assert.Equal("4", Play.Shown("SkillTreeUI/TextSkillPoint"));
        Assert.Equal("290", Play.Shown("PlayerPropComp/lbGem"));
    }

    [Fact]
    public void ACoinPackIsBoughtWithGems()
    {
        Play.Garage("""{ "BUY_COIN": { "body": [30, 2500] } }""");
        // The toggle opens the shop's coin tab, and the first coin pack is bought after a
        // confirmation.
        Play.Input("UserInfoController.OnClickedActionButton ToggleCoin", "on Shop/Coin/content/itemPrefab(Clone) PurchaseItem.OnClickedBuyCoin",
            "UIMessageBox.OnClickedButton1", "wait 1");
        Assert.Equal("Purchase Successful", Play.Shown(Box));
        Assert.Equal("2500", Play.Shown("PlayerPropComp/lbCoin"));
    }

    [Fact]
    public void AnExpBoosterIsBoughtWithGems()
    {
        Play.Garage("""{ "BUY_BOOST_EXP_ITEM": { "body": [20, 3, 0, 0] } }""");
        Play.Input("UserInfoController.OnClickedActionButton ToggleBoostExp", "on Shop/BoostExp/content/itemPrefab(Clone) PurchaseItem.OnClickedBuyBoostExpItem",
            "UIMessageBox.OnClickedButton1", "wait 1");
        // The countdown reads its match count from the BUY_BOOST_EXP_ITEM reply, which the model
        // also stores as BoostExpMatch.
        Assert.Equal("EXP Boost Expries In - 3 Matches", Play.Shown("CountDownExpiredItemUI/lbExpiredExpBoostItem"));
        Assert.Equal(3, Me.Property.BoostExpMatch);
        Assert.Equal("Purchase Successful", Play.Shown(Box));
    }

    [Fact]
    public void AnOwnedKubikOpensToItsRewards()
    {
        // The reward list in the reply yields one card per entry. The coin card shows 250, and the
        // chip card shows the name of chip 100002.
        Play.Garage("""{ "OPEN_LOOTBOX": { "body": [1650, 25, 1, 0, [{ "coin": 250 }, { "newChip": 100002 }], 2, 10] } }""");
        Play.Input("UserInfoController.OnClickedActionButton ToggleKubik", "ShopInventoryUI.OnClickedOpenClassicBox 1", "wait 1", "OpenCubeEvents.OpenCube", "wait 1");
        Assert.Equal("250", Play.Shown("OpenCubeUI/screen/content/card(Clone)/TextAmountValue"));
        Assert.Equal("Gun Tuner", Play.Shown("OpenCubeUI/screen/content/card(Clone)[2]/TextAmountValue"));
        Assert.True(Me.InventoryChip.listChips.ContainsKey(100002));
        // Opening the owned box brings the count of common boxes to 0.
        Assert.Equal(0, Me.Property.LootCommon);
    }

    [Fact]
    public void ABoughtKubikAndTheFreeOneAreOpenedAsClassicKubiks()
    {
        // The last two BUY_LOOTBOX values are 3,600,000 apart. That is one hour in milliseconds,
        // which the countdown shows as 00 : 59 once it runs.
        Play.Garage("""{ "BUY_LOOTBOX": { "body": [1400, 40, 1, 0, 0, 1, true, 1700003600000, 1700000000000] }, "OPEN_LOOTBOX": { "body": [1400, 25, 1, 0, [], 2, 10] } }""",
            """{ "tb_property": [{ "RESET_TIME_FREE_LOOT_BOX:long": 0 }] }"""); // the free Kubik is ready
        Play.Input("UserInfoController.OnClickedActionButton ToggleKubik", "ShopCubeUI.BuyClassicCube false", "wait 1", "ShopCubeUI.OnClickedFreeLootBox", "wait 2");
        // The first int of each body is the box type the request names.
        Func<SGSFRequestType, int[]> sent = type => Play.Sent(type).Select(b => b.GetInt(0)).ToArray();
        Assert.Equal(new[] { (int)LootBoxType.COMMON, (int)LootBoxType.FREE }, sent(SGSFRequestType.BUY_LOOTBOX));
        // The bought box is requested as COMMON and the free one as FREE, but both are opened as
        // COMMON.
        Assert.Equal(new[] { (int)LootBoxType.COMMON, (int)LootBoxType.COMMON }, sent(SGSFRequestType.OPEN_LOOTBOX));
        Assert.StartsWith("NEXT FREE IN 00 : 59", Play.Shown("Shop/Kubik/lbCountDownNextFree"));
    }

    [Fact]
    public void ARealMoneyPurchaseEndsUnpaidAndGrantsNothing()
    {
        // A BUY_GEM reply is set, yet the asserts show the guest's 40 gems untouched.
        Play.Garage("""{ "BUY_GEM": { "body": [140, 1500] } }""");
        Play.Input("UserInfoController.OnClickedActionButton ToggleGem", "on Shop/Gem/content/itemPrefab(Clone) PurchaseItem.OnClickedPurchase", "wait 1");
        // A store that took the payment would hand its receipt on; the receipt check refuses it.
        Assert.Equal(PurchaseProcessingResult.Pending, UnityPurchasing.DeliverForTest("gem_pack_1", "tx-1", "{}"));
        // The wait gives any reply a chance to arrive before the gems are checked.
        Play.Input("wait 2");
        Assert.Equal(40, Me.Property.Gem);
        Assert.NotEqual("Purchase Successful", Play.Shown(Box));
    }

    [Fact]
    public void MailIsReadAndDeletedAndAGiftIsClaimed()
    {
        const string Mailbox = "UIRoot/rectView/MailboxUI(Clone)/";
        Play.Garage("""{ "READ_MAIL": { "body": [5, 0] }, "REWARD_GIFTBOX": { "body": [9, 0, 2000, 50, 25, 2, 1, 0, 0, 0, 0, 0, 1700000000000] } }""",
            """{ "tb_user_mail": [{ "ID": 5, "SENDER": "Admin", "TITLE": "Welcome", "MESSAGE": "Hello driver" }],"""
            + """ "tb_giftbox_private": [{ "ID": 9, "TITLE": "Gift", "MESSAGE": "For you", "COIN_REWARD": 500 }] }""");
        // The gift is opened first and the message second, which checks that the popup swaps the
        // gift's Claim button for OK.
        Play.Input("GarageSceneController.OnButtonMailBoxClicked", "wait 1", "on " + Mailbox + "contentReward/itemPrefab(Clone) MailItem.OnClickedOpen",
            "wait 1", "on " + Mailbox + "contentSystem/itemPrefab(Clone) MailItem.OnClickedOpen", "wait 1");
        Assert.Equal("Hello driver", Play.Shown(Popup + "lbContentMessage"));
        // A message opened after a gift has OK, not the gift's Claim.
        Assert.True(MailContentPopup.Instance.buttonOK.activeSelf);
        Assert.False(MailContentPopup.Instance.buttonClaim.activeSelf);
        // The counter shows 1, one fewer than the two mails, after the message is read.
        Assert.Equal("1", Play.Shown("GarageUI/lbMailCount"));
        Play.Input("MailContentPopup.OnClickedOK", "wait 1");
        // OK on the message deletes it from the private mailbox.
        Assert.Empty(Me.MailSystem.dictPrivateMailBox);

        Play.Input("on " + Mailbox + "contentReward/itemPrefab(Clone) MailItem.OnClickedClaim", "wait 1");
        Assert.Equal("You Got", Play.Shown(Popup + "lbTitle"));
        // The 2000 coins match both the REWARD_GIFTBOX reply and the guest's 1500 plus the gift's
        // 500.
        Assert.Equal(2000, Me.Property.Coin);
        Assert.Equal("0", Play.Shown("GarageUI/lbMailCount"));
    }

    [Fact]
    public void AGiftCodeIsRedeemedAndFiveBadCodesLockTheField()
    {
        // The first code is good; any other error is an invalid code.
        Play.Garage("""{ "GIFT_CODE": [{ "body": [0, 2000, 40, 25, 2, 1, 0, 0, 0, 0, 0, 500, 0, 0, 0, 0, 0, 0, 0, 0, 0, "Launch gift", "Thanks!", 0] }, { "error": 99 }],"""
            + """ "BAN_GIFT_CODE": { "body": [1800] } }""");
        // Turning on the tab opens the gift code page, and "type" fills the input field before the
        // claim.
        Play.Input("on MenuUIController/tabGiftCode Toggle.set_isOn true", "type GiftCodeUI/giftCodeInputField \"launch\"", "GiftCodeUI.OnClickedClaimGiftCode", "wait 1");
        Assert.Equal("Launch gift", Play.Shown(Popup + "lbTitle"));
        Assert.Equal(2000, Me.Property.Coin);

        // Four bad claims in a row show the invalid code message but do not lock the field yet.
        Play.Input("type GiftCodeUI/giftCodeInputField \"nope\"", "GiftCodeUI.OnClickedClaimGiftCode", "GiftCodeUI.OnClickedClaimGiftCode",
            "GiftCodeUI.OnClickedClaimGiftCode", "GiftCodeUI.OnClickedClaimGiftCode", "wait 2");
        Assert.Equal("Invalid GiftCode", Play.Shown(Box));
        Assert.True(string.IsNullOrEmpty(Play.Shown("GiftCodeUI/lbTimeLeft")));
        Play.Input("GiftCodeUI.OnClickedClaimGiftCode", "wait 2");
        // The fifth bad claim gets the BAN_GIFT_CODE reply, whose 1800 seconds are shown as 30
        // minutes.
        Assert.Equal("Try again after 30 minutes", Play.Shown("GiftCodeUI/lbTimeLeft"));
    }

    [Fact]
    public void DailyQuestsDialogShowsARowPerQuest()
    {
        Play.Garage();
        Play.Input("GarageSceneController.OnButtonDailyQuestClicked", "wait 1");

        const string rows = "UIRoot/rectView/DailyQuestUI(Clone)/DailyQuestList/ContentObj/PrefabObj(Clone)";
        Assert.Equal("Play 3 matches", Play.Shown(rows + "/TextQuestDetails"));
        // The [2] index reads the progress of the second quest row.
        Assert.Equal("4/10", Play.Shown(rows + "[2]/TextQuestProgress"));
    }

    [Fact]
    public void ASkinsCooldownBonusShortensTheSupportSkillsInPractice()
    {
        Play.Garage();
        Play.Input("GarageSceneController.OnClickedButtonPlay", "wait 1", "PlayModeUI.OnClickedPracticeMode", "wait 1");
        // The skin chosen (as the skin list sets it) takes 20% off the support skills' cooldowns (ConfigSkinAttribute 2).
        PrepareBattleUI.skinId = 1;
        // The skin config record is changed in place, so the match's car picks up attribute 2 with
        // a value of 20.
        var skin = SGConfigManager.configSkin.Records.First(r => r.id == 1);
        skin.idAttribute = 2;
        skin.value = 20;
        Play.Input("PrepareBattleUI.OnClickedPlayPractice", "wait 10");

        var shield = UnityEngine.Object.FindObjectOfType<PlayerController>().carProps.skillManager.supportSkills[0];
        // The 20-second base cooldown, less 20%, is 20 × 0.8 = 16.
        Assert.Equal(20 * 0.8f, shield.timeCooldown);
    }

    [Fact]
    public void ASecondSkillPageChosenBeforeAMatchIsThePlayersPage()
    {
        Play.Garage();
        // The skill page is chosen from the prepare screen before the match starts.
        Play.Input("GarageSceneController.OnClickedButtonPlay", "wait 1", "PlayModeUI.OnClickedPracticeMode", "wait 1",
            "PrepareBattleUI.OnClickedChooseSkillPage", "on SkillPageListComp/2 SkillPageItemComp.OnSkillPageClicked");

        Assert.Equal(2, Me.selectedTableSkill);
        // The prepare screen's label shows the page that was picked.
        Assert.Equal("2", Play.Shown("PrepareBattleUI/selectedSkillPage/TextSkillPageId"));
    }
}
