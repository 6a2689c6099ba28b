using System.Linq;
using RALNEREX.SFS2X.Network;
using SmartFoxStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// A new player's city tutorial (Tutorial_Routine_City) to its end, which saves step 1; and the garage's box opening
// after it: at step 1 the gift cube opens with the tutorial's rewards (ConfigRewardTutorial), saves step 2, and its
// close shows the garage tutorial.
[Collection("StandIn engine")]
public class OpenCubeTests
{
    [Fact]
    public void TheCityTutorialsStepsLeadToTheGarageAtStep1()
    {
        Play.Garage("""{ "SAVE_STEP_TUTORIAL": { "body": [1] } }""", """{ "tb_property": [{ "STEP_TUTORIAL": 0 }] }""");
        Assert.Equal(SceneName.Tutorial_City, SceneManager.GetActiveScene().name);
        // The guide's tap, the three checkpoints entered by the player's car, the first bot's death, a repair, the second bot's death.
        const string Enter = "CheckPointTrigger.OnTriggerEnter \"Bigfoot_Offline(Clone)/Gunner\"";
        Play.Input("wait 3", "NPCChatBox.OnChatBoxClicked", "wait 12", Enter, "wait 12", Enter, "wait 8", Enter, "wait 8",
            "on Enemy1 AIController.set_CurrentHP 0", "wait 10", "PlayerController.set_CurrentHP 100", "wait 6");
        Assert.Equal("Destroy that enemy!", Play.Shown("TutorialCity/TextTraining"));
        Assert.Empty(Play.Sent(SGSFRequestType.SAVE_STEP_TUTORIAL));
        Play.Input("on Enemy2 AIController.set_CurrentHP 0", "wait 6");

        Assert.Equal(1, Assert.Single(Play.Sent(SGSFRequestType.SAVE_STEP_TUTORIAL)).GetInt(0));
        Assert.Equal(1, Singleton<SGPlayersManager>.Instance.PlayerMe.Property.StepTutorial);
        Assert.Equal(SceneName.Garage, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheTutorialsGiftCubeOpensWithItsCardsAndSavesStep2()
    {
        string replies = Play.GuestReplies.Replace("\"STEP_TUTORIAL\": 4", "\"STEP_TUTORIAL\": 1")
            .Replace("\"$SG\": {", "\"$SG\": { \"SAVE_STEP_TUTORIAL\": { \"body\": [ 2 ] },");
        Play.Start(replies, "--assets", "--http", Play.Http());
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
