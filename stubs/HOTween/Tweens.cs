/*
 * Stand-in for HOTween's tween objects: ABSTweenComponent (play, pause, kill, complete, loops),
 * Tweener (moves named fields and properties of one target from their values to the end values)
 * and Sequence (plays appended tweens one after another). The HOTween component advances them
 * with the frames. Written from the calls in src/.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
    public interface IHOTweenComponent
    {
    }

    public abstract class ABSTweenComponent : IHOTweenComponent
    {
        internal float _duration;
        internal int _loops = 1;
        internal LoopType _loopType = LoopType.Restart;
        internal float _delay;
        internal float _timeScale = 1f;
        internal UpdateType _updateType = UpdateType.Update;
        internal TweenDelegate.TweenCallback onComplete;
        internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
        internal object[] onCompleteParms;
        internal TweenDelegate.TweenCallback onUpdate;

        // Listed in HOTween's live tweens (a tween appended to a Sequence is not).
        internal bool registered;
        internal bool started;
        internal bool killed;
        private bool _isPaused;
        private bool _isComplete;
        private float _delayElapsed;
        // Time played after the delay, over all loops.
        private float _elapsed;

        internal void SetParms(ABSTweenComponentParms p)
        {
            _delay = p.delay;
            _loops = p.loops;
            _loopType = p.loopType;
            _timeScale = p.timeScale;
            _updateType = p.updateType;
            onComplete = p.onComplete;
            onCompleteWParms = p.onCompleteWParms;
            onCompleteParms = p.onCompleteParms;
            onUpdate = p.onUpdate;
        }

        /// <summary>
        /// Length of one loop.
        /// </summary>
        public float duration
        {
            get { return _duration; }
        }

        /// <summary>
        /// Time played inside the current loop.
        /// </summary>
        public float position
        {
            get
            {
                int loop;
                return LoopTime(_elapsed, out loop);
            }
            set
            {
                _elapsed = value;
                if (started)
                {
                    ApplyAt(_elapsed);
                }
            }
        }

        public int loops
        {
            get { return _loops; }
            set { _loops = value; }
        }

        public LoopType loopType
        {
            get { return _loopType; }
            set { _loopType = value; }
        }

        public bool isComplete
        {
            get { return _isComplete; }
        }

        public bool isPaused
        {
            get { return _isPaused; }
        }

        public virtual void Play()
        {
            _isPaused = false;
        }

        public void Pause()
        {
            _isPaused = true;
        }

        /// <summary>
        /// Stops the tween where it is; OnComplete is not called.
        /// </summary>
        public void Kill()
        {
            killed = true;
            HOTween.Remove(this);
        }

        /// <summary>
        /// Sets the end values at once and calls OnComplete. A tween that loops forever ends at the
        /// end of its first loop.
        /// </summary>
        public void Complete()
        {
            if (killed || _isComplete)
            {
                return;
            }
            if (!TargetsAlive())
            {
                Kill();
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            _elapsed = _loops >= 0 ? FullDuration : _duration;
            ApplyAt(_elapsed);
            Finish();
        }

        internal float FullDuration
        {
            get { return _loops >= 0 ? _duration * _loops : float.PositiveInfinity; }
        }

        // Length inside a Sequence: the delay and every loop (one loop when it loops forever).
        internal float SequenceLength
        {
            get { return _delay + (_loops > 0 ? _duration * _loops : _duration); }
        }

        /// <summary>
        /// Advances the tween by one frame's time.
        /// </summary>
        internal void Step(float dt)
        {
            if (killed || _isComplete || _isPaused)
            {
                return;
            }
            if (!TargetsAlive())
            {
                Kill();
                return;
            }
            float t = dt * _timeScale;
            if (_delayElapsed < _delay)
            {
                _delayElapsed += t;
                if (_delayElapsed < _delay)
                {
                    return;
                }
                t = _delayElapsed - _delay;
                _delayElapsed = _delay;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            _elapsed += t;
            bool end = _elapsed >= FullDuration;
            if (end)
            {
                _elapsed = FullDuration;
            }
            ApplyAt(_elapsed);
            Fire(onUpdate);
            if (end && !killed)
            {
                Finish();
            }
        }

        /// <summary>
        /// Sets the values at time t of a Sequence member's own timeline (its delay included).
        /// </summary>
        internal void SequenceGoto(float t)
        {
            float tt = Math.Min(t - _delay, _loops > 0 ? FullDuration : _duration);
            if (tt < 0)
            {
                if (started)
                {
                    ApplyAt(0);
                }
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            ApplyAt(tt);
        }

        private void Finish()
        {
            _isComplete = true;
            HOTween.Remove(this);
            Fire(onComplete);
            if (onCompleteWParms != null)
            {
                try
                {
                    onCompleteWParms(new TweenEvent(onCompleteParms));
                }
                catch (Exception e)
                {
                    HOTween.Report(e);
                }
            }
        }

        private static void Fire(TweenDelegate.TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                HOTween.Report(e);
            }
        }

        private float LoopTime(float t, out int loop)
        {
            if (_duration <= 0 || t <= 0)
            {
                loop = 0;
                return _duration <= 0 ? 0 : t;
            }
            // A time right on a loop's end belongs to that loop, so the last frame shows its end.
            loop = (int)Math.Ceiling(t / _duration) - 1;
            if (loop < 0)
            {
                loop = 0;
            }
            return t - loop * _duration;
        }

        private void ApplyAt(float t)
        {
            float f;
            int loop;
            if (_duration <= 0)
            {
                f = 1f;
                loop = 0;
            }
            else
            {
                f = LoopTime(t, out loop) / _duration;
            }
            if (_loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                f = 1f - f;
            }
            Apply(Mathf.Min(Mathf.Max(f, 0f), 1f));
        }

        internal abstract void Startup();
        internal abstract void Apply(float f);
        internal abstract bool TargetsAlive();
        internal abstract bool HasTarget(object target);
    }

    public class Tweener : ABSTweenComponent
    {
        internal object target;
        internal bool isFrom;
        private List<TweenProp> _props = new List<TweenProp>();

        internal Tweener(object p_target, float p_duration, TweenParms p_parms, bool p_isFrom)
        {
            target = p_target;
            _duration = p_duration;
            isFrom = p_isFrom;
            SetParms(p_parms);
            if (target != null)
            {
                foreach (TweenParms.PropEntry e in p_parms.props)
                {
                    TweenProp prop = TweenProp.Make(target, e);
                    if (prop != null)
                    {
                        _props.Add(prop);
                    }
                }
            }
            if (isFrom)
            {
                // A From tween shows its given values at once and goes back to the current ones.
                foreach (TweenProp prop in _props)
                {
                    prop.SetupFrom();
                    prop.Apply(0f);
                }
            }
        }

        internal override void Startup()
        {
            if (!isFrom)
            {
                foreach (TweenProp prop in _props)
                {
                    prop.SetupTo();
                }
            }
        }

        internal override void Apply(float f)
        {
            foreach (TweenProp prop in _props)
            {
                prop.Apply(f);
            }
        }

        internal override bool TargetsAlive()
        {
            UnityEngine.Object uo = target as UnityEngine.Object;
            return (object)uo == null || uo != null;
        }

        internal override bool HasTarget(object p_target)
        {
            return ReferenceEquals(target, p_target);
        }
    }

    public class Sequence : ABSTweenComponent
    {
        private List<ABSTweenComponent> _items = new List<ABSTweenComponent>();
        private List<float> _starts = new List<float>();

        /// <summary>
        /// An empty sequence; it starts playing when Play is called.
        /// </summary>
        public Sequence()
        {
        }

        /// <summary>
        /// Adds the tween at the end of the sequence and returns the sequence's new length.
        /// </summary>
        public float Append(IHOTweenComponent p_twMember)
        {
            ABSTweenComponent item = p_twMember as ABSTweenComponent;
            if (item == null)
            {
                return _duration;
            }
            HOTween.Remove(item);
            _starts.Add(_duration);
            _items.Add(item);
            _duration += item.SequenceLength;
            return _duration;
        }

        public override void Play()
        {
            base.Play();
            if (!registered && !killed && !isComplete)
            {
                HOTween.Add(this);
            }
        }

        internal IEnumerable<ABSTweenComponent> Items
        {
            get { return _items; }
        }

        internal override void Startup()
        {
        }

        internal override void Apply(float f)
        {
            float t = f * _duration;
            // Members not reached yet go back to their start (last first), then the reached ones
            // are set in order, so the member playing now is set last.
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                if (_starts[i] > t)
                {
                    _items[i].SequenceGoto(t - _starts[i]);
                }
            }
            for (int i = 0; i < _items.Count; i++)
            {
                if (_starts[i] <= t)
                {
                    _items[i].SequenceGoto(t - _starts[i]);
                }
            }
        }

        internal override bool TargetsAlive()
        {
            foreach (ABSTweenComponent item in _items)
            {
                if (!item.TargetsAlive())
                {
                    return false;
                }
            }
            return true;
        }

        internal override bool HasTarget(object p_target)
        {
            foreach (ABSTweenComponent item in _items)
            {
                if (item.HasTarget(p_target))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// One tweened member of a target: a field or property found by name, with its start and end
    /// values kept as float components (float, int, Vector2/3/4, Color), Euler angles (Quaternion)
    /// or a path (PlugVector3Path).
    /// </summary>
    internal class TweenProp
    {
        private enum Kind { Float, Int, Vector2, Vector3, Vector4, Color, Euler, Path }

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private Func<object> _get;
        private Action<object> _set;
        private Kind _kind;
        private object _value;
        private bool _isRelative;
        private bool _shortest;
        private float[] _start;
        private float[] _end;

        internal static TweenProp Make(object target, TweenParms.PropEntry e)
        {
            TweenProp p = new TweenProp();
            p._value = e.value;
            p._isRelative = e.isRelative;
            Type memberType = null;
            for (Type t = target.GetType(); t != null && memberType == null; t = t.BaseType)
            {
                PropertyInfo pi = t.GetProperty(e.name, Flags);
                if (pi != null && pi.CanRead && pi.CanWrite && pi.GetIndexParameters().Length == 0)
                {
                    memberType = pi.PropertyType;
                    p._get = () => pi.GetValue(target, null);
                    p._set = v => pi.SetValue(target, v, null);
                    break;
                }
                FieldInfo fi = t.GetField(e.name, Flags);
                if (fi != null && !fi.IsInitOnly && !fi.IsLiteral)
                {
                    memberType = fi.FieldType;
                    p._get = () => fi.GetValue(target);
                    p._set = v => fi.SetValue(target, v);
                    break;
                }
            }
            if (memberType == null)
            {
                return null;
            }

            // A string or Rect member, or any type not listed here, gives null in this stub, so
            // the member is silently left out of the tween; HOTween tweens strings and Rects as
            // well through its plugins.
            if (memberType == typeof(float)) p._kind = Kind.Float;
            else if (memberType == typeof(int)) p._kind = Kind.Int;
            else if (memberType == typeof(Vector2)) p._kind = Kind.Vector2;
            else if (memberType == typeof(Vector3)) p._kind = e.value is PlugVector3Path ? Kind.Path : Kind.Vector3;
            else if (memberType == typeof(Vector4)) p._kind = Kind.Vector4;
            else if (memberType == typeof(Color)) p._kind = Kind.Color;
            else if (memberType == typeof(Quaternion)) p._kind = Kind.Euler;
            else return null;

            if (p._kind == Kind.Euler)
            {
                PlugQuaternion pq = e.value as PlugQuaternion;
                if (pq != null)
                {
                    p._value = pq.endEuler;
                    p._isRelative = e.isRelative || pq.isRelative;
                }
                else if (e.value is Quaternion)
                {
                    p._value = ((Quaternion)e.value).eulerAngles;
                    p._shortest = true;
                }
                else if (!(e.value is Vector3))
                {
                    return null;
                }
            }
            else if (p._kind != Kind.Path)
            {
                float[] v = Components(e.value);
                if (v == null || v.Length != Components(p._get()).Length)
                {
                    return null;
                }
            }
            return p;
        }

        /// <summary>
        /// For To: start from the current value, end at the given one (or current + given).
        /// </summary>
        internal void SetupTo()
        {
            if (_kind == Kind.Path)
            {
                return;
            }
            _start = Current();
            _end = Add(Components(_value), _isRelative ? _start : null);
            if (_shortest)
            {
                Shorten(_start, _end);
            }
        }

        /// <summary>
        /// For From: start at the given value (or current + given), end at the current one.
        /// </summary>
        internal void SetupFrom()
        {
            if (_kind == Kind.Path)
            {
                return;
            }
            _end = Current();
            _start = Add(Components(_value), _isRelative ? _end : null);
            if (_shortest)
            {
                Shorten(_end, _start);
            }
        }

        internal void Apply(float f)
        {
            if (_kind == Kind.Path)
            {
                _set(((PlugVector3Path)_value).GetPoint(f));
                return;
            }
            if (_start == null)
            {
                return;
            }
            float[] v = new float[_start.Length];
            for (int i = 0; i < v.Length; i++)
            {
                // Values move linearly with the played fraction in this stub, while HOTween
                // applies an ease (EaseOutQuad unless set otherwise), so in-between values differ
                // from HOTween's even though the start and end values match.
                v[i] = _start[i] + (_end[i] - _start[i]) * f;
            }
            switch (_kind)
            {
                case Kind.Float: _set(v[0]); break;
                case Kind.Int: _set((int)Math.Round(v[0])); break;
                case Kind.Vector2: _set(new Vector2(v[0], v[1])); break;
                case Kind.Vector3: _set(new Vector3(v[0], v[1], v[2])); break;
                case Kind.Vector4: _set(new Vector4(v[0], v[1], v[2], v[3])); break;
                case Kind.Color: _set(new Color(v[0], v[1], v[2], v[3])); break;
                case Kind.Euler: _set(Quaternion.Euler(new Vector3(v[0], v[1], v[2]))); break;
            }
        }

        private float[] Current()
        {
            object cur = _get();
            if (_kind == Kind.Euler)
            {
                cur = ((Quaternion)cur).eulerAngles;
            }
            return Components(cur);
        }

        private static float[] Add(float[] a, float[] b)
        {
            if (b != null)
            {
                for (int i = 0; i < a.Length; i++)
                {
                    a[i] += b[i];
                }
            }
            return a;
        }

        // Moves each angle of 'to' by whole turns so it lies within 180 degrees of 'from'.
        private static void Shorten(float[] from, float[] to)
        {
            for (int i = 0; i < to.Length; i++)
            {
                float d = (to[i] - from[i]) % 360f;
                if (d > 180f) d -= 360f;
                if (d < -180f) d += 360f;
                to[i] = from[i] + d;
            }
        }

        private static float[] Components(object v)
        {
            if (v is float) return new float[] { (float)v };
            if (v is int) return new float[] { (int)v };
            if (v is double) return new float[] { (float)(double)v };
            if (v is Vector2) { Vector2 a = (Vector2)v; return new float[] { a.x, a.y }; }
            if (v is Vector3) { Vector3 a = (Vector3)v; return new float[] { a.x, a.y, a.z }; }
            if (v is Vector4) { Vector4 a = (Vector4)v; return new float[] { a.x, a.y, a.z, a.w }; }
            if (v is Color) { Color a = (Color)v; return new float[] { a.r, a.g, a.b, a.a }; }
            return null;
        }
    }
}
