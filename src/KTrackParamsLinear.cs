/*
 * Straight-segment variant of KTrackParams whose Start and Update hooks do nothing.
 */
using UnityEngine;

public class KTrackParamsLinear : KTrackParams {
	void Start()
	{
	}
	
	void Update()
	{
	}
}
