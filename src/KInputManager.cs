/*
 * Turns touch and mouse input into static events for gameplay. HandleTouch runs each frame from
 * Update, follows the first touch and reports its horizontal movement in world units through
 * OnTouchMoveEvent, sending 0 when the touch ends. HandleMouse records a press, then on release
 * classifies the stroke as a swipe, a tap or a double tap and raises OnTouchEvent or
 * OnTouchTapEvent. The stroke state lives in one struct that is reused for every stroke.
 */
using System;

using UnityEngine;

public class TouchEventArgs
{
	public float distance;
	public Vector2 position;

	/// <summary>
	/// There is one shared instance. Each SetTouchEventArgs call overwrites it, so anyone holding
	/// an earlier result sees the new values.
	/// </summary>
	static public readonly TouchEventArgs	Current = new TouchEventArgs();
	static public TouchEventArgs			SetTouchEventArgs(float d, Vector2 p)
	{
		Current.distance = d;
		Current.position = p;
		return Current;
	}
}


public class KInputManager : MonoBehaviour
{
	public static KInputManager Instance = null;

    private struct Swipe
    {
        public bool started;
        public bool touched;
        public float beginTime;
        public float endTime;
        public Vector2 beginPoint;
        public Vector2 endPoint;
        public Vector2 lastPoint;
    }

    [Serializable]
    public class SwipeParams
    {
        /// <summary>
        /// minDistance is measured in world units at depth 2 from the camera; maxDoubleTap is the
        /// number of seconds allowed between releases.
        /// </summary>
        public float minDistance = 0.1f;
        public float maxDoubleTap = 0.3f;
    }

    public enum inputType {
		touch,
		acceleration
	}

	public enum touchType {
		tap,
		doubleTap,
		longPress,
		swipeUp,
		swipeLeft,
		swipeRight,
		spipeDown
	}

    public static inputType currInputType = inputType.touch;

	public static event Action<touchType>		OnTouchEvent		;
    public static event Action<float>			OnTouchMoveEvent	;
	public static event Action<Vector2>			OnTouchTapEvent		;

	public static Vector3 acceleration;
	public	float accelerationDamping;

    public	SwipeParams		swipeParams	;

    private float       _lastTapTime    ;
    private Swipe       _currentSwipe   ;

    /// <summary>
    /// Extra margin an upward stroke must exceed before it counts as Up.
    /// </summary>
    private float       upAddition      = 0.2f;

    void HandleAccelerometer()
    {
        if (currInputType == inputType.acceleration)
        {
            Vector3 move = Input.acceleration;

            move.Normalize();

            // Damping sets how far each frame moves toward the new reading. With damping 0.1, an
            // old value of 0 and a reading of 1 become 0.1.
            acceleration.x = Mathf.Lerp(acceleration.x, move.x, accelerationDamping);
            acceleration.y = Mathf.Lerp(acceleration.y, move.y, accelerationDamping);
            acceleration.z = Mathf.Lerp(acceleration.z, move.z, accelerationDamping);
        }
    }

    void HandleMouse()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _currentSwipe.started       = true;
            _currentSwipe.beginTime     = Time.time;
            _currentSwipe.beginPoint    = Input.mousePosition;
            _currentSwipe.lastPoint     = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            _currentSwipe.endTime       = Time.time;
            _currentSwipe.endPoint      = Input.mousePosition;

            SwipeDir swipeDir = AnalyzeSwipe(_currentSwipe);
            if (swipeDir != SwipeDir.No)
            {
                OnSwipe(swipeDir);
                _currentSwipe.started = false;
            }
            else
            {
				// A release within maxDoubleTap seconds of the last non-swipe release is a double
				// tap; for example, 0.2 s after counts with the default of 0.3. The tap time is
				// updated in both cases.
				if (Time.time - _lastTapTime < swipeParams.maxDoubleTap)
				{
					OnDoubleTap();
				}
				else
				{
					OnTap(_currentSwipe.endPoint);
				}
				_lastTapTime = Time.time;
            }
			
