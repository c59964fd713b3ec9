/*
 * Plays requested music clips in rotation through the sound manager. RequestMusic merges runs of
 * the same clip into one entry with a repeat count, then starts the first entry. Update moves on
 * once the current music layer has played the last entry's clip more times than its repeats. Each
 * started entry is moved to the back of the queue, so the list loops without end.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class KMusicMixer : MonoBehaviour {
	public static KMusicMixer Instance;
	
	[System.Serializable]
	public class QueuedMusic
	{
		public int repeats=0;
		public AudioClip musicClip;
	}
	
	[SerializeField]
	List<QueuedMusic> m_musicQueue=new List<QueuedMusic>();
	
	QueuedMusic m_lastPlayedMusic;
	
	public void RequestMusic( AudioClip[] musicClips )
	{
		// musicClips is a list containing the desired audio clip to be played.
		// trivial solution - play clips in round-robin order
		
		m_musicQueue.Clear();
		
		QueuedMusic m = null;
		
		// Only adjacent duplicates merge: [A, A, B] gives A with 1 repeat and B with 0, while [A,
		// B, A] gives three entries.
		for (int k=0;k<musicClips.Length;k++)
		{
			AudioClip ns=musicClips[k];
			
			if (m!=null && m.musicClip==ns)
			{
				m.repeats++;
			}
			else
			{
				m=new QueuedMusic(){musicClip=ns};
				m_musicQueue.Add (m);
			}
		}
		
		PlayNext();
	}
	
	void PlayNext()
	{
		if (m_musicQueue.Count>0)
		{
			QueuedMusic q=m_musicQueue[0];
			
			KMusicLayer cur=KSoundManager.CurrentMusicLayer;
			
			// A clip that is already playing is not restarted. With no current layer nothing
			// plays, but the queue still rotates.
			if (cur && cur.audio.clip!=q.musicClip)
			{
				KSoundManager.PlayMusic(q.musicClip,true);
			}
			
			m_musicQueue.RemoveAt(0);
			m_musicQueue.Add(q);
			
			m_lastPlayedMusic=q;
		}
	}
	
	void Awake()
	{
		KMusicMixer.Instance = this;
	}

	void Update () {
		if (m_lastPlayedMusic!=null)
		{
			KMusicLayer cur=KSoundManager.CurrentMusicLayer;
			
			// With repeats 1, the mixer advances once numberOfPlays reaches 2.
			if (cur && cur.audio.clip==m_lastPlayedMusic.musicClip && cur.numberOfPlays>m_lastPlayedMusic.repeats)
			{
				PlayNext();
			}
		}
		else
		{
			// Until something has been started, this retries every frame; an empty queue does
			// nothing.
			PlayNext();
		}
	}
}
