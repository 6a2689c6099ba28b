using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// Garage jobs of a guest, run as the start runs them (its registry, the example's guest replies, the user's lines).
[Collection("StandIn engine")]
public class GarageTests : IDisposable
{
    public GarageTests()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        Play.Start(Play.GuestReplies, "--assets", "--http", "http://127.0.0.1:" + port);
        Play.Input("wait 3", "LoginUIController.OnClickedLoginGuest", "wait 5");
    }

    public void Dispose()
    {
        StandIn.Reset();
    }

    [Fact]
    public void DailyQuestsDialogShowsARowPerQuest()
    {
        Play.Input("GarageSceneController.OnButtonDailyQuestClicked", "wait 1");

        const string rows = "UIRoot/rectView/DailyQuestUI(Clone)/DailyQuestList/ContentObj/PrefabObj(Clone)";
        Assert.Equal("Play 3 matches", Play.Shown(rows + "/TextQuestDetails"));
        Assert.Equal("4/10", Play.Shown(rows + "[2]/TextQuestProgress"));
    }

    [Fact]
    public void ASecondSkillPageChosenBeforeAMatchIsThePlayersPage()
    {
        Play.Input("GarageSceneController.OnClickedButtonPlay", "wait 1", "PlayModeUI.OnClickedPracticeMode", "wait 1",
            "PrepareBattleUI.OnClickedChooseSkillPage", "on SkillPageListComp/2 SkillPageItemComp.OnSkillPageClicked");

        Assert.Equal(2, Singleton<SGPlayersManager>.Instance.PlayerMe.selectedTableSkill);
        Assert.Equal("2", Play.Shown("PrepareBattleUI/selectedSkillPage/TextSkillPageId"));
    }
}
