/*
 * Cubic Bézier segment from start to end with two control points; Interp returns the position at t
 * and Velocity its first derivative in t.
 */
using UnityEngine;

public class KTrackParamsCubic : KTrackParams {
	
	public Vector3 startPoint;
	public Vector3 endPoint;
	public Vector3 controlPoint1;
	public Vector3 controlPoint2;
	
	public int subdivision = 16;
	
	public Vector3 Interp(float t)
	{
		float t2 = 1.0f - t;
		return (Mathf.Pow(t2, 3.0f) * startPoint) 
			 + (3.0f * Mathf.Pow(t2, 2.0f) * t * controlPoint1)
				 + (3.0f * t2 * Mathf.Pow(t, 2.0f) * controlPoint2)												 
				 + (Mathf.Pow(t, 3.0f) * endPoint);
	}
	
	public Vector3 Velocity(float t)
	{
		// Expanded derivative: at t=0 it equals 3*(control1 - start), and at t=1 it equals 3*(end
		// - control2).
		return (-3f * startPoint + 9f * controlPoint1 - 9f * controlPoint2 + 3f * endPoint) * t * t
			+ (6f * startPoint - 12f * controlPoint1 + 6f * controlPoint2) * t
				+ (-3f * startPoint + 3.0f * controlPoint1);
	}
}
