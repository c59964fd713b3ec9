/*
 * Models purchasable game items: a base item that holds per-level property and payment tables and
 * a stock count, a character item that derives movement and health stats from its skills, a pet
 * item that reads self and relationship skill values and can trigger bonus effects, and several
 * consumables that fix their own itemName. The level of every item is read from KShop.Instance by
 * itemName on each access, so shop state is the shared source of truth. For characters, Load must
 * run before the stat getters return skill-adjusted values, and SetHitLoss or UnlockMultiJump
 * changes last only until the next Load.
 */
using UnityEngine;

public class KCharacterPropertyItem : KPurchasingItem
{
	public string playerName;
	public string playerID;
	public float init_speed;
	public float init_jumpValue;
	public float init_multipleJump;
	public float init_hpHitLossRatio;
	public float init_hpLossPerSecond;
	public float init_hpRecoverPerSecond;
	public float init_checkPoint_duration;
	public float incremental_checkPoint_duration;
	/// <summary>
	/// Base level for currentUpperLevel; each evolution step adds levelUpperLimitPerEvolution on
	/// top of it.
	/// </summary>
	private int _multipleJumpLevel = 30;
	private int _current_evolution_level;
	public KSkillItem[] skills;
	private float _playerSpeed;
	private float _playerJumpValue;
	private float _multipleJump;
	private float _hpHitLossRatio;
	private float _hpLossPerSecond;
	private float _hpRecoverPerSecond;
	private float _initDurationOfCheckPoint;
	private float _deltaDurationOfCheckPoint;
	public static readonly int levelUpperLimitPerEvolution = 5;
	public static readonly int maxEvolutionTimes = 4;
    public int multipleJumpLevel { get { return _multipleJumpLevel; } }
    /// <summary>
    /// Reads currStep from the shop product named itemName; a missing product, a product that is
    /// not a KShopPlayer, or a negative step all yield 0, and the result is cached in
    /// _current_evolution_level.
    /// </summary>
    public int current_evolution_level
    {
        get {
            KShopPlayer player = KShop.Instance.GetProduct(itemName) as KShopPlayer;
            int step = 0;
            if(player != null)
            {
                step = player.currStep;
            }
            if (step < 0) step = 0;
            _current_evolution_level = step;
            return _current_evolution_level;
        }
    }
	
	/// <summary>
	/// Recomputed from the current level's property table on every read rather than stored by Load.
	/// </summary>
	public float maxHP
	{
		get { return GetPlayerMaxHP(); }
	}
	public float playerSpeed
	{
		get { return _playerSpeed; }
	}
	public float playerJumpValue 
	{
		get { return _playerJumpValue; }
	}
	public float multipleJump 
	{
		get { return _multipleJump; }
	}
	public float hpHitLossRatio 
	{
		get { return _hpHitLossRatio; }
	}
	public float hpLossPerSecond 
	{
		get { return _hpLossPerSecond; }
	}
	public float hpRecoverPerSecond 
	{
		get { return _hpRecoverPerSecond; }
	}
	public float initDurationOfCheckPoint 
	{
		get { return _initDurationOfCheckPoint; }
	}
	public float deltaDurationOfCheckPoint 
	{
		get { return _deltaDurationOfCheckPoint; }
	}
		
