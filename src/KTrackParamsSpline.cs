/*
 * Catmull-Rom spline: t in [0,1] is spread evenly over Length - 3 sections, each built from four
 * consecutive points, so at least four points are needed.
 */
using UnityEngine;

public class KTrackParamsSpline : KTrackParams {
	
	public Vector3[] points;

	public Vector3 Interp(float t)
	{
		int numSections = points.Length - 3;
		// With 7 points there are 4 sections; t=0.6 gives tSec 2 and u 0.4, while t=1 is clamped
		// to tSec 3 with u 1.
		int tSec = Mathf.Min(Mathf.FloorToInt(t * (float)numSections), numSections - 1);
		float u = t * (float)numSections - (float)tSec;
		
		float u2 = u * u;
   		float u3 = u2 * u;
		
		// At u=0 the weights are 0,1,0,0 and at u=1 they are 0,0,1,0, so each section runs from p1
		// to p2.
		var b1 = -0.5f * u3 + u2 - 0.5f * u;
		var b2 = 1.5f * u3 - 2.5f * u2 + 1.0f;
		var b3 = -1.5f * u3 + 2.0f * u2 + 0.5f * u;
		var b4 = 0.5f * u3 - 0.5f * u2;
		
		var p0 = points[tSec + 0];
		var p1 = points[tSec + 1];
		var p2 = points[tSec + 2];
		var p3 = points[tSec + 3];
		
		var res = b1 * p0 + b2 * p1 + b3 * p2 + b4 * p3;

		return res;
	}
	
	public Vector3 Velocity(float t)
	{
		int numSections = points.Length - 3;
		int tSec = Mathf.Min(Mathf.FloorToInt(t * (float)numSections), numSections - 1);
		float u = t * (float)numSections - (float)tSec;
			
		float u2 = u * u;
		
		var p0 = points[tSec + 0];
		var p1 = points[tSec + 1];
		var p2 = points[tSec + 2];
		var p3 = points[tSec + 3];
		
		// This is the derivative in the section-local u and is not multiplied by the section
		// count.
		return (-1f * p0 + 3f * p1 - 3f * p2 + p3) * (1.5f * u2) +
				(2f * p0 - 5f * p1 + 4f * p2 - p3) * u + 
				0.5f * p2 - 0.5f * p0;
	}

}
