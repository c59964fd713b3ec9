/*
 * One level's data, kept as a component on its own prefab (Resources/Levels/<name>) and listed in
 * KLevelManager.levels. The GameObject's name is the level's key: "level N" for a normal level,
 * "World0-00" for a parent-mode card and "World0-000" for its difficult side. levelName ("level N")
 * picks the game mode and the per-level tables. A level is open when its data says so
 * (alwaysUnLock) or once UnlockLevel has saved it in KGameState under "lv_" + name.
 */
using System;
using UnityEngine;

public class KLevel : MonoBehaviour
{
	/// <summary>
	/// What one star of a parent-mode level gives: id is a shop product id as text (the
	/// evolution materials are -4..-7), count how many.
	/// </summary>
	[Serializable]
	public class StarReward
	{
		public string id;
		public int count;
	}

	public string levelName;
	public string displayName;
	public string iconName;
	public string description;
	public float degreeOfDifficulty;	//难度星级
	public float scoreBonus;			//得分加成(0.1即+10%)

	public int requiredLife;			//进入关卡消耗的体力
	public int requiredMoney;			//进入关卡消耗的金币

	public KShopProp[] bringItems;		//关卡前可购买的道具

	/// <summary>
	/// Boss life left at or below which stars 1, 2 and 3 are earned, highest first.
	/// </summary>
	public int[] completeStarNumber;
	public StarReward[] starRewards;

	//是否直接解锁
	public bool alwaysUnLock = false;

	private string unLockKey
	{
		get
		{
			return "lv_" + name;
		}
	}

	public bool unLocked
	{
		get
		{
			return alwaysUnLock || KGameState.GetInt(unLockKey) == 1;
		}
	}

	public void UnlockLevel()
	{
		KGameState.SetInt(unLockKey, 1);
		KGameState.Save();
	}
}
