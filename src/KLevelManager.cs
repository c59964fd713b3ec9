/*
 * Holds every level (inspector data, one KLevel prefab each) and the one chosen to play. The map
 * screens write loadLevelName ("level N", or a parent card's "World0-00" name) and loadLevel is
 * always the level of that name, so GameIn and the item screen read the chosen level before the
 * game scene loads. StartLevel switches to the game scene only for an unlocked level. The object
 * has to outlive the scene switch, since the game scene reads the chosen level.
 */
using UnityEngine;

public class KLevelManager : MonoBehaviour
{
	public static KLevelManager Instance;

	public KLevel[] levels;

	public string loadLevelName = "level 1";

	public KLevel loadLevel
	{
		get
		{
			return GetLevelByName(loadLevelName);
		}
	}

	/// <summary>
	/// Matches the level's name first, then its levelName, in the order of levels; null when none
	/// matches.
	/// </summary>
	public KLevel GetLevelByName(string levelName)
	{
		if (levels == null || KUtils.IsNullOrEmpty(levelName))
		{
			return null;
		}

		foreach (KLevel level in levels)
		{
			if (level != null && level.name == levelName)
			{
				return level;
			}
		}
		foreach (KLevel level in levels)
		{
			if (level != null && level.levelName == levelName)
			{
				return level;
			}
		}
		return null;
	}

	/// <summary>
	/// True when the level is unlocked. A locked level whose unlock condition the mission manager
	/// reports as met (total distance) is unlocked and saved here first.
	/// </summary>
	public bool CheckLevelUnlock(string levelName)
	{
		KLevel level = GetLevelByName(levelName);
		if (level == null)
		{
			return false;
		}

		if (!level.unLocked && KMissionManager.Instance != null && KMissionManager.Instance.CanThisLevelBeUnlocked(level.levelName))
		{
			level.UnlockLevel();
		}
		return level.unLocked;
	}

	public void StartLevel()
	{
		StartLevel(loadLevelName);
	}

	public void StartLevel(string levelName)
	{
		if (!CheckLevelUnlock(levelName))
		{
			Debug.LogError("StartLevel: " + levelName + " is locked or missing");
			return;
		}

		loadLevelName = levelName;
		// a parent-mode level plays in a scene of its own, named after its levelName (the boss, the car track)
		KLaunch.LoadLevel(loadLevel is KLevelChicken ? loadLevel.levelName : "gameScene");
	}

	void Awake()
	{
		Instance = this;
	}
}
