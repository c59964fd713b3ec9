/*
 * Adds a level to a product, starting at 1 and stored under "uplv_"+id. The cap defaults to 30 and
 * becomes the length of levelInfos on Load. Price, money type and description for the current
 * level are read from levelInfos at level minus one. Upgrade adds 1 level and UpgradeFull adds 31,
 * each only when below the cap, then saves and reports to the mission manager.
 */
using UnityEngine;

public class KShopUpgradeProduct : KShopProduct {
	public int level;
	public string upgradeFullDescription;
	
	[System.Serializable]
	public class LevelInfo {
		public int requiredMoney;
		public KShopProduct.MoneyType moneyType;
		public string levelDescription;
	}

	int _currLevel = 1;
	int _maxLevel = 30;

	public LevelInfo[] levelInfos;

	string lvKey{
		get{
			return "uplv_" + id;	
		}
	}

	/// <summary>
	/// The stored level can pass the cap because Upgrade adds without clamping: from 1, UpgradeFull
	/// stores 32, which shows as 30 with 30 level infos.
	/// </summary>
	public int currLevel {
		get {
			return Mathf.Min (_currLevel,_maxLevel);
		}
	}

	public virtual int maxLevel {
		get {
			return _maxLevel;
		}
	}

	/// <summary>
	/// Valid only while the stored level is between 1 and the length of levelInfos.
	/// </summary>
	public int currLevelPrice {
		get {
			return levelInfos [_currLevel - 1].requiredMoney;
		}
	}
	
	public KShopProduct.MoneyType currLevelMoneyType {
		get {
			return levelInfos [_currLevel - 1].moneyType;
		}
	}

	public string currLevelDescription {
		get {
			return levelInfos [_currLevel - 1].levelDescription;
		}
	}


	public float levelRatio {
		get {
			return ((float)currLevel) / ((float)maxLevel);
		}
	}

	public string currLevelString {
		get {
			return string.Format ("等级:{0}", currLevel);
		}
	}
	
	public string maxLevelString {
		get {
			return string.Format ("满级:{0}", maxLevel);
		}
	}
	
	public int upgradeID {
		get {
			return id + 10000;
		}
	}

	public bool canUpgrade {
		get {
			return _currLevel < maxLevel;
		}
	}

	/// <summary>
	/// Fixed at 30 regardless of the cap, so it is reached in practice through UpgradeFull's jump
	/// of 31.
	/// </summary>
	public virtual bool isUpgradeFull {
		get {
			return _currLevel > 30;
		}
	}


	void Upgrade(int lv)
	{
		if (_currLevel < maxLevel) {
			_currLevel += lv;
			Save ();

			if (KMissionManager.Instance) {
				KMissionManager.Instance.ProcessUpgradeEvent (this);
			}
		}
	}

	public virtual void Upgrade () {
		Upgrade (1);
	}

	public virtual void UpgradeFull () {
		Upgrade (31);
	}

	public void LoadLevel (int lv) {
		_currLevel = lv;
		Save ();
	}

	public override void Load ()
	{
		base.Load ();

		_currLevel = KGameState.GetInt (lvKey, 1);
		
		if (levelInfos != null) {
			_maxLevel = levelInfos.Length;
		}
	}

	public override void Save ()
	{
		base.Save ();
		KGameState.SetInt (lvKey, _currLevel);
	}
}
