using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test: a fresh persistentDataPath folder, a fresh Global and a fresh engine.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Dir = Path.Combine(Path.GetTempPath(), "bike-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(Dir);
        FreshGlobal();
        Engine.Reset(Dir);
    }

    /// <summary>Global as a new app process has it, before its first In().</summary>
    protected static void FreshGlobal() => typeof(Global).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

    /// <summary>What the action prints: Debug.Log and the phone's calls ("phone: name(args)").</summary>
    protected static string Phone(Action action)
    {
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try { action(); } finally { Console.SetOut(console); }
        return log.ToString();
    }

    /// <summary>The app start as the example runs it.</summary>
    protected void Launch() => Host.Start(Dir);

    protected static string Exec(string command) => Host.Exec(command);

    protected static void TimeOut() { Player.Instance.timeOver(); Engine.Frame(); }

    /// <summary>Time runs out and the revive offer is closed: game over.</summary>
    protected static void End() { TimeOut(); Exec("call RebornLayer.close"); }

    public void Dispose() => Directory.Delete(Dir, true);
}
