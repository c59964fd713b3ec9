/*
 * Stand-in for HOTween's tween settings: TweenParms (the chained builder the game passes to
 * HOTween.To/From), its base ABSTweenComponentParms, the callback delegates and the enums the game
 * names. Written from the calls in src/; easing is kept but every tween moves linearly.
 */
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseOutCubic,
        EaseOutQuart,
        EaseInOutQuart,
        EaseOutQuint,
        EaseOutSine,
        EaseInOutSine,
        EaseInOutCirc,
        EaseOutBack,
        EaseInOutBack,
        EaseOutElastic,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    public enum UpdateType
    {
        // Advances by the scaled frame time (Time.deltaTime).
        Update,
        // Advances by the unscaled frame time, so it runs on while Time.timeScale is 0.
        TimeScaleIndependentUpdate,
    }

    public enum PathType
    {
        Linear,
    }

    /// <summary>
    /// Data handed to a TweenCallbackWParms: parms is the array given to OnComplete.
    /// </summary>
    public class TweenEvent
    {
        private object[] _parms;

        internal TweenEvent(object[] parms)
        {
            _parms = parms;
        }

        public object[] parms
        {
            get { return _parms; }
        }
    }

    public abstract class ABSTweenComponentParms
    {
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal float timeScale = 1f;
        internal Holoville.HOTween.UpdateType updateType = Holoville.HOTween.UpdateType.Update;
        internal TweenDelegate.TweenCallback onComplete;
        internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
        internal object[] onCompleteParms;
        internal TweenDelegate.TweenCallback onUpdate;
    }

    public class TweenParms : ABSTweenComponentParms
    {
        internal class PropEntry
        {
            public string name;
            public object value;
            public bool isRelative;
        }

        internal List<PropEntry> props = new List<PropEntry>();
        internal EaseType easeType = EaseType.Linear;

        /// <summary>
        /// Tweens the field or property of that name on the target to the value (or by it when
        /// relative). The value may also be a plugin (PlugQuaternion, PlugVector3Path).
        /// </summary>
        public TweenParms Prop(string p_propName, object p_endVal)
        {
            return Prop(p_propName, p_endVal, false);
        }

        public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative)
        {
            props.Add(new PropEntry { name = p_propName, value = p_endVal, isRelative = p_isRelative });
            return this;
        }

        public TweenParms Ease(EaseType p_easeType)
        {
            easeType = p_easeType;
            return this;
        }

        public TweenParms Delay(float p_delay)
        {
            delay = p_delay;
            return this;
        }

        /// <summary>
        /// Number of loops; -1 loops forever.
        /// </summary>
        public TweenParms Loops(int p_loops)
        {
            loops = p_loops;
            return this;
        }

        public TweenParms Loops(int p_loops, LoopType p_loopType)
        {
            loops = p_loops;
            loopType = p_loopType;
            return this;
        }

        public TweenParms TimeScale(float p_timeScale)
        {
            timeScale = p_timeScale;
            return this;
        }

        public TweenParms UpdateType(Holoville.HOTween.UpdateType p_updateType)
        {
            updateType = p_updateType;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
        {
            onComplete = p_function;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
        {
            onCompleteWParms = p_function;
            onCompleteParms = p_funcParms;
            return this;
        }

        public TweenParms OnUpdate(TweenDelegate.TweenCallback p_function)
        {
            onUpdate = p_function;
            return this;
        }
    }
}

namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(Holoville.HOTween.TweenEvent p_callbackData);
    }
}