    /// <summary>
    /// Every derived stat is first reset from its init_ field and only then scaled by skills, so
    /// calling Load repeatedly does not compound the bonuses.
    /// </summary>
    public override void Load()
    {
        base.Load();

        if (currentItemLevel == 0)
        {
            BuyLevel();
        }

        _playerSpeed = init_speed;
		_hpHitLossRatio = init_hpHitLossRatio;
		_hpLossPerSecond = init_hpLossPerSecond;
		_hpRecoverPerSecond = init_hpRecoverPerSecond;
		_playerJumpValue = init_jumpValue;
		_multipleJump = init_multipleJump;
		// At or beyond the last configured level the jump count is forced to 2, overriding
		// init_multipleJump.
		if(currentItemLevel >= itemLevels.Length) _multipleJump = 2;
		_initDurationOfCheckPoint = init_checkPoint_duration;
		_deltaDurationOfCheckPoint = incremental_checkPoint_duration;
		
		if(skills.Length > 0)
		{
			foreach(KSkillItem skill in skills)
			{
				// Skill info is taken at the item's current level; when none exists the value
				// stays 0, so every multiplier below becomes 1 and the stat is unchanged.
				KSkillItem.SkillInfo currentSkillInfo = skill.GetSkillInfoByLevel(currentItemLevel);

				float currentSkillValue = 0;
				if (currentSkillInfo != null)
                {
                    currentSkillValue = currentSkillInfo.skillValue;
                }
				
				// Matched by skillName string; unknown names leave stats untouched, and two skills
				// with the same name multiply the stat twice.
				switch(skill.skillName)
				{
				case "RunFasterSkill":
					// Example: init_speed 5 with a skill value of 0.2 gives (1 + 0.2) * 5 = 6.
					_playerSpeed = (1 + currentSkillValue) * _playerSpeed;
					break;
				case "DamageDecreaseSkill":
					// Example: hit loss 0.5 with a value of 0.2 gives 0.5 * 0.8 = 0.4; a value of
					// 1 removes hit loss entirely.
					_hpHitLossRatio = _hpHitLossRatio * (1f - currentSkillValue);
					break;
				case "StaminaSkill":
					_hpLossPerSecond = _hpLossPerSecond * (1f - currentSkillValue);
					break;
				case "FastRecoverySkill":
					_hpRecoverPerSecond = _hpRecoverPerSecond * (1f + currentSkillValue);
					break;
				default:
					break;
				}
			}
		}
		
    }

    /// <summary>
    /// Valid levels run from 1 to itemLevels.Length; outside that range, or when the level has no
    /// property entries, it logs and falls back to 10. The first property entry of the level is
    /// read as max HP.
    /// </summary>
    private float GetPlayerMaxHP()
    {
        if (currentItemLevel <= 0 || currentItemLevel > itemLevels.Length)
        {
            KLog.LogError("KCharacterPropertyItem(" + itemName + ") - GetPlayerMaxHP - currentItemLevel out of Range");
            return 10f;
        }
        KPurchasingItem.ItemPropInfo[] playerPropInfo = GetCurrentPropInfo();
        if (playerPropInfo.Length <= 0)
        {
            KLog.LogError("KCharacterPropertyItem(" + itemName + ") - GetPlayerMaxHP - No prop infos filled");
            return 10f;
        }
        return playerPropInfo[0].propValue;
    }
    
	/// <summary>
	/// skills[0] is treated as the major skill, so an empty skills array throws
	/// IndexOutOfRangeException; -1 marks a level with no skill info.
	/// </summary>
	public float GetPlayerMajorSkillValue()
	{
		KSkillItem skill = skills[0];
		KSkillItem.SkillInfo skillInfo = skill.GetSkillInfoByLevel(currentItemLevel);
		float skillV = -1f;
		if(skillInfo != null)
			skillV = skillInfo.skillValue;
		
		return skillV;
	}
	public float GetPlayerMajorSkillValue2()
	{
		KSkillItem skill = skills[0];
		KSkillItem.SkillInfo skillInfo = skill.GetSkillInfoByLevel(currentItemLevel);
		float skillV = -1f;
		if(skillInfo != null)
			skillV = skillInfo.skillValue2;
		
		return skillV;
	}
	
	/// <summary>
	/// Same lookup as GetPlayerMajorSkillValue but for an arbitrary level, letting callers show
	/// values for levels other than the current one.
	/// </summary>
	public float GetPlayerMajorSkillValueOfLevel(int levelNum)
	{
		KSkillItem skill = skills[0];
		KSkillItem.SkillInfo skillInfo = skill.GetSkillInfoByLevel(levelNum);
		float skillV = -1f;
		if(skillInfo != null)
			skillV = skillInfo.skillValue;
		
		return skillV;
	}
	public float GetPlayerMajorSkillValue2OfLevel(int levelNum)
	{
		KSkillItem skill = skills[0];
		KSkillItem.SkillInfo skillInfo = skill.GetSkillInfoByLevel(levelNum);
		float skillV = -1f;
		if(skillInfo != null)
			skillV = skillInfo.skillValue2;
		
		return skillV;
	}
	public KSkillItem.playerSkillType GetPlayerSkillType()
	{
		KSkillItem skill = skills[0];
		return skill.typeOfPlayerSkill;
	}
	public KFx GetSkillKfx()
	{
		KSkillItem skill = skills[0];
		return skill.particleFxForPlayer;
	}

