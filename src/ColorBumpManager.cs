/*
 * Runs one match of a colour-bump arena, from the menu preview to the end screen. Start builds a
 * random palette of ColorBumpColor entries, giving the first to the local player, and scatters
 * items. StartMatch then freezes time for a real-time countdown, spawns one player per colour and
 * adds the local and AI components. While gameRunning is set, Update ranks colours by Score, tints
 * the arena toward a sole leader and fills the status bars. Player deaths remove entries from
 * players and gameColors and assign ranks from runningRank. Once the local player is the last one
 * standing, EndRound shows the results and slows time to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static UtilityExtensions;
using DG.Tweening;
using TMPro;
using GameEventSystem;
using PluginsIntegration;
using Random = UnityEngine.Random;

public class ColorBumpManager : AdvancedMB {
    [SerializeField] private Color defaultColor;
    [SerializeField] private int playerCount;
    [SerializeField] private Color[] colors;
    [SerializeField] private Color[] overrideNameColors;
    [SerializeField] private Material baseMaterial;
    [SerializeField] private ColorPlayer playerPrefab;
    [SerializeField] private Transform[] playerSpawns;
    [SerializeField] private Camera gameCamera;
    [SerializeField] private Renderer arenaRenderer;
    [SerializeField] private List<SpawnDelay> spawnDelays;
    [SerializeField] private GameObject menuUI;
    [SerializeField] private GameObject gameUI;
    [SerializeField] private TMP_Text readyText;
    [SerializeField] private TMP_Text gameText;
    [SerializeField] private EndScreen endScreen;
    [SerializeField] private Fireworks fireworks;
    [SerializeField] private Renderer preview;
    [SerializeField] private Image logoText;
    
    [Serializable]
    struct SpawnDelay {
        public int playersLeft;
        public float delay;

        public static implicit operator (int playersLeft, float delay)(SpawnDelay src)
            => (src.playersLeft, src.delay);
    }

    public ColorBumpColor NeutralColor { get; private set; }
    public static ColorBumpManager Instance { get; private set; }
    public readonly List<ColorableItem> items = new List<ColorableItem>();
    readonly SaveSystem saveSystem = new SaveSystem("gameManager");

    public IReadOnlyDictionary<ColorBumpColor, int> Ranks => ranks;
    /// <summary>
    /// Filled by PlayerDeath and CheckWin; the first player to die gets the highest number, so the
    /// winner ends with rank 1.
    /// </summary>
    readonly Dictionary<ColorBumpColor, int> ranks = new Dictionary<ColorBumpColor, int>();
    
    /// <summary>
    /// Kept so the arena tint transition only restarts when the sole leader actually changes.
    /// </summary>
    ColorBumpColor lastLeader;
    Coroutine arenaColorCR;
    Color currentArenaColor;
    Color currentFFColor;
    

    /// <summary>
    /// Shader property IDs are cached once, so per-frame SetColor calls avoid a string lookup.
    /// </summary>
    static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");
    static readonly int TintColor = Shader.PropertyToID("_TintColor");

    [SerializeField] List<GameObject> spawnables;
    
    List<ColorBumpColor> gameColors;
    List<ColorPlayer> players;
    [SerializeField] List<PlayerStatusElement> ongoingElements;

    Material arenaMaterial;
    [SerializeField] Material forceFieldMaterial;

    float onPauseDelta;

    [SerializeField] private GameObject xSpacer;
    [SerializeField] public GameObject splashParticle;
    [SerializeField] private GameObject spawnParticle;
    const string matchesKey = "matchesPlayed";
    private bool gameRunning;
    [SerializeField] private PhysicMaterial itemMaterial;

    void Start() {
        Time.timeScale = 1;
        Instance = this;
        xSpacer.SetActive(Screen.safeArea.size.y < Screen.height - 1);
        NeutralColor = new ColorBumpColor(new Material(baseMaterial) {
            color = defaultColor
        }, defaultColor);
        LocalPlayerData.Instance.kills = 0;

        // Twelve decorative items are dropped at heights 0, 0.2, … 2.2 without rescheduling, since
        // players is still null here and the continuous branch reads it.
        for (int i = 0; i < 12; i++) {
            SpawnItems(false, 4.5f, i*0.2f);
        }

        // Zip stops at the shorter array. The name colour is the override only when the palette
        // colour is default. Every colour starts at Score 10, and the shuffled list is cut to the
        // smaller of playerCount and the spawn count: 6 requested with 4 spawns gives 4.
        gameColors = colors.Zip(overrideNameColors, (c, nc) => ( c, nc ))
            .Select(x => new ColorBumpColor(new Material(baseMaterial) { color = x.c, }._A(m => {
                m.color = x.c;
                m.SetColor (EmissionColor, x.c.ToHSV().V(f=>0.15f));
            }), x.c == default ? x.nc : x.c)._A(c => c.Score = 10)
            ).RandomOrder().Take(Mathf.Min(playerCount, playerSpawns.Length)).ToList();

        // The local player's colour is gameColors[0]. StartMatch relies on this, because the first
        // spawned player receives that same colour.
        var firstColor = LocalPlayerData.Instance.color = gameColors.First();

        var logoPreviewMaterial = new Material(firstColor.material)._A(m => {
            m.color = m.color.ToHSV().V(v => v * 1.1f).S(s=>s*.88f);
        });
        preview.material = logoPreviewMaterial;
        logoText.color = ((Color)firstColor).ToHSV().S(s=>s*0.7f).V(v=>1);
        
        CustomAnalytics.sendCustomFTUEEvent("FTUE Menu Shown");
        if(IronSrcIntegration.instance)
            IronSrcIntegration.instance.LoadInterstitial();
    }

    public void StartMatch()
    {
        // Time is frozen during the countdown. The timer uses SetRealTime so it still advances,
        // and StartMatchActual sets timeScale back to 1.
        Time.timeScale = 0;
        CustomAnalytics.sendCustomFTUEEvent("FTUE Start clicked");
        
        AnalyticsEventBuilder analyticsEvent = new AnalyticsEventBuilder().setTypeString("match_start");
        EventManager.Send(analyticsEvent.build());
        
        menuUI.SetActive(false);
        if(IronSrcIntegration.instance)
            IronSrcIntegration.instance.showBanner();
        gameText.gameObject.SetActive(true);
        gameText.text = "ready";
        preview.transform.parent.gameObject.SetActive(false);
        BuildDurationCR(1f)
            .SetRealTime()
            .AddOnComplete(f => {
                gameText.text = "GO!";
            })
            .ContinueWithDuration(0.5f)
            .AddOnComplete(f => {
                gameText.gameObject.SetActive(false);
                StartMatchActual();
            })
            .Run();

        // The arena gets its own material instance, so the leader tinting in UpdateStatuses
        // changes only this renderer.
        arenaMaterial = new Material(arenaRenderer.material);
        arenaRenderer.sharedMaterial = arenaMaterial;
        currentArenaColor = arenaMaterial.color;

        currentFFColor = Color.white;
        forceFieldMaterial.SetColor(TintColor, currentFFColor.A(.5f));

        // Spawns are sorted by z and zipped with gameColors, so the player count equals the number
        // of colours. The OnDie handlers are added in order, so ResetColor neutralises the dead
        // colour's items before PlayerDeath removes the colour.
        players = playerSpawns
            .OrderBy(s => s.transform.position.z)
            .Zip(gameColors, (t, c) => Instantiate(playerPrefab, t)._A(p => {
                p.transform.SetParent(transform, true);
                p.Init(c, NameGenerator.Name());
                p.OnDie += () => ResetColor(c);
                p.OnDie += () => PlayerDeath(p);
            })).ToList();
        // Starts at the player count; each death stores the current value and then decrements it.
        // With 4 players, the first to die is ranked 4.
        runningRank = players.Count;

        players.First()._A(x => x.SetName(LocalPlayerData.Instance.name))
            .gameObject._A(x => {
                x.AddComponent<Eighto>();
                x.AddComponent<LocalPlayer>();
                gameCamera.transform.RootParent().GetComponent<CameraFollow>().target = x.transform;
            });
        // The first player is the local one and every other player gets Aio. The random pick below
        // needs at least one AI player, since First throws on an empty sequence.
        foreach (var player in players.Skip(1))
            player.gameObject.AddComponent<Aio>();
        
        //Increase bump shenanigans
        players.Skip(1).RandomOrder().First().baseBumpForce *= 28f / 29f;
    }

    /// <summary>
    /// mid chooses readyText instead of gameText. The text stays opaque white for duration
    /// real-time seconds, then fades to transparent over fade seconds and is hidden.
    /// </summary>
    public void ShowText(string text, float duration, bool mid = false, float fade = .5f) {
        var tmp = (mid ? readyText : gameText);
        tmp.gameObject.SetActive(true);
        tmp.color = Color.white;
        tmp.text = text;
        BuildDurationCR(duration).SetRealTime()
            .ContinueWithDuration(fade)
            .AddOngoing(f => {
                tmp.color = Color.Lerp(Color.white, default, f);
            })
            .AddOnComplete(f => tmp.gameObject.SetActive(false))
            .Run();
    }

    void StartMatchActual() {
        gameUI.SetActive(true);
        Application.targetFrameRate = 60;
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;
        // The first continuous item spawn comes 5 seconds after play begins; each spawn then
        // schedules the next.
        BuildDurationCR(5f)
            .AddOnComplete(f => SpawnItems())
            .Run();
        gameRunning = true;
        SendMatchesFTUEEvent();
        SessionTracker.matchCount++;
    }

    void SendMatchesFTUEEvent() {
        // A persisted counter capped at 5, so only the first five matches on a device send these
        // onboarding events.
        var n = saveSystem.GetValue(matchesKey, 0);
        if (n >= 5)
            return;
        n++;
        saveSystem.SetValue(matchesKey, n);
        CustomAnalytics.sendCustomFTUEEvent(n.Match(
            (1, "FTUE Game Started"),
            (2, "FTUE Round 2 Started"),
            (3, "FTUE Round 3 Started"),
            (4, "FTUE Round 4 Started"),
            (5, "FTUE Round 5 Started")
        ));
    }

    void SpawnItems(bool continous = true, float range = 3.8f, float heightOffset = 0) {
        var item = Instantiate(spawnables.GetRandomElement(), transform);
        // The offset is a random radius from 0.5 to range at a random angle, laid on the XZ plane
        // at height 0.5 and added to the prefab's own position.
        var pos = new Vector2(Random.Range(.5f, range), 0).Rotate(Random.Range(0f, 360f))
            .XYtoXZ().Y(.5f);
        item.transform._A(x => {
            x.position += pos;
            x.localEulerAngles = Random.Range(0f, 360f).toYV3();
            x.localPosition += Vector3.up * heightOffset;
        });
        // Unfreezing every Rigidbody and multiplying its mass by 5 makes items tumble freely and
        // resist bumps.
        foreach (var rb in item.GetComponentsInChildren<Rigidbody>()) {
            rb.constraints = RigidbodyConstraints.None;
            rb.mass *= 5;
        }
        foreach (var collider in item.GetComponentsInChildren<Collider>()) {
            collider.sharedMaterial = itemMaterial;
        }
        
        // The particle is placed at pos raised by 0.5, without the prefab position or
        // heightOffset.
        Instantiate(spawnParticle).transform._A(t => {
            t.position = pos.Y(y => y + 0.5f);
            t.localScale *= 1.2f;
        });

        if (!continous)
            return;

        // The delay comes from the spawnDelays entry for the current player count, times 0.32. For
        // example, an entry (4, 5) gives 1.6 seconds between spawns while four players remain.
        BuildDurationCR(players.Count.Match(spawnDelays.Select(x => (x.playersLeft, x.delay))) *
                        0.32f)
            .AddOnComplete(f => SpawnItems())
            .Run();
    }

    void PlayerDeath(ColorPlayer colorPlayer) {
        players.Remove(colorPlayer);
        gameColors.Remove(colorPlayer.color);
        ranks[colorPlayer.color] = runningRank--;
        // One status element is removed per death, so the element count follows the number of
        // colours still in play.
        var el = ongoingElements.Last();
        ongoingElements.Remove(el);
        Destroy(el.gameObject);
        StartCoroutine(CheckWin());
    }

    int runningRank;

    IEnumerator CheckWin() {
        // Waiting one frame lets deaths in the same frame finish first; Count(x=>x) uses Unity's
        // boolean check and so skips destroyed players.
        yield return null;

        if (players.Count(x=>x) > 1 || !players.First().GetComponent<LocalPlayer>())
            yield break;

        // The round ends only when the local player is the sole survivor, and at that point
        // runningRank is 1.
        ranks[LocalPlayerData.Instance.color] = runningRank;

        EndRound();
    }

    void ResetColor(ColorBumpColor color) {
        foreach (var item in items) {
            if (item.color == color) {
                item.SetColor(NeutralColor, false);
            }
        }
    }


    private void Update() {
        if(gameRunning)
            UpdateStatuses();
    }

    public ColorBumpColor leader { get; private set; }

    private void UpdateStatuses() {
        var sorted = gameColors.OrderByDescending(x=>x.Score).ToList();
        // A total of zero is replaced by 1 so the fill ratio below never divides by zero.
        var allScore = gameColors.Sum(x=>x.Score)._F(x => x == 0 ? 1 : x);
        var maxScore = sorted.First().Score;
        var minScore = sorted.Last().Score;

        // Living players are grouped by score. The leader is null whenever the top score is tied,
        // which leaves the last tint in place.
        leader = players.GroupBy(x => x.color.Score).OrderByDescending(x => x.Key).First()._F(x => {
            if (x.Count() != 1)
                return null;
            return x.First().color;
        });

        if (leader != lastLeader && leader != null && leader.Score > 0) {
            // Any running transition is stopped, and the new one starts from the colours already
            // reached, so quick leader changes blend smoothly.
            if(arenaColorCR != null)
                StopCoroutine(arenaColorCR);

            var lastArenaColor = currentArenaColor;
            var lastFFColor = currentFFColor;
            
            lastLeader = leader;
            arenaColorCR = BuildDurationCR(.15f)
                .AddOngoing(f => {
                    currentArenaColor = Color.Lerp(lastArenaColor, leader ?? lastArenaColor, f);
                    // The arena shows a darker, less saturated version of the leader colour (value
                    // ×0.95, saturation ×0.65), while the force field takes it unchanged.
                    arenaMaterial.color = currentArenaColor.ToHSV().V(v => v * .95f).S(s => s * .65f);

                    currentFFColor = Color.Lerp(lastFFColor, leader, f);
                    forceFieldMaterial.color = currentFFColor;
                    forceFieldMaterial.SetColor (EmissionColor, (currentFFColor));
                })
                .Run();
        }

        // Elements are paired with colours in descending score order. The fill is the score's
        // share of the total, divided by min/max clamped to 0.5..1. With scores 30 and 10:
        // 0.75/0.5 = 1.5 and 0.25/0.5 = 0.5; with four players at 10 each, every bar is 0.25.
        ongoingElements.Zip(sorted, (element, color) => (element, color)).IEnumForEach(t => {
            t.element.SetData("", t.color.Score, (t.color.Score / (float)allScore /
                                                  (Mathf.Clamp((float)minScore / maxScore, 0.5f, 1f))),
                t.color.nameColor.ToHSV().V(f => 1));
        });
    }


    public void EndRound() {
        players.ForEach(x => x.HideTexts());
        gameUI.SetActive(false);
        endScreen.gameObject.SetActive(true);
        // The name of the last player the local player hit is shown only when the local rank is
        // not 1.
        endScreen.Populate(ranks[LocalPlayerData.Instance.color], LocalPlayerData.Instance.color.Score,
            LocalPlayerData.Instance.kills,
            ranks[LocalPlayerData.Instance.color] != 1 && LocalPlayerData.Instance.player.lastCollided
                ? LocalPlayerData.Instance.player.lastCollided.name
                : "");

        // Time scale slides from 1 to 0 over one real-time second. gameRunning is cleared on the
        // next frame, which stops status updates.
        BuildDurationCR(1f)
            .SetRealTime()
            .AddOngoing(f2 => Time.timeScale = Mathf.Lerp(1, 0, f2))
            .Run();

        BuildFrameCR(0)
            .AddOnComplete(f => gameRunning = false)
            .Run();


        // This timer does not call SetRealTime, so the fireworks for the final leader are queued
        // while time is slowing down.
        BuildDurationCR(.2f)
            .AddOnComplete(f => fireworks.Spawn(leader))
            .Run();
    }
}


/// <summary>
/// One team colour: a shared material, a label colour and a mutable Score that UpdateStatuses
/// ranks.
/// </summary>
public class ColorBumpColor {
    public readonly Material material;
    public readonly Color nameColor;
    public int Score;
    public Action bigScore;

    public ColorBumpColor(Material material, Color nameColor) {
        this.material = material;
        this.nameColor = nameColor;
    }

    /// <summary>
    /// A null entry, or one whose material is missing or destroyed, converts to black instead of
    /// throwing.
    /// </summary>
    public static implicit operator Color(ColorBumpColor clr) {
        if (clr == null || !clr.material)
            return Color.black;
        return clr.material.color;
    }

    /// <summary>
    /// Score grows by the item's size.
    /// </summary>
    public void AddScore(ColorableItem item) {
        Score += item.size;
    }

    /// <summary>
    /// bigScore may have no subscribers, hence the null-conditional call.
    /// </summary>
    public void BigScored() {
        bigScore?.Invoke();
    }
}
