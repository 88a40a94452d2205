// Stand-in for DOTween (DG.Tweening): sequences of linear DOMove tweens, ticked every frame by a
// hidden runner behaviour. Written from the game's calls; not DOTween's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear
    }

    public class Tween
    {
        public float timeScale = 1f;
        internal int loops = 1;
        internal TweenCallback onComplete;
    }

    public class Tweener : Tween
    {
        internal Transform target;
        internal Vector3 from;
        internal Vector3 end;
        internal float duration;
        internal float elapsed;
        internal bool started;
    }

    public class Sequence : Tween
    {
        readonly List<Tweener> tweens = new List<Tweener>();
        int index;

        public Sequence Append(Tween tween)
        {
            tweens.Add((Tweener)tween);
            return this;
        }

        // Plays the tweens in order; false once the sequence ends or a target was destroyed.
        internal bool Tick(float deltaTime)
        {
            deltaTime *= timeScale;
            for (int n = 0; n <= tweens.Count && deltaTime > 0; n++)
            {
                Tweener tween = tweens[index];
                if (tween.target == null)
                {
                    return false;
                }
                if (!tween.started)
                {
                    tween.started = true;
                    tween.from = tween.target.position;
                }
                float step = Math.Min(deltaTime, tween.duration - tween.elapsed);
                tween.elapsed += step;
                deltaTime -= step;
                tween.target.position = tween.duration > 0 ? tween.from + (tween.end - tween.from) * (tween.elapsed / tween.duration) : tween.end;
                if (tween.elapsed < tween.duration)
                {
                    return true;
                }
                tween.elapsed = 0;
                index = (index + 1) % tweens.Count;
                if (tween.onComplete != null)
                {
                    tween.onComplete();
                }
                if (index == 0 && loops != -1 && --loops == 0)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public static class DOTween
    {
        static readonly List<Sequence> sequences = new List<Sequence>();
        static Runner runner;

        public static Sequence Sequence()
        {
            if (runner == null)
            {
                sequences.Clear();
                runner = new GameObject("DOTween").AddComponent<Runner>();
            }
            Sequence sequence = new Sequence();
            sequences.Add(sequence);
            return sequence;
        }

        class Runner : MonoBehaviour
        {
            void Update()
            {
                sequences.RemoveAll(sequence => !sequence.Tick(Time.deltaTime));
            }
        }
    }

    public static class TweenExtensions
    {
        public static T SetLoops<T>(this T tween, int loops) where T : Tween
        {
            tween.loops = loops;
            return tween;
        }

        // Linear is the only ease here.
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static Tweener DOMove(this Transform target, Vector3 end, float duration)
        {
            return new Tweener { target = target, end = end, duration = duration };
        }
    }
}
