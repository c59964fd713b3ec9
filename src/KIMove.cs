/*
 * Base class for moving the player across three lanes numbered -1, 0 and 1. The lateral offset
 * `realPos`, the lane-change switch and the input flags are static, so every mover shares them.
 * Most of the virtual hooks here are empty and are filled in by subclasses. `CalculateWay` and
 * `CalculateRealPos` convert between a lane number and its offset.
 */
using UnityEngine;

public class KIMove
{
    /// <summary>
    /// Spacing between neighbouring lane centres, so `realPos` settles at -offset, 0 or offset.
    /// </summary>
    public static float offset = 3.9f; // 横向完整距离3.9

    /// <summary>
    /// Subclasses assign this when they are enabled; `KMoveCao.SetEnable(true)` does so.
    /// </summary>
    public static KIMove Instance;
    public KPlayerController KPC;

    /// <summary>
    /// Lateral displacement along `transformHelper.right`, added to the logical position when
    /// placing the player and the ray origins.
    /// </summary>
    public static float realPos = 0;

    public float ySpeed;
    public int jumpCount;

    /// <summary>
    /// When false, `realPos` is forced to 0 and sideways swipes are rejected.
    /// </summary>
    public static bool changeWayAble = true;

    public static bool pauseCtrl;

    public static bool exchangeCtrlLR;

    public bool isDriftAble;
    public bool driftDir;

    public virtual void SetEnable(bool enable)
	{

	}

    public virtual void SetChangeWayAble(bool value)
    {
        changeWayAble = value;
    }

    public virtual void ChangeWay(bool dir)
	{

	}

    public virtual void ChangeWayTo(int way)
    {

    }

    public virtual void Ctrl(KInputManager2.SwipeDir dir)
    {

    }

    public virtual void TurnRight()
    {
    }

    public virtual void TurnLeft()
    {

    }

    public virtual void TurnNone()
    {

    }

    public virtual void StartDrift(bool driftDir)
    {
        Debug.Log("开始漂移");
        isDriftAble = true;
        this.driftDir = driftDir;
        KPC.kPlayer.isDrifting = true;
    }

    public virtual void EndDrift()
    {
        Debug.Log("结束漂移");
        isDriftAble = false;
        TurnNone();
    }

    /// <summary>
    /// Splits lanes at half the offset, with strict comparisons. With offset 3.9 the split is at
    /// 1.95: a `realPos` of 2 gives lane 1, and exactly 1.95 gives lane 0. While lane changes are
    /// disabled the lane is left as it is.
    /// </summary>
    public virtual void CalculateWay()
    {
        if (changeWayAble)
        {
            if (realPos > offset * 0.5f)
            {
                KPC.way = 1;
            }
            else if (realPos < -offset * 0.5f)
            {
                KPC.way = -1;
            }
            else
            {
                KPC.way = 0;
            }
        }
    }

    /// <summary>
    /// Inverse of `CalculateWay`. A lane outside -1..1 leaves `realPos` unchanged.
    /// </summary>
    public virtual void CalculateRealPos()
    {
        if (changeWayAble)
        {
            switch (KPC.way)
            {
                case -1:
                    realPos = -offset;
                    break;
                case 0:
                    realPos = 0;
                    break;
                case 1:
                    realPos = offset;
                    break;
            }
        }
        else
        {
            realPos = 0;
        }
    }

    public virtual void FixedUpdate()
    {

    }

    public virtual void Update()
    {

    }
}
