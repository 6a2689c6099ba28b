using System.Linq;
using UnityEngine;
using Xunit;
using C = SGConfigManager;

public class ConfigTableTests
{
    [Fact]
    public void EveryTableLoadsAndAnswersEachKindOfLookup()
    {
        ConfigTables.Load();
        foreach (var table in ConfigTables.All)
        {
            Assert.True(((dynamic)table.Value).isLoaded, table.Key);
            Assert.True(((dynamic)table.Value).Records.Count > 0, table.Key);
        }

        // int key, string key, several records per key, a single-row table, the first row.
        Assert.Equal("Tanker", C.configCharacter.GetCharByID(CharacterID.BIGFOOT).charClass);
        Assert.Equal("scene_desert_online", C.configMaps.GetMapByID((int)MapName.Desert).sceneNameOnline);
        Assert.True(C.configGun.GetGunByName("HomingMissile").kineticDamage > 0);
        Assert.Equal("GB", C.configCountry.GetConfigByCodeCountry("GB").icon);
        Assert.Null(C.configCountry.GetConfigByCodeCountry("XX"));
        Assert.Equal(2, C.configSkin.GetSkinsByGroup(CharacterID.BIGFOOT).Count);
        Assert.Empty(C.configSkin.GetSkinsByGroup(99));
        Assert.Equal(10f, C.configGameLogic.record.TimeRespawn);
        Assert.Equal(0.25f, C.configUtility.record.medkitHpPercent);
        Assert.Equal(5f, C.configCapturePoint.Records[0].timeRequireCapture);
        Assert.True(C.configEffect.GetInfoEffectByID((int)Effects.ShieldSkill).isBuff);
        Assert.Equal(string.Empty, C.configEffect.GetInfoEffectByID((int)Effects.ShieldSkill).iconWeaponItem);
        Assert.Equal(1, C.configPurchaseDirectly.GetPurchaseDirectlyPrice(1).gemCost);
        Assert.True(C.configAdmin.isUserAdmin("admin"));
        Assert.False(C.configAdmin.isUserAdmin("player1"));

        // Text keeps "\n" as two characters; SGLocalizationManager turns it into a line break.
        Assert.Contains("\\n", C.configString.GetStringItem("tutorial_Welcome").String);
        var vn = new ConfigString();
        vn.LoadFromAssetPath("Configs/ClientOnly/ConfigString_VN");
        Assert.NotNull(vn.GetStringItem("unit_Skin"));

        // Every id the code names as a constant has its row.
        for (int car = CharacterID.BIGFOOT; car <= CharacterID.MOTOR; car++)
        {
            Assert.NotNull(C.configStats.GetStatsById(car));
            Assert.NotNull(C.configMainGun.GetGunByCarID(car));
            Assert.NotNull(C.configPurchaseCar.GetConfigPurchaseCarByID(car));
            Assert.NotEmpty(C.configSkin.GetSkinsByGroup(C.configCharacter.GetCharByID(car).groupSkinID));
        }
        foreach (var name in new[] { "Bigfoot", "Ferrari", "Hummer", "Van", "Tesla", "Assassin", "Police", "IceCream", "Ambulance", "Motor" })
            Assert.NotNull(C.configSpecialSkill.GetSkillByName(name + "SpecialSkill"));
        foreach (SupportSkills skill in System.Enum.GetValues(typeof(SupportSkills)))
            Assert.Equal((int)skill, C.configSupportSkill.GetAllSkills()[(int)skill].id);
        foreach (Effects effect in System.Enum.GetValues(typeof(Effects)))
            Assert.NotNull(C.configEffect.GetInfoEffectByID((int)effect));
        foreach (var attribute in new[] { 101, 201, 202, 301, 303, 304, 305, 306, 307, 308, 309, 310, 311, 312, 313 })
            Assert.NotNull(C.configChipAttribute.GetChipByID(attribute));
    }

    [Fact]
    public void RowsPickedByRuleComeFromTheTable()
    {
        ConfigTables.Load();
        // Random tips draw ids 1..Count, so every draw finds a row.
        for (int i = 0; i < 50; i++)
        {
            Assert.NotNull(C.configTip.GetRandomTip());
            Assert.NotNull(C.configSearchTip.GetRandomTip());
        }

        // Only popups not yet expired (UTC+7) are offered.
        Assert.Equal(new[] { 1 }, C.configNewsPopup.listAvaiable.Select(r => r.id));

        // Cars: Records by level to unlock, recordsSortByID by id (the spawn prefab order).
        Assert.Equal(Enumerable.Range(0, 10), C.configCharacter.recordsSortByID.Select(r => r.id));
        var levels = C.configCharacter.GetAllChars().Select(r => r.levelUnlock).ToList();
        Assert.Equal(levels.OrderBy(l => l), levels);
    }

