/*
 * Star pickup that adds score when collected. It can enter a bonus state near the pet's detecting
 * object, or near the player when no such object exists. FixedUpdate calls ExchangeToBonusStar,
 * which grows the star and sets the flag that Collected reads to apply the star combo. OnEnable
 * resets scale and flags so that a pooled star starts plain.
 */
using UnityEngine;

public class KItemStar : KItemCollectable 
{
	public GameObject effectObjectForPetBonusSkill;

	private GameObject _theEffectObject;
	
	bool _needToShowBonus = false;
	bool _isBonusStatusNow = false;
	public float distanceForBonusChange = 50f;
    public float distanceForBonusChange_Pet = 20;
	
	Vector3 _originalScale = Vector3.one;
	
	
	public override void Collected()
	{
		if(KGameManager.Instance)
		{

			KPurchasingItem thePurchasingItem = KPurchasingItemManager.Instance.GetPurchasingItemByName("PurchasingStar");
			
			if(thePurchasingItem != null)
			{
				KPurchasingItem.ItemPropInfo[] infos = thePurchasingItem.GetCurrentPropInfo();
				float newScore = infos.Length >0 ? infos[0].propValue : collectionCount;
				// The purchased value overwrites collectionCount on this instance and stays there
				// for later reuses.
				collectionCount = (int)newScore;
			}
			
			float useScore = 1f;
			
			if(KFuncBonusStar.Instance && _isBonusStatusNow)
			{
				useScore = KFuncBonusStar.Instance.comboValue_Star;
			}
			
			// Example: a count of 3, a combo of 2 and an extraScore of 5 give 3 * 2 + 5 = 11.
			// Outside bonus, the combo is 1.
			KGameManager.Instance.AddScore(collectionCount * useScore + KGameManager.Instance.extraScore);
			
			KGameManager.Instance.AddObjectNum(KGameManager.starKey, 1);
		}
		
		// Reset before base.Collected, which may pool the object while its tween is running.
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
		transform.localScale = Vector3.one;
		_isBonusStatusNow = false;
		_needToShowBonus = false;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		transform.localScale = Vector3.one;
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
			
			if(distV.magnitude < distanceForBonusChange_Pet && !_isBonusStatusNow && KFuncBonusStar.Instance.isStarBonusOn)
			{
				if(effectObjectForPetBonusSkill != null)
				{
					// The effect is instantiated once per star and reactivated on later bonuses.
					if(_theEffectObject == null)
					{
						_theEffectObject = TransformUtils.Instantiate(effectObjectForPetBonusSkill, transform);
					}
					else
					{
						_theEffectObject.SetActive(true);
					}
				}
				ExchangeToBonusStar();
			}
		}
		
		else
		{
			KPlayer player = KPlayer.Instance;
			if(player)
			{
				if((player.PlayerPosition -  transform.position).magnitude < distanceForBonusChange && !_isBonusStatusNow && KFuncBonusStar.Instance.isStarBonusOn)
				{
					ExchangeToBonusStar();
				}
				
			}
		}
	}
	
	void ExchangeToBonusStar()
	{
		// The flag makes the 2x growth over 0.8 seconds run once per enable.
		if(_isBonusStatusNow)
			return;
		
		_isBonusStatusNow = true;
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * 2f, 
												"easetype", iTween.EaseType.easeOutExpo, 
												"time", 0.8f));
	}
}