    /// <summary>
    /// Clamps to at least one jump, so 0 or a negative request yields 1; the next Load overwrites
    /// this value.
    /// </summary>
    public void UnlockMultiJump(int jumpTimes)
    {
        _multipleJump = Mathf.Max(1, jumpTimes);
    }

    /// <summary>
    /// Replaces the hit-loss ratio outright with hitDamage, reduced only when a superBox is active
    /// and its type is one of the two HitLossDecrease kinds. Example: hitDamage 1 and effect 0.3
    /// give 0.7; a negative effect is clamped to 0 and leaves hitDamage as is.
    /// </summary>
    public void SetHitLoss(float hitDamage)
    {
        float effect = KPurchasingItemManager.Instance.CheckEffectiveOfProp("superBox");
        if (effect > 0)
        {
            KPurchasingSuperBox.superBoxEffectType type = KPurchasingItemManager.Instance.CheckSuperBoxType();
            if(type != KPurchasingSuperBox.superBoxEffectType.HitLossDecrease && 
                type != KPurchasingSuperBox.superBoxEffectType.HitLossDecrease_Small)
            {
                effect = 0;
            }
            
        }
        _hpHitLossRatio = hitDamage * (1f - Mathf.Max(0, effect));
        
        
        // Lets the active game mode refresh its values after the ratio changes; skipped when no
        // game mode instance exists.
        if(KIGameMode.Instance != null)
            KIGameMode.Instance.UpdatePros();
    }

    /// <summary>
    /// Restores the raw configured value, which also drops any DamageDecreaseSkill scaling applied
    /// by Load.
    /// </summary>
    public void resetHitLoss()
    {
        _hpHitLossRatio = init_hpHitLossRatio;
    }

    public bool canEvolutionNow()
    {
        return false;
    }

    /// <summary>
    /// Example: evolution level 2 gives 30 + 2 * 5 = 40.
    /// </summary>
    public int currentUpperLevel()
    {
        int level = multipleJumpLevel + current_evolution_level * KCharacterPropertyItem.levelUpperLimitPerEvolution;
        return level;
    }

    /// <summary>
    /// Grows by 10 per evolution step: level 0 needs 10, level 3 needs 40.
    /// </summary>
    public int needEvolutionMaterialCount()
    {
        return current_evolution_level * 10 + 10;
    }

}

public class KPetPropertyItem : KPurchasingItem
{
    public string petName;
    public string petID;

    public KSkillItem[] skills;

    /// <summary>
    /// Bonus skill tied to a named player; in this class its value is only applied in Load when its
    /// type is DecreaseHarmness.
    /// </summary>
    public KPetPropertyItem.RelationshipSkill petRelationshipSkill;
    private float _maxHPIncrease;
    private float _playerSpeedIncrease;
    private float _playerJumpValueIncrease;
    private float _multipleJumpIncrease;
    private float _hpHitLossRatioIncrease;
    private float _hpLossPerSecondIncrease;
    private float _hpRecoverPerSecondIncrease;
    private float _initDurationOfCheckPointIncrease;
    private float _deltaDurationOfCheckPointIncrease;	
	private float _petBonusStarDuration;

