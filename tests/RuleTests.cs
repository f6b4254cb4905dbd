/*
 * Tests for the rules and error paths of save storage, analytics step events, the coroutine
 * builder, the Match and In helpers, name generation, fake match ranking, name customization, the
 * end screen's ad request, the ball manager's ranking and score bars, and the opponent logic. They
 * run on a GameTest base whose Host advances frames and time, collects log lines counted by Sent,
 * and finds objects in the scene. Several tests read or set private fields through Get, and they
 * check behaviour rather than reaching for internals where they can.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Builds the path where a SaveSystem of that name is expected to keep its file, so tests can
    /// plant or inspect raw file contents.
    /// </summary>
    string SaveFile(string name) => Path.Combine(Application.persistentDataPath, name);

    [Fact]
    public void SaveSystem_reads_a_missing_empty_or_broken_file_as_empty()
    {
        // An empty file and a truncated JSON object are planted, while "missing" is never written,
        // which covers all three unreadable starts.
        File.WriteAllText(SaveFile("empty"), "");
        File.WriteAllText(SaveFile("broken"), "{\"a\": ");

        Assert.False(new SaveSystem("missing").HasKey("a"));
        // The empty file yields the supplied default of 3, and the broken file yields
        // default(int), which is 0.
        Assert.Equal(3, new SaveSystem("empty").GetValue("a", 3));
        Assert.Equal(0, new SaveSystem("broken").GetValue<int>("a"));
    }

    [Fact]
    public void SaveSystem_refuses_a_null_or_empty_key()
    {
        var save = new SaveSystem("keys");

        Assert.Throws<ArgumentException>(() => save.GetValue<int>(""));
        Assert.Throws<ArgumentException>(() => save.GetValue(null, 1));
        Assert.Throws<ArgumentException>(() => save.SetValue("", 1));
        Assert.Throws<ArgumentException>(() => save.RemoveKey(null));
        // One empty key among valid ones is enough for the whole call to throw.
        Assert.Throws<ArgumentException>(() => save.RemoveKeys("a", ""));
    }

    [Fact]
    public void SaveSystem_gives_the_default_only_for_a_missing_or_unreadable_value()
    {
        var save = new SaveSystem("values");
        // A stored null counts as a value, so reading it gives null rather than the default.
        save.SetValue("nothing", (string)null);
        save.SetValue("word", "text");
        save.SetValue("list", new[] { 1, 2 });

        Assert.Null(save.GetValue("nothing", "default"));
        Assert.Equal("default", save.GetValue("missing", "default"));
        // A string that cannot be read as an int falls back to the default of 5.
        Assert.Equal(5, save.GetValue("word", 5));
        Assert.True(save.ValueContains("list", 2));
        Assert.False(save.ValueContains("missing", 2));
    }

    [Fact]
    public void SaveSystem_RemoveKeys_saves_only_when_a_key_went()
    {
        var save = new SaveSystem("remove");
        save.SetValue("a", 1);
        save.SetValue("b", 2);
        // The file is overwritten behind the save's back, so any later save would replace this
        // "{}" and show up in the check below.
        File.WriteAllText(SaveFile("remove"), "{}");

        // Removing only an absent key must leave the file untouched.
        save.RemoveKeys("zzz");
        Assert.Equal("{}", File.ReadAllText(SaveFile("remove")));
        // Removing "a" saves the in-memory state, which still holds "b", so fresh readers see "b"
        // but not "a".
        save.RemoveKeys("a", "zzz");
        Assert.False(new SaveSystem("remove").HasKey("a"));
        Assert.True(new SaveSystem("remove").HasKey("b"));
    }

    [Fact]
    public void CustomAnalytics_sends_an_unknown_step_every_time_with_its_time_and_nothing_once_the_flow_is_finished()
    {
        // An unknown step is sent on every call, and its parameters gain a Time entry after the
        // caller's own.
        CustomAnalytics.sendCustomFTUEEvent("Shop Opened", new Dictionary<string, object> { ["item"] = "hat" });
        CustomAnalytics.sendCustomFTUEEvent("Shop Opened");
        Assert.Equal(2, Sent("event: Shop Opened"));
        Assert.Contains("event: Shop Opened {item: hat, Time: ", Host.Log.First(l => l.StartsWith("event: Shop")));

        // Marks the flow as finished through the private saveSystem field; after that, neither an
        // unknown step nor FTUE_MENU_SHOWN is sent, so the total stays at 2.
        Get<SaveSystem>(typeof(CustomAnalytics), "saveSystem").SetValue(CustomAnalytics.saveKey, new FTUEData { flowFinished = true });
        CustomAnalytics.sendCustomFTUEEvent("Shop Opened");
        CustomAnalytics.sendCustomFTUEEvent(CustomAnalytics.FTUE_MENU_SHOWN);
        Assert.Equal(2, Sent("event: "));
    }

    /// <summary>
    /// Each call makes a new GameObject carrying the component that hosts the coroutines.
    /// </summary>
    static AdvancedMB Runner() => new GameObject("Runner").AddComponent<AdvancedMB>();

    [Fact]
    public void Coroutines_cancel_beats_complete_on_the_same_tick()
    {
        var log = new List<string>();
        // Both conditions are true on the first tick, and only the cancel handler may run.
        Runner().BuildFrameCR().AddCompleteConditions(f => true).AddCancelConditions(f => true)
            .AddOnCancel(f => log.Add("cancel")).AddOnComplete(f => log.Add("complete")).Run();
        Host.Run(0.1f);

        Assert.Equal(new[] { "cancel" }, log);
    }

    [Fact]
    public void Coroutines_frame_steps_report_progress_before_counting_and_zero_frames_end_on_the_first_tick()
    {
        var progress = new List<float>();
        var zeroTicks = new List<float>();
        var runner = Runner();
        // With 4 frames, progress is reported before each frame is counted, so the callbacks see
        // 0, 0.25, 0.5 and 0.75 but never 1.
        runner.BuildFrameCR(4).AddOngoing(progress.Add).Run();
        // A zero-frame step still ticks once and reports 0.
        runner.BuildFrameCR(0).AddOngoing(zeroTicks.Add).Run();
        Host.Run(0.2f);

        Assert.Equal(new[] { 0, 0.25f, 0.5f, 0.75f }, progress);
        Assert.Equal(new[] { 0f }, zeroTicks);
    }

    [Fact]
    public void Coroutines_repeat_this_and_repeat_whole_count_extra_runs()
    {
        int heads = 0, tails = 0, repeats = 0;
        var runner = Runner();
        // RepeatThis(2) adds two extra runs, giving 3 completions in total.
        runner.BuildFrameCR().AddOnComplete(f => repeats++).RepeatThis(2).Run();
        // RepeatWhole(2) reruns both chained steps, so each step completes 3 times.
        runner.BuildFrameCR().AddOnComplete(f => heads++).ContinueWithFrames().AddOnComplete(f => tails++).RepeatWhole(2).Run();
        Host.Run(0.5f);

        Assert.Equal(3, repeats);
        Assert.Equal((3, 3), (heads, tails));
    }

    [Fact]
    public void Coroutines_loop_whole_runs_until_a_cancel()
    {
        var loops = 0;
        // The cancel condition sits on the second step and is checked on each pass, so the loop
        // stops once the third pass has counted.
        Runner().BuildFrameCR().AddOnComplete(f => loops++).ContinueWithFrames().AddCancelConditions(f => loops >= 3).LoopWhole().Run();
        Host.Run(1);

        Assert.Equal(3, loops);
    }

    [Fact]
    public void Coroutines_lerp_modifier_changes_what_callbacks_see_not_when_the_step_ends()
    {
        var seen = new List<float>();
        var ended = 0f;
        // The modifier doubles the value that callbacks see, so the last seen value is 2, yet
        // completion still comes at about one second.
        Runner().BuildDurationCR(1).AddLerpModifier(f => f * 2).AddOngoing(seen.Add).AddOnComplete(f => ended = Time.time).Run();
        var start = Time.time;
        Host.Run(1.5f);

        Assert.Equal(2, seen.Last());
        Assert.InRange(ended - start, 1, 1.1f);
    }

    [Fact]
    public void Match_falls_back_to_default_and_In_ranges_are_half_open()
    {
        // With no default given and no match, the result is null; the overload with a leading
        // value uses it as the default.
        Assert.Equal("b", 2.Match((1, "a"), (2, "b")));
        Assert.Null(3.Match((1, "a"), (2, "b")));
        Assert.Equal("z", 3.Match("z", (1, "a")));
        Assert.Equal("a", 1.Match("z", (1, "a")));
        // A predicate can stand in for a value to match.
        Assert.Equal("odd", 3.Match("even", ((Predicate<int>)(x => x % 2 == 1), "odd")));

        // Ranges include their start and exclude their end, so 3 is outside (1, 3) but inside (3,
        // 4), and a null range list holds nothing.
        Assert.True(1.In((1, 3)));
        Assert.False(3.In((1, 3)));
        Assert.True(3.In((1, 3), (3, 4)));
        Assert.False(2.In(((int, int)[])null));
    }

    [Fact]
    public void NameGenerator_names_are_at_most_15_characters()
    {
        // Checks the first 3000 names, each between 1 and 15 characters long.
        Assert.All(NameGenerator.Names().Take(3000), n => Assert.InRange(n.Length, 1, 15));
    }

    [Fact]
    public void FakeMultiMatch_ranks_the_dead_from_the_bottom_once_each()
    {
        var match = FakeMultiMatchManager.Instance.CreateMatch(new FakeMultiMatch.Player("me", true), 4);
        // Deaths come as 3, 1, 3, 2; the repeated death of 3 is ignored, so the dead take ranks 4,
        // 3 and 2 in order.
        match.players[3].onDieCallback();
        match.players[1].onDieCallback();
        match.players[3].onDieCallback();
        match.players[2].onDieCallback();

        Assert.Equal(4, match.players.Count);
        Assert.True(match.players[0].local);
        Assert.Equal(new[] { (match.players[3], 4), (match.players[1], 3), (match.players[2], 2) }, match.leaderBoard);
    }

    [Fact]
    public void Customization_turns_a_blank_name_into_Player()
    {
        Menu();
        Host.Find<Customization>().SetName("   ");

        Assert.Equal("Player", Host.Find<TMPro.TMP_InputField>().text);
        Assert.Contains("\"name\":\"Player\"", File.ReadAllText(SaveFile("PlayerData")));
    }

    [Fact]
    public void EndScreen_Continue_after_the_first_time_asks_for_an_ad_and_still_loads_the_game()
    {
        // Loads scene 0 and waits up to one second for a manager to appear.
        Host.LoadScene(0);
        Host.RunUntil(() => Host.Find<ColorBumpManager>(), 1);
        var manager = Match();
        LocalPlayerData.Instance.firstRunAdShown = true;
        // Seeds Unity's random generator so this run repeats the same random draws.
        UnityEngine.Random.InitState(2);
        Host.Find<EndScreen>().Continue();
        Host.Frame();

        Assert.Equal(1, Sent("ads: interstitial OnGameOver asked for"));
        // A fresh manager shows that the game reloaded, and the null IronSource handlers show that
        // the ad hooks were removed afterwards.
        Assert.NotSame(manager, Host.Find<ColorBumpManager>());
        Assert.Null(Get<Action>(typeof(IronSourceEvents), "onInterstitialAdClosedEvent"));
        Assert.Null(Get<Action<IronSourceError>>(typeof(IronSourceEvents), "onInterstitialAdShowFailedEvent"));
    }

    [Fact]
    public void ColorBumpManager_ranks_the_dead_from_the_bottom_and_the_last_local_ball_wins()
    {
        var manager = Match();
        var players = Players(manager).ToList();
        Hold(players);
        ClearItems(manager);
        // All balls except the local one are dropped below the board one frame apart, so they die
        // in the order 1, 2, 3 and take ranks 4, 3 and 2.
        foreach (var p in players.Skip(1))
        {
            Place(p, new Vector3(0, -1, 0));
            Host.Frame();
        }
        Host.Run(0.2f);

        Assert.Equal(new[] { 4, 3, 2 }, players.Skip(1).Select(p => manager.Ranks[p.color]));
        Assert.Equal(1, manager.Ranks[players[0].color]);
        // The local winner's end text reads "rank: 1" and its score is 10, while the third end
        // text stays empty.
        Assert.Equal("rank: 1", Scenes.EndTexts[0].text);
        Assert.Equal("", Scenes.EndTexts[2].text);
        Assert.Equal(10, players[0].color.Score);
    }

    [Fact]
    public void ColorBumpManager_crowns_a_sole_leader_and_fills_bars_against_the_top_and_bottom_scores()
    {
        var manager = Match();
        var players = Players(manager);
        Hold(players);
        ClearItems(manager);
        // Scores of 10, 40, 30 and 20 give bars ordered from the highest score, so the first bar
        // shows 40; only index 1, the sole leader, gets the crown.
        for (var i = 0; i < players.Count; i++) players[i].color.Score = new[] { 10, 40, 30, 20 }[i];
        Host.Run(0.1f);

        var bars = Get<List<PlayerStatusElement>>(manager, "ongoingElements");
        Assert.Equal(new[] { 0.8f, 0.6f, 0.4f, 0.2f }, bars.Select(b => (float)Math.Round(b.bar.fillAmount, 2)));
        Assert.Equal("40", bars[0].positionField.text);
        Assert.Equal(new[] { false, true, false, false }, players.Select(p => Get<GameObject>(p, "crown").activeSelf));
    }

    [Fact]
    public void Aio_turns_back_from_the_edge()
    {
        var manager = Match();
        var opponent = Players(manager)[1];
        Hold(Players(manager).Where(p => p != opponent));
        // The opponent stands near the board edge at x 4.2 facing +z while the other balls are
        // held; after half a second it must face mostly toward -x and still be alive.
        Place(opponent, new Vector3(4.2f, 0.35f, 0));
        opponent.transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
        Host.Run(0.5f);

        Assert.True(opponent.transform.forward.x < -0.5f);
        Assert.False(opponent.Dead);
    }
}
