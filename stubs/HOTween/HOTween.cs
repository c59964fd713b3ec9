/*
 * Stand-in for HOTween's main class: HOTween.To/From make tweens, Kill/Complete end them, and the
 * HOTween component, put on a hidden GameObject kept across scenes the first time a tween is
 * made, advances every live tween each frame. When that object is destroyed (a new engine run)
 * every tween is dropped, and the next tween makes a new one. Written from the calls in src/.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
    public class HOTween : MonoBehaviour
    {
        private static HOTween _instance;
        private static List<ABSTweenComponent> _tweens = new List<ABSTweenComponent>();

        private float _lastRealtime;

        public static void Init()
        {
            EnsureInstance();
        }

        public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
        {
            return Make(p_target, p_duration, p_parms, false);
        }

        public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
        {
            return Make(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal), false);
        }

        /// <summary>
        /// Sets the given values at once and tweens back to the target's current ones.
        /// </summary>
        public static Tweener From(object p_target, float p_duration, TweenParms p_parms)
        {
            return Make(p_target, p_duration, p_parms, true);
        }

        /// <summary>
        /// Stops every tween of that target where it is (OnComplete is not called); returns how many.
        /// </summary>
        public static int Kill(object p_target)
        {
            int count = 0;
            foreach (ABSTweenComponent t in _tweens.ToArray())
            {
                if (t.registered && t.HasTarget(p_target))
                {
                    t.Kill();
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Completes every live tween: end values set, OnComplete called; returns how many.
        /// </summary>
        public static int Complete()
        {
            int count = 0;
            foreach (ABSTweenComponent t in _tweens.ToArray())
            {
                if (t.registered)
                {
                    t.Complete();
                    count++;
                }
            }
            return count;
        }

        public static List<Tweener> GetTweenersByTarget(object p_target, bool p_includeNestedTweens)
        {
            List<Tweener> result = new List<Tweener>();
            foreach (ABSTweenComponent t in _tweens)
            {
                Tweener tw = t as Tweener;
                if (tw != null && tw.HasTarget(p_target))
                {
                    result.Add(tw);
                }
                Sequence sq = t as Sequence;
                if (sq != null && p_includeNestedTweens)
                {
                    foreach (ABSTweenComponent item in sq.Items)
                    {
                        Tweener itw = item as Tweener;
                        if (itw != null && itw.HasTarget(p_target))
                        {
                            result.Add(itw);
                        }
                    }
                }
            }
            return result;
        }

        private static Tweener Make(object target, float duration, TweenParms parms, bool isFrom)
        {
            EnsureInstance();
            Tweener tw = new Tweener(target, duration, parms ?? new TweenParms(), isFrom);
            Add(tw);
            return tw;
        }

        internal static void Add(ABSTweenComponent t)
        {
            EnsureInstance();
            if (!t.registered)
            {
                t.registered = true;
                _tweens.Add(t);
            }
        }

        internal static void Remove(ABSTweenComponent t)
        {
            if (t.registered)
            {
                t.registered = false;
                _tweens.Remove(t);
            }
        }

        internal static void Report(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Debug.LogException(e);
        }

        private static void EnsureInstance()
        {
            if (_instance == null)
            {
                DropAll();
                GameObject go = new GameObject("HOTween");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<HOTween>();
            }
        }

        private static void DropAll()
        {
            foreach (ABSTweenComponent t in _tweens)
            {
                t.registered = false;
            }
            _tweens.Clear();
        }

        void Awake()
        {
            _lastRealtime = Time.realtimeSinceStartup;
        }

        void Update()
        {
            float now = Time.realtimeSinceStartup;
            float unscaled = Mathf.Max(now - _lastRealtime, 0f);
            _lastRealtime = now;
            float scaled = Time.deltaTime;
            foreach (ABSTweenComponent t in _tweens.ToArray())
            {
                if (!t.registered)
                {
                    continue;
                }
                try
                {
                    t.Step(t._updateType == UpdateType.TimeScaleIndependentUpdate ? unscaled : scaled);
                }
                catch (Exception e)
                {
                    Report(e);
                    t.Kill();
                }
            }
        }

        void OnDestroy()
        {
            if (ReferenceEquals(_instance, this))
            {
                DropAll();
                _instance = null;
            }
        }
    }
}
