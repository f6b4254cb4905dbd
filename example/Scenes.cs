// The host's part that Unity's scene and prefab files would hold: the two scenes of the build (0
// boot, 1 game), the prefabs and the "eightoArrow" resource, built in code with their serialised
// fields set as the inspector would. No art: renderers hold plain materials, nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PluginsIntegration;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public const int PlayerCount = 4;
    public const float ArenaHalfSize = 5;

    static GameObject playerPrefab, splash, spawnParticle, deathParticle, neutralParticle;
    static List<GameObject> items;

    public static TMP_Text ReadyText, GameText;
    public static TMP_Text[] EndTexts;

    /// <summary>Registers the scenes and the resource, as the build settings would.</summary>
    public static void Register()
    {
        Host.RegisterScene(0, Boot);
        Host.RegisterScene(1, Game);
        Host.RegisterResource("eightoArrow", Host.Asset(() =>
        {
            var arrow = new GameObject("eightoArrow");
            Child(arrow, "Frame").AddComponent<Image>();
            Child(arrow, "Filler").AddComponent<Image>()._A(i => (i.type, i.fillMethod) = (Image.Type.Filled, Image.FillMethod.Radial360));
            return arrow;
        }));
        splash = Particle("Splash");
        spawnParticle = Particle("SpawnParticle");
        deathParticle = Particle("DeathParticle");
        neutralParticle = Particle("NeutralParticle");
        items = new[] { ("Cube", 10), ("Cylinder", 20) }.Select(x => Item(x.Item1, x.Item2)).ToList();
        playerPrefab = Host.Asset(Player);
    }

    static void Boot()
    {
        new GameObject("FTUE").AddComponent<FTUEInstall>();
        new GameObject("IronSource")._A(x => x.AddComponent<IronSrcIntegration>()).AddComponent<DontDestroyOnLoad>();
        new GameObject("Loader").AddComponent<LoadScene>().scene = 1;
    }

    static void Game()
    {
        var baseMaterial = new Material((Shader)null);
        var arena = new GameObject("Arena");
        arena.AddComponent<PhysmatPopulate>().mat = new PhysicMaterial();
        var floor = Child(arena, "Floor");
        floor.tag = "Floor";
        floor.transform.localPosition = new Vector3(0, -0.5f, 0);
        floor.AddComponent<BoxCollider>().size = new Vector3(2 * ArenaHalfSize, 1, 2 * ArenaHalfSize);
        var arenaRenderer = floor.AddComponent<MeshRenderer>()._A(r => r.sharedMaterial = new Material(baseMaterial) { color = new Color(.8f, .8f, .8f) });
        var killer = Child(arena, "Killer");
        killer.transform.localPosition = new Vector3(0, -4, 0);
        killer.AddComponent<BoxCollider>().size = new Vector3(60, 1, 60);
        killer.AddComponent<Killer>();

        var manager = new GameObject("ColorBumpManager");
        var spawns = Enumerable.Range(0, PlayerCount).Select(i =>
        {
            var spawn = Child(manager, "Spawn" + i).transform;
            spawn.localPosition = new Vector2(3, 0).Rotate(i * 360f / PlayerCount).XYtoXZ().Y(0.4f);
            spawn.rotation = Quaternion.LookRotation(-spawn.localPosition.Y(0), Vector3.up);
            return spawn;
        }).ToArray();

        var rig = new GameObject("CameraRig");
        rig.AddComponent<CameraFollow>();
        var camera = Child(rig, "Main Camera");
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 7, -6);
        camera.transform.localEulerAngles = new Vector3(50, 0, 0);

        var menu = new GameObject("MenuUI");
        var nameField = Child(menu, "NameField").AddComponent<TMP_InputField>();
        menu.AddComponent<Customization>().Set("refs", Serialised(typeof(Customization), "References", ("nameField", nameField)));
        var previewStand = Child(menu, "PreviewStand");
        previewStand.AddComponent<TurnTable>();
        var preview = Child(previewStand, "PreviewBall").AddComponent<MeshRenderer>()._A(r => r.sharedMaterial = baseMaterial);
        var tutorial = Child(menu, "Tutorial").AddComponent<EightoTutorial>();
        (tutorial.peg, tutorial.scale) = (Child(tutorial.gameObject, "Peg").transform, 1);
        var logo = Child(menu, "Logo").AddComponent<Image>();
        new GameObject("Reset").AddComponent<Reset>();

        var texts = new GameObject("Texts");
        ReadyText = Text(texts, "ReadyText", false);
        GameText = Text(texts, "GameText", false);
        var gameUI = new GameObject("GameUI");
        gameUI.SetActive(false);
        var statuses = Enumerable.Range(0, PlayerCount).Select(i =>
        {
            var status = Child(gameUI, "Status" + i).AddComponent<PlayerStatusElement>();
            status.positionField = Text(status.gameObject, "Position", true);
            status.nameField = Text(status.gameObject, "Name", true);
            status.bar = Child(status.gameObject, "Bar").AddComponent<Image>()._A(b => b.type = Image.Type.Filled);
            return status;
        }).ToList();

        var endScreenObject = new GameObject("EndScreen");
        endScreenObject.SetActive(false);
        EndTexts = new[] { "rank", "kills", "killedBy", "size" }.Select(n => Text(endScreenObject, n, true)).ToArray();
        var endScreen = endScreenObject.AddComponent<EndScreen>();
        for (var i = 0; i < EndTexts.Length; i++) endScreen.Set(EndTexts[i].name, EndTexts[i]);

        var fireworks = new GameObject("Fireworks").AddComponent<Fireworks>();
        for (var i = 0; i < 3; i++) Child(fireworks.gameObject, "Firework" + i).AddComponent<ParticleSystem>();

        var colors = new[] { new Color(1, .2f, .2f), new Color(.2f, .5f, 1), new Color(.2f, .9f, .3f), new Color(1, .85f, .1f), new Color(.7f, .3f, 1), new Color(1, .5f, .1f) };
        var spawnDelay = typeof(ColorBumpManager).GetNestedType("SpawnDelay", BindingFlags.NonPublic);
        var delays = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(spawnDelay));
        for (var left = 0; left <= PlayerCount; left++)
            delays.Add(Serialised(typeof(ColorBumpManager), "SpawnDelay", ("playersLeft", left), ("delay", 3f + left)));

        manager.AddComponent<ColorBumpManager>()
            .Set("defaultColor", new Color(.9f, .9f, .9f)).Set("playerCount", PlayerCount)
            .Set("colors", colors).Set("overrideNameColors", colors).Set("baseMaterial", baseMaterial)
            .Set("playerPrefab", playerPrefab.GetComponent<ColorPlayer>()).Set("playerSpawns", spawns)
            .Set("gameCamera", camera.AddComponent<Camera>()).Set("arenaRenderer", arenaRenderer)
            .Set("spawnDelays", delays).Set("menuUI", menu).Set("gameUI", gameUI)
            .Set("readyText", ReadyText).Set("gameText", GameText).Set("endScreen", endScreen)
            .Set("fireworks", fireworks).Set("preview", preview).Set("logoText", logo)
            .Set("spawnables", items).Set("ongoingElements", statuses)
            .Set("forceFieldMaterial", new Material(baseMaterial)).Set("xSpacer", new GameObject("XSpacer"))
            .Set("splashParticle", splash).Set("spawnParticle", spawnParticle).Set("itemMaterial", new PhysicMaterial());
    }

    static GameObject Player()
    {
        var player = new GameObject("Player");
        player.AddComponent<Rigidbody>()._A(r => (r.mass, r.constraints) = (10, RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ));
        player.AddComponent<SphereCollider>();
        Child(player, "Glow").AddComponent<SpriteRenderer>();
        Child(player, "Trail").AddComponent<TrailRenderer>();
        var body = Child(player, "Body").AddComponent<MeshRenderer>();
        var forceField = Child(player, "ForceField").AddComponent<MeshRenderer>()._A(r => r.sharedMaterial = new Material((Shader)null));
        var label = Text(player, "Name", true);
        label.gameObject.AddComponent<SimpleBillboard>().invert = true;
        var crown = Child(player, "Crown");
        crown.AddComponent<SpriteRenderer>();
        player.AddComponent<ColorPlayer>()
            .Set("renderer", body).Set("forceField", forceField).Set("crown", crown)
            .Set("deathParticle", deathParticle).Set("neutralParticle", neutralParticle);
        return player;
    }

    static GameObject Item(string name, int size) => Host.Asset(() =>
    {
        var item = new GameObject(name);
        item.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        item.transform.localScale = Vector3.one * (0.4f + size / 50f);
        if (size > 10) item.AddComponent<MeshCollider>();
        else item.AddComponent<BoxCollider>();
        item.AddComponent<MeshFilter>();
        item.AddComponent<MeshRenderer>();
        item.AddComponent<ColorableItem>().size = size;
        return item;
    });

    static GameObject Particle(string name) => Host.Asset(() =>
    {
        var particle = new GameObject(name);
        Child(particle, "Burst").AddComponent<ParticleSystem>();
        return particle;
    });

    static GameObject Child(GameObject parent, string name) =>
        new GameObject(name)._A(x => x.transform.SetParent(parent.transform, false));

    static TMP_Text Text(GameObject parent, string name, bool active)
    {
        var text = Child(parent, name).AddComponent<TextMeshProUGUI>();
        text.gameObject.SetActive(active);
        return text;
    }

    /// <summary>A serialised field, as the inspector sets it.</summary>
    static T Set<T>(this T target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        return target;
    }

    /// <summary>A value of a type nested in a script, with its fields set.</summary>
    static object Serialised(Type owner, string type, params (string field, object value)[] fields)
    {
        var value = Activator.CreateInstance(owner.GetNestedType(type, BindingFlags.NonPublic), true);
        foreach (var (field, v) in fields) value = value.Set(field, v);
        return value;
    }
}
