// Stand-in for DOTween (DG.Tweening): each tween moves its target to the end value over its
// duration in game time (DOTween's default OutQuad ease); a Sequence plays its tweens one after
// another. The engine stand-in updates the tweens each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        internal float duration, elapsed;
        internal UnityEngine.Object target;
        internal Action begin;
        internal Action<float> apply;
        bool begun;

        /// <summary>Advances by dt; returns the time left over once complete, or -1 while running.</summary>
        internal virtual float Advance(float dt)
        {
            if (!begun) { begun = true; begin?.Invoke(); }
            elapsed += dt;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            apply?.Invoke(1 - (1 - t) * (1 - t));
            return elapsed >= duration ? elapsed - duration : -1;
        }
        internal virtual bool Dead => target != null && !target;
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> tweens = new List<Tween>();
        public Sequence Append(Tween tween)
        {
            DOTween.running.Remove(tween);
            tweens.Add(tween);
            return this;
        }
        internal override float Advance(float dt)
        {
            while (tweens.Count > 0)
            {
                if (tweens[0].Dead) { tweens.RemoveAt(0); continue; }
                float left = tweens[0].Advance(dt);
                if (left < 0) return -1;
                tweens.RemoveAt(0);
                dt = left;
            }
            return dt;
        }
        internal override bool Dead => false;
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        public static Sequence Sequence() => Add(new Sequence());
        internal static T Add<T>(T tween) where T : Tween { running.Add(tween); return tween; }
        internal static void Clear() => running.Clear();
        internal static void Update(float dt)
        {
            foreach (var tween in running.ToArray())
                if (tween.Dead || tween.Advance(dt) >= 0) running.Remove(tween);
        }
    }

    public static class ShortcutExtensions
    {
        static Tween Make(UnityEngine.Object target, float duration, Action<float> apply, Action begin) =>
            DOTween.Add(new Tween { target = target, duration = duration, apply = apply, begin = begin });

        public static Tween DOScale(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return Make(t, duration, k => t.localScale = Vector3.Lerp(start, endValue, k), () => start = t.localScale);
        }
        public static Tween DOScale(this Transform t, float endValue, float duration) => t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tween DOMove(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return Make(t, duration, k => t.position = Vector3.Lerp(start, endValue, k), () => start = t.position);
        }
        public static Tween DOLocalRotate(this Transform t, Vector3 endValue, float duration)
        {
            Quaternion start = default;
            return Make(t, duration, k => t.localRotation = Quaternion.Lerp(start, Quaternion.Euler(endValue), k), () => start = t.localRotation);
        }
        public static Tween DOAnchorPos(this RectTransform t, Vector2 endValue, float duration)
        {
            Vector2 start = default;
            return Make(t, duration, k => t.anchoredPosition = Vector3.Lerp(start, endValue, k), () => start = t.anchoredPosition);
        }
    }
}
