/*
 * Plays background music loaded by name from Resources and voice clips picked by the current
 * player's name; Awake publishes the instance through the static Instance, and all playback goes
 * through KSoundManager.
 */
using UnityEngine;

public class KBGMPlayManager : MonoBehaviour {
	public static KBGMPlayManager Instance;
	public Voice[] voiceArray;
	private string _currentMusicName = null;
	public string currentMusicName{
		get{
			return _currentMusicName;
		}
	}
	void Awake () {
		Instance = this;
	}
	void Start () {
	}
	void Update () {
	}
	public void PlayBGMusic(string bGMName)
	{
		// The clip is looked up under Sounds/BGM; if nothing loads, nothing plays and
		// currentMusicName keeps its previous value.
		AudioClip tempAudioClip = Resources.Load("Sounds/BGM/"+bGMName) as AudioClip;
		if (tempAudioClip != null) {
			_currentMusicName = bGMName;
			KSoundManager.PlayMusic(tempAudioClip,true);
		}
	}
	public void StopBGMusic(){
		KSoundManager.StopMusic ();
	}
	public void PlayVoiceByString(string voiceName){
		for (int i=0;i<voiceArray.Length;i++) {
			if(voiceArray[i].voiceID.Equals(voiceName)){
				// The clip index comes from the player name, e.g. Player_12 gives 1, so that entry
				// needs at least two clips; unknown names give -1 and play nothing.
				int index = getIndexByPlayer();
				if(index >=0 &&index <voiceArray[i].voiceClips.Length ){
					if(voiceArray[i].voiceClips[index]!=null){
						KSoundManager.PlayAudio(voiceArray[i].voiceClips[index]);
					}
				}
			}
		}
		
	}
	int getIndexByPlayer(){
		int index = -1;
		switch (KPlayer.Instance.playerName) {
		case "Player_01":
		case "Player_09":
		case "Player_10":
		case "Player_11":
			
			index = 0;
			break;
		case "Player_02":
		case "Player_12":
			
			index = 1;
			break;
		case "Player_03":
			
			index = 0;
			break;
		case "Player_04":
			
			index = 1;
			break;
		case "Player_05":
			
			index = 0;
			break;
		case "Player_06":
		case "Player_13":
			
			index = 2;
			break;
		case "Player_07":
			
			index = 0;
			break;
		case "Player_08":
			
			index = 2;
			break;
		
			
		default:
			break;
		}
		return index;
	}
	[System.Serializable]
	public class Voice
	{
		public string voiceID;
		public AudioClip[] voiceClips;
	}

}
