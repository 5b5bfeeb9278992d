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
        typeof(Global).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Engine.Reset(Dir);
    }

    /// <summary>The app start as the example runs it.</summary>
    protected void Launch() => Host.Start(Dir);

    protected static string Exec(string command) => Host.Exec(command);

    public void Dispose() => Directory.Delete(Dir, true);
}
