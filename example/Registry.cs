// The engine's part that scene and prefab files would hold: for each scene the component types on its root objects,
// for each prefab path a job loads the component types on its root (no layout, no art). Types are named as strings
// and resolved in the game (or, with a namespace, the stand-in) assembly when used, so files still out of the build
// are skipped until they join it.
//
// A root is written "Name#Tag: TypeA TypeB member=value"; a lone "Type" is a root of that name with that one type;
// "Root/Name: ..." is a child of a root made before it. A member=value is set on the object's components that have
// that member, once the scene's objects are made and before their Awake (a scene's saved value; for a reference, the
// path of an object of the scene; a colour #RRGGBB; an array, its items separated by commas). "active=false" holds
// the object inactive, as a scene holds a panel that the code shows with SetActive(true): it wakes when first shown.
// A button's or toggle's event is wired as a scene wires it: "onClick=Path.Method" (or onValueChanged) calls the
// method of the object at that path (its component that has it, or the GameObject's own, e.g. SetActive), with the
// value in "Path.Method(value)", else with the toggle's new value if it takes one; several separated by commas.
// A prefab's entry (and "path#child" for an object in it) may hold member=value words too, its paths inside the prefab.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static class Registry
{
    const string Identity = "UnityEngine.Networking.NetworkIdentity";

    // Persistent objects (DontDestroyOnLoad): GlobalData, first on its object, destroys a second copy by name before
    // the other components wake; OverloadAssetBundle and Purchaser guard themselves (ManualSingletonMono, instance check).
    static readonly string[] Login =
    {
        "GlobalObjects: GlobalData OverloadSFS SGConfigManager HttpRequestManager GlobalTimer SpriteRepository AppsflyerManager SGGoogleAuth SGNativeCallback",
        "UIRoot: GlobalData UIManager UIDialogManager",   // + a UIDialogController child per dialog (see Dialogs)
        "AssetBundleManager: OverloadAssetBundle",
        // The download bar sits in its own panel, which the download shows and hides.
        "DownloadPanel:", "DownloadPanel/bar: UnityEngine.UI.Image",
        "LoginUI: LoginUIController ProcessDownloadAsset downloadProgressBar=DownloadPanel/bar"
            + " registerPanel=LoginUI/registerPanel inputNickname=LoginUI/registerPanel/inputNickname",
        // A new account's nickname panel, shown by the login.
        "LoginUI/registerPanel: active=false", "LoginUI/registerPanel/inputNickname: UnityEngine.UI.InputField",
        Music,
    };

    // The music's intro and loop clips (GetMusicTheme sets the two slots of the normal theme by scene).
    const string Music = "Music: CustomMusicController AudioClips_Normal=intro,loop AudioClips_Battle=intro,loop";

    // The dialogs (UIDialogName -> the UIDialog on the root of DialogPrefabs/<name>). UIDialogManager shows only the
    // dialogs that have a UIDialogController among its children. A profile shows the three most-played cars. A player's
    // actions end with the invite permission's and the kick's buttons, each in its group.
    const string MostPlayed = " ListMostPlay=MostPlay1,MostPlay2,MostPlay3";
    static readonly Dictionary<string, string> Dialogs = new Dictionary<string, string>
    {
        { "Sample", "UISampleDialog" }, { "SampleFade", "UISampleDialogAlt" }, { "ExpUI", "ExpUI" }, { "ChatLobbyUI", "ChatLobbyUI" },
        { "DailyQuestUI", "DailyQuestUI" }, { "MailboxUI", "MailUI" }, { "PopupMailContent", "MailContentPopup" },
        { "InviteUI", "InviteListUI" }, { "PopupGiftContent", "GiftContentPopup" }, { "PlayerProfile", "PlayerProfileUI" + MostPlayed },
        { "OtherPlayerProfile", "OtherPlayeProfileUI" + MostPlayed }, { "NewsUIDialog", "NewsUIDialog" },
        { "PopupUserActions", "UserActionPopup ButtonActions=Invite/button,Kick/button" },
        { "StaminaDialog", "StaminaUIDialog" }, { "ListServerDialog", "ListServerDialog" }, { "BuySkillUI", "BuySkillPopup" },
    };

    // The objects inside dialogs: the daily quests' rows; the result's boost tabs, by their ConfigBuyBoost*Item id, and
    // its reward tabs by index (1 exp, 2 coin, 3 skill points).
    static readonly Dictionary<string, string[]> DialogParts = new Dictionary<string, string[]>
    {
        { "DailyQuestUI#DailyQuestList", new[] { "DailyQuestList" } },
        { "ExpUI#Reward", new[] { "RewardUI", "Tabs=Reward/Tab0," + Paths("Reward/Tab", 3), "TextValues=Reward/Value0," + Paths("Reward/Value", 3) } },
        { "ExpUI#GetDouble", new[] { "GetDoubleUI", "TabExp=GetDouble/TabExp", "TabCoin=GetDouble/TabCoin" } },
        { "ExpUI#GetDouble/TabExp", new[] { "TabRewardUI", "shopID=1" } }, { "ExpUI#GetDouble/TabCoin", new[] { "TabRewardUI", "shopID=1" } },
    };

    static readonly string[] Loading = { "LoadingUI: LoadingSceneController" };

    // The garage tutorial's guide lines (keys of ConfigString) by Tutorial_Routine_Garage's chat index: the chip
    // lesson 0 to 10, the skill lesson 11 to 20.
    static readonly string[] GarageTutorial =
    {
        "tutorial_Chip", "tutorial_ChipEquip", "tutorial_ChipInfo", "tutorial_ChipSocket", "tutorial_ChipList", "tutorial_ChipPick",
        "tutorial_ChipEquipButton", "tutorial_ChipApply", "tutorial_ChipDone", "tutorial_ChipMore", "tutorial_ChipBack",
        "tutorial_Skill", "tutorial_SkillPoint", "tutorial_SkillOpen", "tutorial_SkillTree", "tutorial_SkillPick",
        "tutorial_SkillLearn", "tutorial_SkillApply", "tutorial_SkillDone", "tutorial_SkillPage", "tutorial_Completed",
    };

    const string Card = "OpenCubeUI/screen/content/card/";

    // The shop tabs in the order UserInfoController.OnClickedActionButton numbers them.
    static readonly string[] ShopTabs = { "Kubik", "Gem", "Coin", "BoostExp", "BoostCoin", "Package", "Membership" };
    const string PackageColours = " packageColor=#FFFFFF,#FFFFFF,#FFFFFF,#FFFFFF,#FFFFFF namePackageColor=#FFFFFF,#FFFFFF,#FFFFFF,#FFFFFF,#FFFFFF";
    // The menu's tabs (MenuUIController.tab...), one on; each change shows the panel of the tab that is on.
    static readonly string[] MenuTabs = { "News", "Mail", "Help", "Setting", "Support", "Credit", "GiftCode" };
    const string MenuTab = "MenuUIController/tab";

    // The panels that the code shows with SetActive(true) start inactive; the colours and slots the code indexes are given.
    static readonly string[] Garage = new[]
    {
        // Before a battle: the support skill and the skill page choosers, the page chosen (shown online), the team's slots. It goes
        // before GarageUI, as its OnDisable at the scene's unload still reads GarageSceneController.Instance.
        "PrepareBattleUI: PrepareBattleUI active=false carSkinNameColor=#FFFFFF,#FFFFFF chooseSkillUI=SkillListComp"
            + " chooseSkillPageUI=SkillPageListComp selectedSkillPage=PrepareBattleUI/selectedSkillPage teamSlots=" + Paths("PrepareBattleUI/teamSlot", 3),
        "PrepareBattleUI/selectedSkillPage: SkillPageItemComp active=false",
        "GarageUI: GarageSceneController InvitationController gameModeUI=PlayModeUI menus=Menus btnExitOffline=GarageUI/btnExitOffline"
            + " boostExpIcon=GarageUI/boostExpIcon boostCoinIcon=GarageUI/boostCoinIcon",
        // The offline garage's way back to the login, shown only there.
        "GarageUI/btnExitOffline: UnityEngine.UI.Button active=false onClick=GarageUI.OnClickedExitOffline",
        // The boosters' icons, shown while a booster lasts.
        "GarageUI/boostExpIcon: active=false", "GarageUI/boostCoinIcon: active=false",
        "Main Camera#MainCamera: UnityEngine.Camera CameraOrbit",
        // The skin view's buttons, in a bar that offline hides: Skin shows the selected car's skins, Back the cars again.
        "CarListComp", "CharacterListComp: CharacterListComp unlockMenu=UnlockSkinUI ButtonSkin=" + Bar + "ButtonSkin ButtonBack=" + Bar + "ButtonBack",
        "CharacterListComp/bar:", Bar + "ButtonSkin: UnityEngine.UI.Button onClick=CarListComp.ButtonShowSkinList,CarListComp.HideCarItems," + Bar + "ButtonSkin.SetActive(false)",
        Bar + "ButtonBack: UnityEngine.UI.Button onClick=SkinListComp.HideSkinItems,CarListComp.ShowCarItems," + Bar + "ButtonSkin.SetActive(true)",
        "SkinListComp: SkinListComp active=false",
        // The car info: the unlock menus, and the chip icons in two slots per chip type and their plus icons (Images).
        "InfoUIController: InfoUIController objUnlockCarMenu=UnlockCarUI objUnlockMenu=UnlockSkinUI lbCarSkinNameColor=#FFFFFF,#FFFFFF"
            + " slotIconChipBody=" + Paths("InfoUIController/body", 2) + " slotIconChipWeapon=" + Paths("InfoUIController/weapon", 2)
            + " slotIconChipSpecial=" + Paths("InfoUIController/special", 2) + " plusIcon=" + Paths("InfoUIController/plus", 6),
        "UnlockCarUI: UnlockCarUI active=false", "UnlockSkinUI: UnlockSkinUI active=false", "PlayerPropComp",
        "PlayModeUI: PlayModeUI active=false", "QuickPlayUI: QuickPlayUI active=false",
        // A custom room's player slots: MaxUserCustomRoom (ConfigGameLogic) alone, or half of them in each team.
        "ListCustomRoomUI: ListCustomRoomUI active=false", "CreateRoomUI", "CustomLobbyHandler: CustomLobbyHandler active=false listSoloPlayers="
            + Paths("CustomLobbyHandler/solo", 6) + " teamA=" + Paths("CustomLobbyHandler/teamA", 3) + " teamB=" + Paths("CustomLobbyHandler/teamB", 3),
        // The UI's camera: a player's slot places its action popup (UserActionPopup) by the second camera.
        "BuddyController: BuddyController refCustomLobby=CustomLobbyHandler", "UICamera: UnityEngine.Camera",
        // The chip screen, shown by the inventory's chip buttons (EquipChip): its tabs (one on, each filters the chips),
        // a slot bar per chip type, indexed by the type (1 to 3; see SlotBar), the bonus and the car's chips.
        "ChipListUI: ChipListUI active=false" + PerRarity("ChipNameRarityColors BorderChipColor", "#FFFFFF")
            + PerRarity("BodyChipIcons WeaponChipIcons SpecialChipIcons", "chip")
            + " toggleTabEquipment=ChipListUI/tabs EquipSlots=ChipListUI/Body,ChipListUI/Body,ChipListUI/Weapon,ChipListUI/Special",
        "ChipListUI/tabs: UnityEngine.UI.ToggleGroup", "ChipListUI/tabs/Body: UnityEngine.UI.Toggle m_Group=ChipListUI/tabs isOn=true" + ChipTab,
        "ChipListUI/tabs/Weapon: UnityEngine.UI.Toggle m_Group=ChipListUI/tabs" + ChipTab,
        "ChipListUI/tabs/Special: UnityEngine.UI.Toggle m_Group=ChipListUI/tabs" + ChipTab,
        // The car's chips: an icon image per slot (two per chip type), shown for the chips it holds, and the icons by rarity.
        // The chip card it copies is a template, not a card of its own.
        "ChipListUI/TotalBonusUI: TotalBonusUI", "ChipListUI/CharacterInforUI: CharacterInforUI chipUI=ChipListUI/CharacterInforUI/chipUI"
            + PerRarity("BodyChipIcons WeaponChipIcons SpecialChipIcons", "chip") + " weaponSlotInfor=" + Paths(CarChips + "weapon", 2)
            + " bodySlotInfor=" + Paths(CarChips + "body", 2) + " specialSlotInfor=" + Paths(CarChips + "special", 2),
        "ChipListUI/CharacterInforUI/chipUI: ChipUI active=false",
        "ChipMenuUI",
        // The inventory: its filter toggle, and a button per chip type that opens the chip screen on that type's tab.
        "InventoryUI: InventoryUI" + PerRarity("ChipNameRarityColors ChipBorderColors ChipBackgroundColor ChipLightRay", "#FFFFFF")
            + PerRarity("ChipFlare", "flare") + " toggleHideLockedChip=InventoryUI/toggleHideLockedChip buttonBodyChipInfo=InventoryUI/Body"
            + " buttonWeaponChipInfo=InventoryUI/Weapon buttonSpecialChipInfo=InventoryUI/Special",
        "InventoryUI/toggleHideLockedChip: UnityEngine.UI.Toggle onValueChanged=InventoryUI.OnHideLockedChip",
        "InventoryUI/Body: " + ChipButton("Body"), "InventoryUI/Weapon: " + ChipButton("Weapon"), "InventoryUI/Special: " + ChipButton("Special"),
        "UpgradeUI: UpgradeUI active=false", "BreakChipUI: BreakChipUI Stars=" + Paths("BreakChipUI/star", 10),
        // The skill screen: three trees of five skills (see SkillTree), and the skill pages, those not owned inactive.
        // Its Apply is off until a skill is learned (an unsaved change).
        "SkillTreeUI: SkillTreeUI PageList=SkillPageList OffenseTree=SkillTreeUI/Offense DefendTree=SkillTreeUI/Defense"
            + " AbilityTree=SkillTreeUI/Ability SkillTypeColors=#FFFFFF,#FFFFFF,#FFFFFF ButtonApply=SkillTreeUI/ButtonApply",
        "SkillTreeUI/ButtonApply: UnityEngine.UI.Button interactable=false",
        "SkillPageList: SkillPageList stateColors=#FFFFFF,#FFFFFF skillPageList=" + Paths("SkillPageList/", 3),
        "SkillPageList/1: SkillPage pageID=1 active=false", "SkillPageList/2: SkillPage pageID=2 active=false",
        "SkillPageList/3: SkillPage pageID=3 active=false",
        // The skill page chooser: an item per page a player may own (those not owned inactive); the support skill chooser.
        "SkillPageListComp: SkillPageListComp selectedPage=PrepareBattleUI/selectedSkillPage skillPageList=" + Paths("SkillPageListComp/", 3),
        "SkillPageListComp/1: SkillPageItemComp pageId=1 active=false", "SkillPageListComp/2: SkillPageItemComp pageId=2 active=false",
        "SkillPageListComp/3: SkillPageItemComp pageId=3 active=false", "SkillListComp: SkillListComp active=false",
        // The box opening: a box model per LootBoxType (0 gift, 1 classic, 2 premium), whose animation event opens it
        // (OpenCubeEvents), and the reward screen with its card template (colours and marks by rarity 0 to 3). The tutorial's
        // box is the gift one; after it, OpenCubeUI shows the garage tutorial (Tutorial_EquipChip).
        "OpenCubeUI: OpenCubeUI ListCubeModel=OpenCubeUI/Gift,OpenCubeUI/Classic,OpenCubeUI/Premium ItemIcons=coin,scrap,shard"
            + " CubeItemPrefab=OpenCubeUI/screen/content/card ContentObj=OpenCubeUI/screen/content Tutorial_EquipChip=Menus/Tutorial",
        "OpenCubeUI/Gift: CubeUI OpenCubeEvents active=false", "OpenCubeUI/Classic: CubeUI OpenCubeEvents active=false",
        "OpenCubeUI/Premium: CubeUI OpenCubeEvents active=false", "OpenCubeUI/screen: active=false", "OpenCubeUI/screen/content:",
        "OpenCubeUI/screen/content/card: CubeItemUI active=false" + PerRarity("NameColor BGColor", "#FFFFFF")
            + " CoinRarityIcons=" + Paths(Card + "coin", 4) + " ShardRarityIcons=" + Paths(Card + "shard", 4)
            + " ItemRarityPS=" + Paths(Card + "effect", 3),
        // The menu panels slide in and out (menu 0 is the shop, 1 the ranking); offline hides the menus (and the garage
        // tutorial in them). The shop's tabs, in the order of UserInfoController.OnClickedActionButton, show one panel
        // each (the car rentals sit in the package panel, whose rows take a colour by package type; the kubik tab
        // holds the player's own kubiks too). A button per panel opens it, through TopMenuUI.
        "Menus: CustomButtonToggleUI ListUI=Shop,RankingSystemComp ListButton=Menus/ButtonShop,Menus/ButtonRanking",
        "Menus/ButtonShop: UnityEngine.UI.Button", "Menus/ButtonRanking: UnityEngine.UI.Button",
        "Shop: CustomToggleUI active=false UI=" + string.Join(",", ShopTabs.Select(t => "Shop/" + t)) + " toggleTabs=" + Paths("Shop/tab", 7),
        "Shop/Kubik: ShopCubeUI active=false", "Shop/Kubik/ShopInventoryUI: ShopInventoryUI", "Shop/Gem: PurchaseUI typeBuy=Gem active=false",
        "Shop/Coin: PurchaseUI typeBuy=Coin active=false", "Shop/BoostExp: PurchaseUI typeBuy=BoostExp active=false",
        "Shop/BoostCoin: PurchaseUI typeBuy=BoostCoin active=false", "Shop/Membership: PurchaseUI typeBuy=Membership active=false",
        "Shop/Package: PurchaseUI typeBuy=Package active=false itemPrefab=Shop/Package/item skinPackagePrefab=Shop/Package/skins",
        "Shop/Package/item: PurchaseItem active=false" + PackageColours, "Shop/Package/skins: PurchaseItem active=false" + PackageColours,
        "UserInfoController: UserInfoController shopToggleUI=Shop",
        "MenuUIController: MenuUIController giftCodeUI=GiftCodeUI newsUI=NewsUI settingsUI=SettingUI"
            + " mailUI=MenuUIController/mail helpUI=MenuUIController/help supportUI=MenuUIController/support creditUI=MenuUIController/credit"
            + string.Concat(MenuTabs.Select(t => " tab" + t + "=" + MenuTab + t)), "MenuUIController/tabs: UnityEngine.UI.ToggleGroup",
        // The panels of the tabs that are off (all but News) start hidden.
        "MenuUIController/mail: active=false", "MenuUIController/help: active=false", "MenuUIController/support: active=false",
        "MenuUIController/credit: active=false", "SettingUI: SettingUI active=false",
        "GiftCodeUI: GiftCodeUI active=false", "NewsUI",
        "RankingSystemComp: RankingSystemComp TopRankIcons=first,second,third rewardInfoPopup=InfoRewardRankingPopup",
        "InfoRewardRankingPopup: InfoRewardRankingPopup active=false",
        "CountDownExpiredItemUI", "RightSideUI", "TopMenuUI", "AskReviewPopup", "ButtonInviteFriend",
        "Menus/Tutorial: Tutorial_Routine_Garage CustomTutorialUI_Garage active=false NPCDialogKeyID=" + string.Join(",", GarageTutorial),
        "Purchaser", Music,
    }.Concat(Images("InfoUIController/body", 2)).Concat(Images("InfoUIController/weapon", 2)).Concat(Images("InfoUIController/special", 2))
     .Concat(Images("InfoUIController/plus", 6)).Concat(Objects("Shop/tab", 7, "UnityEngine.UI.Toggle"))
     .Concat(Objects(Card + "coin", 4)).Concat(Objects(Card + "shard", 4)).Concat(Objects(Card + "effect", 3))
     .Concat(Objects("BreakChipUI/star", 10)).Concat(SlotBar("Body")).Concat(SlotBar("Weapon")).Concat(SlotBar("Specific"))
     .Concat(SkillTree("Offense", 1)).Concat(SkillTree("Defense", 6)).Concat(SkillTree("Ability", 11))
     .Concat(Objects("CustomLobbyHandler/solo", 6, "SlotActivePlayer")).Concat(Objects("CustomLobbyHandler/teamA", 3, "SlotActivePlayer"))
     .Concat(Objects("CustomLobbyHandler/teamB", 3, "SlotActivePlayer")).Concat(Objects(CarChips + "weapon", 2, CarChipIcon))
     .Concat(Objects(CarChips + "body", 2, CarChipIcon)).Concat(Objects(CarChips + "special", 2, CarChipIcon))
     .Concat(MenuTabs.Select(t => MenuTab + t + ": UnityEngine.UI.Toggle m_Group=MenuUIController/tabs" + (t == "News" ? " isOn=true" : "")
         + " onValueChanged=MenuUIController.ActiveTab")).Concat(Objects("PrepareBattleUI/teamSlot", 3, "TeamSlotPrepareUI active=false")).ToArray();

    const string Bar = "CharacterListComp/bar/", ChipTab = " onValueChanged=ChipListUI.OnClickedToggleEquipment";
    const string CarChips = "ChipListUI/CharacterInforUI/", CarChipIcon = "UnityEngine.UI.Image active=false";
    static string ChipButton(string tab) => "UnityEngine.UI.Button onClick=ChipListUI.SetActive(true),ChipListUI/tabs/" + tab + ".set_isOn(true)";

    static string Paths(string path, int count) => string.Join(",", Enumerable.Range(1, count).Select(i => path + i));
    static IEnumerable<string> Objects(string path, int count, string type = "") => Paths(path, count).Split(',').Select(p => p + ": " + type);
    static IEnumerable<string> Images(string path, int count) => Objects(path, count, "UnityEngine.UI.Image");

    // A slot bar of the chip menu: two slots, each a chip card that is empty while inactive, with its plus image and
    // toggle (one object for both here), the toggles in the bar's group.
    static IEnumerable<string> SlotBar(string type)
    {
        string bar = "ChipListUI/" + (type == "Specific" ? "Special" : type), slots = Paths(bar + "/", 2), plus = Paths(bar + "/plus", 2);
        yield return bar + ": SlotChipUI UnityEngine.UI.ToggleGroup chipType=" + type + " Slots=" + slots + " ImgPlus=" + plus + " ToggleSlots=" + plus;
        foreach (var i in new[] { "1", "2" })
        {
            yield return bar + "/" + i + ": ChipUI active=false";
            yield return bar + "/plus" + i + ": UnityEngine.UI.Toggle m_Group=" + bar;
        }
    }

    // A tree of the skill screen: its five skills by id (SkillTreeUI.GetSkillTypeById), each with its tier: two in
    // tier 1, two in tier 2, one in tier 3 (SkillTree.MaxTierPoint).
    static IEnumerable<string> SkillTree(string type, int first)
    {
        string tree = "SkillTreeUI/" + type;
        yield return tree + ": SkillTree type=" + type + " Skills=" + Paths(tree + "/", 5);
        for (int i = 1; i <= 5; i++)
            yield return tree + "/" + i + ": SkillItemUI skillData.skillID=" + (first + i - 1) + " skillData.skillTier=" + (i + 1) / 2;
    }

    // The colours or images a panel indexes by rarity (chips 1 common, 2 rare, 3 epic; box rewards from 0): " member=v,v,v,v".
    static string PerRarity(string members, string value) =>
        string.Concat(members.Split(' ').Select(m => " " + m + "=" + string.Join(",", Enumerable.Repeat(value, 4))));

    // The parts of every car (its prefab's root and a scene's car).
    static readonly string[] Car = { "CarProperties", "CarEventHandler", "RCCCarControllerV2", "UnityEngine.Rigidbody", "UnityEngine.AudioSource" };

    // What every battle scene shows; the objects the code finds by tag carry it. The player's car finds the special
    // skill's and the items' slots by name and tag. MainUI finds each slot's "disable" beside the slot (the special
    // skill's) or beside the slot's parent (the weapons' cooldown images), so it sits in a Canvas (whose canvas the local
    // car turns on); its capture bar takes a colour per side (own team, other). A kill's notice shows two assists' icons.
    static readonly string[] BattleHud =
    {
        "SlotSpecialSkill: UnityEngine.UI.Image",
        "SlotItem0#SlotItem: UnityEngine.UI.Image", "SlotItem1#SlotItem: UnityEngine.UI.Image", "SlotItem2#SlotItem: UnityEngine.UI.Image",
        "Canvas:", "Canvas/MainUI: MainUI UnityEngine.Canvas", "Canvas/MainUI/disable:",
        "Canvas/MainUI/Slider_Capture: CustomAutoSlide colorTeam=#FFFFFF,#FFFFFF", "PlayerInfo: PlayerInfoUI",
        "MainGameNotification: MainGameNotification listImgKillAssists=" + Paths("MainGameNotification/assist", 2),
        "MainGameNotification/assist1: UnityEngine.UI.Image", "MainGameNotification/assist2: UnityEngine.UI.Image",
        "EffectIcon", "SGHUDTextManager", "GameOptionUI: GameOptionUI menuObject=GameOptionUI/menu", "GameOptionUI/menu: active=false", "MapContainer",
        "CamTarget#CamTarget: UnityEngine.Camera SmoothFollow",
        "CameraCanvas#CameraCanvas: UnityEngine.Canvas", Music,
    };

    static readonly string[] Network =
    {
        "NetworkManager#Unet: OverloadUnet CustomNetworkHUD",
        "MainGameObserver: MainGameObserver " + Identity,
        "BotUnetManager: BotUnetManager " + Identity,
    };

    static readonly string[] Online = Network.Concat(BattleHud).Concat(new[]
    {
        // RankingInGame shows RankingUI's ranking at the match's end, and sides MainUI's capture bar; the capture flag takes
        // a colour for no side, own team and other.
        "TeammateInfoUI", "RankingInGame: RankingInGame rankingObj=RankingUI captureBarObj=Canvas/MainUI/Slider_Capture",
        "RankingUI: RankingUI active=false", "EmoticonUI", "CaptureFlagUI: CaptureFlagUI TeamColors=#FFFFFF,#FFFFFF,#FFFFFF",
    }).ToArray();

    // An offline map: the bots' track (the children of the object tagged WayPoint), the spawn points SpawnManager
    // takes by child index (three bots at most in a wave; each item point holds the item it spawns), the player's
    // start (tag Respawn).
    static readonly string[] OfflineMap =
    {
        "WayPoint#WayPoint:", "WayPoint/0:", "WayPoint/1:", "WayPoint/2:", "WayPoint/3:",
        "EnemySpawnPos:", "EnemySpawnPos/0:", "EnemySpawnPos/1:", "EnemySpawnPos/2:",
        "ItemSpawnPos:", "ItemSpawnPos/0: BaseItem isRandom=false itemType=Weapon itemNamePrefab=RocketItem",
        "ItemSpawnPos/1: BaseItem isRandom=false itemType=Support itemNamePrefab=MedkitItem",
        "PlayerStart#Respawn:", "Cameras:",
    };

    static readonly string[] Practice = BattleHud.Concat(OfflineMap).Concat(new[]
    {
        "SpawnManager: SpawnManager enemySpawnPosContainer=EnemySpawnPos itemSpawnPosContainer=ItemSpawnPos",
        "PracticeUI", "NotifyWaveUI", "ResultMatchUI", "ButtonShareFB", "EmoticonUI",
    }).ToArray();

    // The tutorial brings its own two enemies (held inactive until their step), no waves. Its steps light the HUD
    // controls by index (CustomTutorialUI_City: the special skill's slot 0 ... forward 8), open the checkpoints that
    // report their names, and begin after the guide's lines (NPCDialogKeyID, keys of ConfigString).
    static readonly string[] Tutorial = BattleHud.Concat(OfflineMap).Concat(new[]
    {
        "SpawnManager: SpawnManager isTutorial=true wave=0 enemySpawnPosContainer=EnemySpawnPos itemSpawnPosContainer=ItemSpawnPos",
        "PracticeUI", "NotifyWaveUI", "ResultMatchUI",
        "TutorialCity: Tutorial_Routine_City CustomTutorialUI_City NPCDialogKeyID=tutorial_Welcome UIObjects=" + Paths("TutorialCity/control", 9)
            + " CheckPoint1=CheckPoint1 CheckPoint2=CheckPoint2 CheckPoint3=CheckPoint3 Enemy1=Enemy1 Enemy2=Enemy2",
        "CheckPoint1: CheckPointTrigger TriggerName=CheckPoint1 active=false", "CheckPoint2: CheckPointTrigger TriggerName=CheckPoint2 active=false",
        "CheckPoint3: CheckPointTrigger TriggerName=CheckPoint3 active=false",
    }).Concat(Images("TutorialCity/control", 9)).Concat(TutorialEnemy("Enemy1")).Concat(TutorialEnemy("Enemy2")).ToArray();

    // A bigfoot bot (car id 0) of the tutorial scene, its special skill in its Gunner.
    static IEnumerable<string> TutorialEnemy(string name) => new[]
    {
        name + "#Enemy: " + string.Join(" ", Car) + " AIController BigFootAI active=false",
        name + "/Gunner: GunnerController", name + "/Gunner/BigfootSpecialSkill: BigFootSpecialSkill",
    };

    // OverloadSFS first: its Awake decides isServerHeadless, which SGConfigManager's Awake reads. The connector points at
    // the scene's NetworkManager (the one that becomes NetworkManager.singleton).
    static readonly string[] ServerOnly = new[]
    {
        "Managers: OverloadSFS SGConfigManager",
        "SFSUnetConnector: SFSUnetConnector manager=NetworkManager",
    }.Concat(Network).ToArray();

    public static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>
    {
        { "scene_login", Login.Concat(Dialogs.Keys.Select(d => "UIRoot/" + d + ": UIDialogController dialogName=" + d)).ToArray() },
        { "scene_loading", Loading },
        { "scene_garage", Garage },
        { "scene_tutorial_city", Tutorial },
        { "scene_server_only", ServerOnly },
    };

    public static readonly Dictionary<string, string[]> Prefabs = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
    {
        { "PlayerSkillSettings", new[] { "PlayerSkillSettings" } },
        { "Prefabs/Gunner", new[] { "GunnerController" } },
        { "Prefabs/GameStuffs/SpriteEmoji", new[] { "EmoticonController", "UnityEngine.Animator", "UnityEngine.SpriteRenderer" } },
        { "Prefabs/Online/ColosseumTrap", new[] { "ColosseumTrapHandler", Identity } },
        // Status effects, loaded untyped and instantiated as their ScriptableObject type.
        { "Ability/StatusEffect/Guilty", new[] { "GuiltyEffect" } },
        { "Ability/StatusEffect/Disable", new[] { "DisableEffect" } },
        { "Ability/StatusEffect/StunTesla", new[] { "StunEffect" } },
        { "Ability/StatusEffect/Freeze", new[] { "FreezeEffect" } },
        { "Ability/StatusEffect/SlowIceCream", new[] { "SlowEffect" } },
        { "Ability/StatusEffect/Virus", new[] { "VirusEffect" } },
        { "Ability/StatusEffect/Frost", new[] { "FrostEffect" } },
        // The icons a gift's coin, gem, box and boosters show (SpriteRepository.GetUISprite): blank sprites of those names.
        { "Sprites/shopicons/exp_booster_icon", new string[0] }, { "Sprites/shopicons/coin_booster_icon", new string[0] },
        { "Sprites/shopicons/coin_icon", new string[0] }, { "Sprites/shopicons/diamond_icon", new string[0] },
        { "Sprites/shopicons/cube_blue", new string[0] },
        // A battle's action notice (from the HUD texts' pool), with its two assists' icons.
        { "ActionNotificationPrefab", new[] { "ActionNotifyItem", "listIconAssist=assist1,assist2" } },
        { "ActionNotificationPrefab#assist1", new[] { "UnityEngine.UI.Image" } }, { "ActionNotificationPrefab#assist2", new[] { "UnityEngine.UI.Image" } },
    };

    // Per car (ConfigStats name): its special skill, passive skill and the AI that drives it offline. The special skill
    // sits in the car's Gunner on an object named as its ConfigSpecialSkill record (TotalBonusUI names them too): the
    // car's name + "SpecialSkill", or the fourth name here. Its icon is ConfigCharacter's; what it spawns from the projectiles'
    // pool is the car's name + "SpecialFx".
    static readonly Dictionary<string, string[]> CarClasses = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
    {
        { "Bigfoot", new[] { "BigFootSpecialSkill", "BigfootPassiveSkill", "BigFootAI" } },
        { "Ferrari", new[] { "FerrariSpecialSkill", "FerrariPassiveSkill", "CarAI" } },
        { "Hummer", new[] { "HummerSpecialSkill", "HummerPassiveSkill", "CarAI" } },
        { "Bus", new[] { "BusSpecialGun", "VanPassiveSkill", "BusAI", "VanSpecialSkill" } },
        { "Tesla", new[] { "TeslaSpecialGun", "TeslaPassiveSkill", "CarAI" } },
        { "Assassin", new[] { "AssassinSpecialSkill", "AssassinPassiveSkill", "AssassinAI" } },
        { "Police", new[] { "PoliceSpecialSkill", "PolicePassiveSkill", "CarAI" } },
        { "IceCream", new[] { "IceCreamSpecialSkill", null, "CarAI" } },
        { "Ambulance", new[] { "AmbulanceSpecialSkill", "AmbulancePassiveSkill", "AmbulanceAI" } },
        { "Motor", new[] { "MotorSpecialSkill", "MotorPassiveSkill", "CarAI" } },
    };

    // The bullet a special skill holds on an object of its own (FerrariSpecialSkill casts its bullet to a FlameThrower).
    static readonly Dictionary<string, string> SkillBullets = new Dictionary<string, string> { { "FerrariSpecialSkill", "FlameThrower" } };

    // Weapon and projectile prefab names in ConfigGun whose class is not the name (+ "Gun" or "Projectile").
    static readonly Dictionary<string, string> WeaponClasses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        { "Mine", "ProximityMine" }, { "MineProjectile", "Mine" },
    };

    /// <summary>Adds what the config tables name: the map scenes, the cars, the guns, the items and the skills.</summary>
    public static void AddFromConfigs()
    {
        foreach (var map in Table("Configs/ConfigMap"))
        {
            Scenes[map["sceneNameOnline"]] = Online;
            Scenes[map["sceneNameOffline"]] = Practice;
        }
        // A battle map's player spawn points and capture point.
        foreach (var map in Enum.GetNames(Types.Find("MapName")))
        {
            Prefabs["Prefabs/Online/PlayerSpawnPos/" + map + "_SpawnPos"] = new[] { "UnityEngine.Networking.NetworkStartPosition" };
            Prefabs["Prefabs/Online/CapturePoints/" + map + "_CapturePoint"] = new[] { "CaptureThePoint", Identity };
            // Its item points (solo modes), as the offline map's: a rocket and a medkit (by the items' itemNamePrefab).
            Prefabs["Prefabs/ItemSpawnPos/" + map + "_ItemSpawnPos#0"] = new[] { "BaseItem", "isRandom=false", "itemType=Weapon", "itemNamePrefab=Rocket" };
            Prefabs["Prefabs/ItemSpawnPos/" + map + "_ItemSpawnPos#1"] = new[] { "BaseItem", "isRandom=false", "itemType=Support", "itemNamePrefab=MedkitItem" };
            // A team match's spawn points: a child per side, three points each (MainGameObserver reads them on the server).
            foreach (var point in new[] { "0/0", "0/1", "0/2", "1/0", "1/1", "1/2" })
                Prefabs["Prefabs/Online/PlayerTeamSpawnPos/" + map + "_TeamSpawnPos#" + point] = new string[0];
        }
        foreach (var dialog in Dialogs)
        {
            Prefabs["DialogPrefabs/" + dialog.Key] = dialog.Value.Split(' ');
            for (int i = 1; dialog.Value.Contains(MostPlayed) && i <= 3; i++) Prefabs["DialogPrefabs/" + dialog.Key + "#MostPlay" + i] = new[] { "MostPlayUI" };
        }
        foreach (var part in DialogParts) Prefabs["DialogPrefabs/" + part.Key] = part.Value;

        var carNames = Table("Configs/ConfigStats").ToDictionary(r => r["id"], r => r["name"]);
        foreach (var car in Table("Configs/ClientOnly/ConfigCharacter"))
        {
            carNames.TryGetValue(car["id"], out var carName);
            CarClasses.TryGetValue(carName ?? "", out var own);
            own = own ?? new string[3];
            string prefab = car["carPlayerPrefab"];
            // CarProperties wakes first: the controllers' Awake reads the parts it finds (radar, shield). SpawnManager
            // finds a bot's stats by its prefab name less "_AI".
            string skill = "#Gunner/" + (own.Length > 3 ? own[3] : carName + "SpecialSkill");
            foreach (var path in new[] { "Prefabs/Offline/Player/" + prefab, "Prefabs/Online/Vehicles/" + prefab.Replace("Offline", "Online"),
                                         "Prefabs/Offline/AI/" + prefab.Replace("Offline", "AI") })
            {
                Prefabs[path + skill] = new[] { own[0], "iconName=" + car["specialSkillIcon"], "projectileName=" + carName + "SpecialFx" };
                if (SkillBullets.TryGetValue(own[0] ?? "", out var bullet)) Prefabs[path + skill + "/" + bullet] = new[] { bullet };
            }
            Prefabs["Prefabs/Offline/Player/" + prefab] = Car.Concat(new[] { "PlayerController", "CarUserControl" }).ToArray();
            // Online, the skills' commands and RPCs (PlayerSkillCommands) ride on the car too.
            Prefabs["Prefabs/Online/Vehicles/" + prefab.Replace("Offline", "Online")] =
                Car.Concat(new[] { "PlayerControllerNetwork", "CarUserControlNetwork", "PlayerSkillCommands", Identity }).ToArray();
            // Its main gun in its Gunner (the ranking reads the first one's).
            Prefabs["Prefabs/Online/Vehicles/" + prefab.Replace("Offline", "Online") + "#Gunner"] = new[] { "GunnerController", "mainGuns=Gunner/MainGun" };
            Prefabs["Prefabs/Online/Vehicles/" + prefab.Replace("Offline", "Online") + "#Gunner/MainGun"] = new[] { "MachineGun" };
            Prefabs["Prefabs/Offline/AI/" + prefab.Replace("Offline", "AI")] = Car.Concat(new[] { "AIController", own[2] }).ToArray();
            Prefabs["Prefabs/CarsGarage/" + car["carGaragePrefab"]] = new string[0];
            if (own[1] != null) Prefabs["Ability/PassiveSkill/" + own[1]] = new[] { own[1] };
        }

        // A weapon item's gun holds its name and its projectile's.
        foreach (var gun in Table("Configs/ConfigGun"))
        {
            Prefabs["Prefabs/WeaponItem/" + gun["gunPrefab"]] = new[] { WeaponClass(gun["gunPrefab"], "Gun"), "gunPrefab=" + gun["gunPrefab"],
                "projectileName=" + gun["bulletPrefab"] };
            Prefabs["Prefabs/Projectiles/" + gun["bulletPrefab"]] = new[] { WeaponClass(gun["bulletPrefab"], "Projectile") };
        }
        // An item holds its ConfigItem id, its kind (a weapon's a gun, or a bomb by its ConfigGun's isGrenadeType, as it
        // respawns) and its name (a weapon's: its gun's, which a pickup adds); a car's trigger knows it by its tag.
        var bombs = Table("Configs/ConfigGun").Where(g => g["isGrenadeType"] == "True").Select(g => g["name"]).ToList();
        foreach (var item in Table("Configs/ConfigItem"))
            Prefabs["Prefabs/Items/" + item["itemPrefab"]] = new[] { "BaseItem", Identity, "UnityEngine.SpriteRenderer", "id=" + item["id"],
                "itemType=" + (item["isSupportItem"] == "True" ? "Support" : "Weapon"),
                "weaponType=" + (item["gunPrefab"].Length == 0 ? "Null" : bombs.Contains(item["gunPrefab"]) ? "Bomb" : "Gun"),
                "itemNamePrefab=" + (item["gunPrefab"].Length > 0 ? item["gunPrefab"] : item["itemPrefab"]), "tag=Item" };
        // A support skill's asset holds its config row's id, icon, effect and cooldown.
        foreach (var skill in Table("Configs/ConfigSupportSkill"))
            Prefabs["Ability/SupportSkill/" + skill["classNameActive"]] = new[] { skill["classNameActive"], "id=" + skill["id"],
                "iconName=" + skill["iconName"], "nameSkillFX=" + skill["nameSkillFX"], "timeCooldown=" + skill["timeCooldown"] };
    }

    static string WeaponClass(string name, string suffix) =>
        WeaponClasses.TryGetValue(name, out var c) ? c : name.EndsWith(suffix) ? name : name + suffix;

    // The rows of a tab-separated config table, by field name.
    static IEnumerable<Dictionary<string, string>> Table(string path)
    {
        var text = Resources.Load<TextAsset>(path);
        if (text == null) yield break;
        var lines = text.text.Replace("\r", "").Split('\n').Where(l => l.Trim().Length > 0).ToList();
        var fields = lines[0].Split('\t');
        foreach (var line in lines.Skip(1))
        {
            var cells = line.Split('\t');
            yield return fields.Select((f, i) => (f, v: i < cells.Length ? cells[i] : "")).ToDictionary(p => p.f, p => p.v);
        }
    }
}
