/*
 * A trigger that raises ChangeWayEvent once per enable, when a collider without KMovingForward
 * enters it. Auto mode raises the event at once with eventType true. Other modes raise it with
 * eventType false and, when timePass is positive, raise it again with true after timePass seconds
 * of fixed updates.
 */
using UnityEngine;
using System;

//人为触发spilt的类
public class KTriggerChangeWay : MonoBehaviour
{
    /// <summary>
    /// Static and set just before each raise, so it describes the most recent raise across all
    /// triggers.
    /// </summary>
    public static bool eventType = false;
    public KMoveRope.CtrlType ctrlType; //控制方式
    public int targetWay = 0; //目标的路段
    public float timePass = 1.0f; //控制间隔
    private bool needDelay; //是否需要延时操作
    private bool clockStart; //计时开始
    private float timer; //计数时间
    public GameObject catchFxPrefab;

    public static event Action<KTriggerChangeWay> ChangeWayEvent;

    void Start()
    {

    }

    void OnEnable()
    {
        timer = timePass;
        clockStart = false;
        needDelay = timePass > 0.0f;
        collider.enabled = true;
    }

    void FixedUpdate()
    {
        if (needDelay && clockStart)
        {
            // With timePass 1 and a 0.02 step, the timer reaches zero after about 50 steps, and
            // the event fires on the step after that.
            if (timer <= 0.0f)
            {
                timer = timePass;
                clockStart = false;
                eventType = true;
                if (ChangeWayEvent != null) ChangeWayEvent(this);

            }
            else
            {
                timer -= Time.fixedDeltaTime;
            }

        }
    }

    //碰撞检测
    void OnTriggerEnter(Collider col)
    {
        if (col.GetComponent<KMovingForward>() != null) return;
        collider.enabled = false;
        switch (this.ctrlType)
        {
            case KMoveRope.CtrlType.Auto:
                eventType = true;
                if (ChangeWayEvent != null) ChangeWayEvent(this);
                break;
            default:
                eventType = false;
                clockStart = true;
                if (ChangeWayEvent != null) ChangeWayEvent(this);
                break;
        }
    }

    public void playFx()
    {
        if (catchFxPrefab)
        {
            TransformUtils.Instantiate(catchFxPrefab, transform);
        }
    }
}
