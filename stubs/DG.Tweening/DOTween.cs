// Replacement for DOTween (DG.Tweening), which no package registry serves: sequences of tweens
// that the host's frames drive. Each tween runs from the value at its start to its end value.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static List<Sequence> PLAYING = new List<Sequence>();

        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            PLAYING.Add(sequence);
            return sequence;
        }

        internal static void Update(float deltaTime)
        {
            foreach (Sequence sequence in PLAYING.ToArray())
            {
                sequence.Update(deltaTime);
            }
        }

        internal static void Remove(Sequence sequence)
        {
            PLAYING.Remove(sequence);
        }
    }

    public class Tweener
    {
        internal float start;
        internal float duration;
        private Func<Action<float>> mBegin;
        private Action<float> mApply;

        /// <summary>
        /// begin reads the start value when the tween starts and returns what applies a progress
        /// from 0 to 1.
        /// </summary>
        internal Tweener(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            mBegin = begin;
        }

        /// <summary>
        /// Applies the tween at this time of its sequence; true once it has reached its end.
        /// </summary>
        internal bool Step(float time)
        {
            if (mApply == null)
            {
                mApply = mBegin();
            }
            // Progress here is linear in time, whereas DOTween eases by default with OutQuad, so
            // these tweens move at a constant speed instead of slowing toward their end.
            float progress = duration > 0 ? Math.Min(1, (time - start) / duration) : 1;
            mApply(progress);
            return progress >= 1;
        }
    }

    public class Sequence
    {
        private List<Tweener> mTweens = new List<Tweener>();
        private float mDuration;
        private float mLastStart;
        private float mTime;
        private Action mOnComplete;
        private bool mKilled;

        public Sequence Append(Tweener tween)
        {
            mLastStart = mDuration;
            return Join(tween);
        }

        /// <summary>
        /// Starts the tween together with the last appended one.
        /// </summary>
        public Sequence Join(Tweener tween)
        {
            tween.start = mLastStart;
            mTweens.Add(tween);
            mDuration = Math.Max(mDuration, mLastStart + tween.duration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            // Here only the length grows; in DOTween an interval also becomes the point where a
            // following Join starts, while here Join still starts with the last appended tween.
            mDuration += interval;
            return this;
        }

        public Sequence AppendCallback(Action callback)
        {
            return Append(new Tweener(0, () =>
            {
                callback();
                return progress => { };
            }));
        }

        public Sequence OnComplete(Action action)
        {
            mOnComplete = action;
            return this;
        }

        public void Kill()
        {
            mKilled = true;
            DOTween.Remove(this);
        }

        internal void Update(float deltaTime)
        {
            mTime += deltaTime;
            foreach (Tweener tween in mTweens.ToArray())
            {
                if (mKilled)
                {
                    return;
                }
                if (tween.start <= mTime && tween.Step(mTime))
                {
                    mTweens.Remove(tween);
                }
            }
            if (!mKilled && mTime >= mDuration)
            {
                Kill();
                if (mOnComplete != null)
                {
                    mOnComplete();
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                Vector3 from = target.position;
                return progress => target.position = from + (endValue - from) * progress;
            });
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                Color from = target.color;
                return progress => target.color = from + (endValue - from) * progress;
            });
        }
    }
}
