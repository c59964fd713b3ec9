/*
 * Holds inspector data only: start flags, camera and target tween settings, and a field-of-view
 * value.
 */
using UnityEngine;

public class PathCamera : MonoBehaviour {

	public bool beginCamera = false;
	public bool beginTarget = false;
	public bool animationTarget = true;

	public HoTweenConfig.TweenParmsConfig camera;
	public HoTweenConfig.TweenParmsConfig target;

	public int animFiledOfView = -1;

}
