/*
 * Models a base shop product: per-platform price and pack settings, plus a count of owned units
 * stored under "pd_"+id. Load copies the Android settings into working fields and restores the
 * count, falling back to the free give count when nothing is stored. A negative count means
 * unlimited: buying keeps it unlimited and using always succeeds. Buy and both UseItem methods
 * save immediately, and Buy also reports to the mission manager when one exists.
 */
using UnityEngine;

public class KShopProduct : KShopItem {
	public int id;
	public string iconName;
	
	[System.Serializable]
	public class ProductInfo {
		public int giveCount;
		public int packCount;
		public float packPrice;
		public float packPrice1;
		public MoneyType moneyType;
		public MoneyType moneyType1;
		public string description;
	}
	
	public enum MoneyType : int {
		Coin,
		Stone,
		Rmb,
	}
	
	/// <summary>
	/// Load reads only androidProductInfo.
	/// </summary>
	public ProductInfo appleProductInfo;
	public ProductInfo androidProductInfo;
	
	int _boughtCount;
	int _currentCount;
	
	int _giveCount;
	int _packCount;
	float _packPrice;
	float _packPrice1;
	MoneyType _moneyType;
	MoneyType _moneyType1;

	/// <summary>
	/// True only while the count is non-negative, so an unlimited product reads as not buyable.
	/// </summary>
	public bool canBuy {
		get {
			return _currentCount >= 0;
		}
	}
	
	public int packCount {
		get {
			return _packCount;
		}
	}
	
	public float packPrice {
		get {
			return _packPrice;
		}
	}
	
	public float packPrice1 {
		get {
			return _packPrice1;
		}
	}
	
	public MoneyType moneyType {
		get {
			return _moneyType;
		}
	}
	
	public MoneyType moneyType1 {
		get {
			return _moneyType1;
		}
	}
	
	
	public int currentCount {
		get {
			return _currentCount;
		}
		protected set {
			_currentCount = value;
		}
	}
	
	public int currGiveCount {
		get {
			return _giveCount;
		}
	}
	
	public int currPackCount {
		get {
			return _packCount;
		}
	}
	
	public virtual float currentPrice {
		get {
			return _packPrice;
		}
	}

	public virtual MoneyType currMoneyType {
		get {
			return _moneyType;
		}
	}
	
	string productKey {
		get {
			return "pd_" + id;
		}
	}
	
	public virtual bool Buy () {
		return Buy (_packCount);
	}
	
	/// <summary>
	/// Unlocks first, then adds count; for example a count of 2 bought with 3 becomes 5. A negative
	/// pack count or an already negative count sets -1, meaning unlimited.
	/// </summary>
	public virtual bool Buy (int count) {
		if (itemLocked) {
			itemLocked = false;
			if (KMissionManager.Instance) {
				KMissionManager.Instance.ProcessUnlockEvent (this);
			}
		}
		
		if (_packCount >= 0 && _currentCount >= 0) {
			_currentCount += count;
		} else {
			_currentCount = -1;
		}
		
		if (KMissionManager.Instance) {
			KMissionManager.Instance.ProcessBuyEvent (this);
		}
		
	
		
		_boughtCount ++;
		Save ();
		return true;
	}
	
	/// <summary>
	/// Passes only if the base check passes. Unlimited succeeds without change, a positive count
	/// drops by one, and 0 returns false.
	/// </summary>
	public override bool UseItem () {
		if (base.UseItem ()) {
			if (_currentCount < 0) {
				return true;
			} else if(_currentCount > 0){
				_currentCount --;
				Save ();
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Needs the whole amount: 5 minus 3 leaves 2, but asking 3 of 2 returns false and leaves the
	/// count unchanged.
	/// </summary>
	public bool UseItem (int count) {
		if (base.UseItem ()) {
			if (_currentCount < 0) {
				return true;
			} else if(_currentCount >= count){
				_currentCount -= count;
				Save ();
				return true;
			}
		}
		
		return false;
	}
	
	public void LoadCount (int count) {
		_currentCount = count;
		Save ();
	}
	
	public override void Load () {
		base.Load ();
		
		_giveCount = androidProductInfo.giveCount ;
		_packCount = androidProductInfo.packCount ;
		_packPrice = androidProductInfo.packPrice ;
		_moneyType = androidProductInfo.moneyType ;
		_packPrice1 = androidProductInfo.packPrice1 ;
		_moneyType1 = androidProductInfo.moneyType1;
		
		// -999 marks a count that was never saved. _boughtCount is not persisted and is reset only
		// in that case.
		_currentCount = KGameState.GetInt (productKey, -999);

		if (_currentCount == -999) {
			_boughtCount = 0;
			_currentCount = _giveCount;
		}
	}

	public override void Save ()
	{
		base.Save ();

		KGameState.SetInt (productKey, _currentCount);
	}
}
