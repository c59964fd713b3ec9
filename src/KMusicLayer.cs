/*
 * One music channel of KSoundManager: the AudioSource that plays the current music, and
 * numberOfPlays, the plays of its clip completed since it started, which KMusicMixer moves on by.
 * It is reset whenever a clip starts; nothing here is told that a clip reached its end, so it
 * stays 0.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class KMusicLayer : MonoBehaviour {
	public int numberOfPlays = 0;

	public void Play(AudioClip clip, bool loop)
	{
		numberOfPlays = 0;
		audio.clip = clip;
		audio.loop = loop;
		audio.Play();
	}

	// keeps the clip, so that Resume starts it again
	public void Pause()
	{
		audio.Pause();
	}

	public void Resume()
	{
		if (audio.clip)
		{
			audio.Play();
		}
	}

	public void Stop()
	{
		numberOfPlays = 0;
		audio.Stop();
		audio.clip = null;
	}
}
