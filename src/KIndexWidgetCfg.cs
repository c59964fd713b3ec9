/*
 * Tuning values for an index screen, plus static helpers that draw random durations and angles
 * from them through Instance, which OnEnable assigns.
 */
using UnityEngine;
using System;

public class KIndexWidgetCfg : MonoBehaviour
{

    [Serializable]
    public class shopItem
    {
        public int shopItemId;
        public int shopItemCount;
    }
    public static KIndexWidgetCfg Instance;

    public Vector3 scale = new Vector3(20f, 20f, 20f);

    public Vector3 logoCentre = new Vector3(0f, 15f, -40f);

    public float logoRadius = 230f;

    public float startPointRadius = 100f;

    public float angleMin1 = -2.1f;
    public float angleMax1 = 2.1f;
    public float angleMin2 = 0f;
    public float angleMax2 = 0f;

    public float durationMin = 4f;
    public float durationMax = 7f;

    public float angleInterval = 0.1f;

    public shopItem[] shopItems;

    public static float GetDuration()
    {
        return UnityEngine.Random.Range(Instance.durationMin, Instance.durationMax);
    }

    private float _lastAngle = 0f;
    /// <summary>
    /// Chooses one of the two angle ranges with equal odds, since Random.Range(1, 3) yields 1 or 2.
    /// It redraws recursively while the result lies within angleInterval of the previous angle.
    /// With the defaults the second range always gives 0, so that pick is redrawn whenever the last
    /// angle was within 0.1 of 0.
    /// </summary>
    public static float GetAngle()
    {
        float angle;
        int seed = UnityEngine.Random.Range(1, 3);
        if (seed == 1)
        {
            angle = UnityEngine.Random.Range(Instance.angleMin1, Instance.angleMax1);
        }
        else
        {
            angle = UnityEngine.Random.Range(Instance.angleMin2, Instance.angleMax2);
        }

        if (Mathf.Abs(Instance._lastAngle - angle) < Instance.angleInterval)
        {
            angle = GetAngle();
        }

        Instance._lastAngle = angle;

        return angle;
    }

    void OnEnable()
    {
        Instance = this;
    }
}