	/// <summary>
	/// Uses the first entry of skills through the 1-based index.
	/// </summary>
	public KSkillItem.petSkillType selfSkillType{ get{ return GetSelfSkillTypeWithIndex(1);} }
    public float maxHPIncrease { get { return _maxHPIncrease; } }
    public float playerSpeedIncrease { get { return _playerSpeedIncrease; } }
    public float playerJumpValueIncrease { get { return _playerJumpValueIncrease; } }
    public float multipleJumpIncrease { get { return _multipleJumpIncrease; } }
    public float hpHitLossRatioIncrease { get { return _hpHitLossRatioIncrease; } }
    public float hpLossPerSecondIncrease { get { return _hpLossPerSecondIncrease; } }
    public float hpRecoverPerSecondIncrease { get { return _hpRecoverPerSecondIncrease; } }
    public float initDurationOfCheckPointIncrease { get { return _initDurationOfCheckPointIncrease; } }
    public float deltaDurationOfCheckPointIncrease { get { return _deltaDurationOfCheckPointIncrease; } }

	[System.Serializable]
	public class RelationshipSkill 
	{
		public string effectedPlayerName;
		public string nameOfRelationshipSkill;
		public string descriptionOfRelationshipSkill;
		public KSkillItem relationshipSkill;
		
		/// <summary>
		/// Uses Unity's object truth test, so an unassigned or destroyed skill reports None.
		/// </summary>
		public KSkillItem.petSkillType skillType{ get{  
				if(relationshipSkill)
				    return relationshipSkill.typeOfPetSkill;
                else return KSkillItem.petSkillType.None;
                } }
    }
    /// <summary>
    /// Only _hpHitLossRatioIncrease is assigned in this class; the other increase fields keep their
    /// default 0. The value is not cleared when the skill type differs.
    /// </summary>
    public override void Load()
    {
        base.Load();

        if (currentItemLevel == 0)
        {
            BuyLevel();
        }
		
		if(petRelationshipSkill.skillType == KSkillItem.petSkillType.DecreaseHarmness)
		{
			float skillValue = 0;
			skillValue = AcquireRelationshipSkillValue();
			_hpHitLossRatioIncrease = skillValue;
		}		    
    }

	/// <summary>
	/// Takes a 1-based index; values below 1 are treated as 1, and an index past the array length
	/// throws.
	/// </summary>
	private KSkillItem.petSkillType GetSelfSkillTypeWithIndex(int skillIndex)
	{
		if(skillIndex < 1) 
			skillIndex = 1;
		
		if(skills[skillIndex - 1])
			return skills[skillIndex - 1].typeOfPetSkill;
        else return KSkillItem.petSkillType.None;
	}
	/// <summary>
	/// Returns null for an empty skill slot, otherwise the slot's info at the current level, which
	/// can itself be null.
	/// </summary>
	private KSkillItem.SkillInfo GetSelfSkillInfoWithIndex(int skillIndex)
	{
		if(skillIndex < 1) 
			skillIndex = 1;
		
		KSkillItem skill = skills[skillIndex - 1];
		if(skill == null)
			return null;
		
		KSkillItem.SkillInfo skillInfo = skill.GetSkillInfoByLevel(currentItemLevel);
		
		return skillInfo;
	}

	/// <summary>
	/// Falls back to 0 rather than the -1 that the character's skill getters use.
	/// </summary>
	public float AcquireSelfSkillValue()
	{
		float skillV = 0;
        KSkillItem.SkillInfo skillInfo = GetSelfSkillInfoWithIndex(1);
		if (skillInfo != null)
			skillV = skillInfo.skillValue;
		
		return skillV;
	}

	public float AcquireSelfSkillValue2()
	{
		float skillV = 0;
        KSkillItem.SkillInfo skillInfo = GetSelfSkillInfoWithIndex(1);
		if (skillInfo != null)
			skillV = skillInfo.skillValue2;
		
		return skillV;
	}
	
	/// <summary>
	/// Returns null when either the relationship block or its skill is not set.
	/// </summary>
	private KSkillItem.SkillInfo GetRelationshipSkillInfo()
	{
		if(petRelationshipSkill != null && petRelationshipSkill.relationshipSkill != null)
		{
			KSkillItem.SkillInfo skillInfo = petRelationshipSkill.relationshipSkill.GetSkillInfoByLevel(currentItemLevel);
			return skillInfo;
		}
		return null;
	}
	
