/*
 * Plays one looping clip on this object's AudioSource, and pauses or resumes it when
 * KSoundManager's audio switch changes.
 */
using UnityEngine;

public class KSoundEffect : MonoBehaviour 
{
	public static	KSoundEffect Instance;
	
	private	AudioSource	audioSource;
	
	void	Start()
	{
		KSoundEffect.Instance	=	this;
		
		audioSource		=	this.GetComponent<AudioSource>();
		
		KSoundManager.AudioEnableChangedEvent	+=	this.OnAudioStateChange;
	}
	
	void	OnDestroy()
	{
		KSoundManager.AudioEnableChangedEvent	-=	this.OnAudioStateChange;
	}
	
	void OnAudioStateChange(bool state)
	{
		if (audioSource.clip)
		{
			if (state)
				audioSource.Play();
			else
				audioSource.Pause();
		}
	}
	
	public	void	playSound	(AudioClip	clip)
	{
		if (clip	==	null)
			return;
		
		audioSource.clip	=	clip;
		audioSource.loop	=	true;
		// While audio is off the clip is only set; the switch handler starts it later.
		if (KSoundManager.AudioEnable)
			audioSource.Play();
	}
	
	public	void	stopSound	()
	{
		if (audioSource	!=	null)
		{
			audioSource.Stop();
			// Clearing the clip stops a later audio-on switch from restarting it.
			audioSource.clip	=	null;
		}
	}	
	
	public	void	pauseSound	()
	{
		audioSource.Pause();
	}
}
