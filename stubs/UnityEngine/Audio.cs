// Stand-ins for Unity's audio types: AudioSource keeps its clip and settings and whether it was told
// to play; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
	}

	public static class AudioListener
	{
		public static bool pause { get; set; }
	}
}