	public float AcquireRelationshipSkillValue()
	{
		float skillV = 0;
		KSkillItem.SkillInfo skillInfo = GetRelationshipSkillInfo();
		if (skillInfo != null)
			skillV = skillInfo.skillValue;
		
		return skillV;
	}
	
	public float AcquireRelationshipSkillValue2()
	{
		float skillV = 0;
        KSkillItem.SkillInfo skillInfo = GetRelationshipSkillInfo();
		if (skillInfo != null)
			skillV = skillInfo.skillValue2;
		
		return skillV;
	}
    
	/// <summary>
	/// Only the first skill is released, dispatched by skillName; an unknown name or an empty
	/// skills array does nothing, and missing level info passes 0 to the effect.
	/// </summary>
	public void releaseSkillNow()
	{
      if(skills.Length > 0)
      {        
        KSkillItem skill = skills[0];
        KSkillItem.SkillInfo skillInfo = skill.GetSkillInfoByLevel(currentItemLevel);
        float skillV = 0;
        if(skillInfo != null)
            skillV = skillInfo.skillValue;        
        switch(skill.skillName)
        {
        case "PetBonusStarSkill":
        {
			// The skill value serves as the star bonus duration, both remembered locally and
			// handed to KFuncBonusStar before the bonus starts.
			_petBonusStarDuration = skillV;
			KFuncBonusStar.Instance.bonusDuration_Star = skillV;
			KFuncBonusStar.Instance.startStarBonus();
			break;
        }
		case "PetObjectTransformSkill":
		{
			KFuncBonusStar.Instance.startObjectChanging(skillV);
			break;
		}
			
        default:
            break;
        }
      }
    }
}

public class KPurchaingBigHealthLiquid : KPurchasingItem
{
    /// <summary>
    /// Fixes the itemName key that currentItemLevel uses to find this item's shop product.
    /// </summary>
    void Awake()
    {
        itemName = "PurchasingBigHealthPotion";
    }

    public override void Load()
    {
        base.Load();
    }

}

public class KPurchaingHealthLiquid : KPurchasingItem
{
    void Awake()
    {
        itemName = "PurchasingHealthPotion";
    }

    public override void Load()
    {
        base.Load();
    }
}

public class KPurchasingBlower : KPurchasingItem
{
    void Awake()
    {
        itemName = "PurchasingBlower";
    }

    public override void Load()
    {
        base.Load();
    }
}

public class KPurchasingBonusStar : KPurchasingItem
{
    void Awake()
    {
        itemName = "PurchasingBonusStar";
    }

    public override void Load()
    {
        base.Load();
    }

}

public class KPurchasingCarrot : KPurchasingItem
{
    void Awake()
    {
        itemName = "PurchasingCarrot";
    }

    /// <summary>
    /// Unlike the other consumables, also grants a first level when the level reads as 0.
    /// </summary>
    public override void Load()
    {
        base.Load();

        if (currentItemLevel == 0)
        {
            BuyLevel();
        }
    }

}

public class KPurchasingGiantLiquid : KPurchasingItem
{
    void Awake()
    {
        itemName = "PurchasingGiantPotion";
    }

    public override void Load()
    {
        base.Load();
    }
}

public class KPurchasingItem : KItem
{
    public enum Currency
    {
        Coin,
        Gem,
        Rmb
    }

    public enum State
    {
        Lock,
        UnLock,
        Used,
        UnUsed
    }
    /// <summary>
    /// Bit values 2, 4 and 8; the payment lookups switch on exact values, so combined flags match
    /// no case.
    /// </summary>
    public enum PayInfoCategory
    {
        LevelInfo = 1 << 1,
        FullGradeInfo = 1 << 2,
        NormalInfo = 1 << 3,
    }

    [System.Serializable]
    public class PaymentInfo
    {
        public KPurchasingItem.Currency currency;
        public int packCount;
        public float cost;
        public float discount;
    };
    /// <summary>
    /// Per-platform prices; GetPaymentInfo reads only androidPayInfo.
    /// </summary>
    [System.Serializable]
    public class PlatformPaymentInfo
    {
        public string idForPayment;

