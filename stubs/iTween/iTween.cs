/*
 * Stand-in for iTween as the game calls it: Hash builds the argument table, ScaleTo adds an
 * iTween component to the object that scales it to "scale" over "time" seconds (default 1) with
 * the frames and then sends "oncomplete" (to "oncompletetarget", else the object), and Stop
 * removes the object's iTweens. Easing is kept but the scale moves linearly. Written from the
 * calls in src/.
 */
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeOutExpo,
    }

    private Vector3 mFrom;
    private Vector3 mTo;
    private float mTime = 1f;
    private float mDelay;
    private float mElapsed;
    private bool mStarted;
    private bool mStopped;
    private Hashtable mArgs;

    /// <summary>
    /// Pairs of name and value into a table: Hash("scale", v, "time", 0.8f).
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.mArgs = args;
        tween.mTo = args["scale"] is Vector3 ? (Vector3)args["scale"] : target.transform.localScale;
        if (args["time"] != null)
        {
            tween.mTime = Convert.ToSingle(args["time"]);
        }
        if (args["delay"] != null)
        {
            tween.mDelay = Convert.ToSingle(args["delay"]);
        }
    }

    /// <summary>
    /// Stops and removes every iTween on the object, leaving the scale where it is.
    /// </summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.mStopped = true;
            Destroy(tween);
        }
    }

    void Update()
    {
        if (mStopped)
        {
            return;
        }
        mElapsed += Time.deltaTime;
        if (mElapsed < mDelay)
        {
            return;
        }
        if (!mStarted)
        {
            mStarted = true;
            mFrom = transform.localScale;
        }
        float t = mElapsed - mDelay;
        if (mTime <= 0f || t >= mTime)
        {
            transform.localScale = mTo;
            mStopped = true;
            Destroy(this);
            SendComplete();
        }
        else
        {
            transform.localScale = Vector3.Lerp(mFrom, mTo, t / mTime);
        }
    }

    private void SendComplete()
    {
        string method = mArgs["oncomplete"] as string;
        if (string.IsNullOrEmpty(method))
        {
            return;
        }
        GameObject receiver = mArgs["oncompletetarget"] as GameObject;
        if (receiver == null)
        {
            receiver = gameObject;
        }
        receiver.SendMessage(method, mArgs["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
    }
}
