using System.Linq;
using RALNEREX.SFS2X.Network;
using SmartFoxStandIn;
using UnityEngine;
using Xunit;

// The garage's box opening after the city tutorial: at step 1 the gift cube opens with the tutorial's rewards
// (ConfigRewardTutorial), saves step 2, and its close shows the garage tutorial.
[Collection("StandIn engine")]
public class OpenCubeTests
{
    [Fact]
    public void TheTutorialsGiftCubeOpensWithItsCardsAndSavesStep2()
    {
        string replies = Play.GuestReplies.Replace("\"STEP_TUTORIAL\": 4", "\"STEP_TUTORIAL\": 1")
            .Replace("\"$SG\": {", "\"$SG\": { \"SAVE_STEP_TUTORIAL\": { \"body\": [ 2 ] },");
        Play.Start(replies, "--assets", "--http", "http://127.0.0.1:" + AssetDownloadTests.FreePort());
        Play.Input("wait 3", "LoginUIController.OnClickedLoginGuest", "wait 6");
        Assert.Equal("You got 1 Gift Kubik. Open now!", Play.Shown("UIRoot/uiMessageBox/lbMessage"));

        Play.Input("UIMessageBox.OnClickedButton1", "wait 1", "OpenCubeEvents.OpenCube", "OpenCubeUI.OnCloseButtonClicked");
        const string cards = "OpenCubeUI/screen/content/card(Clone)";
        Assert.Equal(new[] { "500", "Armor Plate", "Blast Core" },
            new[] { 1, 2, 3 }.Select(i => Play.Shown(cards + "[" + i + "]/TextAmountValue")));
        var save = GameServer.Instance.Received.Single(r => r.RequestType == (int)SGSFRequestType.SAVE_STEP_TUTORIAL);
        Assert.Equal(2, save.Params.GetSFSArray("$D").GetInt(0));
        Assert.True(StandIn.AtPath("Menus/Tutorial").activeSelf);
    }
}