    [Fact]
    public void LevelLookupsCapAtTheLastRow()
    {
        ConfigTables.Load();
        Assert.Equal(2, C.configLevel.GetLevelInfo(2).lv);
        Assert.Equal(C.configLevel.Records.Count, C.configLevel.GetLevelInfo(120).lv);

        Assert.Equal(3, C.configBreakChip.GetConfigByLevel(3).level);
        Assert.Equal(C.configBreakChip.Records.Count, C.configBreakChip.GetConfigByLevel(99).level);

        var upgrade = C.configUpgradeChip.GetConfigByLevel(99);
        Assert.Equal(C.configUpgradeChip.Records.Count, upgrade.level);
        Assert.Equal(upgrade.scrapEpic, upgrade.GetScrapByRarity(3));
        Assert.Equal(upgrade.coinRare, upgrade.GetCoinByRarity(2));
        Assert.Equal(upgrade.coinCommon, upgrade.GetCoinByRarity(1));
    }

    [Fact]
    public void StaminaRowsFollowLevelAndStamina()
    {
        ConfigTables.Load();
        // Refill: first row whose limitLevel is at least the level (limits 10, 20, 100).
        Assert.Equal(1, C.configRefillStamina.GetConfigByLevel(1).id);
        Assert.Equal(2, C.configRefillStamina.GetConfigByLevel(15).id);
        Assert.Null(C.configRefillStamina.GetConfigByLevel(101));

        // Stat: first row whose limitStamina is at most the stamina (limits 80, 50, 0).
        Assert.Equal(100, C.configStatStamina.GetConfigByStamina(100).statPercent);
        Assert.Equal(90, C.configStatStamina.GetConfigByStamina(60).statPercent);
        Assert.Equal(70, C.configStatStamina.GetConfigByStamina(0).statPercent);
        Assert.Null(C.configStatStamina.GetConfigByStamina(-1));
    }

    [Fact]
    public void SkinsAreFoundByGroupAndByIdOnceIndexed()
    {
        var skin = new ConfigSkin();
        skin.LoadFromAssetPath("Configs/ConfigSkin");

        // Group lookup keeps file order; Records itself is sorted by type.
        Assert.Equal(new[] { 1, 2 }, skin.GetSkinsByGroup(0).Select(r => r.id));
        Assert.Equal(skin.Records.Select(r => r.type).OrderBy(t => t), skin.Records.Select(r => r.type));

        // Callers clear the list they get (SkinListComp); the table keeps its group.
        skin.GetSkinsByGroup(0).Clear();
        Assert.Equal(2, skin.GetSkinsByGroup(0).Count);

        // The id index exists only after RebuildSkinID.
        Assert.Null(skin.GetSkinByID(12));
        skin.RebuildSkinID();
        Assert.Equal(1, skin.GetSkinByID(12).groupID);
        Assert.Equal(20, skin.GetSkinByID(12).value);
    }

    [Fact]
    public void ChipsReadAttributeListsAndGrowWithLevel()
    {
        ConfigTables.Load();
        Assert.True(SGConfigManager.configChipEpic.isLoaded);

        // The id range picks the rarity's table.
        Assert.Equal("Armor Plate", new ConfigChipRecord().GetChipRecordByID(100001).name);
        Assert.Equal(2, new ConfigChipRecord().GetChipRecordByID(200002).rarity);
        Assert.Equal(3, new ConfigChipRecord().GetChipRecordByID(300002).rarity);
        Assert.True(ConfigChip.isRareChip(200001) && !ConfigChip.isRareChip(300001));

        // Each ';' entry of idAttribute names an attribute and pairs with a baseValue entry.
        foreach (var table in new[] { SGConfigManager.configChipCommon, SGConfigManager.configChipRare, SGConfigManager.configChipEpic })
            foreach (var chip in table.Records)
            {
                var ids = chip.idAttribute.Split(';');
                Assert.Equal(ids.Length, chip.baseValue.Split(';').Length);
                Assert.All(ids, id => Assert.NotNull(SGConfigManager.configChipAttribute.GetChipByID(int.Parse(id))));
            }

        // Below level 2 the base value; then each entry grows by the rarity's percent per level
        // (common 5, rare 10, epic 20): rare 10 at level 3 is 10 + 10 * 0.10 * 2.
        Assert.Equal("10", SGConfigManager.configChipRare.GetChipByID(200001).GetChipValueByLevel(1));
        Assert.Equal(12f.ToString("0.00"), SGConfigManager.configChipRare.GetChipByID(200001).GetChipValueByLevel(3));
        Assert.Equal(240f.ToString("0.00") + ";" + 12f.ToString("0.00"),
            SGConfigManager.configChipEpic.GetChipByID(300002).GetChipValueByLevel(2));
    }
}
