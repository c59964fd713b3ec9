/*
 * Receives animation-event calls and turns FootDown and HideBun into static events for listeners,
 * while BasketBall plays a random numbered sound.
 */
using UnityEngine;

/// <summary>
/// 动画动作点的接收
/// </summary>
public class KAnimationPoint : MonoBehaviour
{
    public static event System.Action<KAnimationPoint> AnimationPointEvent;
    public static event System.Action<string> AnimationPointTypeEvent;

    public void FootDown()
    {
        if (AnimationPointEvent != null)
        {
            AnimationPointEvent(this);
        }
    }

    public void HideBun()
    {
        if(AnimationPointTypeEvent != null)
        {
            AnimationPointTypeEvent("hideBun");
        }
    }

    public void BasketBall()
    {
        // Integer Random.Range excludes its upper bound, so this picks basketball1, basketball2 or
        // basketball3.
        KGameSource.Instance.PlaySound("basketball" + Random.Range(1,4));
    }
}
