/*
 * Stand-in for NGUI's tween components: UITweener (plays over its duration with the frames, in
 * unscaled time, then disables itself) and TweenAlpha (fades the alpha of the UIWidget or
 * UIPanel on its object). Written from the calls in src/.
 */
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;

    private float mTime;
    private float mLastRealtime;

    /// <summary>
    /// Goes back to the start of the tween.
    /// </summary>
    public void ResetToBeginning()
    {
        mTime = 0f;
        mLastRealtime = Time.realtimeSinceStartup;
        OnUpdate(0f);
    }

    void Update()
    {
        float now = Time.realtimeSinceStartup;
        mTime += Mathf.Max(now - mLastRealtime, 0f);
        mLastRealtime = now;
        if (duration <= 0f || mTime >= duration)
        {
            OnUpdate(1f);
            enabled = false;
        }
        else
        {
            OnUpdate(mTime / duration);
        }
    }

    /// <summary>
    /// Sets the tweened value for the fraction f (0..1) of the tween.
    /// </summary>
    protected abstract void OnUpdate(float f);
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get
        {
            UIRect rect = GetComponent<UIRect>();
            return rect != null ? rect.alpha : 1f;
        }
        set
        {
            UIRect rect = GetComponent<UIRect>();
            if (rect != null)
            {
                rect.alpha = value;
            }
        }
    }

    protected override void OnUpdate(float f)
    {
        value = from + (to - from) * f;
    }

    /// <summary>
    /// Fades go's alpha from its current value to alpha over duration seconds (at once for 0).
    /// </summary>
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = go.GetComponent<TweenAlpha>();
        if (comp == null)
        {
            comp = go.AddComponent<TweenAlpha>();
        }
        comp.from = comp.value;
        comp.to = alpha;
        comp.duration = duration;
        comp.ResetToBeginning();
        if (duration <= 0f)
        {
            comp.OnUpdate(1f);
            comp.enabled = false;
        }
        else
        {
            comp.enabled = true;
        }
        return comp;
    }
}