        public PaymentInfo pcPayInfo;
        public PaymentInfo androidPayInfo;
        public PaymentInfo iosPayInfo;
        public PaymentInfo wp8PayInfo;
    }

    [System.Serializable]
    public class ItemPropInfo
    {
        public string propName;
        public float propValue;
    }

    [System.Serializable]
    public class LevelInfo
    {
        public string levelName;
        public ItemPropInfo[] propInfos;
        [HideInInspector]
        public PlatformPaymentInfo paymentInfo;
    }
    
    /// <summary>
    /// Changes the meaning of the stock count in alreadyPurchased: permanent items count as bought
    /// when the count is negative, consumables when it is positive.
    /// </summary>
    public bool isPermanent;
	public LevelInfo[] itemLevels;
    [HideInInspector]
    public PlatformPaymentInfo buyFullLevelDirectlyInfo;
    [HideInInspector]
    public PlatformPaymentInfo normalBuyInfo;
    [HideInInspector]
    public KPurchasingItem requiredItem;

    /// <summary>
    /// Cache that the currentItemLevel getter overwrites from the shop on every read; BuyLevel and
    /// upgradeToFullLevel write it directly.
    /// </summary>
    private int _currentItemLevel;
    private bool _unLock;
    /// <summary>
    /// A negative count acts as unlimited stock: UseItem then succeeds without decrementing, and
    /// canBePurchased turns false.
    /// </summary>
    private int _currentCount;
    private bool _unUsed = true;

    /// <summary>
    /// Looks the level up by itemName; a missing product or one that is not a KShopUpgradeProduct
    /// yields 1, and anything below 1 is raised to 1, so the result is never below 1.
    /// </summary>
    public int currentItemLevel 
    {
        get {
            KShopUpgradeProduct upProduct = KShop.Instance.GetProduct(itemName) as KShopUpgradeProduct;
            int currLevel = 1;
            if(upProduct != null)
            {
                currLevel = upProduct.currLevel;
            }
            if(currLevel < 1)
            {
                currLevel = 1;
            }
            _currentItemLevel = currLevel;
            return _currentItemLevel;
        } 
    }

    /// <summary>
    /// The getter derives its answer from the level and requiredItem, while the setter stores
    /// _unLock and saves only when the value actually changes.
    /// </summary>
    public virtual bool unLocked 
    { 
        get { return currentItemLevel > 0 || requiredItem && requiredItem.unLocked; }
        set 
        {
            if (_unLock != value)
            {
                _unLock = value;
                Save();
            }
        }
    }
	/// <summary>
	/// Writes are ignored while the item is locked.
	/// </summary>
	public virtual bool unUsed
	{
		get{ return _unUsed; }
		set
		{
			if(unLocked)
            {
				_unUsed = value;
				Save();
			}
		}
	}
    public bool canBePurchased 
    { 
        get
        {
            return unLocked && _currentCount >= 0;
        }
    }
    public bool alreadyPurchased { 
        get { 
			if(isPermanent)
				return _currentCount < 0;
			else
                return _currentCount > 0; 
        } 
    }

    /// <summary>
    /// levelNum is 1-based; out-of-range values log an error and return null.
    /// </summary>
    public ItemPropInfo[] GetItemPropInfoByLevel(int levelNum)
    {
        if (levelNum < 1 || levelNum > itemLevels.Length)
        {
            KLog.LogError("KPurchasingItem - GetItemPropInfoByLevel - levelNum error");
            return null;
        }
        return itemLevels[levelNum - 1].propInfos;
    }

    /// <summary>
    /// Out-of-range levels fall back to level 1: with 3 levels configured and a current level of 5,
    /// the level-1 properties are returned.
    /// </summary>
    public ItemPropInfo[] GetCurrentPropInfo()
    {
        int level = 1;
        if (  currentItemLevel < 1 ||  currentItemLevel > itemLevels.Length)
        {
            KLog.Log("KPurchasingItem - GetCurrentPropInfo - levelNum error, return first level value");

        }
        else
        {
            level = currentItemLevel;
        }
        return GetItemPropInfoByLevel(level);
    }
    
