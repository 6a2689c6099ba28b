using System;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;
using SmartFoxStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The login scene's job: a guest login through LoginUIController, OverloadSFS and the stand-in game server,
// on to the garage through the loading scene.
[Collection("StandIn engine")]
public class LoginTests : IDisposable
{
    const string AccountUid = "00000000-0000-4000-8000-000000000001";

    public LoginTests()
    {
        StandIn.Reset();
        GameServer.Reset();
        Singleton<SGPlayersManager>.Instance.ClearPlayerMe();
        // The roots of each scene this job passes through; the managers persist as the scene's would.
        StandIn.SceneBuilder = scene =>
        {
            if (scene == SceneName.Login)
            {
                var managers = StandIn.Root("Managers", typeof(OverloadSFS), typeof(SGConfigManager), typeof(GlobalTimer));
                managers.GetComponent<OverloadSFS>().host = "localhost";
                managers.GetComponent<OverloadSFS>().port = GameServer.Instance.Port;
                UnityEngine.Object.DontDestroyOnLoad(managers);
                StandIn.Root("UIRoot", typeof(UIManager));
                // Nothing answers there, so the download fails.
                StandIn.Root("AssetBundleManager", typeof(OverloadAssetBundle)).GetComponent<OverloadAssetBundle>().hostAsset = "http://127.0.0.1:9";
                StandIn.Root("LoginUI", typeof(LoginUIController), typeof(ProcessDownloadAsset));
            }
            else if (scene == SceneName.Loading) StandIn.Root("LoadingUI", typeof(LoadingSceneController));
            else if (scene == SceneName.Garage) StandIn.Root("GarageUI", typeof(GarageSceneController), typeof(InvitationController));
        };
    }

    public void Dispose()
    {
        StandIn.Reset();
    }

    static SFSObject UserData(string uid)
    {
        var property = new SFSObject();
        property.PutUtfString("UID", uid);
        foreach (string key in new[] { "COIN", "GEM", "EXP", "LEVEL", "SCRAP", "CRAFTSKIN", "BOOST_EXP_MATCH", "BOOST_COIN_MATCH",
            "LOOT_LEVEL_UP", "LOOT_COMMON", "LOOT_RARE", "REMAIN_STACK_EPIC", "LIMIT_MATCHES", "LIMIT_VIDEO" })
            property.PutInt(key, 0);
        foreach (string key in new[] { "EXPIRED_BOOST_EXP", "EXPIRED_BOOST_COIN", "RESET_TIME_FREE_LOOT_BOX", "MEMBERSHIP_EXPIRED", "CAR_RENTAL_TIME" })
            property.PutLong(key, 0);
        property.PutInt("COIN", 1500);
        property.PutInt("GEM", 40);
        property.PutInt("LEVEL", 3);
        property.PutInt("STEP_TUTORIAL", 4);
        property.PutBool("IS_LIKED_FB", false);
        var properties = new SFSArray();
        properties.AddSFSObject(property);

        var data = new SFSObject();
        data.PutInt("UnetID", 7);
        data.PutSFSArray("tb_property", properties);
        return data;
    }

    [Fact]
    public void AGuestLogsInAndTheGarageLoadsWithThePlayer()
    {
        var body = new SFSArray();
        body.AddUtfString("Guest_1");
        body.AddSFSObject(UserData(AccountUid));
        GameServer.Instance.SetReply((int)SGSFRequestType.LOGIN_VIA_GUESS, body);

        StandIn.LoadFirstScene(SceneName.Login);
        StandIn.RunSeconds(1);
        // The tables the Offline choice would load; no asset host holds the downloaded ones here.
        SGConfigManager.Instance.LoadAllConfigLocal();
        UnityEngine.Object.FindObjectOfType<LoginUIController>().OnClickedLoginGuest();
        StandIn.RunSeconds(3);

        PlayerMeModel me = Singleton<SGPlayersManager>.Instance.PlayerMe;
        Assert.NotNull(me);
        Assert.Equal("Guest_1", me.Nickname);
        Assert.Equal(1500, me.Property.Coin);
        Assert.Equal(40, me.Property.Gem);
        Assert.Equal(3, me.Property.Level);
        // The new device's uid was not the account's: the account's uid is kept and the login ran again under it.
        Assert.Equal(AccountUid, PlayerPrefs.GetString("uid"));
        Assert.Equal(AccountUid, me.UserId);
        Assert.Equal(new[] { AccountUid }, GameServer.Instance.UserNames);

        Assert.Equal(SceneName.Garage, SceneManager.GetActiveScene().name);
        Assert.Equal("Guest_1", GarageSceneController.Instance.lbPlayerName.text);
        Assert.Contains(AccountUid, GameServer.Instance.UsersInRoom(GameServer.LOBBY_NAME));
    }
}
