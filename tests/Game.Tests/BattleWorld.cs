using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

// One program of a battle (the headless battle server, or one player's client) for the battle tests: a copy of the
// game, the stand-ins, the start and this test assembly in its own collectible AssemblyLoadContext, so that its statics
// (engine, singletons, NetworkServer, the stand-in game server) are its own, as a separate process's would be. The
// worlds reach each other over the UNet stand-in's loopback transport. A test drives a world only through BattleSide's
// static methods (or another side class's), run inside it, with plain values in and out.
sealed class BattleWorld : IDisposable
{
    static readonly string[] Own = { "Game", "Stubs", "Example", "Game.Tests" };
    readonly Context context = new Context();
    readonly Type side;

    public BattleWorld(Type side = null)
    {
        this.side = context.LoadFromAssemblyName(new AssemblyName("Game.Tests")).GetType((side ?? typeof(BattleSide)).FullName);
    }

    public object Call(string method, params object[] args)
    {
        try { return side.GetMethod(method).Invoke(null, args); }
        catch (TargetInvocationException e) { throw new Exception(method + ": " + e.InnerException.Message, e.InnerException); }
    }

    public T Call<T>(string method, params object[] args) => (T)Call(method, args);

    public void Dispose()
    {
        Call(nameof(BattleSide.Stop));
        context.Unload();
    }

    /// <summary>Runs the worlds' frames in turn, for the given seconds of their clocks.</summary>
    public static void Run(float seconds, params BattleWorld[] worlds)
    {
        for (int i = 0; i < Math.Ceiling(seconds * 30 - 1e-4); i++)
            foreach (var w in worlds) w.Call(nameof(BattleSide.Step));
    }

    sealed class Context : AssemblyLoadContext
    {
        public Context() : base("battle world", isCollectible: true) { }

        protected override Assembly Load(AssemblyName name) =>
            Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
    }
}
