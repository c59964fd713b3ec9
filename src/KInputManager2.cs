/*
 * Reads the mouse as either drag or swipe input, chosen each frame by the static inputType. Drag
 * mode keeps the pixel offset from the press point in dragX and dragY and raises start and end
 * events. Swipe mode fixes a direction once the pointer moves more than dis pixels. On release it
 * raises a click and passes the position to KIGameMode.
 */
using System;

using UnityEngine;

public class KInputManager2 : MonoBehaviour
{
	public enum SwipeDir {
		None,
		Left,
		Right,
		Up,
		Down,
	}

	public enum InputType {
		swipe,
		drag
	}

	public static InputType inputType = InputType.swipe;

	public static event Action<SwipeDir>	OnTouchEvent;
    public static event Action<Drag>        OnDragEvent;
	public static event Action<Vector3>		OnClickEvent;
	
	/// <summary>
	/// Pixel distance along one axis that must be passed before a swipe direction is chosen.
	/// </summary>
	public int	dis = 20;
	
	private bool		activeInput;
	private SwipeDir	directInput;
	
	private Vector3 currentPos;
	
	[HideInInspector]public static float dragX;
    [HideInInspector]public static float dragY;

	private float startDragX;
	private float startDragY;
	
	
    public enum Drag {
        Start,
        End,
    }

	void DragInput()
    {
		if(Input.GetMouseButtonDown(0))
        {
			// Offsets are measured from the press point, not per frame, and keep their last values
			// after release.
			dragX = 0.0f;
	        dragY = 0.0f;
			startDragX = Input.mousePosition.x;
	        startDragY = Input.mousePosition.y;

            if(OnDragEvent != null)
                OnDragEvent(Drag.Start);
			
	        activeInput = true;
	    }
	    else if(Input.GetMouseButtonUp(0))
        {
	        activeInput = false;

            if (OnDragEvent != null)
                OnDragEvent(Drag.End);
        }

	    if(activeInput)
        {
			dragX = Input.mousePosition.x - startDragX;
            dragY = Input.mousePosition.y - startDragY;
	    }
	}
	
	void DirectionAngleInput()
    {
		if(Input.GetMouseButtonDown(0))
        {
			currentPos = Input.mousePosition;
			activeInput = true;
		}
		
		// While the button is held and no direction is fixed, OnTouchEvent fires every frame,
		// sending None until the threshold is passed. Fixing a direction clears activeInput, so
		// that direction is sent once and nothing more is sent until the next press.
		if(Input.GetMouseButton(0) && activeInput)
        {
			// Example with dis 20: a move of (30, 40) passes the x test with an angle of about 53,
			// so it counts as Up. A move of (-30, 40) gives about -53 on the left side, which is
			// also Up.
			float angle = GetAngle(currentPos, Input.mousePosition);
			
			if(Input.mousePosition.x - currentPos.x > dis) {
				if(angle < 45 && angle > -45) {
					directInput = SwipeDir.Right;
					activeInput = false;
				}
				else if(angle >= 45) {
					directInput = SwipeDir.Up;
					activeInput = false;
				}
				else if(angle <= -45) {
					directInput = SwipeDir.Down;
					activeInput = false;
				}
			} else if(Input.mousePosition.x - currentPos.x < -dis) {
				if(angle < 45 && angle > -45) {
					directInput = SwipeDir.Left;
					activeInput = false;
				}
				else if(angle >= 45) {
					directInput = SwipeDir.Down;
					activeInput = false;
				}
				else if(angle <= -45) {
					directInput = SwipeDir.Up;
					activeInput = false;
				}
			} else if(Input.mousePosition.y - currentPos.y > dis) {
				if(Input.mousePosition.x - currentPos.x >= 0) {
					if(angle > 45) {
						directInput = SwipeDir.Up;
						activeInput = false;
					}
					else if(angle <= 45 && angle >= -45) {
						directInput = SwipeDir.Right;
						activeInput = false;
					}
				} 
				else if(Input.mousePosition.x - currentPos.x < 0) {
					if(angle < -45) {
						directInput = SwipeDir.Up;
						activeInput = false;
					}
					else if(angle >= -45) {
						directInput = SwipeDir.Left;
						activeInput = false;
					}
				} 
			} else if(Input.mousePosition.y - currentPos.y < -dis) {
				if(Input.mousePosition.x - currentPos.x >= 0) {
					if(angle < -45) {
						directInput = SwipeDir.Down;
						activeInput = false;
					}
					else if(angle >= -45) {
						directInput = SwipeDir.Right;
						activeInput = false;
					}
				} 
				else if(Input.mousePosition.x - currentPos.x < 0) {
					if(angle > 45) {
						directInput = SwipeDir.Down;
						activeInput = false;
					}
					else if(angle <= 45) {
						directInput = SwipeDir.Left;
						activeInput = false;
					}
				}
			}

			if (OnTouchEvent != null)
				OnTouchEvent(directInput);
		}
		
		if(Input.GetMouseButtonUp(0))
        {
			// Clearing the direction here makes the next press send None until a new direction is
			// fixed.
			directInput = SwipeDir.None;
			activeInput = false;

			if (OnClickEvent != null)
				OnClickEvent(Input.mousePosition);

			if (KIGameMode.Instance != null)
				KIGameMode.Instance.OnScreenTouch(Input.mousePosition);
		}
	}

	/// <summary>
	/// Returns atan(dy/dx) in degrees, between -90 and 90, so the sign alone cannot tell left from
	/// right. A dx of 0 divides to infinity and gives ±90, or NaN when dy is also 0.
	/// </summary>
	public static float GetAngle(Vector3 form, Vector3 to)
    {
		Vector3 aux = Vector3.zero;
		aux.x = to.x;
		aux.y = form.y;
		float blo = to.y - aux.y;
		float ady = aux.x - form.x;
		float o_a = blo/ady;
		return RadToDegree(Mathf.Atan(o_a));
	}

    public static float RadToDegree(float radius) { return radius * 180 / Mathf.PI; }

	void Update()
    {
		switch(inputType)
        {
			case InputType.swipe:
				DirectionAngleInput();
			break;
			case InputType.drag:
				DragInput();
			break;
		}
	}
}
