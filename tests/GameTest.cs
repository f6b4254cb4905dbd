using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets an empty world and a save folder of its own, forgets the statics the
/// game keeps between scenes, and plays the example's scenes through the host.</summary>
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
        UnityEngine.Random.InitState(7);
        ForgetPlayer();
        Set(Get<SaveSystem>(typeof(CustomAnalytics), "saveSystem"), "_dict", null);
        if (registered) return;
        Scenes.Register();
        registered = true;
    }

    public void Dispose()
    {
        if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
    }

    /// <summary>As at a new launch: LocalPlayerData is read from its file again.</summary>
    protected static void ForgetPlayer() =>
        typeof(LocalPlayerData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

    protected static T Get<T>(object target, string field)
    {
        var type = target as Type ?? target.GetType();
        for (; type != null; type = type.BaseType)
        {
            var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null) return (T)f.GetValue(target is Type ? null : target);
        }
        throw new MissingFieldException(field);
    }

    protected static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    protected static int Sent(string line) => Host.Log.Count(l => l.StartsWith(line));

    protected static ColorBumpManager Menu()
    {
        Host.LoadScene(1);
        Host.Frame();
        return ColorBumpManager.Instance;
    }

    /// <summary>Play pressed, through the countdown.</summary>
    protected static ColorBumpManager Match()
    {
        var manager = Menu();
        manager.StartMatch();
        Host.RunUntil(() => Get<bool>(manager, "gameRunning"), 3);
        return manager;
    }

    protected static List<ColorPlayer> Players(ColorBumpManager manager) => Get<List<ColorPlayer>>(manager, "players");

    /// <summary>The other balls stand still, so a test sees one ball's doings alone.</summary>
    protected static void Hold(IEnumerable<ColorPlayer> balls)
    {
        foreach (var ball in balls) ball.GetComponent<Rigidbody>().isKinematic = true;
    }

    /// <summary>Every item but a neutral one is moved off the platform; that one is returned.</summary>
    protected static ColorableItem ClearItems(ColorBumpManager manager)
    {
        var kept = manager.items.First(i => i.color == manager.NeutralColor);
        foreach (var item in manager.items.Where(i => i != kept)) Place(item, new Vector3(40, 0.5f, 40));
        return kept;
    }

    protected static void Place(Component c, Vector3 position) => c.transform.position = position;
}
