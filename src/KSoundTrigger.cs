/*
 * One-shot sound zone: the first entry by a collider without KMovingForward plays the clip, and
 * re-enabling the object arms it again.
 */
using UnityEngine;

public class KSoundTrigger : MonoBehaviour {

	public AudioClip theAudioClip;
	
	void Start()
	{
		
	}
	
	void Update () {
	
	}
	
	void OnEnable()
	{
		if(collider != null)
		{
			collider.enabled = true;
		}
	}
	
	void OnTriggerEnter(Collider col)
	{
		if(col.GetComponent<KMovingForward>() != null)
		{
			return;
		}
		
		if (collider.enabled) {
			collider.enabled = false;
			
			if (theAudioClip != null) {
				KSoundManager.PlayAudio(theAudioClip);
			}
		}
	}
}
