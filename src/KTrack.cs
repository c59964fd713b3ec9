/*
 * Holds one lane's path as points tagged with a lane position and token, moved into world space on
 * Start.
 */
using UnityEngine;

public class KTrack : MonoBehaviour {
	
	public enum Index
	{
		Left,
		Middle,
		Right,
		Up,
		Down,
	}
	
	public enum Token
	{
		None,
	}
	
	public Index trackIndex;
	public Token trackToken;
	
	public Vector3[] trackPoints;
	
	void Start()
	{
		if (trackPoints != null && trackPoints.Length > 0)
		{
			var count = trackPoints.Length;
			for (int i = 0; i < count; i++) {
				// Runs once on Start, so the points are authored relative to this object's
				// transform.
				trackPoints[i] = transform.TransformPoint(trackPoints[i]);
			}
		}
	}	
}
