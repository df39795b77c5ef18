// Stand-in for DOTween (DG.Tweening), which no registry serves: a shake of a transform's rotation
// with a delay, loops (-1 for ever), a completion callback and Kill, ticked by the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LogBehaviour
    {
        Default,
        Verbose,
        ErrorsOnly
    }

    public delegate void TweenCallback();

    public static class DOTween
    {
        internal static readonly List<Tween> s_tweens = new List<Tween>();

        /// <summary>
        /// The recycle and safe-mode arguments are ignored and nothing is set up; DOTween applies
        /// them as its default settings.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            Debug.LogFormat("[DOTween] Init - log={0}", logBehaviour);
        }

        internal static void Tick()
        {
            foreach (var tween in s_tweens.ToArray()) tween.Tick(PlayerLoop.FrameTime);
        }
    }

    public abstract class Tween
    {
        internal float m_delay;
        internal int m_loops = 1;
        internal TweenCallback m_onComplete;
        protected float m_elapsed;

        internal abstract void Tick(float deltaTime);

        public void Kill()
        {
            DOTween.s_tweens.Remove(this);
        }

        protected void Complete()
        {
            Kill();
            m_onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        private static readonly System.Random s_random = new System.Random();

        private readonly Transform m_target;
        private readonly Quaternion m_start;
        private readonly float m_duration, m_strength;
        private readonly int m_vibrato;
        private readonly bool m_fadeOut;
        private int m_shake = -1;
        private float m_angle;

        internal Tweener(Transform target, float duration, float strength, int vibrato, bool fadeOut)
        {
            m_target = target;
            m_start = target.rotation;
            m_duration = duration;
            m_strength = strength;
            m_vibrato = vibrato;
            m_fadeOut = fadeOut;
            DOTween.s_tweens.Add(this);
        }

        /// <summary>
        /// Each loop turns the target about z to vibrato random angles within the strength (fading
        /// out if asked), then back to where it started.
        /// </summary>
        internal override void Tick(float deltaTime)
        {
            if (!m_target)
            {
                Kill();
                return;
            }
            m_elapsed += deltaTime;
            float t = m_elapsed - m_delay;
            if (t < 0) return;
            int loop = (int)(t / m_duration);
            if (m_loops >= 0 && loop >= m_loops)
            {
                m_target.rotation = m_start;
                Complete();
                return;
            }
            float progress = t / m_duration - loop;
            int shake = loop * m_vibrato + (int)(progress * m_vibrato);
            if (shake != m_shake)
            {
                m_shake = shake;
                m_angle = m_strength * (float)(s_random.NextDouble() * 2 - 1);
            }
            float half = m_angle * (m_fadeOut ? 1 - progress : 1) * (float)Math.PI / 360f;
            m_target.rotation = new Quaternion(0, 0, (float)Math.Sin(half), (float)Math.Cos(half));
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// randomness is ignored, and the target turns only about z through its world rotation;
        /// DOTween's shake with a float strength turns the local rotation on all three axes.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return new Tweener(target, duration, strength, vibrato, fadeOut);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.m_delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.m_loops = loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_onComplete = action;
            return t;
        }
    }
}
