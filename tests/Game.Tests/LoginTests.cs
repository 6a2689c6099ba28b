using System;
using RALNEREX.SFS2X.Network;
using SmartFoxStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The login scene's jobs (LoginUIController, OverloadSFS, the stand-in game server): a guest's login and a username's,
// each on to the garage under the account's uid, the player online in the buddy list, and the offline garage and its
// button back to the login.
[Collection("StandIn engine")]
public class LoginTests : IDisposable
{
    const string AccountUid = "00000000-0000-4000-8000-000000000001";
    static PlayerMeModel Me => Singleton<SGPlayersManager>.Instance.PlayerMe;

    public void Dispose() { StandIn.Reset(); }

    [Fact]
    public void AGuestLogsInAndTheGarageLoadsWithThePlayer()
    {
        Play.Garage();

        Assert.Equal("Guest_1", Me.Nickname);
        Assert.Equal(1500, Me.Property.Coin);
        Assert.Equal(40, Me.Property.Gem);
        Assert.Equal(3, Me.Property.Level);
        // The new device's uid was not the account's: the account's uid is kept and the login ran again under it.
        Assert.Equal(AccountUid, PlayerPrefs.GetString("uid"));
        Assert.Equal(AccountUid, Me.UserId);
        Assert.Equal(new[] { AccountUid }, GameServer.Instance.UserNames);
        Assert.Equal(2, Play.Sent(SGSFRequestType.LOGIN_VIA_GUESS).Length);

        Assert.Equal(SceneName.Garage, SceneManager.GetActiveScene().name);
        Assert.Equal("Guest_1", Play.Shown("GarageUI/lbPlayerName"));
        Assert.Contains(AccountUid, GameServer.Instance.UsersInRoom(GameServer.LOBBY_NAME));
    }

    [Fact]
    public void ALoggedInPlayerIsOnlineInTheBuddyList()
    {
        Play.Garage();
        Assert.True(OverloadSFS.Instance.SFS.BuddyManager.MyOnlineState);
    }

    [Fact]
    public void AUsernameLogsInAsItsAccountsGuest()
    {
        Play.Guest($$"""{ "LOGIN_VIA_USERNAME": { "body": ["{{AccountUid}}"] } }""");
        Play.Input("type LoginUI/inputUsername \"driver\"", "LoginUIController.OnClickedLoginUsername", "wait 5");

        Assert.Equal("driver", Assert.Single(Play.Sent(SGSFRequestType.LOGIN_VIA_USERNAME)).GetUtfString(0));
        Assert.Single(Play.Sent(SGSFRequestType.LOGIN_VIA_GUESS));
        Assert.Equal(AccountUid, PlayerPrefs.GetString("uid"));
        Assert.Equal(new[] { AccountUid }, GameServer.Instance.UserNames);
        Assert.Equal("Guest_1", Play.Shown("GarageUI/lbPlayerName"));
    }

    [Fact]
    public void TheOfflineGarageOffersPracticeOnlyAndLeadsBackToTheLogin()
    {
        Play.Start(null, "--http", Play.Http());
        Play.Input("wait 2", "UIMessageBox.OnClickedButton2", "wait 3");
        Assert.Equal(SceneName.Garage, SceneManager.GetActiveScene().name);
        Assert.Null(Me);
        Assert.True(StandIn.AtPath("GarageUI/lbOffline").activeSelf);
        Assert.False(StandIn.AtPath("Menus").activeSelf);

        Play.Input("tap GarageUI/btnExitOffline", "wait 3");
        Assert.Equal(SceneName.Login, SceneManager.GetActiveScene().name);
        Assert.Equal("OFFLINE", Play.Shown("UIRoot/uiMessageBox/lbButton2"));
    }
}
