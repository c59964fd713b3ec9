/*
 * Tracks the game's missions (achievements, daily missions, character-unlock missions and mileage
 * missions) and advances their progress values from game events. Awake builds the missions as
 * child KMission objects from a JSON resource, then restores the visible achievement chain and
 * today's daily picks from KGameState. Callers report finished runs, purchases, unlocks, upgrades
 * and mileage through the Process methods. These read counts from KGameManager, KShop and
 * KGameTempData and update the missions whose category string matches. Rewarding a mission removes
 * it from the visible lists and, for an achievement, brings in its successors by prevID; both id
 * lists are saved as comma-separated strings.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;
using System.Collections.Generic;

public class KMissionManager : MonoBehaviour
{
	/// <summary>
	/// Singleton reference, assigned in Awake; other classes reach the manager through it.
	/// </summary>
	public static KMissionManager Instance = null;
	
	private TextAsset achivementAsset_iOS;
	private TextAsset dailyAsset_iOS;
	private TextAsset achivementAsset_android;
	private TextAsset dailyAsset_android;
	private TextAsset playerUnlockAsset;
	
	/// <summary>
	/// Full catalogs loaded from the JSON resource, one per top-level key; a catalog stays null if
	/// its key is missing.
	/// </summary>
	private KMission[] _achivementMissions;
	private KMission[] _activityMissions;
	private KMission[] _unlockMissions;
	private KMission[] _dailyMissions;
	private KMission[] _mileMissions;
	
	/// <summary>
	/// Achievements currently shown to the player: a subset of _achivementMissions that grows along
	/// prevID links as entries are rewarded.
	/// </summary>
	private KMission[] _currAchivementMissions;
	/// <summary>
	/// Today's daily picks: at most one mission from each prevID group 1 to 5 of _dailyMissions.
	/// </summary>
	private KMission[] _todayDailyMissions;
	
	/// <summary>
	/// KGameState key for the comma-separated ids of _currAchivementMissions.
	/// </summary>
	private string currKey
	{
		get
		{
			return "curr_ms";
		}
	}
	
	/// <summary>
	/// KGameState key used both for the comma-separated ids of today's dailies and, through
	/// GetDateTime/SetDateTime, for the date they were drawn.
	/// </summary>
	private string todayKey
	{
		get
		{
			return "today_ms";
		}
	}
	
	/// <summary>
	/// Counter persisted in KGameState under its own key; reads and writes go straight to storage.
	/// </summary>
	public int soccerAcquiredNum
	{
		get
		{
			return KGameState.GetInt("soccerNumKey");
		}
		set
		{
			KGameState.SetInt("soccerNumKey", value);
		}
	}
	
	public KMission[] GetAchievements()
	{
		return _achivementMissions;
	}
	
	public KMission[] GetActivitys()
	{
		return _activityMissions;
	}
	
	public KMission[] GetUnlocks()
	{
		return _unlockMissions;
	}
	
	public KMission[] GetDailys()
	{
		return _dailyMissions;
	}
	
	public KMission[] GetMileage()
	{
		return _mileMissions;
	}
	
	/// <summary>
	/// Prunes rewarded entries first, then sorts by ascending id. Array.Sort works in place, so the
	/// stored array itself is reordered and returned, not a copy.
	/// </summary>
	public KMission[] GetCurrAchievements()
	{
		ClearCompleteAchievements();
		Array.Sort(_currAchivementMissions, delegate(KMission m1, KMission m2) {
			return m1.id.CompareTo(m2.id);
		});
		return _currAchivementMissions;
	}
	
	/// <summary>
	/// Counts mileage missions that are done and whose targetMile the accumulated total distance
	/// has reached. For example, a mission at 5000 counts once totalDistance is 5000 or more.
	/// </summary>
	public int GetCompleteMileageCount()
	{
		int num = 0;
		foreach(KMission mission in _mileMissions)
		{
			if(mission.done && mission.targetMile <= KGameTempData.Instance.totalDistance)
			{
				num++;
			}
		}
		return num;
	}
	
	public KMission[] GetTodayDailys()
	{
		return _todayDailyMissions;
	}
	
	public KMission GetAchievementByID(int id)
	{
		return Array.Find(_achivementMissions, delegate(KMission m) {
			return m.id == id;
		});
	}
	
	public KMission GetUnlockByID(int id)
	{
		return Array.Find(_unlockMissions, delegate(KMission m) {
			return m.id == id;
		});
	}
	
	public KMission GetDailyByID(int id)
	{
		return Array.Find(_dailyMissions, delegate(KMission m) {
			return m.id == id;
		});
	}
	
	public KMission GetMileByID(int id)
	{
		return Array.Find(_mileMissions, delegate(KMission m) {
			return m.id == id;
		});
	}
	
	/// <summary>
	/// Searches achievements, then dailies, then unlocks, and returns the first match, so an id
	/// shared across catalogs resolves to the achievement. Mileage missions are not searched. The
	/// if(mission) tests use Unity's object truth check, which is false for null.
	/// </summary>
	public KMission GetMissionByID(int id)
	{
		KMission mission = GetAchievementByID(id);
		if(mission)
		{
			return mission;
		}
		mission = GetDailyByID(id);
		if(mission)
		{
			return mission;
		}
		mission = GetUnlockByID(id);
		if(mission)
		{
			return mission;
		}
		
		return null;
	}
	
	/// <summary>
	/// True if any of today's picks is not done yet; false for an empty list.
	/// </summary>
	public bool HasDailyUnComplete()
	{
		foreach(KMission mission in _todayDailyMissions)
		{
			if(!mission.done)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// True if any of today's picks is done but its reward has not been collected.
	/// </summary>
	public bool HasDailyUnReward()
	{
		foreach(KMission mission in _todayDailyMissions)
		{
			if(mission.done && !mission.rewarded)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Same check as HasDailyUnReward, over the visible achievements.
	/// </summary>
	public bool HasAchievementUnReward()
	{
		foreach(KMission mission in _currAchivementMissions)
		{
			if(mission.done && !mission.rewarded)
				return true;
		}
		return false;
	}
	
	public void CompleteAchievement(KMission mission)
	{

	}
	
	/// <summary>
	/// Removes the mission from today's list. It does not call SaveToday; the shortened list is
	/// written only when Save or SaveToday runs later.
	/// </summary>
	public void CompleteDaily(KMission mission)
	{
		List<KMission> tempList = new List<KMission>(_todayDailyMissions);
		tempList.Remove(mission);
		_todayDailyMissions = tempList.ToArray();
	}
	
	/// <summary>
	/// Called once a reward is collected. A daily is dropped from today's list. An achievement is
	/// replaced by every catalog entry whose prevID equals its id, so rewarding id 3 brings in id 4
	/// if id 4 has prevID 3. Only the list that changed is saved. A mission in neither list is
	/// ignored.
	/// </summary>
	public void CompleteReward(KMission mission)
	{
		if(Array.Exists(_todayDailyMissions, delegate(KMission m) {
			return m == mission;
		}))
		{
			List<KMission> tempList = new List<KMission>(_todayDailyMissions);
			tempList.Remove(mission);
			_todayDailyMissions = tempList.ToArray();
			SaveToday();
		}
		else if(Array.Exists(_currAchivementMissions, delegate(KMission m) {
			return m == mission;
		}))
		{
			List<KMission> tempList = new List<KMission>(_currAchivementMissions);
			tempList.Remove(mission);
			tempList.AddRange(Array.FindAll(_achivementMissions, delegate(KMission m) {
				return m.prevID == mission.id;
			}));
			_currAchivementMissions = tempList.ToArray();
			SaveCurrent();
		}
	}
	
	/// <summary>
	/// Replaces each rewarded visible achievement with its successors. It then calls itself again,
	/// because a successor may already be rewarded from an earlier session; the recursion ends once
	/// a pass finds no rewarded entry. Each level that changed the list saves it.
	/// </summary>
	public void ClearCompleteAchievements()
	{
		bool hasRewarded = false;
		foreach(KMission mission in _currAchivementMissions)
		{
			if(mission.rewarded)
			{
				hasRewarded = true;
				break;
			}
		}
		if(hasRewarded)
		{
			// Iterates the old array while editing the copy, so appending successors does not
			// disturb the loop.
			List<KMission> tempList = new List<KMission>(_currAchivementMissions);
			foreach(KMission mission in _currAchivementMissions)
			{
				if(mission.rewarded)
				{
					tempList.Remove(mission);
					tempList.AddRange(Array.FindAll(_achivementMissions, delegate(KMission m) {
						return m.prevID == mission.id;
					}));
				}
			}
			_currAchivementMissions = tempList.ToArray();
			
			ClearCompleteAchievements();
			SaveCurrent();
		}
	}
	
	public void ProcessGameInEvent()
	{
		
	}
	
	/// <summary>
	/// Called at the end of a run. Per-run counts are read from KGameManager, and the run distance
	/// is added to the persistent total before the unlock counters below read it.
	/// </summary>
	public void ProcessGameOutEvent()
	{
		int gameCoin = KGameManager.Instance.gameCoin;
		int gameScore = KGameManager.Instance.gameScore;
		int gameStar = KGameManager.Instance.ReadOjbectNum(KGameManager.starKey);
		int gameBigCoin = KGameManager.Instance.ReadOjbectNum(KGameManager.bigCoinKey);
		int gameHitAway = KGameManager.Instance.ReadOjbectNum(KGameManager.hitAwayKey);
		int gameNearMiss = KGameManager.Instance.ReadOjbectNum(KGameManager.nearMissKey);
		int gameApple = KGameManager.Instance.ReadOjbectNum(KGameManager.appleKey);
		int gameOrange = KGameManager.Instance.ReadOjbectNum(KGameManager.orangeKey);
		int gameLoquat = KGameManager.Instance.ReadOjbectNum(KGameManager.loquatKey);
		int gameKiwi = KGameManager.Instance.ReadOjbectNum(KGameManager.kiwiKey);
		int gameWaxberry = KGameManager.Instance.ReadOjbectNum(KGameManager.waxberryKey);
		int gameDist = KGameManager.Instance.gameDist;
		
		if(KGameTempData.Instance != null)
			KGameTempData.Instance.totalDistance += gameDist;		
		
		// Per-player unlock counters in KGameState: Player_01 sums apples over runs; Player_07
		// keeps the best score; Player_03 counts runs; Player_05 keeps the largest total distance
		// seen; Player_11 keeps the best single-run distance. For example, 250 stored apples plus
		// 60 this run stores 310.
		int tempGameApple = this.UnarchiveUnlockRequirementNumForPlayer("Player_01");
		this.ArchiveUnlockRequirementNumForPlayer ("Player_01", tempGameApple + gameApple);
		
		tempGameApple = UnarchiveUnlockRequirementNumForPlayer("Player_07");
		this.ArchiveUnlockRequirementNumForPlayer("Player_07", Mathf.Max(tempGameApple, gameScore));
		
		tempGameApple = UnarchiveUnlockRequirementNumForPlayer("Player_03");
		this.ArchiveUnlockRequirementNumForPlayer("Player_03", tempGameApple+1);
		
		tempGameApple = UnarchiveUnlockRequirementNumForPlayer("Player_05");
		this.ArchiveUnlockRequirementNumForPlayer("Player_05", Mathf.Max(tempGameApple, KGameTempData.Instance.totalDistance));
		
		tempGameApple = UnarchiveUnlockRequirementNumForPlayer("Player_11");
		this.ArchiveUnlockRequirementNumForPlayer("Player_11", Mathf.Max(tempGameApple, gameDist));
		
		// Unlock missions advance by category: some accumulate, some keep a maximum, and some copy
		// another player's current shop level or the number of unlocked players. Missions already
		// done are skipped.
		foreach(KMission mission in _unlockMissions)
		{
			if(mission.done)
				continue;
			if(mission.category == "unlock_LuYi")
			{
				mission.currValue += gameApple;
			}
			else if(mission.category == "unlock_Beier")
			{
				KShopPlayer shopPlayer = KShop.Instance.GetProduct("Player_01") as KShopPlayer;
				mission.currValue = shopPlayer.currLevel;
			}
			else if(mission.category == "unlock_HuangLei")
			{
				mission.currValue++;
			}
			else if(mission.category == "unlock_DuoDuo")
			{
				KShopPlayer shopPlayer = KShop.Instance.GetProduct("Player_03") as KShopPlayer;
				mission.currValue = shopPlayer.currLevel;
			}
			else if(mission.category == "unlock_YangWei")
			{
				mission.currValue = Mathf.Max(mission.currValue, gameScore);
			}
			else if(mission.category == "unlock_YangYangyang")
			{
				KShopPlayer shopPlayer = KShop.Instance.GetProduct("Player_07") as KShopPlayer;
				mission.currValue = shopPlayer.currLevel;
			}
			else if(mission.category == "unlock_YaoMing")
			{
				mission.currValue = PlayerNumAcquiredNow();
			}
		}
		
		// Achievements that are not yet done advance by category. The += categories accumulate
		// over runs, while score_once and coin keep the best single-run value and rank copies the
		// leaderboard level.
		foreach(KMission mission in _achivementMissions)
		{
			if(mission.done)
				continue;
			if(mission.category == "big_coin")
			{
				mission.currValue+= gameBigCoin;
			}
			else if(mission.category == "crash")
			{
				mission.currValue += gameHitAway;
			}
			else if(mission.category == "passby")
			{
				mission.currValue+= gameNearMiss;
			}
			else if(mission.category == "score_once")
			{
				mission.currValue=Mathf.Max(mission.currValue, gameScore);
			}
			else if(mission.category == "star")
			{
				mission.currValue+= gameStar;
			}
			else if(mission.category == "relive")
			{
				mission.currValue+= KUser.reliveCount;
			}
			else if(mission.category == "game_round")
			{
				mission.currValue++;
			}
			else if(mission.category == "apple")
			{
				mission.currValue+= gameApple;
			}
			else if(mission.category == "coin")
			{
				mission.currValue=Mathf.Max(mission.currValue, gameCoin);
			}
			else if(mission.category == "rank")
			{
				mission.currValue = KLeaderboard.Instance.myLevel;
			}
			else if(mission.category == "distance_best")
			{
				mission.currValue += gameDist;
			}
		}
		
		// Daily picks update the same way but with no done check, so their values keep growing
		// after completion. They also cover fruit categories that the achievement loop does not.
		foreach(KMission mission in _todayDailyMissions)
		{
			if(mission.category == "big_coin")
			{
				mission.currValue+= gameBigCoin;
			}
			else if(mission.category == "crash")
			{
				mission.currValue+= gameHitAway;
			}
			else if(mission.category == "passby")
			{
				mission.currValue+= gameNearMiss;
			}
			else if(mission.category == "score_once")
			{
				mission.currValue=Mathf.Max(mission.currValue, gameScore);;
			}
			else if(mission.category == "star")
			{
				mission.currValue+= gameStar;
			}
			else if(mission.category == "relive")
			{
				mission.currValue+= KUser.reliveCount;
			}
			else if(mission.category == "game_round")
			{
				mission.currValue++;
			}
			else if(mission.category == "apple")
			{
				mission.currValue+= gameApple;
			}
			else if(mission.category == "orange")
			{
				mission.currValue+= gameOrange;
			}
			else if(mission.category == "loquat")
			{
				mission.currValue+= gameLoquat;
			}
			else if(mission.category == "kiwi")
			{
				mission.currValue+= gameKiwi;
			}
		}
		// Persists every achievement and daily mission plus both id lists. Unlock and mileage
		// missions are not saved here.
		Save();
	}
	
	/// <summary>
	/// Only pet purchases affect anything. egg becomes the count of unlocked pets and s_pet the
	/// count of unlocked pets with rarity "S"; both are recounted from KShop rather than
	/// incremented.
	/// </summary>
	public void ProcessBuyEvent(KShopProduct product)
	{
		foreach(KMission mission in _achivementMissions)
		{
			if(mission.done)
				continue;
			if(mission.category == "egg" && product is KShopPet)
			{
				KShopPet[] pets = KShop.Instance.GetPets();
				int num = 0;
				foreach(KShopPet pet in pets)
				{
					if(!pet.itemLocked)
						num++;
				}
				mission.currValue = num;
			}
			if(mission.category == "s_pet" && product is KShopPet)
			{
				KShopPet[] pets = KShop.Instance.GetPets();
				int num = 0;
				foreach(KShopPet pet in pets)
				{
					if(!pet.itemLocked && pet.rarityDescription == "S")
						num++;
				}
				mission.currValue = num;
			}
		}
	}
	
	/// <summary>
	/// Recounts unlocked players or unlocked pets from KShop for the matching achievement
	/// categories, whatever the product passed in.
	/// </summary>
	public void ProcessUnlockEvent(KShopProduct product)
	{
		foreach(KMission mission in _achivementMissions)
		{
			if(mission.done)
				continue;
			
			if(mission.category == "unlock_actor")
			{
				KShopPlayer[] shopPlayers = KShop.Instance.GetPlayers();
				int num = 0;
				foreach(KShopPlayer pet in shopPlayers)
				{
					if(!pet.itemLocked)
						num++;
				}
				mission.currValue = num;
			}
			else if(mission.category == "unlock_pet")
			{
				KShopPet[] pets = KShop.Instance.GetPets();
				int num = 0;
				foreach(KShopPet pet in pets)
				{
					if(!pet.itemLocked)
						num++;
				}
				mission.currValue = num;
			}
		}
	}
	
	/// <summary>
	/// Each level_ category matches either the product's type (player or pet) or a fixed itemName,
	/// and takes that product's current level as its value. Products that match no category change
	/// nothing.
	/// </summary>
	public void ProcessUpgradeEvent(KShopUpgradeProduct upgradeProduct)
	{
		foreach(KMission mission in _achivementMissions)
		{
			if(mission.done)
				continue;
			
			if(mission.category == "level_actor")
			{
				if(upgradeProduct is KShopPlayer)
				{
					mission.currValue = upgradeProduct.currLevel;
				}
			}
			else if(mission.category == "level_pet")
			{
				if(upgradeProduct is KShopPet)
				{
					mission.currValue = upgradeProduct.currLevel;
				}
			}
			else if(mission.category == "level_star")
			{
				if(upgradeProduct.itemName == "PurchasingStar")
				{
					mission.currValue = upgradeProduct.currLevel;
				}
			}
			else if(mission.category == "level_magnet")
			{
				if(upgradeProduct.itemName == "PurchasingMagnet")
				{
					mission.currValue = upgradeProduct.currLevel;
				}
			}
			else if(mission.category == "level_speedup")
			{
				if(upgradeProduct.itemName == "PurchasingSpeedUp")
				{
					mission.currValue = upgradeProduct.currLevel;
				}
			}
			else if(mission.category == "level_bigpotion")
			{
				if(upgradeProduct.itemName == "PurchasingGiantPotion")
				{
					mission.currValue = upgradeProduct.currLevel;
				}
			}
			else if(mission.category == "level_doublescore")
			{
				if(upgradeProduct.itemName == "PurchasingBonusStar")
				{
					mission.currValue = upgradeProduct.currLevel;
				}
			}
		}
		
	}
	
	/// <summary>
	/// A reduced form of ProcessMileEvent: it only recounts unlocked and fully upgraded pets and
	/// players, with no per-run counters, then applies the same doneDate step.
	/// </summary>
	public void ProcessMileageEvent1(int mileage){
		for (int i = 0; i < _mileMissions.Length; i++) {
						KMission mission = _mileMissions[i];
			if (!mission.done) {
								switch (mission.category) {
								case "unlock_pet":
							KShopPet[] pets = KShop.Instance.GetPets ();
										int num = 0;
										foreach (KShopPet pet in pets) {
												if (!pet.itemLocked)
														num++;
										}
										mission.currValue = num;
										break;
								case "unlock_actor":
							KShopPlayer[] shopPlayers = KShop.Instance.GetPlayers ();
										int num2 = 0;
										foreach (KShopPlayer pet in shopPlayers) {
												if (!pet.itemLocked)
														num2++;
										}
										mission.currValue = num2;
										break;
								case "number_pet":
							KShopPet[] pets2 = KShop.Instance.GetPets ();
										int num3 = 0;
										foreach (KShopPet pet in pets2) {
												if (pet.isUpgradeFull)
														num3++;
										}
										mission.currValue = num3;
										break;
								case "number_actor":
							KShopPlayer[] shopPlayers2 = KShop.Instance.GetPlayers ();
										int num4 = 0;
										foreach (KShopPlayer pet in shopPlayers2) {
												if (pet.isUpgradeFull)
														num4++;
										}
										mission.currValue = num4;
										break;
								default:
										break;
								}
						}
						// Runs for every mission, done or not: a done mission whose targetMile is
						// within the given mileage gets its doneDate set to empty.
						if (mission.targetMile <= mileage && mission.done) {
								mission.doneDate = string.Empty;
						}
		}
		
	}
	
	/// <summary>
	/// Advances mileage missions from the run's item counts read from KGameManager. Counted
	/// categories add this run's amount, unlock_ and number_ categories recount shop state, and
	/// distance_best takes the given mileage directly rather than a maximum. gameDist is read but
	/// not used.
	/// </summary>
	public void ProcessMileEvent(int mileage)
	{
		int gameBigCoin = KGameManager.Instance.ReadOjbectNum(KGameManager.bigCoinKey);
		int gameNearMiss = KGameManager.Instance.ReadOjbectNum(KGameManager.nearMissKey);
		int gameDist = KGameManager.Instance.gameDist;
		int temSpeedUpCount = KGameManager.Instance.ReadOjbectNum(KGameManager.speedupKey);
		int temBonusStarCount = KGameManager.Instance.ReadOjbectNum(KGameManager.bonusStarKey);
		int temBigHealthPotionCount = KGameManager.Instance.ReadOjbectNum(KGameManager.bigHealthPotionKey);
		int temAirPlaneCount = KGameManager.Instance.ReadOjbectNum(KGameManager.airPlaneKey);
		int temGiantCount = KGameManager.Instance.ReadOjbectNum(KGameManager.giantKey);
		int temHealthPotionCount = KGameManager.Instance.ReadOjbectNum(KGameManager.healthPotionKey);
		int temCarrotCount = KGameManager.Instance.ReadOjbectNum(KGameManager.carrotKey);
		int temBonusTimeCount = KGameManager.Instance.ReadOjbectNum(KGameManager.bonusTimeKey);
		int tempMagnetCount = KGameManager.Instance.ReadOjbectNum(KGameManager.magnetKey);
		for(int i=0; i<_mileMissions.Length; i++)
		{
			KMission mission = _mileMissions[i];
			if(!mission.done){
				switch(mission.category)
				{
					case "game_round":
						mission.currValue += 1;
						break;
					case "unlock_pet":
						KShopPet[] pets = KShop.Instance.GetPets();
						int num = 0;
						foreach(KShopPet pet in pets)
						{
							if(!pet.itemLocked)
								num++;
						}
						mission.currValue = num;
						break;
					case "unlock_actor":
						KShopPlayer[] shopPlayers = KShop.Instance.GetPlayers();
						int num2 = 0;
						foreach(KShopPlayer pet in shopPlayers)
						{
							if(!pet.itemLocked)
								num2++;
						}
						mission.currValue = num2;
						break;
					case "speedup":
						mission.currValue += temSpeedUpCount;
						break;
					case "doublescore":
						mission.currValue += temBonusStarCount;
						break;
					case "bighealthPotion":
						mission.currValue += temBigHealthPotionCount;
						break;
					case "distance_best":
						mission.currValue = mileage;
						break;
					case "PurchasingMiniGame2":
						mission.currValue += temAirPlaneCount;
						break;
					case "bigpotion":
						mission.currValue += temGiantCount;
						break;
					case "magnet":
						mission.currValue += tempMagnetCount;
						break;
					case "healthPotion":
						mission.currValue += temHealthPotionCount;
						break;
					case "PurchasingCarrot":
						mission.currValue += temCarrotCount;
						break;
					case "bounstime":
						mission.currValue += temBonusTimeCount;
						break;
					case "passby":
						mission.currValue += gameNearMiss;
						break;
					case "bigcion":
						mission.currValue += gameBigCoin;
						break;
					case "number_pet":
						KShopPet[] pets2 = KShop.Instance.GetPets();
						int num3 = 0;
						foreach(KShopPet pet in pets2)
						{
							if(pet.isUpgradeFull)
								num3++;
						}
						mission.currValue = num3;
						break;
					case "number_actor":
						KShopPlayer[] shopPlayers2 = KShop.Instance.GetPlayers();
						int num4 = 0;
						foreach(KShopPlayer pet in shopPlayers2)
						{
							if(pet.isUpgradeFull)
								num4++;
						}
						mission.currValue = num4;
						break;
					default:
						break;
				}
			}
			
			
			
			// Same doneDate step as ProcessMileageEvent1, applied after the switch and therefore
			// also to missions that were already done.
			if(mission.targetMile <= mileage && mission.done)
			{
				mission.doneDate = string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Each mission is a component on its own new GameObject parented under this manager, so it is
	/// destroyed along with the manager. Parsing runs before mission.Load, so Load sees the parsed
	/// fields.
	/// </summary>
	private KMission CreateMission(string text)
	{
		KMission mission = new GameObject().AddComponent<KMission>();
		mission.transform.parent = this.transform;
		mission.FromString(text);
		mission.Load();
		return mission;
	}
	
	private KMission CreateMission(Hashtable table)
	{
		KMission mission = new GameObject().AddComponent<KMission>();
		mission.transform.parent = this.transform;
		mission.FromJson(table);
		mission.Load();
		return mission;
	}
	
	/// <summary>
	/// Rebuilds the visible achievements from the saved id string. The default "1" means a fresh
	/// save starts with achievement id 1 only, and ids with no matching catalog entry are dropped.
	/// It needs _achivementMissions loaded first.
	/// </summary>
	private void LoadCurrent()
	{
		string text = KGameState.GetString(currKey, "1");
		string[] ids = text.Split(','); 
		List<KMission> tempList = new List<KMission>(8);
		for(int i=0; i<ids.Length; i++)
		{
			int id = KUtils.ToInt(ids[i]);
			KMission mission = GetAchievementByID(id);
			if(mission)
			{
				tempList.Add(mission);
			}
		}
		_currAchivementMissions = tempList.ToArray();
	}
	
	private void LoadToday()
	{
		// Compares calendar dates. If the stored date is today (or later, since Days is then below
		// 1), the saved picks are reused. Otherwise one random mission is drawn from each prevID
		// group 1 to 5, all dailies are reset, and the new list and today's date are saved.
		DateTime thisDate = DateTime.Now.Date;
		DateTime lastDate = KGameState.GetDateTime(todayKey);
		TimeSpan dif = thisDate - lastDate;
		if(dif.Days < 1)
		{
			string text = KGameState.GetString(todayKey);
			string[] ids = text.Split(','); 
			List<KMission> tempList = new List<KMission>(8);
			for(int i=0; i<ids.Length; i++)
			{
				int id = KUtils.ToInt(ids[i]);
				KMission mission = GetDailyByID(id);
				if(mission)
				{
					tempList.Add(mission);
				}
			}
			_todayDailyMissions = tempList.ToArray();
		}
		else
		{
			List<KMission> tempList = new List<KMission>();
			for(int prevID=1; prevID<=5; prevID++)
			{
				KMission[] missions = Array.FindAll(_dailyMissions, delegate(KMission m) {
					return m.prevID == prevID;
				});
				
				if(missions != null && missions.Length > 0)
					tempList.Add(missions[UnityEngine.Random.Range(0, missions.Length)]);
			}
			
			_todayDailyMissions = tempList.ToArray();
			foreach(KMission mission in _dailyMissions)
			{
				mission.Reset();
			}
			SaveToday();
			KGameState.SetDateTime(todayKey, thisDate);
		}
	}
	
	/// <summary>
	/// Joins ids with commas, so ids 2, 5 and 7 are saved as "2,5,7". An empty list passes null to
	/// SetString.
	/// </summary>
	private void SaveCurrent()
	{
		string text = null;
		foreach(KMission mission in _currAchivementMissions)
		{
			if(text == null)
			{
				text = mission.id.ToString();
			}
			else
			{
				text = text + "," + mission.id;
			}
		}
		KGameState.SetString(currKey, text);
	}
	
	/// <summary>
	/// Same format as SaveCurrent, for today's daily ids.
	/// </summary>
	private void SaveToday()
	{
		string text = null;
		foreach(KMission mission in _todayDailyMissions)
		{
			if(text == null)
			{
				text = mission.id.ToString();
			}
			else
			{
				text = text + "," + mission.id;
			}
		}
		KGameState.SetString(todayKey, text);
	}
	
	private void Load()
	{
		TextAsset assetAch = achivementAsset_android;
		TextAsset assetDaily = dailyAsset_android;
		if(assetAch)
		{
			string text = assetAch.text;
			string[] lines = text.Split('\n'); 
			List<KMission> tempList = new List<KMission>();
			foreach(string line in lines)
			{
				if(!string.IsNullOrEmpty(line))
				{
					tempList.Add(CreateMission(line));
				}
			}
			_achivementMissions = tempList.ToArray();
		}
		
		if(assetDaily)
		{
			string text = assetDaily.text;
			string[] lines = text.Split('\n'); 
			List<KMission> tempList = new List<KMission>();
			foreach(string line in lines)
			{
				if(!string.IsNullOrEmpty(line))
				{
					tempList.Add(CreateMission(line));
				}
				_dailyMissions = tempList.ToArray();
			}
		}
		
		if(playerUnlockAsset)
		{
			string text = assetDaily.text;
			string[] lines = text.Split('\n'); 
			List<KMission> tempList = new List<KMission>();
			foreach(string line in lines)
			{
				if(!string.IsNullOrEmpty(line))
				{
					tempList.Add(CreateMission(line));
				}
				_unlockMissions = tempList.ToArray();
			}
		}
		
		
		LoadToday();
	}
	
	private string missionText
	{
		get
		{
			string missionUrl = "Excel/missionAsset_android";
			TextAsset mission = Resources.Load<TextAsset> (missionUrl);
			string text = mission.text;
			Resources.UnloadAsset(mission);
			return text;
		}
	}
	
	/// <summary>
	/// Loads all catalogs from the JSON text in Resources, unloading the asset once its text is
	/// copied. A non-Hashtable root aborts before anything is built. Each top-level key fills one
	/// catalog, and null or empty entries are skipped. LoadCurrent and LoadToday run last because
	/// they look ids up in the achievement and daily catalogs.
	/// </summary>
	private void LoadByJson()
	{
		string missionUrl = "Excel/missionAsset_android";
		TextAsset mission = Resources.Load<TextAsset> (missionUrl);
		string text = mission.text;
		Resources.UnloadAsset(mission);
		
		Hashtable ht = KJson.Deserialize(text) as Hashtable;
		
		if(ht == null)
			return;
		
		if(ht.ContainsKey("Achievements"))
		{
			ArrayList array = ht["Achievements"] as ArrayList;
			var tempList = new List<KMission>();
			foreach(Hashtable line in array)
			{
				if(line != null && line.Count > 0)
				{
					tempList.Add(CreateMission(line));
				}
			}
			_achivementMissions = tempList.ToArray();
		}
		
		if(ht.ContainsKey("Dailys"))
		{
			ArrayList array = ht["Dailys"] as ArrayList;
			var tempList = new List<KMission>();
			foreach(Hashtable line in array)
			{
				if(line != null && line.Count > 0)
				{
					tempList.Add(CreateMission(line));
				}
				_dailyMissions = tempList.ToArray();
			}
		}
		
		if(ht.ContainsKey("Unlocks"))
		{
			ArrayList array = ht["Unlocks"] as ArrayList;
			var tempList = new List<KMission>();
			foreach(Hashtable line in array)
			{
				if(line != null && line.Count > 0)
				{
					tempList.Add(CreateMission(line));
				}
				_unlockMissions = tempList.ToArray();
			}
		}
		
		if(ht.ContainsKey("Mile"))
		{
			ArrayList array = ht["Mile"] as ArrayList;
			var tempList = new List<KMission>();
			foreach(Hashtable line in array)
			{
				if(line != null && line.Count > 0)
				{
					tempList.Add(CreateMission(line));
				}
				_mileMissions = tempList.ToArray();
			}
			
			// Mileage missions are kept in ascending targetMile order.
			Array.Sort(_mileMissions, delegate(KMission m1, KMission m2) {
				return m1.targetMile.CompareTo(m2.targetMile);
			});
		}
		
		LoadCurrent();
		LoadToday();
	}
	
	private void Save()
	{
		foreach(KMission mission in _achivementMissions)
		{
			mission.Save();
		}
		foreach(KMission mission in _dailyMissions)
		{
			mission.Save();
		}
		SaveCurrent();
		SaveToday();
	}
	
	/// <summary>
	/// Replays unlock and upgrade events for every pet and player, and upgrade events for every
	/// prop, so achievement values match shop state at startup. Pets, players and props are passed
	/// where KShopUpgradeProduct is expected.
	/// </summary>
	private void StartRefresh()
	{
            foreach(KShopPet mission in KShop.Instance.GetPets())
            {
                ProcessUnlockEvent(mission);
                ProcessUpgradeEvent(mission);
            }
            foreach(KShopPlayer mission in KShop.Instance.GetPlayers())
            {
                ProcessUnlockEvent(mission);
                ProcessUpgradeEvent(mission);
            }
            foreach(KShopProp mission in KShop.Instance.GetProps())
            {
                ProcessUpgradeEvent(mission);
            }
	}
	
	/// <summary>
	/// Catalogs are built in Awake, so they exist before any Start method uses Instance.
	/// </summary>
	private void Awake()
	{
		Instance = this;
                LoadByJson();
	}
	
	/// <summary>
	/// Shop-based refresh waits for Start, which Unity calls after the Awake calls of objects in
	/// the scene; StartRefresh reads KShop.Instance.
	/// </summary>
	private void Start()
	{
		StartRefresh();
	}

	/// <summary>
	/// Stores a player's unlock counter under the player name plus a fixed suffix;
	/// ProcessGameOutEvent and the unlock checks below read it back.
	/// </summary>
	private void ArchiveUnlockRequirementNumForPlayer(string playerName, int number)
	{
		KGameState.SetInt(playerName + "_UnLock_Collection_Num", number);
	}

	private int UnarchiveUnlockRequirementNumForPlayer(string playerName)
	{
		return KGameState.GetInt(playerName + "_UnLock_Collection_Num");
	}

	private int PetNumAcquiredNow()
	{
		KShopPet[] pets = KShop.Instance.GetPets();
		int num = 0;
		foreach(KShopPet pet in pets)
		{
			if(!pet.itemLocked)
				num++;
		}
		return num;
	}

	/// <summary>
	/// Number of players in KShop whose itemLocked is false.
	/// </summary>
	private int PlayerNumAcquiredNow()
	{
		KShopPlayer[] pets = KShop.Instance.GetPlayers();
		int num = 0;
		foreach(KShopPlayer pet in pets)
		{
			if(!pet.itemLocked)
				num++;
		}
		return num;
	}

	/// <summary>
	/// Compares the player's stored counter with a fixed threshold; for example, Player_03
	/// qualifies at 100 runs or more. Players without a threshold, and unknown names, return false.
	/// </summary>
	public bool CanBeUnlockByCoinForPlayer(string playerName)
	{
		bool result = false;
		int tempHuangLeiApple = this.UnarchiveUnlockRequirementNumForPlayer(playerName);
		int tempHuangLeiPet = PlayerNumAcquiredNow();
		switch (playerName) {
			case "Player_01":
			result = tempHuangLeiApple >= 300;
				break;
			case "Player_02":
			result = false;
				break;
			case "Player_03":
				result = tempHuangLeiApple >= 100;
				break;
			case "Player_04":
				result = false;
				break;
			case "Player_05":
				result = tempHuangLeiApple >= 100000;
				break;
			case "Player_06":
				result = false;
				break;
			case "Player_07":
				result = tempHuangLeiApple >= 100000;
				break;
			case "Player_08":
				result = false;
				break;
			case "Player_09":
				result = false;
				break;
			case "Player_10":
				result = false;
				break;
			case "Player_11":
				result = tempHuangLeiApple >= 10000;
				break;
			case "Player_12":
			result = false;
				break;
			case "Player_13":
			result = false;
				break;
		default:
				break;
		}
		return result;
	}

	/// <summary>
	/// Levels 1, 99 and 101 are always open. Levels 2 to 5 need total distance of at least 50000,
	/// 200000, 300000 and 400000, so 250000 opens levels 2 and 3 but not 4. They stay closed when
	/// KGameTempData.Instance is null, and unknown names return false.
	/// </summary>
	public bool CanThisLevelBeUnlocked(string levelName)
	{
		bool result = false;
		switch (levelName) {
		case "level 1":
			result = true;
			break;
		case "level 2":
			if(KGameTempData.Instance != null)
			{
				result = KGameTempData.Instance.totalDistance >= 50000 ;
			}
			break;
		case "level 3":
			if(KGameTempData.Instance != null)
			{
				result = KGameTempData.Instance.totalDistance >= 200000 ;
			}
			break;
		case "level 4":
			if(KGameTempData.Instance != null)
			{
				result = KGameTempData.Instance.totalDistance >= 300000 ;
			}
			break;
		case "level 5":
			if(KGameTempData.Instance != null)
			{
				result = KGameTempData.Instance.totalDistance >= 400000 ;
			}
			break;
		case "level 101":
			result = true;
			break;
		case "level 99":
			result = true;
			break;
		default:
			break;
		}
		return result;
	}

	/// <summary>
	/// Builds a progress label "current/target". Counter-based players cap the shown value at the
	/// target, so a Player_03 counter of 42 shows "42/100" and 150 shows "100/100". Level-based
	/// players show another player's shop level out of 30, Player_09 shows unlocked players out of
	/// 5, and unknown names return an empty string.
	/// </summary>
	public string currentNumForPlayerUnlock(string playerName)
	{
		int pro = 0;
		string result = string.Empty;
		int tempHuangLeiApple = this.UnarchiveUnlockRequirementNumForPlayer(playerName);
		int tempHuangLeiPet = PlayerNumAcquiredNow();
		switch (playerName) {
		case "Player_01":
			result = tempHuangLeiApple >= 300 ? "300/300" : tempHuangLeiApple + "/300";;
			break;
		case "Player_02":
			KShopPlayer tempPlayerBeier = KShop.Instance.GetProduct("Player_01") as KShopPlayer;
			result = tempPlayerBeier.currLevel + "/30";
			break;
		case "Player_03":
			result = tempHuangLeiApple >= 100 ? "100/100" : tempHuangLeiApple + "/100";;
			break;
		case "Player_04":
			KShopPlayer tempPlayerYangwei = KShop.Instance.GetProduct("Player_03") as KShopPlayer;
			result = tempPlayerYangwei.currLevel + "/30";
			break;
		case "Player_05":
			result = tempHuangLeiApple >= 100000 ? "100000/100000" : tempHuangLeiApple + "/100000";;
			break;
		case "Player_06":
			KShopPlayer tempPlayerHuangLei1 = KShop.Instance.GetProduct("Player_05") as KShopPlayer;
			result = tempPlayerHuangLei1.currLevel + "/30";
			break;
		case "Player_07":
			result = tempHuangLeiApple >= 100000 ? "100000/100000" : tempHuangLeiApple + "/100000";;
			break;
		case "Player_08":
			KShopPlayer tempPlayerHelen = KShop.Instance.GetProduct("Player_07") as KShopPlayer;
			result =  tempPlayerHelen.currLevel + "/30";
			break;
		case "Player_09":
			result = tempHuangLeiPet  + "/5";
			break;
		case "Player_10":
			KShopPlayer tempPlayerHanLeixi = KShop.Instance.GetProduct("Player_09") as KShopPlayer;
			result = tempPlayerHanLeixi.currLevel + "/30";
			break;
		case "Player_11":
			result = tempHuangLeiApple >= 10000 ? "10000/10000" : tempHuangLeiApple + "/10000";;
			break;
		case "Player_12":
			KShopPlayer tempPlayerYangYang = KShop.Instance.GetProduct("Player_13") as KShopPlayer;
			result = tempPlayerYangYang.currLevel + "/30";
			break;
		case "Player_13":
			KShopPlayer tempPlayerYaoming = KShop.Instance.GetProduct("Player_11") as KShopPlayer;
			result = tempPlayerYaoming.currLevel + "/30";
			break;
		default:
			break;
		}
		return result;
	}
}
