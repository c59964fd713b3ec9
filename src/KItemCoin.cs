/*
 * Coin pickups add coins when collected, and can switch into a bonus state when they are near the
 * pet's detecting object. FixedUpdate checks that distance on each physics step and calls
 * ExchangeToBonusCoin, which sets the flag that Collected later reads to multiply the coin count.
 * OnEnable and OnDisable clear that flag so that a pooled coin starts without a boost.
 */
using UnityEngine;

public class KItemCoin : KItemCollectable 
{
	
	public GameObject effectObjectForPetBonusSkill;
	private GameObject _theEffectObject;
	public bool isBigCoin = false;
	public bool isBigBigCoin = false;
	bool _needToShowBonus = false;
	bool _isBonusStatusNow = false;
	public float distanceForBonusChange = 50f;
    public float distanceForBonusChange_Pet = 20;
	
	public float multipleSize = 3f;
	
	Vector3 _originalScale = Vector3.one;
	
	public bool isGold = false;
	
	public override void Collected()
	{
		if(KGameManager.Instance)
		{
			
			int collectCount = collectionCount;
			
			// The bonus multiplier and the camera effects apply only to gold coins. The combo
			// value is cast to int before multiplying, so 1 coin at a combo of 2.9 counts as 2,
			// plus extraCoin.
			if(KFuncBonusStar.Instance && isGold)
			{
				if(_isBonusStatusNow)
				{
					collectCount *= (int)KFuncBonusStar.Instance.comboValue_Coin;
				}
				else if(isBigBigCoin)
				{
					(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getBigCoinFx100");
				}
				else if(isBigCoin)
				{
					(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getBigCoinFx50");
				}
				else
				{
					(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getGoldCoinFx20");
				}
			}
			
			KGameManager.Instance.AddCoin(collectCount + (isGold?KGameManager.Instance.extraCoin:0));
			
			if(isBigCoin)
				KGameManager.Instance.AddObjectNum(KGameManager.bigCoinKey, 1);
		}
		
		
		// Scale and tween are reset before base.Collected, which may return the object to the
		// pool.
		transform.localScale = Vector3.one;
		iTween.Stop(gameObject);
		base.Collected();

		if(_theEffectObject != null)
		{
			_theEffectObject.SetActive(false);
		}
    }
	
	public override void OnEnable()
	{
		base.OnEnable();
		transform.localScale = _originalScale;
		_isBonusStatusNow = false;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		_isBonusStatusNow = false;
		if(_theEffectObject != null)
		{
			_theEffectObject.SetActive(false);
		}
	}
	
	public override void FixedUpdate ()
	{
		base.FixedUpdate();		
		if(KFuncBonusStar.Instance && KFuncBonusStar.Instance.detectingObject != null)
		{
			Vector3 distV = KFuncBonusStar.Instance.detectingObject.transform.position - transform.position;
			
			if(distV.magnitude < distanceForBonusChange_Pet && !_isBonusStatusNow && KFuncBonusStar.Instance.isCoinBonusOn)
			{
				if(effectObjectForPetBonusSkill != null)
				{
					// The effect object is instantiated once and reactivated on later bonuses.
					if(_theEffectObject == null)
					{
						_theEffectObject = TransformUtils.Instantiate(effectObjectForPetBonusSkill, transform);
					}
					else
					{
						_theEffectObject.SetActive(true);
					}
				}
				
				ExchangeToBonusCoin();
			}
		}
		else
		{
			KPlayer player = KPlayer.Instance;
			if(player)
			{
				if((player.PlayerPosition -  transform.position).magnitude < distanceForBonusChange && _needToShowBonus && KFuncBonusStar.Instance.isCoinBonusOn)
					{
						ExchangeToBonusCoin();
					}
		
			}
		}
	}
	
	void ExchangeToBonusCoin()
	{
		// The flag is set first, so a gold coin is marked as bonus but returns before scaling.
		// Other coins grow to multipleSize over 0.8 seconds.
		_isBonusStatusNow = true;
		
		if((_isBonusStatusNow) && (isGold))
			return;
		
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * multipleSize, 
												"easetype", iTween.EaseType.easeOutExpo, 
												"time", 0.8f));
	}
}
