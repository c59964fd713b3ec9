/*
 * Holds loading-screen tip strings and publishes them through Instance on OnEnable.
 */
using UnityEngine;

public class KLoadingCfg : MonoBehaviour 
{
	public string[] loadTips;
    public string[] zalroniaLoadTips;
	public static KLoadingCfg Instance;
	
	void OnEnable()
	{
		Instance = this;
	}
}
