/*
 * Holds the inspector-edited tables of named tween animations and sequences, and turns an entry
 * into HOTween parameters. StartAnimationByName resolves a name, checking sequences before single
 * animations, makes sure the target's GameObject has a KAnimationEffect, and hands the entry to
 * it. That component calls back into GetTPs and GetAPByName through the static Instance, which
 * Awake sets. Start initialises HOTween and logs clashing names, because each lookup returns only
 * the first match.
 */
using UnityEngine;
using Holoville.HOTween;
using System;
using Holoville.HOTween.Core;

public class KAnimationEffectConfig : MonoBehaviour
{
    [Serializable]
    public class AnimationParameters
    {
        public string animationName;
        public float delayTime;
        public float timeScale = 1f;
        public int loops = 1;
        public LoopType loopType;
        public UpdateType updateType = UpdateType.TimeScaleIndependentUpdate;

        public float durationTime;
        public bool usePos;
        public Vector3 localPosition = Vector3.zero;
        public bool useRot;
        public Vector3 localRotation = Vector3.zero;
        public bool useScale;
        public Vector3 localScale = Vector3.one;
        public bool useAlpha;
        public float alpha = 1f;
        public bool useColor;
        public Color color = Color.white;

        public EaseType easyTpye;

        public bool isFrom = false;
        /// <summary>
        /// When true, GetTPs adds the target's current transform value to position, rotation and
        /// scale, so those fields act as offsets rather than absolute targets.
        /// </summary>
        public bool isRelative = true;
    }

    [Serializable]
    public class AnimationSequence
    {
        public string sequenceName;
        public int loops = 1;
        public LoopType loopType;
        /// <summary>
        /// Each entry must be an animationName from animations, because PlaySequence passes the
        /// lookup result straight to GetTPs.
        /// </summary>
        public string[] anims;
    }

    public static KAnimationEffectConfig Instance;

    public AnimationParameters[] animations;

    public AnimationSequence[] sequences;


    /// <summary>
    /// Linear search that returns the first entry whose name matches, or null when none does.
    /// </summary>
    public AnimationParameters GetAPByName(string name)
    {
        foreach (var ap in animations)
        {
            if (ap.animationName.Equals(name))
            {
                return ap;
            }
        }
        return null;
    }

    public AnimationSequence GetASByName(string name)
    {
        foreach (var s in sequences)
        {
            if (s.sequenceName.Equals(name))
            {
                return s;
            }
        }
        return null;
    }

    public void StartAnimationByName(string name, Component c)
    {
        AnimationSequence animSequence = GetASByName(name);
        KAnimationEffect kAnim = c.gameObject.GetComponent<KAnimationEffect>();
        if (kAnim == null)
        {
            kAnim = c.gameObject.AddComponent<KAnimationEffect>();
        }
        // A sequence wins over an animation with the same name. An unknown name plays nothing and
        // leaves only the added component behind.
        if (animSequence != null)
        {            
            kAnim.PlaySequence(animSequence, c);
            return;
        }

        AnimationParameters ap = GetAPByName(name);
        if (ap != null)
        {
            kAnim.PlayAnim(ap, c);
        }

    }

    /// <summary>
    /// Builds the tween settings for one entry, and only the flagged properties are tweened.
    /// Relative targets are fixed from the transform at the moment of the call, so in a sequence
    /// every step is offset from the starting transform, not from the end of the previous step. For
    /// example, localPosition (0,1,0) on an object at (2,0,0) gives a target of (2,1,0), and
    /// relative useScale with the default (1,1,1) on a unit-scaled object gives (2,2,2).
    /// </summary>
    public TweenParms GetTPs(AnimationParameters ap, GameObject go)
    {        
        TweenParms tp = new TweenParms();
        tp.Delay(ap.delayTime);
        tp.TimeScale(ap.timeScale);
        tp.Loops(ap.loops, ap.loopType);
        tp.UpdateType(ap.updateType);
        if (ap.usePos)
        {
            if (ap.isRelative) tp.Prop("localPosition", ap.localPosition + go.transform.localPosition);
            else tp.Prop("localPosition", ap.localPosition);
        }
        if (ap.useRot)
        {
            if (ap.isRelative) tp.Prop("localRotation", ap.localRotation + go.transform.localEulerAngles);
            else tp.Prop("localRotation", ap.localRotation);
        }
        if (ap.useScale) {
            if (ap.isRelative) tp.Prop("localScale", ap.localScale + go.transform.localScale);
            else tp.Prop("localScale", ap.localScale);
        }
        // Alpha and color are always absolute and are set as named properties of the tweened
        // component.
        if (ap.useAlpha) tp.Prop("alpha", ap.alpha);
        if (ap.useColor) tp.Prop("color", ap.color);
        tp.Ease(ap.easyTpye);
        return tp;
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        HOTween.Init();
        for (int i=0; i < animations.Length; i++)
        {
            for (int j = 0; j < animations.Length; j++)
            {
                // Each duplicate pair is logged twice, once from each side. Sequence names are
                // checked only against animation names, not against each other.
                if (j != i && animations[i].animationName.Equals(animations[j].animationName))
                {
                    Debug.LogError("animationNameRepeat:" + animations[i].animationName);
                }
            }
            for (int j = 0; j < sequences.Length; j++)
            {
                if (animations[i].animationName.Equals(sequences[j].sequenceName))
                {
                    Debug.LogError("animationNameRepeat:" + animations[i].animationName);
                }
            }
        }
    }
}
