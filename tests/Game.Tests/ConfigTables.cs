using System.Collections.Generic;

// Every config table, loaded as SGConfigManager.LoadAllConfigLocal loads them (client side,
// English): same classes, same asset paths, LoadFromAssetPath. Once SGConfigManager is in the build
// (CONFIG_MANAGER, see Game.Tests.csproj) the tests also run LoadAllConfigLocal itself.
static class ConfigTables
{
    public static readonly Dictionary<string, ISGConfigDataTable> All = new Dictionary<string, ISGConfigDataTable>();

    public static readonly ConfigString String = Load(new ConfigString(), "ClientOnly/ConfigString_EN");
    public static readonly ConfigString StringVN = Load(new ConfigString(), "ClientOnly/ConfigString_VN");
    public static readonly ConfigCarSound CarSound = Load(new ConfigCarSound(), "ClientOnly/ConfigCarSound");
    public static readonly ConfigCharacter Character = Load(new ConfigCharacter(), "ClientOnly/ConfigCharacter");
    public static readonly ConfigEffect Effect = Load(new ConfigEffect(), "ClientOnly/ConfigEffect");
    public static readonly ConfigWave Wave = Load(new ConfigWave(), "ClientOnly/ConfigWave");
    public static readonly ConfigTip Tip = Load(new ConfigTip(), "ClientOnly/ConfigTip");
    public static readonly ConfigSearchTip SearchTip = Load(new ConfigSearchTip(), "ClientOnly/ConfigSearchTip");
    public static readonly ConfigChipAttribute ChipAttribute = Load(new ConfigChipAttribute(), "ClientOnly/ConfigChipAttribute");
    public static readonly ConfigEmoticon Emoticon = Load(new ConfigEmoticon(), "ClientOnly/ConfigEmoticon");
    public static readonly ConfigRewardRanking RewardRanking = Load(new ConfigRewardRanking(), "ClientOnly/ConfigRewardRanking");
    public static readonly ConfigName Name = Load(new ConfigName(), "ClientOnly/ConfigName");
    public static readonly ConfigNews News = Load(new ConfigNews(), "ClientOnly/ConfigNews");
    public static readonly ConfigUtility Utility = Load(new ConfigUtility(), "ClientOnly/ConfigUtility");
    public static readonly ConfigRewardTutorial RewardTutorial = Load(new ConfigRewardTutorial(), "ClientOnly/ConfigRewardTutorial");
    public static readonly ConfigBadNickname BadNickname = Load(new ConfigBadNickname(), "ClientOnly/ConfigBadNickname");
    public static readonly ConfigCountry Country = Load(new ConfigCountry(), "ClientOnly/ConfigCountry");
    public static readonly ConfigSkinAttribute SkinAttribute = Load(new ConfigSkinAttribute(), "ClientOnly/ConfigSkinAttribute");
    public static readonly ConfigNewsPopup NewsPopup = Load(new ConfigNewsPopup(), "ClientOnly/ConfigNewsPopup");

