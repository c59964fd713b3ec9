/*
 * Stand-in for NGUI's controls and events: EventDelegate, UIEventListener, UIWidgetContainer,
 * UIButton, UIToggle, UIInput, UIProgressBar, UISlider, UIGrid, UIScrollView, UIDragScrollView
 * and UIDragObject. A click arrives as the "OnClick" message (see UICamera.Click). Written from
 * the calls in src/.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One callback in a list of callbacks (UIButton.onClick, UIToggle.onChange).
/// </summary>
public class EventDelegate
{
    public delegate void Callback();

    private Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public void Execute()
    {
        if (mCallback != null)
        {
            mCallback();
        }
    }

    /// <summary>
    /// Adds the callback unless the list holds it already; returns its entry.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        foreach (EventDelegate del in list)
        {
            if (del != null && del.mCallback == callback)
            {
                return del;
            }
        }
        EventDelegate ed = new EventDelegate(callback);
        list.Add(ed);
        return ed;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return false;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].mCallback == callback)
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs every callback of the list in order.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate del in list.ToArray())
        {
            if (del != null)
            {
                del.Execute();
            }
        }
    }
}

/// <summary>
/// Gives a GameObject click callbacks by code: UIEventListener.Get(go).onClick += ...
/// </summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    /// <summary>
    /// The listener on go, added when it has none.
    /// </summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButton : UIWidgetContainer
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        EventDelegate.Execute(onClick);
    }
}

public class UIToggle : UIWidgetContainer
{
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] bool mIsActive = false;

    /// <summary>
    /// Set by code, the value changes quietly; a click flips it and runs onChange.
    /// </summary>
    public bool value
    {
        get { return mIsActive; }
        set { mIsActive = value; }
    }

    void OnClick()
    {
        mIsActive = !mIsActive;
        EventDelegate.Execute(onChange);
    }
}

/// <summary>
/// A text field. Its value is shown in its label (taken from the children when not set).
/// </summary>
public class UIInput : MonoBehaviour
{
    public UILabel label;

    [SerializeField] protected string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value ?? "";
            if (label != null)
            {
                label.text = mValue;
            }
        }
    }

    void Awake()
    {
        if (label == null)
        {
            label = GetComponentInChildren<UILabel>();
        }
    }
}

public class UIProgressBar : UIWidgetContainer
{
    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;

    [SerializeField] protected float mValue = 1f;

    /// <summary>
    /// Fill from 0 to 1.
    /// </summary>
    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Min(Mathf.Max(value, 0f), 1f); }
    }
}

public class UISlider : UIProgressBar
{
}

/// <summary>
/// Lays its active children out in a row or column, in hierarchy order.
/// </summary>
public class UIGrid : UIWidgetContainer
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    /// <summary>
    /// Horizontal: child i at x = i * cellWidth; vertical: at y = -i * cellHeight. z is kept.
    /// </summary>
    public void Reposition()
    {
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            float z = child.localPosition.z;
            if (arrangement == Arrangement.Horizontal)
            {
                child.localPosition = new Vector3(cellWidth * index, 0f, z);
            }
            else
            {
                child.localPosition = new Vector3(0f, -cellHeight * index, z);
            }
            index++;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
    }

    public Movement movement = Movement.Horizontal;

    /// <summary>
    /// Brings the view back to its start. Nothing is ever dragged here, so it is always there.
    /// </summary>
    public void ResetPosition()
    {
    }
}

public class UIDragScrollView : MonoBehaviour
{
}

public class UIDragObject : MonoBehaviour
{
    public enum DragEffect
    {
        Momentum,
    }

    public Transform target;
    public UIPanel panelRegion;
    public Vector3 dragMovement = new Vector3(1f, 1f, 1f);
    public bool restrictWithinPanel = false;
    public DragEffect dragEffect = DragEffect.Momentum;
}
