/*
 * Stand-in for FingerGestures: one FingerGestures component in the scene reads the mouse from
 * Input each frame and recognizes one finger's drag (Started when the pressed mouse first moves,
 * Updated while it moves, Ended on release) and swipe (on release after a move of at least
 * 40 pixels, in the direction of the larger axis). It sends "OnDrag"(DragGesture),
 * "OnSwipe"(SwipeGesture) and "OnFingerEvent"(FingerEvent, on press and release) to every active
 * behaviour in the scene that declares that method. Written from the calls in src/.
 */
using System;
using System.Reflection;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    public enum SwipeDirection
    {
        Right,
        Left,
        Up,
        Down,
    }

    public interface IFingerList
    {
        Finger this[int index] { get; }
    }

    public class Finger
    {
        internal Vector2 position;
        internal Vector2 startPosition;

        public int Index
        {
            get { return 0; }
        }

        public Vector2 Position
        {
            get { return position; }
        }

        public Vector2 StartPosition
        {
            get { return startPosition; }
        }
    }

    internal class FingerList : IFingerList
    {
        private Finger[] mFingers;

        public FingerList(params Finger[] fingers)
        {
            mFingers = fingers;
        }

        public Finger this[int index]
        {
            get { return mFingers[index]; }
        }
    }

    // Smallest move, in pixels, that makes a swipe.
    const float SwipeMinDistance = 40f;

    private bool mDown;
    private bool mDragging;
    private Vector2 mStart;
    private Vector2 mLast;
    private GameObject mSelection;

    void Update()
    {
        Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        bool held = Input.GetMouseButton(0);
        if (!mDown && (Input.GetMouseButtonDown(0) || held))
        {
            mDown = true;
            mDragging = false;
            mStart = pos;
            mLast = pos;
            mSelection = PickObject(pos);
            Send("OnFingerEvent", new FingerEvent());
        }
        if (!mDown)
        {
            return;
        }
        if (held)
        {
            if (pos.x != mLast.x || pos.y != mLast.y)
            {
                if (!mDragging)
                {
                    mDragging = true;
                    Send("OnDrag", MakeDrag(ContinuousGesturePhase.Started, mStart, pos));
                }
                else
                {
                    Send("OnDrag", MakeDrag(ContinuousGesturePhase.Updated, pos, pos));
                }
                mLast = pos;
            }
            return;
        }

        // Released.
        mDown = false;
        if (mDragging)
        {
            Send("OnDrag", MakeDrag(ContinuousGesturePhase.Ended, pos, pos));
        }
        Vector2 move = pos - mStart;
        if (move.sqrMagnitude >= SwipeMinDistance * SwipeMinDistance)
        {
            SwipeGesture swipe = new SwipeGesture();
            Fill(swipe, pos, pos);
            if (Mathf.Abs(move.x) >= Mathf.Abs(move.y))
            {
                swipe.direction = move.x > 0 ? SwipeDirection.Right : SwipeDirection.Left;
            }
            else
            {
                swipe.direction = move.y > 0 ? SwipeDirection.Up : SwipeDirection.Down;
            }
            Send("OnSwipe", swipe);
        }
        Send("OnFingerEvent", new FingerEvent());
        mDragging = false;
        mSelection = null;
    }

    private DragGesture MakeDrag(ContinuousGesturePhase phase, Vector2 position, Vector2 fingerPos)
    {
        DragGesture drag = new DragGesture();
        drag.phase = phase;
        Fill(drag, position, fingerPos);
        return drag;
    }

    private void Fill(Gesture g, Vector2 position, Vector2 fingerPos)
    {
        Finger finger = new Finger();
        finger.position = fingerPos;
        finger.startPosition = mStart;
        g.position = position;
        g.selection = mSelection;
        g.fingers = new FingerList(finger);
    }

    // The object hit by a ray from the main camera through the screen point, UI layer excluded.
    private static GameObject PickObject(Vector2 screenPos)
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return null;
        }
        Ray ray = cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
        RaycastHit hit;
        if (Physics.Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity, ~(1 << 5)))
        {
            return hit.collider.gameObject;
        }
        return null;
    }

    // Calls the message on every active, enabled behaviour whose class declares it for this argument.
    private static void Send(string message, object arg)
    {
        foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
        {
            MonoBehaviour mb = o as MonoBehaviour;
            if (mb == null || !mb.enabled || !mb.gameObject.activeInHierarchy)
            {
                continue;
            }
            MethodInfo method = FindMethod(mb.GetType(), message, arg.GetType());
            if (method == null)
            {
                continue;
            }
            try
            {
                method.Invoke(mb, new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }

    private static MethodInfo FindMethod(Type type, string name, Type argType)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(flags))
            {
                if (m.Name != name)
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType))
                {
                    return m;
                }
            }
        }
        return null;
    }
}

public enum ContinuousGesturePhase
{
    None,
    Started,
    Updated,
    Ended,
}

public class Gesture
{
    internal Vector2 position;
    internal GameObject selection;
    internal FingerGestures.IFingerList fingers;

    /// <summary>
    /// The fingers of the gesture; here only one, Fingers[0].
    /// </summary>
    public FingerGestures.IFingerList Fingers
    {
        get { return fingers; }
    }

    public Vector2 Position
    {
        get { return position; }
    }

    /// <summary>
    /// The object under the finger where the gesture began, or null.
    /// </summary>
    public GameObject Selection
    {
        get { return selection; }
    }
}

public class ContinuousGesture : Gesture
{
    internal ContinuousGesturePhase phase;

    public ContinuousGesturePhase Phase
    {
        get { return phase; }
    }
}

public class DiscreteGesture : Gesture
{
}

public class DragGesture : ContinuousGesture
{
}

public class SwipeGesture : DiscreteGesture
{
    internal FingerGestures.SwipeDirection direction;

    public FingerGestures.SwipeDirection Direction
    {
        get { return direction; }
    }
}

/// <summary>
/// A finger going down or up.
/// </summary>
public class FingerEvent
{
}
