using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SmartFoxStandIn;
using UnityEngine;

// The game as the start runs it (example/Program.cs): the scenes and prefabs of its Registry, the stand-in game server
// answering from a reply file, the user's input lines. A test drives a job through it and reads the result from the
// shown texts or the player's model.
static class Play
{
    /// <summary>Starts the client in scene_login as the start does, with a reply file holding this JSON (if any).</summary>
    public static void Start(string replies = null, params string[] args)
    {
        StandIn.Reset();
        GameServer.Reset();
        Singleton<SGPlayersManager>.Instance.ClearPlayerMe();
        // As in a new process: GlobalData keeps the names of the persistent objects it has seen.
        ((System.Collections.IDictionary)typeof(GlobalData).GetField("cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        if (replies != null)
        {
            string file = Path.Combine(Path.GetTempPath(), "replies-" + Environment.ProcessId + ".json");
            File.WriteAllText(file, replies);
            args = new[] { "--replies", file }.Concat(args).ToArray();
        }
        if (Program.Start(args) != 0) throw new InvalidOperationException("the start refused: " + string.Join(" ", args));
    }

    /// <summary>The user's lines, as typed into the start.</summary>
    public static void Input(params string[] lines)
    {
        foreach (string line in lines) Program.Input(line);
    }

    /// <summary>The text shown at a path as the output prints it, or null.</summary>
    public static string Shown(string path)
    {
        var c = StandIn.AtPath(path)?.GetComponents<Component>()
            .FirstOrDefault(x => x is UnityEngine.UI.Text || x is TMPro.TMP_Text || x is UnityEngine.UI.InputField);
        return c is UnityEngine.UI.Text t ? t.text : c is TMPro.TMP_Text m ? m.text : (c as UnityEngine.UI.InputField)?.text;
    }

    /// <summary>The guest reply file of the start's example (example/replies-guest.json).</summary>
    public static string GuestReplies => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies-guest.json"));
}
