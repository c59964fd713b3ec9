/*
 * Plays the game's sound: music on one music layer, short sounds on a ring of AudioSources, and
 * interludes (music pieces over the music) on their own AudioSource. Clips come as AudioClip or as
 * a Resources path. The sound switch (AudioEnable) and the music switch (MusicEnable) are kept
 * through KGameState; while a switch is off nothing of its kind starts, and turning music off
 * pauses the music until it is turned on again. AudioEnableChangedEvent reports each change of
 * the sound switch. The manager object is made on first use and kept across scene loads.
 */
using UnityEngine;
using System;

public class KSoundManager : MonoBehaviour
{
	private static KSoundManager _instance;

	public static KSoundManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("KSoundManager");
				go.AddComponent<KSoundManager>();
			}
			return _instance;
		}
	}

	public static event Action<bool> AudioEnableChangedEvent;

	private const string audioEnableKey = "snd_on";
	private const string musicEnableKey = "mus_on";
	private const int audioSourceCount = 8;

	private KMusicLayer _musicLayer;
	private AudioSource _interludeSource;
	private AudioSource[] _audioSources;
	private int _nextAudioSource = 0;

	#region switches
	public static bool AudioEnable
	{
		get { return KGameState.GetInt(audioEnableKey, 1) == 1; }
		set
		{
			KGameState.SetInt(audioEnableKey, value ? 1 : 0);
			if (!value && _instance != null)
			{
				foreach (AudioSource source in _instance._audioSources)
				{
					source.Stop();
				}
			}
			if (AudioEnableChangedEvent != null)
			{
				AudioEnableChangedEvent(value);
			}
		}
	}

	public static bool MusicEnable
	{
		get { return KGameState.GetInt(musicEnableKey, 1) == 1; }
		set
		{
			KGameState.SetInt(musicEnableKey, value ? 1 : 0);
			if (_instance != null)
			{
				if (value)
				{
					_instance._musicLayer.Resume();
				}
				else
				{
					_instance._musicLayer.Pause();
					_instance._interludeSource.Stop();
				}
			}
		}
	}

	public bool _musicEnable
	{
		get { return MusicEnable; }
	}
	#endregion

	#region music
	public static KMusicLayer CurrentMusicLayer
	{
		get { return Instance._musicLayer; }
	}

	// With music off the clip is only set, and starts when music is turned on.
	public static void PlayMusic(AudioClip clip, bool loop)
	{
		if (clip == null)
		{
			return;
		}
		KMusicLayer layer = CurrentMusicLayer;
		layer.Play(clip, loop);
		if (!MusicEnable)
		{
			layer.Pause();
		}
	}

	public static void PlayMusic(string path, bool loop)
	{
		PlayMusic(Resources.Load(path) as AudioClip, loop);
	}

	public static void StopMusic()
	{
		CurrentMusicLayer.Stop();
	}

	public static void PlayInterlude(AudioClip clip, bool loop = false)
	{
		if (clip == null || !MusicEnable)
		{
			return;
		}
		AudioSource source = Instance._interludeSource;
		source.clip = clip;
		source.loop = loop;
		source.Play();
	}

	public static void StopInterlude()
	{
		AudioSource source = Instance._interludeSource;
		source.Stop();
		source.clip = null;
	}
	#endregion

	#region sounds
	public static void PlayAudio(AudioClip clip)
	{
		if (clip == null || !AudioEnable)
		{
			return;
		}
		KSoundManager manager = Instance;
		AudioSource source = manager._audioSources[manager._nextAudioSource];
		manager._nextAudioSource = (manager._nextAudioSource + 1) % audioSourceCount;
		source.clip = clip;
		source.loop = false;
		source.Play();
	}

	public static void PlayAudio(string path)
	{
		PlayAudio(Resources.Load(path) as AudioClip);
	}

	public static void StopAudio(AudioClip clip)
	{
		if (clip == null)
		{
			return;
		}
		foreach (AudioSource source in Instance._audioSources)
		{
			if (source.clip == clip)
			{
				source.Stop();
				source.clip = null;
			}
		}
	}
	#endregion

	void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);

		GameObject music = new GameObject("music");
		music.transform.parent = transform;
		music.AddComponent<AudioSource>();
		_musicLayer = music.AddComponent<KMusicLayer>();

		GameObject interlude = new GameObject("interlude");
		interlude.transform.parent = transform;
		_interludeSource = interlude.AddComponent<AudioSource>();

		_audioSources = new AudioSource[audioSourceCount];
		for (int i = 0; i < audioSourceCount; i++)
		{
			GameObject sound = new GameObject("sound" + i);
			sound.transform.parent = transform;
			_audioSources[i] = sound.AddComponent<AudioSource>();
		}
	}
}
