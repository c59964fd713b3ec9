/*
 * Instantiates prefab under this object in Start, only when a prefab is set and fxLevel's value is
 * at or below KQuality.DeviceLevel.
 */
using UnityEngine;

public class KCreate : MonoBehaviour 
{
	public GameObject prefab;
	public KQuality.Level fxLevel;

	void Start () 
	{
		if((int)fxLevel <= KQuality.DeviceLevel && prefab) {
			TransformUtils.Instantiate(prefab, transform);
		}
	}
}
