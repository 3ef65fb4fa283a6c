// Replacement of DOTween (DG.Tweening): linear float and scale tweens with OnComplete and Kill.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static TweenDriver _driver;

        /// <summary>Tweens from getter() (read now) to endValue, linearly, over duration seconds.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = getter();
            return Add(new Tweener(duration, t => setter(start + (endValue - start) * t)));
        }

        internal static Tweener Add(Tweener tween)
        {
            // The driver is gone after EngineHost.Reset: its tweens belonged to the old objects.
            if (_driver == null)
            {
                _tweens.Clear();
                _driver = new GameObject("Tween driver").AddComponent<TweenDriver>();
            }
            _tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            _tweens.Remove(tween);
        }

        internal static void Step(float deltaTime)
        {
            // Tweens started by an onComplete begin on the next frame. A tween whose setter or onComplete
            // throws is logged and killed; the others go on.
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween.active)
                {
                    try
                    {
                        tween.Step(deltaTime);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        tween.Kill();
                    }
                }
            }
        }
    }

    public class Tween
    {
        public TweenCallback onComplete;
        internal bool active = true;
        private readonly float _duration;
        private readonly Action<float> _apply;
        private float _elapsed;

        internal Tween(float duration, Action<float> apply)
        {
            _duration = duration;
            _apply = apply;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>Stops the tween where it is; onComplete is not called.</summary>
        public void Kill()
        {
            active = false;
            DOTween.Remove(this);
        }

        internal void Step(float deltaTime)
        {
            _elapsed += deltaTime;
            float t = _elapsed < _duration ? _elapsed / _duration : 1f;
            _apply(t);
            if (t >= 1f && active)
            {
                Kill();
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }
    }

    public sealed class Tweener : Tween
    {
        internal Tweener(float duration, Action<float> apply) : base(duration, apply)
        {
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Tweens localScale from its value now to endValue.</summary>
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return DOTween.Add(new Tweener(duration, t => target.localScale = start + (endValue - start) * t));
        }
    }
}
