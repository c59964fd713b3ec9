/*
 * Plays configured tweens on a component through HOTween, either as a single animation or as a
 * chain built into a Sequence, and broadcasts the animation's name when a single animation
 * finishes. Neither entry point starts while any tweener already targets the component, so a
 * caller must kill existing tweens before it can restart an animation.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class KAnimationEffect : MonoBehaviour
{
    public static Action<string> OnAnimationCompleted;
    
    public void PlayAnim(KAnimationEffectConfig.AnimationParameters ap, Component c)
    {
        var tweeners = HOTween.GetTweenersByTarget(c, false).ToArray();
        if (tweeners.Length != 0)
        {
            return;
        }
        TweenParms tp = KAnimationEffectConfig.Instance.GetTPs(ap, c.gameObject);
        // The name is passed as the tween's callback parameter and read back as element 0 in
        // CompleteAnimation. Sequences get no such callback, so they raise no completion event.
        tp.OnComplete(CompleteAnimation, ap.animationName);
        if (ap.isFrom)
        {
            HOTween.From(c, ap.durationTime, tp);
        }
        else
        {
            HOTween.To(c, ap.durationTime, tp);
        }
    }

    public void PlaySequence(KAnimationEffectConfig.AnimationSequence s, Component c)
    {
        var tweeners = HOTween.GetTweenersByTarget(c, false).ToArray();
        if (tweeners.Length != 0)
        {
            return;
        }
        Sequence sq = new Sequence();
        foreach (var anim in s.anims)
        {
            KAnimationEffectConfig.AnimationParameters ap = KAnimationEffectConfig.Instance.GetAPByName(anim);
            TweenParms tp = KAnimationEffectConfig.Instance.GetTPs(ap, c.gameObject);
            if (ap.isFrom)
            {
                sq.Append(HOTween.From(c, ap.durationTime, tp));
            }
            else
            {
                sq.Append(HOTween.To(c, ap.durationTime, tp));
            }
        }
        // These loop settings repeat the whole chain, while each step keeps its own loops from
        // GetTPs.
        sq.loops = s.loops;
        sq.loopType = s.loopType;
        sq.Play();
    }

    private void CompleteAnimation(TweenEvent e)
    {
        if (OnAnimationCompleted != null)
        {
            OnAnimationCompleted((string)((object[])e.parms)[0]);
        }
    }
}
