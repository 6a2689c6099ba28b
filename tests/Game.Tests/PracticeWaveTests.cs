using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Offline practice: SpawnManager puts the player's car and each wave of bots (ConfigWave) on the map, a wave ends
// when its bots are dead and PracticeUI announces the next, and the player's death shows the kills and the best; the
// best is kept by a worse game and shown before the next practice.
[Collection("StandIn engine")]
public class PracticeWaveTests : IDisposable
{
    static readonly Type[] Car = { typeof(CarProperties), typeof(CarEventHandler), typeof(RCCCarControllerV2), typeof(Rigidbody), typeof(AudioSource) };

    public PracticeWaveTests()
    {
        StandIn.Reset();
        new GameObject("config").AddComponent<SGConfigManager>().LoadAllConfigLocal();
        StandIn.Assets["Prefabs/Offline/Player/Hummer_Offline"] = Car.Concat(new[] { typeof(PlayerController), typeof(CarUserControl) }).ToArray();
        StandIn.Assets["Prefabs/Offline/AI/Hummer_AI"] = Car.Concat(new[] { typeof(AIController), typeof(CarAI) }).ToArray();
        StandIn.Assets["Prefabs/Offline/Player/Hummer_Offline#Gunner/HummerSpecialSkill"] = new[] { typeof(HummerSpecialSkill) };
        StandIn.Assets["Prefabs/Offline/AI/Hummer_AI#Gunner/HummerSpecialSkill"] = new[] { typeof(HummerSpecialSkill) };
        StandIn.Assets["Prefabs/Items/MedkitItem"] = new[] { typeof(BaseItem), typeof(SpriteRenderer) };
    }

    public void Dispose() { StandIn.Reset(); }

    static GameObject Points(string name, int count, float step)
    {
        var root = StandIn.Root(name);
        for (int i = 0; i < count; i++)
        {
            var point = new GameObject(name + i);
            point.transform.SetParent(root.transform);
            point.transform.position = new Vector3(step * i, 0, 40);
        }
        return root;
    }

    [Fact]
    public void KillingAWaveBringsTheNextAndThePlayersDeathShowsTheKills()
    {
        StandIn.Root("Music", typeof(CustomMusicController));
        StandIn.Root("PlayerInfo", typeof(PlayerInfoUI));
        StandIn.Root("EmoticonUI", typeof(EmoticonUI));
        StandIn.Root("CamTarget", typeof(Camera)).tag = "CamTarget";
        Points("WayPoint", 4, 30).tag = "WayPoint";
        var spawnPoints = Points("EnemySpawnPos", 3, 10);
        var itemPoints = StandIn.Root("ItemSpawnPos");
        var itemPoint = new GameObject("Medkit", typeof(BaseItem));
        itemPoint.transform.SetParent(itemPoints.transform);
        var medkit = itemPoint.GetComponent<BaseItem>();
        medkit.isRandom = false;
        medkit.itemNamePrefab = "MedkitItem";
        var practiceUI = StandIn.Root("PracticeUI", typeof(PracticeUI)).GetComponent<PracticeUI>();
        var spawner = StandIn.Root("SpawnManager", typeof(SpawnManager)).GetComponent<SpawnManager>();
        spawner.enemySpawnPosContainer = spawnPoints;
        spawner.itemSpawnPosContainer = itemPoints;
        StandIn.RunFrames(3);
        Assert.Single(spawner.listItemTrans);

        // The "Spawn Player" button with the Hummer (id 2), then the first wave: one bot of half HP.
        PlayerController player = spawner.SpawnPlayer(2);
        spawner.StartCoroutine(spawner.SpawnEnemy());
        StandIn.RunFrames(2);
        Assert.True(player.CompareTag("Player"));
        Assert.Equal("WAVE 1", practiceUI.lbCurrentWave.text);
        Assert.Empty(spawner.listEnemyInScene);
        StandIn.RunSeconds(5.1f);
        AIController bot = Assert.Single(spawner.listEnemyInScene);
        Assert.Equal(2, bot.carID);
        Assert.Equal(0.5f, bot.hpPercent);
        Assert.Equal(spawnPoints.transform.GetChild(0).position, bot.transform.position);
        Assert.InRange(bot.GetComponent<CarAI>().currentWaypoint, 0, 3);
        Assert.True(bot.GetCurrentHP > 0);

        // Its death (what the hits would do) counts a kill for the player; the wreck goes after 3 s and wave 2 is
        // announced, two bots 5 s later.
        bot.CurrentHP = 0;
        StandIn.RunFrames(2);
        Assert.Equal(1, player.CountKilled);
        StandIn.RunSeconds(3.1f);
        Assert.True(bot == null);
        Assert.Equal("WAVE 2", practiceUI.lbCurrentWave.text);
        StandIn.RunSeconds(5.1f);
        Assert.Equal(2, spawner.listEnemyInScene.Count);
        Assert.Equal(spawnPoints.transform.GetChild(1).position, spawner.listEnemyInScene[1].transform.position);

        // The player's death shows the result 4 s later, with the kills, saved as the best.
        player.CurrentHP = 0;
        StandIn.RunSeconds(3.5f);
        Assert.NotEqual("1", practiceUI.resultMatchUI.lbNumKill.text);
        StandIn.RunSeconds(1);
        Assert.Equal("1", practiceUI.resultMatchUI.lbNumKill.text);
        Assert.Equal("1", practiceUI.resultMatchUI.lbNumBest.text);
        Assert.Equal(1, SGLocalDataManager.LoadData<int>(LocalDataType.BestKill));
    }

    [Fact]
    public void APracticeResultKeepsTheBestKillsForTheNextGames()
    {
        Play.Start(null, "--http", Play.Http());
        Play.Input("wait 2", "UIMessageBox.OnClickedButton2", "wait 3", "GarageSceneController.OnClickedButtonPlay", "wait 1",
            "PrepareBattleUI.OnClickedPlayPractice", "wait 10", "AIController.set_CurrentHP 0", "wait 10", "PlayerController.set_CurrentHP 0", "wait 6",
            "ResultMatchUI.OnClickedNextGame", "wait 10", "PlayerController.set_CurrentHP 0", "wait 6");
        Assert.Equal("0", Play.Shown("ResultMatchUI/lbNumKill"));
        Assert.Equal("1", Play.Shown("ResultMatchUI/lbNumBest"));
        Play.Input("ResultMatchUI.OnClickedGarage", "wait 5", "GarageSceneController.OnClickedButtonPlay", "wait 1");
        Assert.Equal("1", Play.Shown("PrepareBattleUI/lbNumBest"));
    }
}
