/*
 * Quadratic Bézier segment: Interp gives the point at t in [0,1] from the start, control and end
 * points, and Velocity gives its derivative.
 */
using UnityEngine;

public class KTrackParamsBezier : KTrackParams {
	
	public Vector3 startPoint;
	public Vector3 endPoint;
	public Vector3 controlPoint;
	
	public int subdivision = 16;
	
	public Vector3 Interp(float t)
	{
		float t2 = 1.0f - t;
		return (Mathf.Pow(t2, 2.0f) * startPoint) + (Mathf.Pow(t, 2.0f) * endPoint) + (2.0f * t2 * t * controlPoint);
	}
	
	public Vector3 Velocity(float t)
	{
		// Derivative of Interp; at t=0 it is 2*(control - start), and at t=1 it is 2*(end -
		// control).
		return (2.0f * (startPoint - 2.0f * controlPoint + endPoint) * t + 2.0f * controlPoint - 2.0f * startPoint);
	}
}
