/*
 * NewGuest starts from the new-guest reply file and leaves the login at the nickname field. Each
 * test types into that field, presses register and checks the scene, the message box or the shown
 * nickname. The last test goes on to the profile and pays for two name changes, of which the
 * second is refused.
 */
using System;
using System.IO;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;
using SmartFoxStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// A new account chooses its nickname at login (LoginUIController), and the player changes it in the profile
// (PlayerProfileUI), run as the start runs example/replies-new-guest.json.
[Collection("StandIn engine")]
public class NicknameTests : IDisposable
{
    /// <summary>
    /// Field is the register panel's input, and Profile is the path prefix of the profile clone
    /// opened from the garage.
    /// </summary>
    const string Field = "LoginUI/registerPanel/inputNickname", Profile = "UIRoot/rectView/PlayerProfile(Clone)/";

    public void Dispose() { StandIn.Reset(); }

    // A guest whose login answers no nickname, at the nickname field (the asset host on a port the OS gives).
    static void NewGuest()
    {
        // The reply file is read from the test's output folder, next to the built assembly.
        Play.Start(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies-new-guest.json")), "--assets", "--http", Play.Http());
        Play.Input("wait 3", "LoginUIController.OnClickedLoginGuest", "wait 5");
    }

    [Fact]
    public void ANewGuestChoosesANicknameAndReachesTheGarage()
    {
        NewGuest();
        Play.Input("type " + Field + " \"Speedy\"", "LoginUIController.OnClickedRegister", "wait 5");
        Assert.Equal(SceneName.Garage, SceneManager.GetActiveScene().name);
        Assert.Equal("Speedy", Play.Shown("GarageUI/lbPlayerName"));
    }

    [Fact]
    public void AnEmptyNicknameOrOneHoldingABadWordIsRefused()
    {
        NewGuest();
        Play.Input("LoginUIController.OnClickedRegister");
        Assert.Equal("Please enter a nickname!", Play.Shown("UIRoot/uiMessageBox/lbMessage"));
        // The box is closed before typing, so the message read next belongs to the second refusal.
        Play.Input("UIMessageBox.OnClickedButton1", "type " + Field + " \"SysTem_Racer\"", "LoginUIController.OnClickedRegister", "wait 2");
        Assert.Equal("This nickname is not allowed!", Play.Shown("UIRoot/uiMessageBox/lbMessage"));
        // A refused name keeps the player in the login scene.
        Assert.Equal(SceneName.Login, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void APlayerChangesTheNicknameForGems()
    {
        NewGuest();
        Play.Input("type " + Field + " \"Speedy\"", "LoginUIController.OnClickedRegister", "wait 5",
            "UserInfoController.OnClickedPlayerProfileBtn", "wait 1", "type " + Profile + "inputNickname \"Turbo\"", "PlayerProfileUI.OnClickedChangeName", "wait 1");
        Assert.Equal("Turbo", Play.Shown("GarageUI/lbPlayerName"));
        Assert.Equal("Turbo", Play.Shown(Profile + "Text_Username"));
        // The first change leaves 30 gems, and that is not enough for the second change.
        Assert.Equal("30", Play.Shown("PlayerPropComp/lbGem"));

        Play.Input("type " + Profile + "inputNickname \"Nitro\"", "PlayerProfileUI.OnClickedChangeName", "wait 1");
        Assert.Equal("Not Enough Gem", Play.Shown("UIRoot/uiMessageBox/lbMessage"));
        // The refused change leaves the garage name as Turbo.
        Assert.Equal("Turbo", Play.Shown("GarageUI/lbPlayerName"));
    }
}
