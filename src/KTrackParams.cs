/*
 * Base component with a lane index, token and raw points, applying no transform of its own.
 */
using UnityEngine;

public class KTrackParams : MonoBehaviour {
	public KTrack.Index trackIndex;
	public KTrack.Token trackToken;
	public Vector3[] trackPoints;
}
