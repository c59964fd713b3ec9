/*
 * Keeps the shop catalogue for a scene and settles every purchase against it. Items are set up in
 * inspector groups and flattened into one list at Start, and lookups by group, item name or store
 * payment id all run against that list. Coin and gem purchases enter through BuyItem, and
 * real-money results enter through the OnPurchase callbacks keyed by payment id. Both routes end
 * in FinishItemPurchasing, which applies the change, reloads every item, saves game state and then
 * raises OnBuyItemResponse. The remaining methods read bonus values from the prop entries of
 * characters, pets, the user property and the super box, and return -1 or 0 when nothing applies.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class KPurchasingItemManager : MonoBehaviour
{
	#region Class done !
    /// <summary>
    /// Pairs an item with the kind of payment entry (normal, per-level or full-level) whose id
    /// matched, so a store callback knows which change to apply.
    /// </summary>
    public class rmbPaymentStruct
    {
        public KPurchasingItem purchasingItem;
        public KPurchasingItem.PayInfoCategory payCategory;
    }
    #endregion

    #region Shop purchase Delegate
    /// <summary>
    /// Raised once for each settled attempt with the item, the category, the success flag and a
    /// text: the error on failure, empty on most successes, or the new level after a successful
    /// level purchase.
    /// </summary>
    public static System.Action<KPurchasingItem,KPurchasingItem.PayInfoCategory,bool,string> OnBuyItemResponse;
    #endregion


    #region Instance done !
	/// <summary>
	/// Assigned in Awake, so it is null until this component has awoken, and a later-awoken manager
	/// replaces it.
	/// </summary>
	public static KPurchasingItemManager Instance;

	#endregion
	
	[Serializable]
	public class ItemGroup
	{
		public string groupName;
		public KPurchasingItem[] items;

		/// <summary>
		/// Calls Load on each item in array order; a null items array throws here.
		/// </summary>
		public void Load()
		{
			foreach(KPurchasingItem item in items)
			{
				item.Load();	
			}
		}
	}
	
	/// <summary>
	/// These groups are flattened into _purchasingItems by Load, and name and payment-id lookups
	/// search that list rather than these groups.
	/// </summary>
	public ItemGroup[] itemGroups;
	/// <summary>
	/// Load appends without clearing, so each extra Load call adds the items again; Reload only
	/// walks the list as it was built.
	/// </summary>
	List<KPurchasingItem> _purchasingItems = new List<KPurchasingItem>();

#region Current Selected Character / Item
    private string _currentSelectedPlayer;
    private string _currentSelectedPet;
    
    /// <summary>
    /// The getter rereads KUser.selectPlayer every time, so a value changed directly on KUser is
    /// seen here. The setter writes through to KUser, which makes the backing field only a mirror.
    /// </summary>
    public string currentSelectedPlayer
    {
        get
        {
            _currentSelectedPlayer = KUser.selectPlayer;
            return _currentSelectedPlayer;
        }
        set
        {
            _currentSelectedPlayer = value;
            KUser.selectPlayer = _currentSelectedPlayer;
        }
    }
    /// <summary>
    /// Uses the same write-through pattern as currentSelectedPlayer, backed by KUser.selectPet.
    /// </summary>
    public string currentSelectedPet
    {
        get
        {
            _currentSelectedPet = KUser.selectPet;
            return _currentSelectedPet;
        }
        set
        {
            _currentSelectedPet = value;
            KUser.selectPet = _currentSelectedPet;
        }
    }

    #endregion
    
	void Awake()
	{
		// Publishes the singleton in Awake, before any Start runs, even though the catalogue list
		// is filled only later, in this component's Start.
		Instance = this;
	}
	
	void Start() {
		// Items set their names in their own Awake, which Unity runs before any Start, so the name
		// lookups built on this list see those names.
		Load();
	}

	/// <summary>
	/// Loads each group and appends its items in group order, so when two items share a name or
	/// payment id the one in the earlier group wins every lookup. Last, it caches the selected
	/// player and pet from KUser.
	/// </summary>
	public void Load()
	{
		foreach(ItemGroup group in itemGroups)
		{
			group.Load();
			foreach(KPurchasingItem item in group.items)
			{
				_purchasingItems.Add(item);
			}
		}

        _currentSelectedPlayer = KUser.selectPlayer;
        _currentSelectedPet = KUser.selectPet;
	}
	
	/// <summary>
	/// Calls Load again on every listed item without rebuilding the list; FinishItemPurchasing
	/// calls it after each successful purchase, so every item, not only the one bought, picks up
	/// the new state.
	/// </summary>
	public void Reload()
	{
		foreach(KPurchasingItem item in _purchasingItems)
		{
			item.Load();
		}
	}

	/// <summary>
	/// Returns the first group whose name matches exactly, or null when none matches.
	/// </summary>
	public ItemGroup GetItemGroup(string groupName)
	{
		return Array.Find(itemGroups, delegate(ItemGroup g){
			return g.groupName == groupName;
		});
	}
	
	/// <summary>
	/// Returns the first item with this exact itemName, or null, and always null before Load has
	/// filled the list.
	/// </summary>
	public KPurchasingItem GetPurchasingItemByName(string itemName)
	{
		return _purchasingItems.Find(delegate(KPurchasingItem p){
			return p.itemName == itemName;
		});
	}

    #region Buy Money Item !
    /// <summary>
    /// Returns only the item found by the payment lookup, or null when no entry carries this id.
    /// </summary>
    public KPurchasingItem GetPurchasingItemById(string paymentId)
    {
        rmbPaymentStruct paymentStruct = GetPaymentStructById(paymentId);
        if (paymentStruct == null)
        {
            return null;
        }
        return paymentStruct.purchasingItem;
    }
    /// <summary>
    /// For each item in list order it checks the normal payment id, then the full-level id, then
    /// each level's id from the first level up, and returns on the first match. An id reused across
    /// entries therefore resolves to the earliest one, and no match returns null. Example: if the
    /// id equals the third level entry of item B and nothing earlier matches, the result is {B,
    /// LevelInfo}. Only the category is kept, not which level matched.
    /// </summary>
    public rmbPaymentStruct GetPaymentStructById(string paymentId)
    {
        rmbPaymentStruct paymentStruct = null;
        for (int i = 0; i < _purchasingItems.Count; ++i)
        {
            KPurchasingItem item = _purchasingItems[i];
            if (item.normalBuyInfo.idForPayment.Equals(paymentId))
            {
                paymentStruct = new rmbPaymentStruct();
                paymentStruct.purchasingItem = item;
                paymentStruct.payCategory = KPurchasingItem.PayInfoCategory.NormalInfo;
                return paymentStruct;
            }
            else if (item.buyFullLevelDirectlyInfo.idForPayment.Equals(paymentId))
            {
                paymentStruct = new rmbPaymentStruct();
                paymentStruct.purchasingItem = item;
                paymentStruct.payCategory = KPurchasingItem.PayInfoCategory.FullGradeInfo;
                return paymentStruct;
            }
            for (int j = 0; j < item.itemLevels.Length; ++j)
            {
                if (item.itemLevels[j].paymentInfo.idForPayment.Equals(paymentId))
                {
                    paymentStruct = new rmbPaymentStruct();
                    paymentStruct.purchasingItem = item;
                    paymentStruct.payCategory = KPurchasingItem.PayInfoCategory.LevelInfo;
                    return paymentStruct;
                }
            }
        }
        return paymentStruct;
    }
	
	/// <summary>
	/// Prices the next level (current level + 1) in the chosen category and charges KGameState
	/// coins or gems when the balance covers the discounted cost. The coin, gem and rejection paths
	/// all report through FinishItemPurchasing.
	/// </summary>
	public void BuyItem(KPurchasingItem itemToBuy, KPurchasingItem.PayInfoCategory category)
	{
		if(itemToBuy == null)
		{
			// itemToBuy is null here, so listeners receive a null item together with the failure.
			FinishItemPurchasing(itemToBuy, category, false, "item not exist!");
			return;
		}
		
		int nextLevel = itemToBuy.currentItemLevel + 1;
		KPurchasingItem.PaymentInfo currItemPayment = itemToBuy.GetPaymentInfo(category, nextLevel);
		
		// canBePurchased blocks only the normal category, so level and full-grade prices stay open
		// for an item that cannot be bought normally.
		if(currItemPayment == null || (!itemToBuy.canBePurchased && category == KPurchasingItem.PayInfoCategory.NormalInfo))
		{
			FinishItemPurchasing(itemToBuy, category, false, "item can not buy be purchased !");
			return;
		}
		
		// discount is a multiplier: a cost of 200 with a discount of 0.8 gives 160, and a discount
		// of 1 means full price.
		float itemCost = currItemPayment.cost * currItemPayment.discount;
        string paymentId = itemToBuy.GetPaymentID(category, nextLevel);

		if(currItemPayment.currency == KPurchasingItem.Currency.Coin)
		{
			// The balance is compared with the float cost, but the deduction truncates it: with a
			// cost of 99.9 the check needs at least 99.9, yet only 99 is taken off.
			if(KGameState.Coin >= itemCost)
			{
				KGameState.Coin -= (int)itemCost;
				FinishItemPurchasing(itemToBuy, category, true, string.Empty);
			}
            else
            {
				FinishItemPurchasing(itemToBuy, category, false, "Coin shortage !");
            }
        }
		else if(currItemPayment.currency == KPurchasingItem.Currency.Gem)
		{
			// Gem prices are paid from KGameState.Stone under the same compare-then-truncate rule.
			if(KGameState.Stone >= itemCost)
			{
				KGameState.Stone -= (int)itemCost;
				FinishItemPurchasing(itemToBuy, category, true, string.Empty);
			}
			else
			{
				FinishItemPurchasing(itemToBuy, category, false, "Stone shortage !");
			}
		}
        else if (currItemPayment.currency == KPurchasingItem.Currency.Rmb)
        {
            // A missing payment id fails at once. Real-money results arrive through
            // OnPurchaseSucceeded, OnPurchaseFailed and OnPurchaseCancelled, which look the item
            // up again by this id.
            if (string.IsNullOrEmpty(paymentId))
            {
                FinishItemPurchasing(itemToBuy, category, false, "No payment ID");
            }
            else
            {
            }
        }
		else
		{
			// Any currency other than Coin, Gem or Rmb fails with an unknown-currency error.
			FinishItemPurchasing(itemToBuy, category, false, "UnKnown !");
		}
	}

    /// <summary>
    /// On success it applies the change for the category (normal buy, one level up, or a jump to
    /// full level), then reloads all items and saves before notifying, so listeners read the
    /// updated state. On failure nothing changes and only the event fires.
    /// </summary>
    private void FinishItemPurchasing(KPurchasingItem itemToBuy, KPurchasingItem.PayInfoCategory category, bool isSuccess, string error)
    {
        if (isSuccess)
        {
            switch (category)
            {
                case KPurchasingItem.PayInfoCategory.NormalInfo:
                    itemToBuy.BuyItem();
                    break;
                case KPurchasingItem.PayInfoCategory.LevelInfo:
                    itemToBuy.BuyLevel();
                    // Reads the level after BuyLevel, so listeners get the level the item now has,
                    // for example "3", in place of an error text.
                    error = itemToBuy.currentItemLevel.ToString();
                    break;
                case KPurchasingItem.PayInfoCategory.FullGradeInfo:
                    itemToBuy.upgradeToFullLevel();
                    break;
            }

            Reload();
            KGameState.Save();
        }

        if (OnBuyItemResponse != null)
        {
            OnBuyItemResponse(itemToBuy, category, isSuccess, error);
        }
    }

    /// <summary>
    /// An id with no matching entry is ignored, and no event is raised; the same holds for the
    /// failed and succeeded callbacks.
    /// </summary>
    public void OnPurchaseCancelled(string paymentID)
    {
        rmbPaymentStruct paymentStruct = GetPaymentStructById(paymentID);
        if (paymentStruct != null)
        {
            FinishItemPurchasing(paymentStruct.purchasingItem, paymentStruct.payCategory, false, "Purchase Cancelled");
        }
    }
    public void OnPurchaseFailed(string paymentID)
    {
        rmbPaymentStruct paymentStruct = GetPaymentStructById(paymentID);
        if (paymentStruct != null)
        {
            FinishItemPurchasing(paymentStruct.purchasingItem, paymentStruct.payCategory, false, "Purchase Failed");
        }
    }
    /// <summary>
    /// Applies the matched category exactly as a paid coin or gem purchase would, including the
    /// reload and save.
    /// </summary>
    public void OnPurchaseSucceeded(string paymentID)
    {
        rmbPaymentStruct paymentStruct = GetPaymentStructById(paymentID);
        if (paymentStruct != null)
        {
            FinishItemPurchasing(paymentStruct.purchasingItem, paymentStruct.payCategory, true, string.Empty);
        }
    }

    #endregion

    // check current upgrade status
    // current player, current pet, user ... etc
    public float CheckEffectiveOfProp(string propName)
    {
        // A prop counts only when KShopProp reports it used, and startSprint also counts when
        // KUser.selectPetIsUpgradeFull is true. The value then comes from entry 0 of the item's
        // current-level props, or for superBox from the entry of its current effect; -1 means no
        // value.
        bool isUsed = KShopProp.PropUsed(propName);
        if (propName.Equals("startSprint"))
        {
            // pet start sprint special effect
            if (!isUsed)
            {
                isUsed = KUser.selectPetIsUpgradeFull;
            }
        }

        float currentEffectiveVal = -1;
        if (isUsed)
        {
            if (propName.Equals("superBox"))
            {
                KPurchasingSuperBox superBox = GetPurchasingItemByName("superBox") as KPurchasingSuperBox;
                if (superBox != null)
                {
                    KPurchasingItem.ItemPropInfo[] itemPropInfo = superBox.GetCurrentPropInfo();
                    // Effects map to entries one-based: None (0) gives index -1, which is
                    // rejected, and CoinIncrease (1) reads entry 0.
                    int currentPropInfoIndex = (int)superBox.currentEffect - 1;
                    if (currentPropInfoIndex < 0)
                    {
                        currentEffectiveVal = -1;
                    }
                    else
                    {
                        currentEffectiveVal = itemPropInfo.Length > 0 ? itemPropInfo[currentPropInfoIndex].propValue : -1;
                    }
                }
            }
            else
            {
                KPurchasingItem targetItem = GetPurchasingItemByName(propName);
                if (targetItem != null)
                {
                    KPurchasingItem.ItemPropInfo[] itemPropInfo = targetItem.GetCurrentPropInfo();
                    currentEffectiveVal = itemPropInfo.Length > 0 ? itemPropInfo[0].propValue : -1;
                }
            }
        }

        return currentEffectiveVal;
    }

    // superBox ---->
    public KPurchasingSuperBox.superBoxEffectType CheckSuperBoxType()
    {
        // When a superBox prop is in use, its currIndex is clamped into the range 1 to the entry
        // count, or set to 0 when the current level has no entries, and stored as currentEffect.
        // Example: currIndex 7 with 4 entries gives effect 4, HitLossDecrease_Small. Without a
        // used box, the stored effect is returned unchanged.
        KShopSuperBox superBox = KShopProp.FindUsedProp("superBox") as KShopSuperBox;
        KPurchasingSuperBox purchasingSuperBox = GetPurchasingItemByName("superBox") as KPurchasingSuperBox;

        // has bought SuperBox
        if (superBox)
        {
            int index = superBox.currIndex;
            KPurchasingItem.ItemPropInfo[] itemPropInfo = purchasingSuperBox.GetCurrentPropInfo();
            if (itemPropInfo.Length <= 0)
            {
                index = 0;    
            }
            else
            {
                index = Mathf.Max(index, 1);
                index = Mathf.Min(index, itemPropInfo.Length); 
            }
            purchasingSuperBox.currentEffect = (KPurchasingSuperBox.superBoxEffectType)index;
        }
        return purchasingSuperBox.currentEffect;
    }
    public string CurrentSuperBoxDescription(int index)
    {
        // index is one-based like the effect numbers; a missing box or an out-of-range index
        // returns an empty string, otherwise the result is the propName of entry index - 1.
        string description = string.Empty;
        KPurchasingSuperBox purchasingSuperBox = GetPurchasingItemByName("superBox") as KPurchasingSuperBox;
        if (purchasingSuperBox != null)
        {
            KPurchasingItem.ItemPropInfo[] itemPropInfo = purchasingSuperBox.GetCurrentPropInfo();
            if (index >= 1 && index <= itemPropInfo.Length)
            {
                description = itemPropInfo[index - 1].propName;
            }
        }
        return description;
    }
    // <---- End SuperBox

    // game play   -----> 
    public float MaxHPDescriptionOfPlayerWithLevel(string playerName, int levelNum)
    {
        // Returns entry 0 of the given level for a character item, or -1 when the name is not a
        // character item or that level has no entries.
        float maxHp = -1;
        KCharacterPropertyItem player = GetPurchasingItemByName(playerName) as KCharacterPropertyItem;
        if (player != null)
        {
            KPurchasingItem.ItemPropInfo[] itemPropInfo = player.GetItemPropInfoByLevel(levelNum);
            if (itemPropInfo.Length > 0)
            {
                maxHp = itemPropInfo[0].propValue;
            }
        }
        return maxHp;
    }

    public string PlayerNameForRelationshipPet(string petName)
    {
        // Returns an empty string when the name is not a pet item.
        string playerName = string.Empty;
        KPetPropertyItem pet = GetPurchasingItemByName(petName) as KPetPropertyItem;
        if (pet != null)
        {
            playerName = pet.petRelationshipSkill.effectedPlayerName;
        }
        return playerName;
    }
    public List<string> PetNameArrayForRelationshipPlayer(string playerName)
    {
        // Scans the PetProperty group in order and keeps the pets whose effectedPlayerName equals
        // playerName exactly, so pets tied to All_Player are left out. A missing group gives an
        // empty list.
        List<string> petNameArray = new List<string>();
        ItemGroup petItemGroup = GetItemGroup("PetProperty");
        if (petItemGroup != null)
        {
            KPurchasingItem[] petItems = petItemGroup.items;
            foreach (KPurchasingItem petItem in petItems)
            {
                string petPlayerName = PlayerNameForRelationshipPet(petItem.itemName);
                if (petPlayerName.Equals(playerName))
                {
                    petNameArray.Add(petItem.itemName);
                }
            }
        }
        return petNameArray;
    }
    public string RelationshipDescriptionForPetAndPlayer(string petName, string playerName)
    {
        // Returns the relationship text only when it is non-empty and the pet targets this player
        // or targets All_Player; otherwise it returns an empty string.
        string description = string.Empty;
        KPetPropertyItem pet = GetPurchasingItemByName(petName) as KPetPropertyItem;
        if (pet != null)
        {
            string rela = pet.petRelationshipSkill.descriptionOfRelationshipSkill;
            string rela_player = PlayerNameForRelationshipPet(petName);
            if (rela.Length > 0)
            {
                if (playerName.Equals(pet.petRelationshipSkill.effectedPlayerName) ||
                    rela_player.Equals("All_Player"))
                {
                    description = rela;   
                }
            }

        }
        return description;
    }
    // <----- End - game play

    // user score
    public float UserScoreAdditionalValueForLevel(int levelNum)
    {
        // The level must lie between 1 and the userProperty item's level count; within range,
        // entry 0 of that level is returned, and 0 is returned in every other case.
        float addtionalValue = 0;
        KUserProperty userProperty = GetPurchasingItemByName("userProperty") as KUserProperty;
        if (userProperty != null && levelNum >= 1 && levelNum <= userProperty.itemLevels.Length)
        {
            KPurchasingItem.ItemPropInfo[] itemPropInfo = userProperty.GetItemPropInfoByLevel(levelNum);
            if (itemPropInfo.Length > 0)
            {
                addtionalValue = itemPropInfo[0].propValue;
            }
        }
        return addtionalValue;
    }
    public float UserUpgradeRewardValue(int levelNum)
    {
        // Reads entry 2 of the same level, and returns 0 when the level has fewer than three
        // entries.
        float value = 0;
        KUserProperty userProperty = GetPurchasingItemByName("userProperty") as KUserProperty;
        if (userProperty != null && levelNum >= 1 && levelNum <= userProperty.itemLevels.Length)
        {
            KPurchasingItem.ItemPropInfo[] itemPropInfo = userProperty.GetItemPropInfoByLevel(levelNum);
            if (itemPropInfo.Length > 2)
            {
                value = itemPropInfo[2].propValue;
            }
        }

        return value;
    }
    public float PlayerScoreAdditionalValue(string playerName)
    {
        // In a character's props, MaxHPDescriptionOfPlayerWithLevel reads entry 0, this method
        // reads entry 1 and the coin methods read entry 2. These two methods use the current
        // level, and a missing entry or a non-character name gives 0.
        float score = 0;
        KCharacterPropertyItem player = GetPurchasingItemByName(playerName) as KCharacterPropertyItem;
        if (player != null)
        {
            KPurchasingItem.ItemPropInfo[] itemPropInfo = player.GetCurrentPropInfo();
            if (itemPropInfo.Length > 1)
            {
                score = itemPropInfo[1].propValue;
            }
        }
        return score;
    }
    public float PlayerCoinAdditionalValue(string playerName)
    {
        float coin = 0;
        KCharacterPropertyItem player = GetPurchasingItemByName(playerName) as KCharacterPropertyItem;
        if (player != null)
        {
            KPurchasingItem.ItemPropInfo[] itemPropInfo = player.GetCurrentPropInfo();
            if (itemPropInfo.Length > 2)
            {
                coin = itemPropInfo[2].propValue;
            }
        }
        return coin;
    }
    
    public float PlayerScoreAdditionalValue(string playerName, int levelNum)
    {
        // Same entry as above, but read from the given level instead of the current one.
        float score = 0;
        KCharacterPropertyItem player = GetPurchasingItemByName(playerName) as KCharacterPropertyItem;
        if (player != null)
        {
            KPurchasingItem.ItemPropInfo[] itemPropInfo = player.GetItemPropInfoByLevel(levelNum);
            if (itemPropInfo.Length > 1)
            {
                score = itemPropInfo[1].propValue;
            }
        }
        return score;
    }
    public float PlayerCoinAdditionalValue(string playerName, int levelNum)
    {
        float coin = 0;
        KCharacterPropertyItem player = GetPurchasingItemByName(playerName) as KCharacterPropertyItem;
        if (player != null)
        {
            KPurchasingItem.ItemPropInfo[] itemPropInfo = player.GetItemPropInfoByLevel(levelNum);
            if (itemPropInfo.Length > 2)
            {
                coin = itemPropInfo[2].propValue;
            }
        }
        return coin;
    }
    #region Effective for one game
    public void resetCurrentPlayerStatusValue()
    {
        // Resolves the player through currentSelectedPlayer, which rereads KUser, and does nothing
        // when that name is not a character item.
        KCharacterPropertyItem player = GetPurchasingItemByName(currentSelectedPlayer) as KCharacterPropertyItem;
        if (player != null)
        {
            player.resetHitLoss();
        }
    }
    #endregion 

	public KSkillItem GetAdvanceSkill(int step)
	{
		// For example, step 2 loads "Prefabs/System/Skill/SkillAdvance2"; Resources.Load returns
		// null when no asset of this type exists at that path.
		string name = "SkillAdvance" + step;
		KSkillItem skill = Resources.Load<KSkillItem>("Prefabs/System/Skill/" + name);
		return skill;
	}
}
