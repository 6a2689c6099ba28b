/*
 * Loads every game config table into static fields that other code reads directly, such as
 * CarChipModel reading configRefillStamina. LoadAllConfigLocal reads each table from a folder
 * path, skips the client-only tables on a headless server, and runs at most once per manager
 * instance. Awake calls it only in the scene named scene_server_only. LoadAllConfigAsset instead
 * fetches an asset bundle through OverloadAssetBundle and passes the loaded text asset to
 * LoadConfigByTextAsset, which picks the target field from the asset's name. Both paths create a
 * fresh table object before filling it, so a later load replaces the earlier table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class SGConfigManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so when more than one manager wakes, the last one wins. The tables are static
    /// and do not depend on which instance is stored here.
    /// </summary>
    public static SGConfigManager Instance;

    /// <summary>
    /// Public, so Unity serializes it and the Inspector can set it. It picks the string table on
    /// both load paths, so it must be set before loading. English reads ConfigString_EN and VN
    /// reads ConfigString_VN. For any other value, LoadAllConfigLocal creates configString but
    /// loads nothing into it.
    /// </summary>
    public Language language = Language.English;

    /// <summary>
    /// Folder prefixes are joined directly to table names, so each keeps its trailing slash:
    /// CONF_CLIENT_PATH plus ConfigTip gives Configs/ClientOnly/ConfigTip. Client-only tables,
    /// shared tables and the UNET-only admin table each sit under their own prefix.
    /// </summary>
    private static string CONF_CLIENT_PATH = "Configs/ClientOnly/";
    private static string CONF_SHARE_PATH = "Configs/";
    private static string CONF_UNET_PATH = "Configs/UNETOnly/";

    //Common
    public const string assetClientConfigNames = "config-bundle-names";
    /// <summary>
    /// Asset and bundle names for the client and UNET config sets. LoadAllConfigAsset takes its
    /// bundle and file names as arguments and does not read these itself.
    /// </summary>
    public const string assetUnetConfigNames = "config-unet-bundle-names";
    public const string assetClientConfigBundle = "configs-bundle";
    public const string assetUnetConfigBundle = "configs-unet-bundle";

    /// <summary>
    /// Static and shared by every instance. In this class only a successful LoadAllConfigAsset sets
    /// it to true, and nothing here sets it back to false.
    /// </summary>
    public static bool configLoaded = false;

    /// <summary>
    /// Each table is a static field that stays null until a load path assigns it, so reading a
    /// table before loading gives null. On a headless server LoadAllConfigLocal skips most of this
    /// first group; configCharacter, configName, configUtility and configSkillPage still load.
    /// </summary>
    public static ConfigString configString;
    public static ConfigWave configWave;
    public static ConfigCharacter configCharacter;   
    public static ConfigChipAttribute configChipAttribute;
    public static ConfigTip configTip;
    public static ConfigSearchTip configSearchTip;
    public static ConfigEffect configEffect;
    public static ConfigCarSound configCarSound;
    public static ConfigEmoticon configEmoticon;
    public static ConfigRewardRanking configRewardRanking;
    public static ConfigName configName;
    public static ConfigNews configNews;
    public static ConfigUtility configUtility;
    public static ConfigRewardTutorial configRewardTutorial;
    public static ConfigSkillPage configSkillPage;
    public static ConfigBadNickname configBadNickname;
    public static ConfigCountry configCountry;
    public static ConfigSkinAttribute configSkinAttribute;
    public static ConfigNewsPopup configNewsPopup;

    /// <summary>
    /// LoadAllConfigLocal loads every table in this group from the shared folder, headless or not.
    /// The exception is configAdmin, which comes from the UNET-only folder.
    /// </summary>
    public static ConfigSupportSkill configSupportSkill;
    public static ConfigSpecialSkill configSpecialSkill;
    public static ConfigGun configGun;
    public static ConfigMainGun configMainGun;
    public static ConfigSkin configSkin;
    public static ConfigStats configStats;
    public static ConfigMap configMaps;
    public static ConfigItem configItem;
    public static ConfigPlayerSkill configPlayerSkill;
    /// <summary>
    /// These three tables share the ConfigChip class and differ only by file, so
    /// LoadConfigByTextAsset matches them by asset name rather than by type.
    /// </summary>
    public static ConfigChip configChipCommon;
    public static ConfigChip configChipRare;
    public static ConfigChip configChipEpic;
    public static ConfigLevel configLevel;
    public static ConfigShop configShop;
    public static ConfigBreakChip configBreakChip;
    public static ConfigUpgradeChip configUpgradeChip;
    public static ConfigDailyLogin configDailyLogin;
    public static ConfigPurchase configPurchase;
    public static ConfigPurchaseCar configPurchaseCar;
    public static ConfigSpecialPurchase configSpecialPurchase;
    public static ConfigBuyCoin configBuyCoin;
    public static ConfigBuyBoostExpItem configBuyBoostExpItem;
    public static ConfigBuyBoostCoinItem configBuyBoostCoinItem;
    public static ConfigDailyQuest configDailyQuest;
    public static ConfigCapturePoint configCapturePoint;
    public static ConfigGameLogic configGameLogic;
    public static ConfigMemberShip configMembership;
    /// <summary>
    /// CarChipModel.GetMineStaminaByTime reads this table, looks up a record by user level, and
    /// returns full stamina 100 when the lookup gives null.
    /// </summary>
    public static ConfigRefillStamina configRefillStamina;
    public static ConfigStatStamina configStatStamina;
    public static ConfigMemberShipDailyLogin configMembershipDailyLogin;
    public static ConfigPurchaseSkillPoint configPurchaseSkillPoint;
    public static ConfigPurchaseDirectly configPurchaseDirectly;
    public static ConfigLimitMatches configLimitMatches;
    public static ConfigCarRental configCarRental;
    public static ConfigPurchaseSkinPackage configPurchaseSkinPackage;
    public static ConfigRewardVideo configRewardVideo;
    public static ConfigAdmin configAdmin;

    /// <summary>
    /// Instance arrays, public so Unity serializes them for the Inspector. Unlike the tables above
    /// they are not static, and neither load path fills them.
    /// </summary>
    public SpecialSkillProperties[] specialSkillProps;
    public StatProperties[] statProps;

    /// <summary>
    /// Per instance, not static. It stops a second LoadAllConfigLocal on this manager, but a new
    /// manager instance would load every table again and replace the shared statics.
    /// </summary>
    private bool isLoadedConfigLocal = false;

    /// <summary>
    /// In the scene named scene_server_only it loads from the local folders straight away. In any
    /// other scene the tables stay unset until a caller runs LoadAllConfigLocal or
    /// LoadAllConfigAsset.
    /// </summary>
    void Awake() {
        Instance = this;

        if (!isLoadedConfigLocal) {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("scene_server_only")) {
                LoadAllConfigLocal();
            }
        }
    }

    /// <summary>
    /// Creates and fills every table from its folder path in one synchronous pass. The early return
    /// makes repeat calls on the same instance do nothing. The flag is set only after the last
    /// table, so an exception midway leaves it false and a later call starts again from the top.
    /// </summary>
    public void LoadAllConfigLocal() {
        if (isLoadedConfigLocal)
            return;

        // When OverloadSFS.isServerHeadless is true, this whole block is skipped and those fields
        // keep what they held before, which is null on a first load.
        if (!OverloadSFS.isServerHeadless) {
            configString = new ConfigString();
            if (language == Language.English) {
                configString.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigString_EN");
            } else if (language == Language.VN) {
                configString.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigString_VN");
            }

            configCarSound = new ConfigCarSound();
            configCarSound.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigCarSound");

            configEffect = new ConfigEffect();
            configEffect.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigEffect");

            configWave = new ConfigWave();
            configWave.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigWave");

            configTip = new ConfigTip();
            configTip.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigTip");

            configSearchTip = new ConfigSearchTip();
            configSearchTip.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigSearchTip");

            configChipAttribute = new ConfigChipAttribute();
            configChipAttribute.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigChipAttribute");

            configEmoticon = new ConfigEmoticon();
            configEmoticon.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigEmoticon");

            configRewardRanking = new ConfigRewardRanking();
            configRewardRanking.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigRewardRanking");

            configNews = new ConfigNews();
            configNews.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigNews");

            configRewardTutorial = new ConfigRewardTutorial();
            configRewardTutorial.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigRewardTutorial");

            configBadNickname = new ConfigBadNickname();
            configBadNickname.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigBadNickname");

            configCountry = new ConfigCountry();
            configCountry.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigCountry");

            configSkinAttribute = new ConfigSkinAttribute();
            configSkinAttribute.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigSkinAttribute");

            configNewsPopup = new ConfigNewsPopup();
            configNewsPopup.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigNewsPopup");
        }

        // The battle server's own code reads these three client-folder tables too (spawn prefabs and the kill
        // bonus by car, assist time and HP rules, bot names), so they load on both sides.
        configCharacter = new ConfigCharacter();
        configCharacter.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigCharacter");
        configName = new ConfigName();
        configName.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigName");
        configUtility = new ConfigUtility();
        configUtility.LoadFromAssetPath(CONF_CLIENT_PATH + "ConfigUtility");

        // From here every table loads on both sides from the shared folder. Each gets a new object
        // that replaces the static reference outright.
        configSupportSkill = new ConfigSupportSkill();
        configSupportSkill.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigSupportSkill");
        configGun = new ConfigGun();
        configGun.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigGun");
        configMainGun = new ConfigMainGun();
        configMainGun.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigMainGun");
        configSkin = new ConfigSkin();
        configSkin.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigSkin");
        configSpecialSkill = new ConfigSpecialSkill();
        configSpecialSkill.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigSpecialSkill");
        configStats = new ConfigStats();
        configStats.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigStats");
        configMaps = new ConfigMap();
        configMaps.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigMap");
        configItem = new ConfigItem();
        configItem.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigItem");
        configPlayerSkill = new ConfigPlayerSkill();
        configPlayerSkill.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigPlayerSkill");
        // Three ConfigChip instances come from three files, and only the field tells them apart.
        configChipCommon = new ConfigChip();
        configChipCommon.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigChipCommon");
        configChipRare = new ConfigChip();
        configChipRare.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigChipRare");
        configChipEpic = new ConfigChip();
        configChipEpic.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigChipEpic");
        configLevel = new ConfigLevel();
        configLevel.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigLevel");
        configShop = new ConfigShop();
        configShop.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigShop");
        configUpgradeChip = new ConfigUpgradeChip();
        configUpgradeChip.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigUpgradeChip");
        configDailyLogin = new ConfigDailyLogin();
        configDailyLogin.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigDailyLogin");
        configBreakChip = new ConfigBreakChip();
        configBreakChip.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigBreakChip");
        configPurchase = new ConfigPurchase();
        configPurchase.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigPurchase");
        configPurchaseCar = new ConfigPurchaseCar();
        configPurchaseCar.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigPurchaseCar");
        configBuyCoin = new ConfigBuyCoin();
        configBuyCoin.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigBuyCoin");
        configBuyBoostExpItem = new ConfigBuyBoostExpItem();
        configBuyBoostExpItem.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigBuyBoostExpItem");
        configBuyBoostCoinItem = new ConfigBuyBoostCoinItem();
        configBuyBoostCoinItem.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigBuyBoostCoinItem");
        configDailyQuest = new ConfigDailyQuest();
        configDailyQuest.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigDailyQuest");
        configCapturePoint = new ConfigCapturePoint();
        configCapturePoint.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigCapturePoint");
        configGameLogic = new ConfigGameLogic();
        configGameLogic.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigGameLogic");
        configSkillPage = new ConfigSkillPage();
        configSkillPage.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigSkillPage");
        configSpecialPurchase = new ConfigSpecialPurchase();
        configSpecialPurchase.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigSpecialPurchase");
        configMembership = new ConfigMemberShip();
        configMembership.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigMemberShip");
        // This table feeds CarChipModel's stamina formula, so changing its level keys or its
        // timeRefill and quantity values changes what those stamina methods return.
        configRefillStamina = new ConfigRefillStamina();
        configRefillStamina.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigRefillStamina");
        configStatStamina = new ConfigStatStamina();
        configStatStamina.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigStatStamina");
        configMembershipDailyLogin = new ConfigMemberShipDailyLogin();
        configMembershipDailyLogin.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigMemberShipDailyLogin");
        configPurchaseSkillPoint = new ConfigPurchaseSkillPoint();
        configPurchaseSkillPoint.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigPurchaseSkillPoint");
        configPurchaseDirectly = new ConfigPurchaseDirectly();
        configPurchaseDirectly.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigPurchaseDirectly");
        configLimitMatches = new ConfigLimitMatches();
        configLimitMatches.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigLimitMatches");
        configCarRental = new ConfigCarRental();
        configCarRental.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigCarRental");
        configPurchaseSkinPackage = new ConfigPurchaseSkinPackage();
        configPurchaseSkinPackage.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigPurchaseSkinPackage");
        configRewardVideo = new ConfigRewardVideo();
        configRewardVideo.LoadFromAssetPath(CONF_SHARE_PATH + "ConfigRewardVideo");
        // The admin table loads from the UNET-only folder on clients too, since no headless check
        // guards it.
        configAdmin = new ConfigAdmin();
        configAdmin.LoadFromAssetPath(CONF_UNET_PATH + "ConfigAdmin");

        // Marks only this instance as done. It leaves the static configLoaded alone, which in this
        // class only LoadAllConfigAsset sets.
        isLoadedConfigLocal = true;
    }

    /// <summary>
    /// Coroutine that loads one bundle and reports through downloadOp. isDone turns true when it
    /// finishes either way, and success is reset to true here and cleared by the callback when it
    /// gets a null asset. Callers start it with StartCoroutine, wait for isDone, then check
    /// success.
    /// </summary>
    public IEnumerator LoadAllConfigAsset(DownloadOperation downloadOp, string fileName, string assetConfigName) {
        // Resetting both flags first lets one DownloadOperation be reused for another bundle
        // without keeping an old failure.
        downloadOp.isDone = false;
        downloadOp.success = true;

        //Load asset bundle
        yield return StartCoroutine(ManualSingletonMono<OverloadAssetBundle>.Instance.LoadAssetBundleAsync(downloadOp, assetConfigName, fileName,
                                                                                 (assetObj) => {
                                                                                     // The as cast gives null when the loaded asset is
                                                                                     // not a TextAsset.
                                                                                     if (assetObj != null) {
                                                                                         LoadConfigByTextAsset(assetObj.assetFile as TextAsset);
                                                                                     }
                                                                                     else {
                                                                                         downloadOp.success = false;
                                                                                     }
                                                                                 }
                                         ));

        // On failure it stops before configLoaded, leaving that flag as it was, but still sets
        // isDone so anyone waiting stops.
        if (!downloadOp.success) {
            downloadOp.isDone = true;
            yield break;
        }
        downloadOp.isDone = true;

        // Because it is static, one success marks configs loaded for every reader, and nothing
        // here clears it if a later download fails.
        SGConfigManager.configLoaded = true;
    }

    /// <summary>
    /// Routes one text asset to its table by the asset's name, creating a new table object that
    /// replaces the old static reference. The name must equal the table's class name, except for
    /// the chip and string files, which match exact names. A name that matches no branch changes
    /// nothing. Expects a non-null asset, since it reads the name before any check.
    /// </summary>
    public void LoadConfigByTextAsset(TextAsset _textAsset) {
        // Type.GetType with a bare name searches the calling assembly and the core library and
        // returns null when nothing matches, so an unknown name falls through every type
        // comparison without an exception.
        if (Type.GetType(_textAsset.name) == typeof(ConfigSupportSkill)) {
            configSupportSkill = new ConfigSupportSkill();
            configSupportSkill.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigGun)) {
            configGun = new ConfigGun();
            configGun.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigMainGun)) {
            configMainGun = new ConfigMainGun();
            configMainGun.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigSkin)) {
            configSkin = new ConfigSkin();
            configSkin.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigSpecialSkill)) {
            configSpecialSkill = new ConfigSpecialSkill();
            configSpecialSkill.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigStats)) {
            configStats = new ConfigStats();
            configStats.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigMap)) {
            configMaps = new ConfigMap();
            configMaps.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigItem)) {
            configItem = new ConfigItem();
            configItem.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigPlayerSkill)) {
            configPlayerSkill = new ConfigPlayerSkill();
            configPlayerSkill.LoadFromTextAsset(_textAsset);
        }
        else if (_textAsset.name.Equals("ConfigChipCommon")) {
            configChipCommon = new ConfigChip();
            configChipCommon.LoadFromTextAsset(_textAsset);
        }
        else if (_textAsset.name.Equals("ConfigChipRare")) {
            configChipRare = new ConfigChip();
            configChipRare.LoadFromTextAsset(_textAsset);
        }
        else if (_textAsset.name.Equals("ConfigChipEpic")) {
            configChipEpic = new ConfigChip();
            configChipEpic.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigLevel)) {
            configLevel = new ConfigLevel();
            configLevel.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigShop)) {
            configShop = new ConfigShop();
            configShop.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigUpgradeChip)) {
            configUpgradeChip = new ConfigUpgradeChip();
            configUpgradeChip.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigDailyLogin)) {
            configDailyLogin = new ConfigDailyLogin();
            configDailyLogin.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigBreakChip)) {
            configBreakChip = new ConfigBreakChip();
            configBreakChip.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigPurchase)) {
            configPurchase = new ConfigPurchase();
            configPurchase.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigBuyCoin)) {
            configBuyCoin = new ConfigBuyCoin();
            configBuyCoin.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigBuyBoostExpItem)) {
            configBuyBoostExpItem = new ConfigBuyBoostExpItem();
            configBuyBoostExpItem.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigBuyBoostCoinItem)) {
            configBuyBoostCoinItem = new ConfigBuyBoostCoinItem();
            configBuyBoostCoinItem.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigDailyQuest)) {
            configDailyQuest = new ConfigDailyQuest();
            configDailyQuest.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigGameLogic)) {
            configGameLogic = new ConfigGameLogic();
            configGameLogic.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigName)) {
            configName = new ConfigName();
            configName.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigUtility)) {
            configUtility = new ConfigUtility();
            configUtility.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigSkillPage)) {
            configSkillPage = new ConfigSkillPage();
            configSkillPage.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigCapturePoint)) {
            configCapturePoint = new ConfigCapturePoint();
            configCapturePoint.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigSpecialPurchase)) {
            configSpecialPurchase = new ConfigSpecialPurchase();
            configSpecialPurchase.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigPurchaseCar)) {
            configPurchaseCar = new ConfigPurchaseCar();
            configPurchaseCar.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigMemberShip)) {
            configMembership = new ConfigMemberShip();
            configMembership.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigRefillStamina)) {
            configRefillStamina = new ConfigRefillStamina();
            configRefillStamina.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigStatStamina)) {
            configStatStamina = new ConfigStatStamina();
            configStatStamina.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigMemberShipDailyLogin)) {
            configMembershipDailyLogin = new ConfigMemberShipDailyLogin();
            configMembershipDailyLogin.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigPurchaseSkillPoint)) {
            configPurchaseSkillPoint = new ConfigPurchaseSkillPoint();
            configPurchaseSkillPoint.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigPurchaseDirectly)) {
            configPurchaseDirectly = new ConfigPurchaseDirectly();
            configPurchaseDirectly.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigLimitMatches)) {
            configLimitMatches = new ConfigLimitMatches();
            configLimitMatches.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigCarRental)) {
            configCarRental = new ConfigCarRental();
            configCarRental.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigPurchaseSkinPackage)) {
            configPurchaseSkinPackage = new ConfigPurchaseSkinPackage();
            configPurchaseSkinPackage.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigRewardVideo)) {
            configRewardVideo = new ConfigRewardVideo();
            configRewardVideo.LoadFromTextAsset(_textAsset);
        }
        else if (_textAsset.name.Equals("ConfigString_EN")) {
            if (language == Language.English) {
                configString = new ConfigString();
                configString.LoadFromTextAsset(_textAsset);
            }
        }
        else if (_textAsset.name.Equals("ConfigString_VN")) {
            if (language == Language.VN) {
                configString = new ConfigString();
                configString.LoadFromTextAsset(_textAsset);
            }
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigCarSound)) {
            configCarSound = new ConfigCarSound();
            configCarSound.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigEffect)) {
            configEffect = new ConfigEffect();
            configEffect.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigCharacter)) {
            configCharacter = new ConfigCharacter();
            configCharacter.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigWave)) {
            configWave = new ConfigWave();
            configWave.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigSearchTip)) {
            configSearchTip = new ConfigSearchTip();
            configSearchTip.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigTip)) {
            configTip = new ConfigTip();
            configTip.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigChipAttribute)) {
            configChipAttribute = new ConfigChipAttribute();
            configChipAttribute.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigEmoticon)) {
            configEmoticon = new ConfigEmoticon();
            configEmoticon.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigRewardRanking)) {
            configRewardRanking = new ConfigRewardRanking();
            configRewardRanking.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigName)) {
            configName = new ConfigName();
            configName.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigNews)) {
            configNews = new ConfigNews();
            configNews.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigRewardTutorial)) {
            configRewardTutorial = new ConfigRewardTutorial();
            configRewardTutorial.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigBadNickname)) {
            configBadNickname = new ConfigBadNickname();
            configBadNickname.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigCountry)) {
            configCountry = new ConfigCountry();
            configCountry.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigSkinAttribute)) {
            configSkinAttribute = new ConfigSkinAttribute();
            configSkinAttribute.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigNewsPopup)) {
            configNewsPopup = new ConfigNewsPopup();
            configNewsPopup.LoadFromTextAsset(_textAsset);
        }
        else if (Type.GetType(_textAsset.name) == typeof(ConfigAdmin)) {
            configAdmin = new ConfigAdmin();
            configAdmin.LoadFromTextAsset(_textAsset);
        }
    }
}
