// Host-side members of the engine stand-in, for the example and the tests only: what Unity's
// editor and player do outside the scripts (scene files, prefabs, resources, frames, touches, the
// save folder, the console).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        public static readonly List<string> Log = new List<string>();
        public static bool Echo = true;

        internal static void Print(string line)
        {
            Log.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        public static string SaveFolder
        {
            get => Application.persistentDataPath;
            set => Application.persistentDataPath = value;
        }

        /// <summary>What the scene file with this build index holds.</summary>
        public static void RegisterScene(int index, Action builder) => Engine.sceneBuilders[index] = builder;

        public static void RegisterResource(string path, Object asset) => Resources.registered[path] = asset;

        /// <summary>A prefab: objects made by build are assets, in no scene, and never run.</summary>
        public static GameObject Asset(Func<GameObject> build)
        {
            Engine.buildingAsset = true;
            try { return build(); }
            finally { Engine.buildingAsset = false; }
        }

        public static void LoadScene(int index) => Engine.LoadNow(index);

        public static void Frame() => Engine.Frame();

        /// <summary>Runs frames until the condition holds or the seconds of unscaled time are up.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            var end = Time.unscaledTime + seconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end) return false;
                Frame();
            }
            return true;
        }

        public static void Run(float seconds) => RunUntil(() => false, seconds);

        /// <summary>The pointer held down at a screen position, or released with null.</summary>
        public static void Pointer(Vector2? position)
        {
            Input.held = position.HasValue;
            if (position is Vector2 p) Input.mousePosition = p;
        }

        public static T Find<T>() where T : Component =>
            Engine.objects.SelectMany(o => o.components.OfType<T>()).FirstOrDefault();

        /// <summary>Empties the world: every object, kept ones too, and pending work.</summary>
        public static void Clear()
        {
            foreach (var go in Engine.objects.Where(o => !o.transform.parent).ToList()) Engine.DestroyNow(go);
            Engine.pendingScene = null;
            Time.timeScale = 1;
            Pointer(null);
        }
    }
}
