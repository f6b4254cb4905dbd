// The start: plays one session as a user would, with this program in Unity's place. It loads the
// boot scene, sets the name given as the first argument, presses Play, steers and boosts, plays
// until the end screen, presses Continue and stops at the next menu. It prints the log, each text
// the game shows and, every few seconds of game time, each ball's score.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
    const float Cap = 180;
    static readonly Dictionary<TMPro.TMP_Text, string> shown = new Dictionary<TMPro.TMP_Text, string>();

    public static int Main(string[] args)
    {
        Scenes.Register();
        Host.LoadScene(0);
        Host.RunUntil(() => Menu() != null, 5);
        Host.Frame();
        var manager = ColorBumpManager.Instance;

        var customization = Host.Find<Customization>();
        if (args.Length > 0)
        {
            customization.ClearField();
            customization.SetName(args[0]);
        }
        Console.WriteLine($"name: {LocalPlayerData.Instance.name}");
        Host.Run(1);

        manager.StartMatch();
        Watch(1.55f);
        var nextScores = Time.time;
        Scores(manager, ref nextScores);

        Console.WriteLine("drag and hold to boost");
        var down = new Vector2(540, 700);
        Host.Pointer(down);
        for (var f = 0; f < 90; f++)
        {
            Host.Pointer(down + new Vector2(f, 2 * f));
            Host.Frame();
            Texts();
        }
        Host.Pointer(null);
        Watch(0.5f);

        var endScreen = Host.Find<EndScreen>();
        Host.Pointer(down);
        var ended = Host.RunUntil(() =>
        {
            Steer(down);
            Texts();
            Scores(manager, ref nextScores);
            return endScreen.gameObject.activeSelf;
        }, Cap);
        Host.Pointer(null);
        if (!ended) Console.WriteLine($"no end screen after {Cap} s; stopping the match here");
        Watch(2);

        Console.WriteLine("press Continue");
        endScreen.Continue();
        Host.RunUntil(() => Menu() != null && Menu() != manager, 5);
        Host.Frame();
        Console.WriteLine(Menu() != null && Menu() != manager ? "menu again" : "no menu");
        return 0;
    }

    static void Scores(ColorBumpManager manager, ref float next)
    {
        if (Time.time < next) return;
        next = Time.time + 2;
        Console.WriteLine("scores: " + string.Join(", ", manager.GetComponentsInChildren<ColorPlayer>()
            .Select(p => $"{p.name} {p.color.Score}{(p.Dead ? " (out)" : "")}")));
    }

    static ColorBumpManager Menu() => ColorBumpManager.Instance ? ColorBumpManager.Instance : null;

    /// <summary>A player keeps the ball on the platform: the pointer drags toward the middle.</summary>
    static void Steer(Vector2 down)
    {
        var player = LocalPlayerData.Instance.player;
        if (!player || player.player.Dead) return;
        var toMiddle = -player.transform.position.XZtoXY();
        var heading = player.transform.forward.XZtoXY();
        Host.Pointer(down + (toMiddle.magnitude > 2 ? toMiddle.normalized : heading.Rotate(20)) * 150);
    }

    static void Watch(float seconds) => Host.RunUntil(() =>
    {
        Texts();
        return false;
    }, seconds);

    static void Texts()
    {
        foreach (var text in new[] { Scenes.ReadyText, Scenes.GameText }.Concat(Scenes.EndTexts))
        {
            if (!text || !text.gameObject.activeInHierarchy || (shown.TryGetValue(text, out var last) && last == text.text)) continue;
            shown[text] = text.text;
            Console.WriteLine($"shows: {text.text.Replace("\n", " / ")}");
        }
    }
}
