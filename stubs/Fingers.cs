// Stand-in for the Fingers touch-gesture plug-in (DigitalRubyShared): FingersScript feeds the
// pointer to its gestures each frame; a long press begins once the pointer has been held still
// long enough, then executes each frame while held and ends on release.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
    public enum GestureRecognizerState { Possible, Began, Executing, Ended, Failed }

    public class GestureRecognizer
    {
        public GestureRecognizerState State { get; protected set; }
        public float FocusX { get; protected set; }
        public float FocusY { get; protected set; }
        public int MaximumNumberOfTouchesToTrack { get; set; } = 1;
        public event Action<GestureRecognizer> StateUpdated;

        protected void SetState(GestureRecognizerState state)
        {
            State = state;
            StateUpdated?.Invoke(this);
        }

        internal virtual void Feed(bool held, Vector2 pointer) { }
    }

    public class LongPressGestureRecognizer : GestureRecognizer
    {
        public float ThresholdUnits { get; set; } = 0.35f;
        public float MinimumDurationSeconds { get; set; } = 0.6f;
        bool down;
        float downTime;
        Vector2 downPoint;

        internal override void Feed(bool held, Vector2 pointer)
        {
            (FocusX, FocusY) = (pointer.x, pointer.y);
            if (!held)
            {
                if (State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing) SetState(GestureRecognizerState.Ended);
                State = GestureRecognizerState.Possible;
                down = false;
                return;
            }
            if (!down) (down, downTime, downPoint) = (true, Time.unscaledTime, pointer);
            if (State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing) SetState(GestureRecognizerState.Executing);
            else if (State == GestureRecognizerState.Possible && Vector2.Distance(pointer, downPoint) > ThresholdUnits) SetState(GestureRecognizerState.Failed);
            else if (State == GestureRecognizerState.Possible && Time.unscaledTime - downTime >= MinimumDurationSeconds) SetState(GestureRecognizerState.Began);
        }
    }

    public class FingersScript : MonoBehaviour
    {
        static FingersScript instance;
        readonly List<GestureRecognizer> gestures = new List<GestureRecognizer>();

        public static FingersScript Instance
        {
            get
            {
                if (instance) return instance;
                var go = new GameObject("FingersScript");
                DontDestroyOnLoad(go);
                return instance = go.AddComponent<FingersScript>();
            }
        }

        public void AddGesture(GestureRecognizer gesture) => gestures.Add(gesture);
        public void RemoveGesture(GestureRecognizer gesture) => gestures.Remove(gesture);

        internal static void Step()
        {
            if (instance)
                foreach (var g in instance.gestures.ToArray()) g.Feed(Input.GetMouseButton(0), Input.mousePosition);
        }
    }
}
