/*
 * Turns a horizontal swipe into a DragMove call on KParentCMapWidget when the swipe starts on
 * dragGameObj inside a fixed world-space box. Only the finger that began such a drag is tracked.
 */
using UnityEngine;

public class KDrag : MonoBehaviour
{

    public GameObject dragGameObj;

    private Vector3 p;
    private int dragFingerIndex = -1;

    private Vector3 GetWorldPos(Vector2 screenPos)
    {
        Camera mainCamera = Camera.main;

        // The depth is the z distance from the camera to this object, so the point lands on this
        // object's plane.
        return mainCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, Mathf.Abs(transform.position.z - mainCamera.transform.position.z)));
    }

    void OnDrag(DragGesture gesture)
    {
        FingerGestures.Finger finger = gesture.Fingers[0];

        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            p = GetWorldPos(gesture.Position);
            if (gesture.Selection != dragGameObj)
            {
                return;
            }

            //should in the box
            if (Mathf.Abs(p.x) > 0.6f || Mathf.Abs(p.y) > 9.2f || Mathf.Abs(p.y) < 7.8f)
            {
                return;
            }
            dragFingerIndex = finger.Index;
        }
        else if (finger.Index == dragFingerIndex)
        {
            // Any phase other than Updated ends the drag. Screen travel of more than 10 to the
            // right calls DragMove(false), more than 10 to the left calls DragMove(true), and the
            // finger is released either way.
            if (gesture.Phase != ContinuousGesturePhase.Updated)
            {
                if ((finger.Position.x - finger.StartPosition.x) > 10.0f && KParentCMapWidget.Instance)
                {
                    KParentCMapWidget.Instance.DragMove(false);
                }
                if ((finger.Position.x - finger.StartPosition.x) < -10.0f && KParentCMapWidget.Instance)
                {
                    KParentCMapWidget.Instance.DragMove(true);
                }
                dragFingerIndex = -1;
            }


        }
    }

}
