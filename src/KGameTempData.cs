/*
 * Holds the current run's coin, distance and score in a singleton that resets them in Start, while
 * totalDistance lives in KGameState and survives between runs. It also parses a per-level
 * difficulty table from JSON.
 */
using UnityEngine;
using System.Collections;


public class KGameTempData : MonoBehaviour {
	
	public static KGameTempData Instance;
	
	public TextAsset difficultyChangesAsset;
	private Hashtable _difficultyChangesHashTable = null;
		
	public bool directlySwitchLevel {
		get{ return _directlySwitchLevel;}
		set {_directlySwitchLevel = value;} 
	}
	private bool _directlySwitchLevel = false;
	
	public int coin {
		get{ return _coin;}
		set {_coin = value;} 
	}
	private int _coin = 0;
	
	public int distance {
		get{ return _distance;}
		set {_distance = value;} 
	}
	private int _distance = 0;

	public int score {
		get{ return _score;}
		set {_score = value;} 
	}
	private int _score = 0;

    public int totalDistance
    {
        get { return KGameState.GetInt("totalDistance"); }
        set { KGameState.SetInt("totalDistance", value); }
    }
	
	
	void Awake(){
		Instance = this;
	}
	
	void Start () {
		_coin = 0;
		_distance = 0;
        _score = 0;
		_directlySwitchLevel = false;
		
		/*============difficulty控制============*/
		if(difficultyChangesAsset != null && KConfig.Instance != null)
		{
			// The online config takes priority, and an empty value falls back to the bundled
			// asset. Without the asset or KConfig, the table stays null.
			string jsonString = KConfig.Instance.GetOnlineConfig("level_difficulty");
			
			if(KUtils.IsNullOrEmpty(jsonString))
			{
				jsonString = difficultyChangesAsset.text;	
			}
			_difficultyChangesHashTable = KJson.Deserialize(jsonString) as Hashtable;	
		}
	}
	
	void Update () {
	
	}

	/// <summary>
	/// Returns a new empty list when the table is missing or has no entry for the level. A stored
	/// value that is not an ArrayList comes back as null.
	/// </summary>
	public ArrayList difficultyChangesArrayForLevel(string levelName)
	{
		if(null == _difficultyChangesHashTable)
		{
			return new ArrayList();	
		}
		
		if(_difficultyChangesHashTable.ContainsKey(levelName))
		{
			ArrayList changeArray = _difficultyChangesHashTable[levelName] as ArrayList;
			return changeArray;
		}
		return new ArrayList();
	}
	
	
}
