using System.Linq;
using UnityEngine;
using Xunit;
using T = ConfigTables;

public class ConfigTableTests
{
    [Fact]
    public void EveryTableLoadsAndAnswersEachKindOfLookup()
    {
        foreach (var table in T.All)
        {
            Assert.True(((dynamic)table.Value).isLoaded, table.Key);
            Assert.True(((dynamic)table.Value).Records.Count > 0, table.Key);
        }

        // int key, string key, several records per key, a single-row table, the first row.
        Assert.Equal("Tanker", T.Character.GetCharByID(CharacterID.BIGFOOT).charClass);
        Assert.Equal("scene_desert_online", T.Map.GetMapByID((int)MapName.Desert).sceneNameOnline);
        Assert.True(T.Gun.GetGunByName("HomingMissile").kineticDamage > 0);
        Assert.Equal("GB", T.Country.GetConfigByCodeCountry("GB").icon);
        Assert.Null(T.Country.GetConfigByCodeCountry("XX"));
        Assert.Equal(2, T.Skin.GetSkinsByGroup(CharacterID.BIGFOOT).Count);
        Assert.Empty(T.Skin.GetSkinsByGroup(99));
        Assert.Equal(10f, T.GameLogic.record.TimeRespawn);
        Assert.Equal(0.25f, T.Utility.record.medkitHpPercent);
        Assert.Equal(5f, T.CapturePoint.Records[0].timeRequireCapture);
        Assert.True(T.Effect.GetInfoEffectByID((int)Effects.ShieldSkill).isBuff);
        Assert.Equal(string.Empty, T.Effect.GetInfoEffectByID((int)Effects.ShieldSkill).iconWeaponItem);
        Assert.Equal(1, T.PurchaseDirectly.GetPurchaseDirectlyPrice(1).gemCost);
        Assert.True(T.Admin.isUserAdmin("admin"));
        Assert.False(T.Admin.isUserAdmin("player1"));

        // Text keeps "\n" as two characters; SGLocalizationManager turns it into a line break.
        Assert.Contains("\\n", T.String.GetStringItem("tutorial_Welcome").String);
        Assert.NotNull(T.StringVN.GetStringItem("unit_Skin"));

        // Every id the code names as a constant has its row.
        for (int car = CharacterID.BIGFOOT; car <= CharacterID.MOTOR; car++)
        {
            Assert.NotNull(T.Stats.GetStatsById(car));
            Assert.NotNull(T.MainGun.GetGunByCarID(car));
            Assert.NotNull(T.PurchaseCar.GetConfigPurchaseCarByID(car));
            Assert.NotEmpty(T.Skin.GetSkinsByGroup(T.Character.GetCharByID(car).groupSkinID));
        }
        foreach (var name in new[] { "Bigfoot", "Ferrari", "Hummer", "Van", "Tesla", "Assassin", "Police", "IceCream", "Ambulance", "Motor" })
            Assert.NotNull(T.SpecialSkill.GetSkillByName(name + "SpecialSkill"));
        foreach (SupportSkills skill in System.Enum.GetValues(typeof(SupportSkills)))
            Assert.Equal((int)skill, T.SupportSkill.GetAllSkills()[(int)skill].id);
        foreach (Effects effect in System.Enum.GetValues(typeof(Effects)))
            Assert.NotNull(T.Effect.GetInfoEffectByID((int)effect));
        foreach (var attribute in new[] { 101, 201, 202, 301, 303, 304, 305, 306, 307, 308, 309, 310, 311, 312, 313 })
            Assert.NotNull(T.ChipAttribute.GetChipByID(attribute));
    }

    [Fact]
    public void RowsPickedByRuleComeFromTheTable()
    {
        // Random tips draw ids 1..Count, so every draw finds a row.
        for (int i = 0; i < 50; i++)
        {
            Assert.NotNull(T.Tip.GetRandomTip());
            Assert.NotNull(T.SearchTip.GetRandomTip());
        }

        // Only popups not yet expired (UTC+7) are offered.
        Assert.Equal(new[] { 1 }, T.NewsPopup.listAvaiable.Select(r => r.id));

        // Cars: Records by level to unlock, recordsSortByID by id (the spawn prefab order).
        Assert.Equal(Enumerable.Range(0, 10), T.Character.recordsSortByID.Select(r => r.id));
        var levels = T.Character.GetAllChars().Select(r => r.levelUnlock).ToList();
        Assert.Equal(levels.OrderBy(l => l), levels);
    }

    [Fact]
    public void LevelLookupsCapAtTheLastRow()
    {
        Assert.Equal(2, T.Level.GetLevelInfo(2).lv);
        Assert.Equal(T.Level.Records.Count, T.Level.GetLevelInfo(120).lv);

        Assert.Equal(3, T.BreakChip.GetConfigByLevel(3).level);
        Assert.Equal(T.BreakChip.Records.Count, T.BreakChip.GetConfigByLevel(99).level);

        var upgrade = T.UpgradeChip.GetConfigByLevel(99);
        Assert.Equal(T.UpgradeChip.Records.Count, upgrade.level);
        Assert.Equal(upgrade.scrapEpic, upgrade.GetScrapByRarity(3));
        Assert.Equal(upgrade.coinRare, upgrade.GetCoinByRarity(2));
        Assert.Equal(upgrade.coinCommon, upgrade.GetCoinByRarity(1));
    }

    [Fact]
    public void StaminaRowsFollowLevelAndStamina()
    {
        // Refill: first row whose limitLevel is at least the level (limits 10, 20, 100).
        Assert.Equal(1, T.RefillStamina.GetConfigByLevel(1).id);
        Assert.Equal(2, T.RefillStamina.GetConfigByLevel(15).id);
        Assert.Null(T.RefillStamina.GetConfigByLevel(101));

        // Stat: first row whose limitStamina is at most the stamina (limits 80, 50, 0).
        Assert.Equal(100, T.StatStamina.GetConfigByStamina(100).statPercent);
        Assert.Equal(90, T.StatStamina.GetConfigByStamina(60).statPercent);
        Assert.Equal(70, T.StatStamina.GetConfigByStamina(0).statPercent);
        Assert.Null(T.StatStamina.GetConfigByStamina(-1));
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
        new GameObject("config").AddComponent<SGConfigManager>().LoadAllConfigLocal();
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