    /// <summary>
    /// levelNum is used only for LevelInfo, 1-based and not range checked; an unmatched category
    /// returns null.
    /// </summary>
    public string GetPaymentID(PayInfoCategory category, int levelNum)
    {
        string id = null;
        switch (category)
        {
            case PayInfoCategory.LevelInfo:
                id = itemLevels[levelNum - 1].paymentInfo.idForPayment;
                break;
            case PayInfoCategory.FullGradeInfo:
                id = buyFullLevelDirectlyInfo.idForPayment;
                break;
            case PayInfoCategory.NormalInfo:
                id = normalBuyInfo.idForPayment;
                break;
        }
        return id;
    }

    /// <summary>
    /// Builds a new PaymentInfo from the Android entry, so callers can modify the result without
    /// touching the configured data. A discount outside 0 to 1 becomes 1, so 1.5 or -0.2 both read
    /// as 1.
    /// </summary>
    public PaymentInfo GetPaymentInfo(PayInfoCategory category, int levelNum)
    {
        PlatformPaymentInfo optionPayInfo = null;
        switch (category)
        {
            case PayInfoCategory.LevelInfo:
                if (levelNum <= 0 || levelNum > itemLevels.Length)
                {
                    KLog.LogError("Error - KPurchasingItem - GetPaymentInfo - levelNum exceed range");
                    return null;
                }
                optionPayInfo = itemLevels[levelNum - 1].paymentInfo;
                break;
            case PayInfoCategory.FullGradeInfo:
                optionPayInfo = buyFullLevelDirectlyInfo;
                break;
            case PayInfoCategory.NormalInfo:
                optionPayInfo = normalBuyInfo;
                break;
        }

        PaymentInfo pInfo = new PaymentInfo();
        pInfo.currency = optionPayInfo.androidPayInfo.currency;
        pInfo.cost = optionPayInfo.androidPayInfo.cost;
        pInfo.discount =optionPayInfo.androidPayInfo.discount;
        pInfo.packCount = optionPayInfo.androidPayInfo.packCount;
        if(pInfo.discount < 0 ||pInfo.discount > 1){
            pInfo.discount = 1;
        }
        return pInfo;
    }

    /// <summary>
    /// Stops at itemLevels.Length but still saves and returns true even when already at the cap.
    /// </summary>
    public virtual bool BuyLevel()
    {
        if (_currentItemLevel < itemLevels.Length)
        {
            _currentItemLevel += 1;
        }
        Save();
        return true;
    }

    public void upgradeToFullLevel()
    {
        _currentItemLevel = itemLevels.Length;
        Save();
    }

	/// <summary>
	/// Adds one pack to the stock: a count of 3 with packCount 5 gives 8, while a negative
	/// packCount or an already negative count sets the stock to -1, meaning unlimited.
	/// </summary>
	public virtual bool BuyItem()
    {		
		int count = GetPaymentInfo(PayInfoCategory.NormalInfo, 0).packCount;

		if(_currentCount >= 0 && count >=0)
			_currentCount += count;
		else
			_currentCount = -1;
		Save();		
		return true;
    }

	/// <summary>
	/// Adds the caller's count instead of the pack size; permanent items, a negative packCount or a
	/// negative stock set the count to -1.
	/// </summary>
	public virtual bool BuyItem(int count)
	{
		if(GetPaymentInfo(PayInfoCategory.NormalInfo, 0).packCount >= 0 && _currentCount >= 0 && !isPermanent)
		{
			_currentCount += count;
		}
		else
			_currentCount = -1;
		Save();		
		return true;
	}

    /// <summary>
    /// A count of 1 becomes 0 and returns true; a count of 0 returns false; a count of -1 stays -1
    /// and returns true.
    /// </summary>
    public virtual bool UseItem()
    {
        if (_currentCount > 0)
        {
            _currentCount -= 1;
            Save();
            return true;
        }
        else
        {
			if(_currentCount < 0)
			{
				return true;
			}
			else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Overridable hooks with empty bodies here; subclasses call base.Load before adjusting their
    /// own state.
    /// </summary>
    public virtual void Load()
    {
        
    }

    public virtual void Save()
    {
        
    }
}
