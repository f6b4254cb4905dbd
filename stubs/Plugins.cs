// Stand-ins for the services the game talks to: haptics (TapticPlugin), ads (IronSource through
// PluginsIntegration) and analytics (GameEventSystem, SessionTracker). No device, ad network or
// analytics server is reached: each logs what it was asked. The ad stand-in never has an ad.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TapticPlugin
{
    public enum ImpactFeedback { Light, Medium, Heavy }

    public static class TapticManager
    {
        public static void Impact(ImpactFeedback feedback) => Debug.Log($"haptic: {feedback} impact");
    }
}

namespace PluginsIntegration
{
    public class IronSrcIntegration : MonoBehaviour
    {
        public enum InterstitialPlacement { OnGameOver }

        public static IronSrcIntegration instance;

        void Awake() => instance = this;

        public void LoadInterstitial() => Debug.Log("ads: interstitial requested");
        public void showBanner() => Debug.Log("ads: banner requested");

        /// <summary>Whether an ad started: never, here.</summary>
        public bool showInterstitial(InterstitialPlacement placement)
        {
            Debug.Log($"ads: interstitial {placement} asked for, none to show");
            return false;
        }
    }
}

public static class IronSourceEvents
{
    public static event System.Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event System.Action onInterstitialAdClosedEvent;
}

public class IronSourceError
{
    readonly int code;
    readonly string description;
    public IronSourceError(int code, string description) => (this.code, this.description) = (code, description);
    public int getErrorCode() => code;
    public string getDescription() => description;
}

public static class SessionTracker
{
    public static int matchCount;
    public static string screen;
}

namespace GameEventSystem
{
    public class AnalyticsEvent
    {
        public readonly string type;
        public readonly Dictionary<string, object> data;
        internal AnalyticsEvent(string type, Dictionary<string, object> data) => (this.type, this.data) = (type, data);
    }

    public class AnalyticsEventBuilder
    {
        string type;
        readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public AnalyticsEventBuilder setTypeString(string eventType)
        {
            type = eventType;
            return this;
        }

        public AnalyticsEventBuilder addData(string key, object value)
        {
            data[key] = value;
            return this;
        }

        public AnalyticsEventBuilder addData(Dictionary<string, object> values)
        {
            foreach (var pair in values) data[pair.Key] = pair.Value;
            return this;
        }

        public AnalyticsEvent build() => new AnalyticsEvent(type, new Dictionary<string, object>(data));
    }

    public static class EventManager
    {
        public static void Send(AnalyticsEvent evt) =>
            Debug.Log($"event: {evt.type} {{{string.Join(", ", evt.data.Select(p => $"{p.Key}: {p.Value}"))}}}");
    }
}
