/*
 * Reads the selected pet and character once in Awake and caches the pet's skill values as
 * read-only bonuses. The pet's own skill sets either the near-miss distance or the bonus time. Its
 * relationship skill sets max HP or extra exp only when its effectedPlayerName equals the selected
 * player or is "All_Player". Every value starts at zero, so no pet or a non-matching skill leaves
 * the bonus at zero. A later change of selection is not seen.
 */
using UnityEngine;

public class KFuncSkillDataHandler : KFunc
{
	public static KFuncSkillDataHandler Instance;

	private float _distanceIncreaseForNearMiss;
	public float distanceIncreaseForNearMiss {
		get { return _distanceIncreaseForNearMiss; }
	}
	
	private float _bonusTimeIncreaseOfPet;
	public float bonusTimeIncreaseOfPet {
		get { return _bonusTimeIncreaseOfPet; }
	}
	
	private float _maxHpIncreaseWithPet;
	/// <summary>
	/// The max hp increase with pet.
	/// </summary>
	public float maxHpIncreaseWithPet {
		get { return _maxHpIncreaseWithPet; }
	}
	
	private float _extraExpWithPet;
	/// <summary>
	/// The extra exp.
	/// </summary>
	public float extraExpWithPet {
		get { return _extraExpWithPet; }
	}

	void Awake() 
	{
		Instance = this;
		
		// Zeroed first, so any branch not taken below keeps its bonus at zero.
		_distanceIncreaseForNearMiss = 0.0f;
		_bonusTimeIncreaseOfPet = 0.0f;
		_maxHpIncreaseWithPet = 0.0f;
		_extraExpWithPet = 0.0f;
		
		string petName = KPurchasingItemManager.Instance.currentSelectedPet;
		string playerName = KPurchasingItemManager.Instance.currentSelectedPlayer;
		
		// The as cast yields null for a missing item or one that is not a pet, and both cases skip
		// everything.
		KPetPropertyItem pettyItem = KPurchasingItemManager.Instance.GetPurchasingItemByName(petName) as KPetPropertyItem;
		if(pettyItem != null)
		{
			string skillEffectPlayer = pettyItem.petRelationshipSkill.effectedPlayerName;
			if(pettyItem.selfSkillType == KSkillItem.petSkillType.IncreaseNearMissDistance)
			{
				_distanceIncreaseForNearMiss = pettyItem.AcquireSelfSkillValue();
			}
			else if(pettyItem.selfSkillType == KSkillItem.petSkillType.IncreaseBonusTime)
			{
				_bonusTimeIncreaseOfPet = pettyItem.AcquireSelfSkillValue();
			}
			
			if(pettyItem.petRelationshipSkill != null)
			{
				if(pettyItem.petRelationshipSkill.skillType == KSkillItem.petSkillType.IncreaseMaxHp)
				{
					// Case-sensitive exact match; any other player name leaves the bonus at zero.
					if(playerName.Equals(skillEffectPlayer) || skillEffectPlayer.Equals("All_Player"))
					{
						_maxHpIncreaseWithPet = pettyItem.AcquireRelationshipSkillValue();
					}
				}
				else if(pettyItem.petRelationshipSkill.skillType == KSkillItem.petSkillType.IncreaseExtraExp)
				{
					if(playerName.Equals(skillEffectPlayer) || skillEffectPlayer.Equals("All_Player"))
					{
						_extraExpWithPet = pettyItem.AcquireRelationshipSkillValue();
					}
				}
			}
		}
	}
	
	void Update ()
	{
	
	}
}
