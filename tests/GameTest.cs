using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets an empty world and a save folder of its own, and forgets the statics the
/// game keeps between scenes.</summary>
public abstract class GameTest : IDisposable
{
    static bool registered;
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "ProgramTests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.Echo = false;
        Host.Clear();
        Host.Log.Clear();
        Host.SaveFolder = saveFolder;
        typeof(LocalPlayerData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        var analytics = typeof(CustomAnalytics).GetField("saveSystem", BindingFlags.NonPublic | BindingFlags.Static);
        typeof(SaveSystem).GetField("_dict", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(analytics.GetValue(null), null);
        if (registered) return;
        Scenes.Register();
        registered = true;
    }

    public void Dispose() => Directory.Delete(saveFolder, true);
}