    public static readonly ConfigSupportSkill SupportSkill = Load(new ConfigSupportSkill(), "ConfigSupportSkill");
    public static readonly ConfigGun Gun = Load(new ConfigGun(), "ConfigGun");
    public static readonly ConfigMainGun MainGun = Load(new ConfigMainGun(), "ConfigMainGun");
    public static readonly ConfigSkin Skin = Load(new ConfigSkin(), "ConfigSkin");
    public static readonly ConfigSpecialSkill SpecialSkill = Load(new ConfigSpecialSkill(), "ConfigSpecialSkill");
    public static readonly ConfigStats Stats = Load(new ConfigStats(), "ConfigStats");
    public static readonly ConfigMap Map = Load(new ConfigMap(), "ConfigMap");
    public static readonly ConfigItem Item = Load(new ConfigItem(), "ConfigItem");
    public static readonly ConfigPlayerSkill PlayerSkill = Load(new ConfigPlayerSkill(), "ConfigPlayerSkill");
    public static readonly ConfigChip ChipCommon = Load(new ConfigChip(), "ConfigChipCommon");
    public static readonly ConfigChip ChipRare = Load(new ConfigChip(), "ConfigChipRare");
    public static readonly ConfigChip ChipEpic = Load(new ConfigChip(), "ConfigChipEpic");
    public static readonly ConfigLevel Level = Load(new ConfigLevel(), "ConfigLevel");
    public static readonly ConfigShop Shop = Load(new ConfigShop(), "ConfigShop");
    public static readonly ConfigUpgradeChip UpgradeChip = Load(new ConfigUpgradeChip(), "ConfigUpgradeChip");
    public static readonly ConfigDailyLogin DailyLogin = Load(new ConfigDailyLogin(), "ConfigDailyLogin");
    public static readonly ConfigBreakChip BreakChip = Load(new ConfigBreakChip(), "ConfigBreakChip");
    public static readonly ConfigPurchase Purchase = Load(new ConfigPurchase(), "ConfigPurchase");
    public static readonly ConfigPurchaseCar PurchaseCar = Load(new ConfigPurchaseCar(), "ConfigPurchaseCar");
    public static readonly ConfigBuyCoin BuyCoin = Load(new ConfigBuyCoin(), "ConfigBuyCoin");
    public static readonly ConfigBuyBoostExpItem BuyBoostExpItem = Load(new ConfigBuyBoostExpItem(), "ConfigBuyBoostExpItem");
    public static readonly ConfigBuyBoostCoinItem BuyBoostCoinItem = Load(new ConfigBuyBoostCoinItem(), "ConfigBuyBoostCoinItem");
    public static readonly ConfigDailyQuest DailyQuest = Load(new ConfigDailyQuest(), "ConfigDailyQuest");
    public static readonly ConfigCapturePoint CapturePoint = Load(new ConfigCapturePoint(), "ConfigCapturePoint");
    public static readonly ConfigGameLogic GameLogic = Load(new ConfigGameLogic(), "ConfigGameLogic");
    public static readonly ConfigSkillPage SkillPage = Load(new ConfigSkillPage(), "ConfigSkillPage");
    public static readonly ConfigSpecialPurchase SpecialPurchase = Load(new ConfigSpecialPurchase(), "ConfigSpecialPurchase");
    public static readonly ConfigMemberShip MemberShip = Load(new ConfigMemberShip(), "ConfigMemberShip");
    public static readonly ConfigRefillStamina RefillStamina = Load(new ConfigRefillStamina(), "ConfigRefillStamina");
    public static readonly ConfigStatStamina StatStamina = Load(new ConfigStatStamina(), "ConfigStatStamina");
    public static readonly ConfigMemberShipDailyLogin MemberShipDailyLogin = Load(new ConfigMemberShipDailyLogin(), "ConfigMemberShipDailyLogin");
    public static readonly ConfigPurchaseSkillPoint PurchaseSkillPoint = Load(new ConfigPurchaseSkillPoint(), "ConfigPurchaseSkillPoint");
    public static readonly ConfigPurchaseDirectly PurchaseDirectly = Load(new ConfigPurchaseDirectly(), "ConfigPurchaseDirectly");
    public static readonly ConfigLimitMatches LimitMatches = Load(new ConfigLimitMatches(), "ConfigLimitMatches");
    public static readonly ConfigCarRental CarRental = Load(new ConfigCarRental(), "ConfigCarRental");
    public static readonly ConfigPurchaseSkinPackage PurchaseSkinPackage = Load(new ConfigPurchaseSkinPackage(), "ConfigPurchaseSkinPackage");
    public static readonly ConfigRewardVideo RewardVideo = Load(new ConfigRewardVideo(), "ConfigRewardVideo");
    public static readonly ConfigAdmin Admin = Load(new ConfigAdmin(), "UNETOnly/ConfigAdmin");

    static T Load<T>(T table, string path) where T : ISGConfigDataTable
    {
        table.LoadFromAssetPath("Configs/" + path);
        All.Add(path, table);
        return table;
    }
}
