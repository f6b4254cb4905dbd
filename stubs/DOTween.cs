// Stand-in for DOTween (DG.Tweening): the two transform tweens the scripts use. A tween moves the
// value from where it is to the end value over the duration in game time; a tween of a destroyed
// transform stops.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        class Tween
        {
            public Transform target;
            public float duration, elapsed;
            public Action<float> apply;
        }

        static readonly List<Tween> tweens = new List<Tween>();

        public static void DOScale(this Transform target, float endValue, float duration)
        {
            var start = target.localScale;
            Add(target, duration, f => target.localScale = Vector3.Lerp(start, Vector3.one * endValue, f));
        }

        public static void DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localPosition;
            Add(target, duration, f => target.localPosition = Vector3.Lerp(start, endValue, f));
        }

        static void Add(Transform target, float duration, Action<float> apply) =>
            tweens.Add(new Tween { target = target, duration = duration, apply = apply });

        internal static void Step()
        {
            foreach (var t in tweens.ToArray())
            {
                t.elapsed += Time.deltaTime;
                if (t.target) t.apply(t.duration > 0 ? t.elapsed / t.duration : 1);
                if (!t.target || t.elapsed >= t.duration) tweens.Remove(t);
            }
        }
    }
}
