/*
 * Turns on depth texture rendering for the attached camera at Start, leaving any depth mode
 * already set unchanged.
 */
using UnityEngine;

[RequireComponent (typeof( Camera))]
public class EnableCameraDepthInForward : MonoBehaviour {
	void Start () {
		Set();
	}

	void Set () {
		if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None) {
			GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
		}
	}
}
