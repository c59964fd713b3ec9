using UnityEngine;

public class KTimeManager : MonoBehaviour
{

	public static KTimeManager Instance;
	protected bool appIsPaused;
	protected bool appIsFocused;

	public KTimeManager ()
	{
	}

	void Awake ()
	{
		Instance = this;
		this.appIsPaused = false;
		this.appIsFocused = true;
	}

	void OnApplicationPause (bool pause)
	{
		bool appWasPaused = this.appIsPaused;
		this.appIsPaused = pause;
	}

	void OnApplicationFocus (bool focus)
	{
		if (Application.runInBackground) {
			//don't track focus as we are set to run in background
			return;
		}

		bool appWasFocused = this.appIsFocused;
		this.appIsFocused = focus;
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnGamePaused ()
	{
	
	}

	public void OnGameResumed ()
	{

	}
}