			if(OnTouchMoveEvent != null)
				OnTouchMoveEvent(0f);
        }

        if (_currentSwipe.started)
        {
			if (OnTouchMoveEvent != null)
			{
				// The pixel change since the last frame is scaled by 0.01, so 50 pixels to the
				// right gives 0.5. lastPoint only advances while a listener exists.
				float d = Input.mousePosition.x - _currentSwipe.lastPoint.x;
				OnTouchMoveEvent(d * 0.01f);
                _currentSwipe.lastPoint = Input.mousePosition;
            }
        }
    }

    void HandleTouch()
    {
        if (Input.touchCount > 0)
        {
            Touch touchEvent = Input.GetTouch(0);

            if (touchEvent.phase == TouchPhase.Began)
            {
                _currentSwipe.started = true;
                _currentSwipe.touched = true;
                _currentSwipe.beginPoint    = touchEvent.position;
                _currentSwipe.beginTime     = Time.time;
            }

            if (OnTouchMoveEvent != null)
            {
                if (touchEvent.phase == TouchPhase.Ended || touchEvent.phase == TouchPhase.Canceled)
                {
                    OnTouchMoveEvent(0f);
                }
                else
                {
                    // Both points are projected at depth 2, and the world offset is measured along
                    // the x axis.
                    Vector3 currentPoint = Camera.main.ScreenToWorldPoint(new Vector3(touchEvent.position.x, touchEvent.position.y, 2));
                    Vector3 beginPoint = Camera.main.ScreenToWorldPoint(new Vector3(_currentSwipe.beginPoint .x, _currentSwipe.beginPoint .y, 2));
                    Vector3 distance= currentPoint - beginPoint ;
                    float length = Vector3.Dot(distance, Vector3.right);
				    OnTouchMoveEvent(length);

                    // Resetting the begin point makes each frame report only the movement since
                    // the previous frame, not the total.
                    _currentSwipe.beginPoint = touchEvent.position;
                }
            }
        }
    }

    /// <summary>
    /// The length test uses world units, but the direction uses the screen pixel offset. An axis
    /// wins only if its projection beats the current best, so ties keep the earlier axis. Example:
    /// an offset of (30, -50) scores -50 up, 50 down, -30 left and 30 right, which gives Dn.
    /// </summary>
    private SwipeDir AnalyzeSwipe(Swipe swipe)
    {
        // analyze, which swipe it is
        Vector3 beginPoint = Camera.main.ScreenToWorldPoint(new Vector3(swipe.beginPoint.x, swipe.beginPoint.y, 2));
        Vector3 endPoint = Camera.main.ScreenToWorldPoint(new Vector3(swipe.endPoint .x, swipe.endPoint .y, 2));

        float distance = Vector3.Distance(endPoint, beginPoint);

        if (distance < swipeParams.minDistance) return SwipeDir.No;

        Vector3 direction = swipe.endPoint - swipe.beginPoint;
        SwipeDir f = SwipeDir.No;

		float max = 0;
		
		float d = Vector3.Dot(direction, Vector3.up);
		if (d > max + upAddition)
		{
			max = d;
			f = SwipeDir.Up;
		}
		d = Vector3.Dot(direction, Vector3.down);
		if (d > max)
		{
			max = d;
			f = SwipeDir.Dn;
		}
		d = Vector3.Dot(direction, Vector3.left);
		if (d > max)
		{
			max = d;
			f = SwipeDir.Lt;
		}
		d = Vector3.Dot(direction, Vector3.right);
		if (d > max)
		{
			f = SwipeDir.Rt;
		}
			
        return f;
    }

	private void OnTap(Vector2 point)
	{
		if (OnTouchTapEvent != null)
			OnTouchTapEvent(point);
	}

    private void OnDoubleTap()
    {
        if (OnTouchEvent != null)
            OnTouchEvent(touchType.doubleTap);
    }

    /// <summary>
    /// Double taps and swipes share OnTouchEvent, while single taps go to OnTouchTapEvent with the
    /// screen point.
    /// </summary>
    private void OnSwipe(SwipeDir swipeDir)
    {
        if (OnTouchEvent != null)
        {
            switch (swipeDir)
            {
                case SwipeDir.Lt: OnTouchEvent(touchType.swipeLeft); break;
                case SwipeDir.Rt: OnTouchEvent(touchType.swipeRight); break;
                case SwipeDir.Up: OnTouchEvent(touchType.swipeUp); break;
                case SwipeDir.Dn: OnTouchEvent(touchType.spipeDown); break;
            }
        }
    }

	void Awake()
	{
		Instance = this;
	}

    void Update()
    {
        HandleTouch();
    }
}
