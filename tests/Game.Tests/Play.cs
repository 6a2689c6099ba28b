using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;
using SmartFoxStandIn;
using UnityEngine;

// The game as the start runs it (example/Program.cs): the scenes and prefabs of its Registry, the stand-in game server
// answering from a reply file, the user's input lines. A test drives a job through it and reads the result from the
// shown texts or the player's model.
static class Play
{
    /// <summary>Starts the client in scene_login as the start does, with a reply file holding this JSON (if any); with
    /// --sfs-port, as a second program that reaches the test's game server there (in a BattleWorld).</summary>
    public static void Start(string replies = null, params string[] args)
    {
        StandIn.Reset();
        if (!args.Contains("--sfs-port")) GameServer.Reset();
        Singleton<SGPlayersManager>.Instance.ClearPlayerMe();
        // What a new program starts without: the kept objects' names, the sprites and bundles loaded, the tutorial ended.
        foreach (var cache in new[] { (typeof(GlobalData), "cache"), (typeof(SpriteRepository), "dict") })
            ((IDictionary)cache.Item1.GetField(cache.Item2, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        SGConfigManager.configLoaded = SpriteRepository.skinBundleLoaded = false;
        typeof(GarageSceneController).GetField("firstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true); // the news not shown yet
        Tutorial_Routine_Garage.PlayTutorial = true;
        // A new app has neither the store listener nor an open store yet.
        Purchaser.instance = null;
        Purchaser.m_StoreController = null;
        Purchaser.m_StoreExtensionProvider = null;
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

    /// <summary>Starts the game as the example's guest (its asset host on a port the OS gives), at the login's choices.
    /// "replies" adds to or replaces the guest's "$SG" replies (by request type name), and "user" is merged into its login's
    /// user data: objects member by member, arrays item by item (a null item keeps the guest's); args: more start options.</summary>
    public static void Guest(string replies = null, string user = null, params string[] args)
    {
        JsonNode guest = JsonNode.Parse(GuestReplies, null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
        if (user != null) Merge(guest["$SG"]["LOGIN_VIA_GUESS"]["body"][1], JsonNode.Parse(user));
        if (replies != null) foreach (var reply in JsonNode.Parse(replies).AsObject().ToList()) guest["$SG"][reply.Key] = reply.Value.DeepClone();
        Start(guest.ToJsonString(), new[] { "--assets", "--http", Http() }.Concat(args).ToArray());
        Input("wait 3");
    }

    /// <summary>The guest (see Guest) logged in to the garage.</summary>
    public static void Garage(string replies = null, string user = null, params string[] args)
    {
        Guest(replies, user, args);
        Input("LoginUIController.OnClickedLoginGuest", "wait 5");
    }

    /// <summary>An address for the start's --http: this machine, at a port the OS gives.</summary>
    public static string Http() => "http://127.0.0.1:" + FreePort();

    /// <summary>A port of this machine that the OS gives.</summary>
    public static int FreePort()
    {
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        int free = ((IPEndPoint)port.LocalEndpoint).Port;
        port.Stop();
        return free;
    }

    /// <summary>The bodies of the requests of this type that the game server received, in order.</summary>
    public static ISFSArray[] Sent(SGSFRequestType type) =>
        GameServer.Instance.Received.Where(r => r.RequestType == (int)type).Select(r => r.Body).ToArray();

    // "from" merged into "into": objects member by member, arrays item by item (a null item keeps into's), else "from".
    static JsonNode Merge(JsonNode into, JsonNode from)
    {
        if (from is JsonObject o && into is JsonObject)
        {
            foreach (var m in o.ToList()) into[m.Key] = Merge(into[m.Key]?.DeepClone(), m.Value);
        }
        else if (from is JsonArray a && into is JsonArray b)
        {
            for (int i = 0; i < a.Count; i++)
                if (i >= b.Count) b.Add(a[i]?.DeepClone()); else if (a[i] != null) b[i] = Merge(b[i]?.DeepClone(), a[i]);
        }
        else return from?.DeepClone();
        return into;
    }
}
