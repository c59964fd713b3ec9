/*
 * Holds a cooldown value and publishes it through Instance on OnEnable.
 */
using UnityEngine;

public class KEggCfg : MonoBehaviour {
	
	
	public static KEggCfg Instance;
	
	//彩蛋CD
	public int coolTime;

	void OnEnable()
	{
		Instance = this;	
	}

}
