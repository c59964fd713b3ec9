/*
 * Tracks the nine bonus letters as bits of one int mask. Collecting a letter sets its bit and
 * tells the on-screen widget. Each physics step checks whether all nine bits are set. When the
 * mask is full and something subscribes to BonusTimeEvent, the bonus duration is chosen: the first
 * property value of the "PurchasingMiniGame1" item, or 20 seconds when that item is absent. The
 * mask is then cleared so collection starts over.
 */
using UnityEngine;

public class KFuncBonusTime : KFunc
{
	public static KFuncBonusTime Instance;
	
	public static event System.Action BonusTimeEvent;
	
	/// <summary>
	/// Each letter is its own bit, from b = 1 up to e = 256, so any set of collected letters fits
	/// in _collectionNum.
	/// </summary>
	public enum BonusCharacter
	{
		b = 1<<0,
		o = 1<<1,
		n = 1<<2,
		u = 1<<3,
		s = 1<<4,
		t = 1<<5,
		i = 1<<6,
		m = 1<<7,
		e = 1<<8,
	}

	private int _collectionNum = 0;
	private float _durationOfBonusTime;

	public int bonusTimeCollectionNum {
		get { return _collectionNum; }
	}

	public float durationOfBonusTime {
		get { return _durationOfBonusTime; }
		set { _durationOfBonusTime = value; }
	}

	void Awake() {
		Instance = this;
		_collectionNum = 0;
	}

	void FixedUpdate() {
		// (1<<9) - 1 is 511, the value with all nine letter bits set.
		if (_collectionNum == ((1<<9) - 1)) {
			if (BonusTimeEvent != null) {
				_durationOfBonusTime = 20.0f;

				KPurchasingItem itemBonusTime = KPurchasingItemManager.Instance.GetPurchasingItemByName("PurchasingMiniGame1");
				if (itemBonusTime != null)
				{
					KPurchasingItem.ItemPropInfo[] propInfoArray = itemBonusTime.GetCurrentPropInfo();
					_durationOfBonusTime = (propInfoArray.Length > 0) ? propInfoArray[0].propValue : 20.0f;
				}
			}
			// The mask is cleared even when nobody subscribes, so in that case the duration is
			// left unchanged.
			_collectionNum = 0;
		}
	}

	public void CollectedCharacter(KFuncBonusTime.BonusCharacter character) {
		int ch = (int)character;
		// OR makes a repeat pickup of the same letter change nothing.
		_collectionNum = _collectionNum | ch;

		if(KGameTLWidget.Instance)
		{
			KGameTLWidget.Instance.CollectCharacter(character);
		}
	}

	public bool IsCharacterCollected(KFuncBonusTime.BonusCharacter character) {
		int ch = (int)character;
		bool isCollected = false;
		isCollected = (_collectionNum & ch) > 0;
		return isCollected;
	}
	
	public int RandomCollectOneCharacter()
	{
		// The integer overload of Random.Range excludes its maximum, giving 0..8. The letter drawn
		// may already be collected, and then the mask stays the same.
		int randomValue = Random.Range(0,9);
		BonusCharacter bonusChar = (BonusCharacter)(1<<randomValue);
		CollectedCharacter(bonusChar);
		
		return randomValue+1;
	}
	
	public int CollectAbsentCharacter()
	{
		// Scans from b to e and collects only the first missing letter. It returns that letter's
		// 1-based position, so a missing n gives 3.
		for(int i=0; i<9; i++)
		{
			BonusCharacter bonusChar = (BonusCharacter)(1<<i);
			if(!IsCharacterCollected(bonusChar))
			{
				CollectedCharacter(bonusChar);
				return (i+1);
			}
		}
		
		// When all nine are already set, nothing is collected and 1 is returned.
		return 1;
	}
}
