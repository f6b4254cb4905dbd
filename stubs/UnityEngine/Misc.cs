// Stand-in for Unity's static services the scripts read (Time, Screen, Application, Input, Debug,
// Resources, JsonUtility, SceneManager) and the attributes they carry. Screen is a 1080 x 1920
// portrait phone; Input is the pointer that the host feeds; JsonUtility hands on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Every frame advances unscaled time by exactly 1/60 s, however much wall-clock time
        /// passes, and realtimeSinceStartup reads that same count; in Unity both follow the real
        /// clock.
        /// </summary>
        internal const float FrameLength = 1 / 60f;
        static float scaledTime, scaledDelta;
        internal static float fixedTime;
        internal static bool inFixedStep;

        public static float time => inFixedStep ? fixedTime : scaledTime;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : scaledDelta;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime => FrameLength;
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance()
        {
            unscaledTime += FrameLength;
            scaledDelta = FrameLength * timeScale;
            scaledTime += scaledDelta;
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    public static class Application
    {
        static string dataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
        public static string persistentDataPath
        {
            get => System.IO.Directory.CreateDirectory(dataPath).FullName;
            internal set => dataPath = value;
        }
        /// <summary>
        /// Only stored: Advance steps a fixed 1/60 s regardless of it, unlike Unity, where it sets
        /// the player's frame rate.
        /// </summary>
        public static int targetFrameRate { get; set; }
    }

    public static class Input
    {
        internal static bool held;
        /// <summary>
        /// Always 0, so code that reads touches sees none; the host's pointer arrives only as mouse
        /// button 0.
        /// </summary>
        public static int touchCount => 0;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButton(int button) => button == 0 && held;
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Print(message?.ToString());
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object => registered.TryGetValue(path, out var o) ? o as T : null;
    }

    /// <summary>Unity's rules: public or [SerializeField] fields of serialisable types only; no
    /// UnityEngine.Object references; no constructor is needed to read.</summary>
    public static class JsonUtility
    {
        class UnityRules : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized
                                && !typeof(Object).IsAssignableFrom(f.FieldType) && Engine.Serialisable(f.FieldType))
                    .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) =>
                base.CreateProperty(member, memberSerialization)._Set(p => p.Readable = p.Writable = true);

            protected override JsonObjectContract CreateObjectContract(Type type) =>
                base.CreateObjectContract(type)._Set(c => c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(type));
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new UnityRules() };
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        static T _Set<T>(this T target, Action<T> set)
        {
            set(target);
            return target;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}
