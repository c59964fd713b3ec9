/*
 * Camera-state zone: on entry it disables its collider and raises the static ChangeCameraEvent
 * with itself, so listeners can read cameraState. With repeatCheck the collider is re-armed from
 * FixedUpdate.
 */
using UnityEngine;

public class KTriggerCamera : MonoBehaviour {
	
	public string cameraState = "RunFlat";
	public bool repeatCheck = false;
	public float checkDelay = 1.0f;
	float timer = 0f;
	
	public int randomCount = 0;
	
	public static event System.Action<KTriggerCamera> ChangeCameraEvent;
	
	void OnEnable()
	{
		collider.enabled = true;
	}
	
	void FixedUpdate()
	{
		if (repeatCheck) {
			if (collider.enabled) {
				return;
			}
			
			// The timer starts at 0, so the first re-arm comes on the next fixed step, and each
			// later one waits checkDelay seconds.
			if (timer <= 0f) {
				timer = checkDelay;
				collider.enabled = true;
			} else {
				timer -= Time.fixedDeltaTime;
			}
		}
	}
	
	void OnTriggerEnter(Collider col)
	{
		if(col.GetComponent<KMovingForward>() != null)
		{
			return;
		}
		
		if ((bool)collider) {
			collider.enabled = false;
		
			if (ChangeCameraEvent != null) {
				ChangeCameraEvent(this);
			}
		}
	}
}
