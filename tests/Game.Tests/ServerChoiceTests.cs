using System;
using System.IO;
using Xunit;

// The login's choice of server region: the stand-in server-list endpoint answers with the regions of a --servers file;
// the one the user picks is shown, and the login connects to its host and port.
[Collection("StandIn engine")]
public class ServerChoiceTests
{
    [Fact]
    public void TheChosenRegionIsShownAndTheLoginConnectsToItsHostAndPort()
    {
        int port = Play.FreePort();
        string file = Path.Combine(Path.GetTempPath(), "servers-" + Environment.ProcessId + ".json");
        File.WriteAllText(file, "[{ \"id\": 1, \"name\": \"Asia\", \"host\": \"127.0.0.1\", \"port\": 9933 },"
            + " { \"id\": 2, \"name\": \"Europe\", \"host\": \"127.0.0.1\", \"port\": " + port + " }]");
        Play.Start(null, "--assets", "--http", Play.Http(), "--servers", file);
        Play.Input("wait 3", "LoginUIController.OnClickedChooseServer", "wait 1",
            "on UIRoot/rectView/ListServerDialog(Clone)/content/serverPrefab(Clone)[2] ServerComp.OnClickedChooseServer",
            "ListServerDialog.OnClickedOk", "LoginUIController.OnClickedLoginGuest");

        Assert.Equal("Europe", Play.Shown("LoginUI/lbServerName"));
        Assert.Equal("127.0.0.1", OverloadSFS.Instance.SFS.Config.Host);
        Assert.Equal(port, OverloadSFS.Instance.SFS.Config.Port);
    }
}
