/*
 * Drives the game's scenes through Host, which loads scenes, steps frames or seconds, and feeds
 * the pointer; results are read from components, from private fields through reflection, and from
 * lines in Host.Log, counted by prefix with Sent. Most tests start from the GameTest helpers Menu
 * or Match, so they run in an empty world with a fresh save folder and a random seed of 7. Hold
 * and ClearItems then freeze the other balls and move the items away, and Place sets exact
 * positions, so a single ball's physics gives the same outcome on every run.
 */
using System.Collections.Generic;
using System.Linq;
using DigitalRubyShared;
using PluginsIntegration;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job, through the example's scenes.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void Boot_sends_install_once_keeps_the_ads_and_loads_the_game()
    {
        Host.LoadScene(0);
        // Waits for the boot scene to hand over to the game scene, which creates the manager.
        Host.RunUntil(() => ColorBumpManager.Instance, 1);
        Host.Frame();

        Assert.NotNull(Host.Find<ColorBumpManager>());
        Assert.Null(Host.Find<FTUEInstall>());
        Assert.True(IronSrcIntegration.instance);
        Assert.Contains("ads: interstitial requested", Host.Log);
        // Restarting after the boot must not send the install event again, so the count below
        // stays at one across both loads.
        Host.Find<Reset>().Restart();
        Host.Run(0.2f);
        Assert.NotNull(Host.Find<ColorBumpManager>());
        Assert.Equal(1, Sent("event: FTUE Install"));
    }

    [Fact]
    public void The_menu_gives_the_first_colour_to_the_player_and_places_neutral_items()
    {
        var manager = Menu();
        Host.Frame();
        var peg = Host.Find<EightoTutorial>().peg.localPosition;
        var stand = Host.Find<TurnTable>().transform.localEulerAngles.y;
        // With game time stopped, the peg and the turntable must still move, which shows they are
        // driven in real time.
        Time.timeScale = 0;
        Host.Run(0.5f);

        Assert.Equal(12, manager.items.Count);
        Assert.All(manager.items, i => Assert.Same(manager.NeutralColor, i.color));
        // Only hue is compared, to two decimal places, so the logo can differ from the player's
        // colour in saturation and brightness.
        Assert.Equal(((Color)LocalPlayerData.Instance.color).ToHSV().h, Get<Image>(manager, "logoText").color.ToHSV().h, 2);
        Assert.Equal(1, Sent("event: FTUE Menu Shown"));
        Assert.NotEqual(peg, Host.Find<EightoTutorial>().peg.localPosition);
        Assert.NotEqual(stand, Host.Find<TurnTable>().transform.localEulerAngles.y);
    }

    [Fact]
    public void A_set_name_is_saved_and_shown_at_the_next_launch()
    {
        Menu();
        var customization = Host.Find<Customization>();
        customization.ClearField();
        customization.SetName("Zed");
        // Clears the cached player data, so the second Menu reads the name back from the save
        // file, as a new launch would.
        ForgetPlayer();
        Menu();
        Host.Frame();

        Assert.Equal("Zed", LocalPlayerData.Instance.name);
        Assert.Equal("Zed", Host.Find<TMPro.TMP_InputField>().text);
    }

    [Fact]
    public void Starting_counts_down_in_real_time_and_spawns_one_ball_per_colour()
    {
        var manager = Menu();
        var matches = SessionTracker.matchCount;
        manager.StartMatch();
        // The countdown stops game time, so "ready" and "GO!" can only advance on real time.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("ready", Scenes.GameText.text);
        Host.RunUntil(() => Scenes.GameText.text == "GO!", 1.1f);
        Host.RunUntil(() => Time.timeScale == 1, 0.6f);

        var players = Players(manager);
        Assert.Equal(Scenes.PlayerCount, players.Select(p => p.color).Distinct().Count());
        // Index 0 is the local player; every other entry is steered by Aio.
        Assert.Equal(LocalPlayerData.Instance.name, players[0].name);
        Assert.NotNull(players[0].GetComponent<Eighto>());
        Assert.All(players.Skip(1), p => Assert.NotNull(p.GetComponent<Aio>()));
        Assert.Same(players[0].transform, Host.Find<CameraFollow>().target);
        Host.Frame();
        // After one frame the camera follower sits exactly on its target.
        Assert.Equal(players[0].transform.position, Host.Find<CameraFollow>().transform.position);
        Assert.Equal(1, Sent("event: match_start"));
        Assert.Equal(1, Sent("event: FTUE Game Started"));
        Assert.Equal(matches + 1, SessionTracker.matchCount);
    }

    [Fact]
    public void A_drag_turns_the_ball_and_a_held_charge_arms_the_boost()
    {
        var manager = Match();
        var local = Players(manager)[0];
        Hold(Players(manager).Skip(1));
        Place(local, new Vector3(0, 0.35f, -2));
        // Press, then a drag of 100 pixels to the right; after 1.3 s the ball must face within
        // about 26 degrees of +x (acos 0.9) and the charge must be full.
        Host.Pointer(new Vector2(500, 500));
        Host.Frame();
        Host.Pointer(new Vector2(600, 500));
        Host.Run(1.3f);
        var filler = local.GetComponentsInChildren<Image>().First(i => i.type == Image.Type.Filled);

        Assert.True(local.transform.forward.x > 0.9f);
        Assert.Equal(1, filler.fillAmount);
        // Releasing the pointer records stopTime as the current time, compared to one decimal
        // place, and empties the charge.
        Host.Pointer(null);
        Host.Frame();
        Assert.Equal(Time.time, Get<float>(local, "stopTime"), 1);
        Assert.Equal(0, filler.fillAmount);
    }

    [Fact]
    public void Balls_bump_apart_and_paint_items_into_their_score()
    {
        var manager = Match();
        var (local, other) = (Players(manager)[0], Players(manager)[1]);
        Hold(Players(manager).Skip(2));
        var item = ClearItems(manager);
        Place(local, new Vector3(0, 0.35f, 0));
        // The balls start 0.6 apart at the same height, close enough for the physics step to
        // report a contact and push them apart, so both sides record the other.
        Place(other, new Vector3(0.6f, 0.35f, 0));
        Host.Frame();
        Host.Run(0.1f);

        Assert.True(other.transform.position.x - local.transform.position.x > 0.8f);
        Assert.Same(other, LocalPlayerData.Instance.player.lastCollided);
        Assert.Same(local, Get<ColorPlayer>(other, "lastBumped"));
        Assert.Contains("haptic: Light impact", Host.Log);

        var score = local.color.Score;
        // The kept neutral item is set 0.5 ahead of the ball; painting it must add exactly its
        // size to the ball's score.
        Place(item, local.transform.position + new Vector3(0, 0, 0.5f));
        Host.Run(0.1f);
        Assert.Same(local.color, item.color);
        Assert.Equal(score + item.size, local.color.Score);
        Host.Frame();
        Assert.Equal($"{local.color.Score}\n{local.name}", local.GetComponentInChildren<TMPro.TMP_Text>().text);
        Assert.True(local.transform.localScale.x > 0.7f);
        Host.Run(1);
        Assert.True(Camera.main.transform.localPosition.z < -6.2f);
    }

    [Fact]
    public void An_opponent_steers_to_the_nearest_item_and_paints_it()
    {
        var manager = Match();
        var opponent = Players(manager)[1];
        Hold(Players(manager).Where(p => p != opponent));
        var item = ClearItems(manager);
        Place(opponent, new Vector3(0, 0.35f, 0));
        // The opponent faces +z while the item lies on +x, so it has to turn before it can reach
        // the item.
        opponent.transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
        Place(item, new Vector3(1.5f, 0.3f, 0));

        Host.RunUntil(() => item.color == opponent.color, 3);
        Assert.Same(opponent.color, item.color);
    }

    [Fact]
    public void A_bumped_ball_that_rolls_off_dies_once_and_the_bumper_scores_the_kill()
    {
        var manager = Match();
        var (local, victim) = (Players(manager)[0], Players(manager)[1]);
        Hold(Players(manager).Where(p => p != victim));
        // Without Aio the victim does not steer back, and facing +x it rolls away from the local
        // ball after the bump.
        Object.Destroy(victim.GetComponent<Aio>());
        ClearItems(manager);
        var deaths = 0;
        victim.OnDie += () => deaths++;
        Place(local, new Vector3(3.6f, 0.35f, 0));
        Place(victim, new Vector3(4.1f, 0.35f, 0));
        victim.transform.rotation = Quaternion.LookRotation(Vector3.right, Vector3.up);
        var score = local.color.Score;
        Host.Frame();
        Host.Run(2);

        Assert.Equal(1, deaths);
        // A kill is worth 10 score and one kill for the local player; the first ball out gets the
        // last rank.
        Assert.Equal(score + 10, local.color.Score);
        Assert.Equal(1, LocalPlayerData.Instance.kills);
        Assert.Equal($"{victim.name}\nkilled!", Scenes.GameText.text);
        Assert.Equal(Scenes.PlayerCount, manager.Ranks[victim.color]);
        Assert.Equal(Scenes.PlayerCount - 1, Get<List<PlayerStatusElement>>(manager, "ongoingElements").Count);
        Assert.True(victim.transform.localScale.x < 0.01f);

        // Whichever ball now sits at index 1 was made kinematic by Hold, so it is freed and its
        // Aio removed before it is set 0.6 to the left of the local ball.
        var faller = Players(manager)[1];
        faller.GetComponent<Rigidbody>().isKinematic = false;
        Object.Destroy(faller.GetComponent<Aio>());
        Place(faller, local.transform.position + new Vector3(-0.6f, 0, 0));
        faller.transform.rotation = Quaternion.LookRotation(new Vector3(-1, 0, 0), Vector3.up);
        Host.Run(0.5f);
        Place(faller, faller.transform.position + Vector3.up);
        Host.Run(1);
        Assert.Same(local, Get<ColorPlayer>(faller, "lastBumped"));
        // Although lastBumped names the local ball, this fall adds neither score nor a second
        // kill.
        Place(faller, new Vector3(0, -1, 0));
        Host.Frame();
        Assert.True(faller.Dead);
        Assert.Equal(score + 10, local.color.Score);
        Assert.Equal(1, LocalPlayerData.Instance.kills);
    }

    [Fact]
    public void The_local_ball_falling_ends_the_round_with_the_end_screen()
    {
        var manager = Match();
        var local = Players(manager)[0];
        // A known score, so the size line on the end screen can be checked.
        local.color.Score = 50;
        Host.Frame();
        Place(local, new Vector3(0, -1, 0));
        Host.Run(3);

        Assert.Equal($"rank: {Scenes.PlayerCount}", Scenes.EndTexts[0].text);
        Assert.Equal("kills: 0", Scenes.EndTexts[1].text);
        Assert.Equal("", Scenes.EndTexts[2].text);
        Assert.Equal($"size: {local.color.Score}", Scenes.EndTexts[3].text);
        Assert.Contains(Host.Log, l => l.StartsWith("event: match_complete {reason: lose") && l.Contains($"player_rank: {Scenes.PlayerCount}") && l.Contains("deathReason: fall"));
        Assert.Equal(1, Sent("event: FTUE Result Plate shown"));
        Assert.Equal(0, Time.timeScale);
        // Game time stands still behind the end screen, while every fireworks system has been
        // started.
        Assert.All(Host.Find<Fireworks>().GetComponentsInChildren<ParticleSystem>(), p => Assert.True(p.isPlaying));
    }

    [Fact]
    public void Continue_loads_a_fresh_game_and_counts_the_round()
    {
        var manager = Match();
        Host.Find<EndScreen>().Continue();
        Host.Frame();
        Host.Frame();

        Assert.NotSame(manager, ColorBumpManager.Instance);
        Assert.Equal(1, Sent("event: FTUE Restart Clicked"));
        // Continuing straight after a match must not request the game-over interstitial.
        Assert.Equal(0, Sent("ads: interstitial OnGameOver"));
        Match();
        Assert.Equal(1, Sent("event: FTUE Round 2 Started"));
    }

    [Fact]
    public void Matchmaking_lists_every_player_then_runs_the_callback()
    {
        var element = Host.Asset(() => new GameObject("Element")._A(e =>
        {
            e.AddComponent<MatchMakingElement>().nameField = e.AddComponent<TMPro.TextMeshProUGUI>();
            e.AddComponent<Image>();
        }));
        var panel = new GameObject("MatchMaking");
        var content = new GameObject("Content").AddComponent<RectTransform>();
        // References is a private nested type, so it is created with Activator and its fields are
        // set by reflection before MatchMaking is given it.
        var references = System.Activator.CreateInstance(typeof(MatchMaking).GetNestedType("References", System.Reflection.BindingFlags.NonPublic));
        Set(references, "content", content);
        Set(references, "elementPrefab", element.GetComponent<MatchMakingElement>());
        Set(panel.AddComponent<MatchMaking>(), "refs", references);
        var called = false;

        panel.GetComponent<MatchMaking>().MatchMake(4, () => called = true);
        Host.RunUntil(() => called, 5);

        Assert.Equal("matchmaking", SessionTracker.screen);
        Assert.False(panel.activeSelf);
        var names = content.GetComponentsInChildren<MatchMakingElement>().Select(e => e.nameField.text).ToList();
        // One entry per requested player, with the local name first.
        Assert.Equal(4, names.Count);
        Assert.Equal(LocalPlayerData.Instance.name, names[0]);
    }

    [Fact]
    public void Swerve_moves_the_body_toward_the_drag_and_lets_go_of_its_gesture()
    {
        var ball = new GameObject("Ball");
        // Gravity is off, so only the swerve moves the body.
        ball.AddComponent<Rigidbody>().useGravity = false;
        var swerve = ball.AddComponent<SwerveMovement>();
        Host.Frame();
        Host.Pointer(new Vector2(500, 500));
        Host.Run(0.1f);
        // The pointer stays held 20 pixels to the right. Over the second second the body moves 4.9
        // to 5.2 units, nearly all along +x.
        Host.Pointer(new Vector2(520, 500));
        Host.Run(1);
        var start = ball.transform.position;
        Host.Run(1);

        Assert.InRange((ball.transform.position - start).magnitude, 4.9f, 5.2f);
        Assert.True(ball.transform.position.x - start.x > 4.5f);
        Object.Destroy(swerve);
        // Destroying the component must remove its gesture from FingersScript's list within a
        // frame.
        Host.Frame();
        Assert.Empty(Get<List<GestureRecognizer>>(FingersScript.Instance, "gestures"));
    }

    [Fact]
    public void Scene_helpers_set_materials_free_items_and_turn_labels()
    {
        Host.LoadScene(1);
        var arena = Host.Find<PhysmatPopulate>();
        var item = Object.Instantiate(Get<List<GameObject>>(Host.Find<ColorBumpManager>(), "spawnables")[1], arena.transform);
        Host.Frame();

        // Every collider under the arena, including those of the new item, must share the arena's
        // material.
        Assert.All(arena.GetComponentsInChildren<Collider>(), c => Assert.Same(arena.mat, c.sharedMaterial));
        Assert.True(item.GetComponent<MeshCollider>().convex);
        Assert.Same(item.GetComponent<MeshFilter>().mesh, item.GetComponent<MeshCollider>().sharedMesh);
        Assert.Equal(RigidbodyConstraints.None, item.GetComponent<Rigidbody>().constraints);

        var manager = Match();
        Host.Frame();
        var label = Players(manager)[0].GetComponentInChildren<SimpleBillboard>().transform;
        // The label's forward points away from the camera.
        Assert.True(Vector3.Dot(label.forward, Camera.main.transform.position - label.position) < 0);
    }

    [Fact]
    public void A_value_survives_a_new_save_system_and_a_known_step_is_sent_once()
    {
        new SaveSystem("settings").SetValue("volume", 7);
        CustomAnalytics.sendCustomFTUEEvent(CustomAnalytics.FTUE_INSTALL);
        // Dropping the cached dictionary makes the save system read its file again, so the second
        // send can only be skipped if the first was saved.
        Set(Get<SaveSystem>(typeof(CustomAnalytics), "saveSystem"), "_dict", null);
        CustomAnalytics.sendCustomFTUEEvent(CustomAnalytics.FTUE_INSTALL);

        Assert.Equal(7, new SaveSystem("settings").GetValue<int>("volume"));
        Assert.Equal(1, Sent("event: FTUE Install {Time: "));
    }

    /// <summary>
    /// Checks AutoFill on an array field and on a List subclass; both must be filled with the
    /// object's child colliders, inactive ones included.
    /// </summary>
    class Filled : AdvancedMB
    {
        public class Colliders : List<Collider> { }
        [AutoFill] private Collider[] array;
        [AutoFill] private Colliders own;
    }

    [Fact]
    public void A_copied_player_is_filled_in_and_real_time_steps_run_while_game_time_stands()
    {
        Menu();
        var player = Object.Instantiate(Get<ColorPlayer>(ColorBumpManager.Instance, "playerPrefab"));
        player.Init(ColorBumpManager.Instance.NeutralColor, "Copy");
        Assert.Equal("Copy", player.GetComponentInChildren<TMPro.TMP_Text>().text);
        Assert.NotNull(Get<Rigidbody>(player, "target"));
        // The copy gets its own crown, not the prefab's.
        Assert.NotSame(Get<GameObject>(Get<ColorPlayer>(ColorBumpManager.Instance, "playerPrefab"), "crown"), Get<GameObject>(player, "crown"));

        bool real = false, game = false;
        Time.timeScale = 0;
        // With game time stopped, only the real-time coroutine of 0.5 s finishes within the second
        // run.
        player.BuildDurationCR(0.5f).SetRealTime().AddOnComplete(f => real = true).Run();
        player.BuildDurationCR(0.5f).AddOnComplete(f => game = true).Run();
        Host.Run(1);
        Assert.True(real);
        Assert.False(game);

        var filled = player.gameObject.AddComponent<Filled>();
        Assert.Equal(player.GetComponentsInChildren<Collider>(true), Get<Collider[]>(filled, "array"));
        Assert.Equal(Get<Collider[]>(filled, "array"), Get<Filled.Colliders>(filled, "own"));
    }
}

