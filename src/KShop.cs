/*
 * Holds the shop catalogue as a scene singleton. Awake registers the instance, then loads every
 * product of the configured groups into two lookup tables, one keyed by id and one by item name.
 * Category getters build typed arrays from a named group on their first call and cache them. Coin
 * and stone purchases or upgrades are settled at once against KGameState; real-money ones go to
 * KPlatform and finish later through the OnPurchase callbacks. Each path ends in a Finish method
 * that applies the item, saves state and passes a result code to the single stored callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class KShop : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it is null until this component has woken.
	/// </summary>
	public static KShop Instance;

	[Serializable]
	public class ItemGroup
	{
		public string groupName;
		public string displayName;
		public KShopProduct[] shopItems;

		/// <summary>
		/// Loads the saved state of each product in the group; a null shopItems array throws here.
		/// </summary>
		public void Load()
		{
			foreach (KShopProduct item in shopItems)
			{
				item.Load();
			}	
		}
		
		public void Load(string path)
		{
			foreach (KShopProduct item in shopItems)
			{
				item.Load();
			}	
		}
	}
	
	/// <summary>
	/// Every lookup and getter reads groups through this property, which returns the Android group
	/// set.
	/// </summary>
	public ItemGroup[] itemGroups
	{
		get { return itemGroupsAndroid; }
	}
	
	public ItemGroup[] itemGroupsAndroid;
	public ItemGroup[] itemGroupsDefault;
	
	/// <summary>
	/// Both tables point at the same product objects, so a product reloaded through one table is
	/// the one found through the other.
	/// </summary>
	private Dictionary<int, KShopProduct> _allIDProducts = new Dictionary<int, KShopProduct>(128);
	private Dictionary<string, KShopProduct> _allNameProducts = new Dictionary<string, KShopProduct>(128);

	/// <summary>
	/// Only one buy callback and one upgrade callback are kept. Starting a new purchase replaces
	/// the pending callback, so a late platform result is reported to the latest caller.
	/// </summary>
	private Action<int, string> _buyCallback;
	private Action<int, string> _upgradeCallback;
	
	private KShopProduct _buyingProduct;
	private KShopProduct _upgradingProduct;
	private KShopProduct _recommandProduct;
		
	/// <summary>
	/// Runs from Awake. Each group's products load their saved state before they are indexed.
	/// </summary>
	public void Load()
	{
		foreach (ItemGroup itemGroup in itemGroups)
		{
			itemGroup.Load();

			foreach (KShopProduct product in itemGroup.shopItems)
			{
				// Dictionary.Add throws ArgumentException when a second product has the same id or
				// item name, and the products after it are never indexed.
				_allIDProducts.Add(product.id, product);
				_allNameProducts.Add(product.itemName, product);
			}
		}
	}

    /// <summary>
    /// Unknown ids are ignored. Reloading refreshes saved state but does not rebuild the cached
    /// category arrays.
    /// </summary>
    public void Reload(int id)
    {
        KShopProduct product;
        if (_allIDProducts.TryGetValue(id, out product))
        {
            product.Load();
        }
    }

    public void Reload(string name)
    {
        KShopProduct product;
        if (_allNameProducts.TryGetValue(name, out product))
        {
            product.Load();
        }
    }

    public void ReloadAll()
    {
        foreach (KShopProduct product in _allIDProducts.Values)
        {
            product.Load();
        }
    }

	/// <summary>
	/// Category caches filled lazily by the getters below. Nothing here clears them, so each keeps
	/// the set it found on its first build.
	/// </summary>
	private KShopEgg[] _shopEggs;
	private KShopPet[] _shopPets;
	private KShopPlayer[] _shopPlayers;
	private KShopPlayer[] _shopFamilyPlayers;
	private KShopProp[] _shopProps;
	private KShopPack[] _lifePacks;
	private KShopPack[] _giftPacks;
	private KShopPack[] _coinPacks;
	private KShopPack[] _stonePacks;


	//获取商店中某一分组
	public ItemGroup GetGroup(string groupName)
	{
		// Returns the first group whose groupName matches exactly, or null.
		return Array.Find(itemGroups, delegate (ItemGroup g) { return g.groupName == groupName; });
	}
	
	//获取某一组物品
	public KShopProduct[] GetGroupItems(string groupName)
	{
		ItemGroup temp = Array.Find(itemGroups, delegate (ItemGroup g) { return g.groupName == groupName; });
		return temp != null ? temp.shopItems : null;
	}

	//获取某一个物品
	public KShopProduct GetProduct(string productName)
	{
        KShopProduct product;
        // TryGetValue leaves product null when the name is absent, so a missing name returns null
        // instead of throwing.
        _allNameProducts.TryGetValue(productName, out product);
		return product;
	}

	public KShopProduct GetProductByID(int productID)
	{
		KShopProduct product;
		_allIDProducts.TryGetValue(productID, out product);
		return product;
	}
	
	//获取商店中某一种类型蛋
	public KShopEgg GetEgg(int id)
	{	
		KShopEgg[] temp = GetEggs();
		return Array.Find(temp, delegate (KShopEgg g) { return g.id == id; });
	}

	//获取商店中所有蛋
	public KShopEgg[] GetEggs()
	{
		// Builds the cache on the first call. The foreach casts each item to KShopEgg, so a
		// non-egg in the group throws InvalidCastException. Without an "egg" group the cache stays
		// null and the next call searches again.
		if (_shopEggs == null)
		{
			ItemGroup temp = Array.Find(itemGroups, delegate (ItemGroup gp) { return gp.groupName == "egg"; });
			if (temp != null)
			{
				List<KShopEgg> _temp = new List<KShopEgg>();
				foreach (KShopEgg egg in temp.shopItems)
				{
					_temp.Add(egg);
				}
				_shopEggs = _temp.ToArray();
			}
			else
			{
			}
		}
		return _shopEggs;
	}
	
	//获取某一种类型宠物
	public KShopPet GetPet(int id)
	{
		KShopPet[] temp = GetPets();
		return Array.Find(temp, delegate(KShopPet p) { return p.id == id; });
	}
	
	public KShopPet GetPet(string name)
	{
		KShopPet[] temp = GetPets();
		return Array.Find(temp, delegate(KShopPet p) { return p.itemName == name; });
	}

	//获取所有宠物
	public KShopPet[] GetPets()
	{
		if (_shopPets == null)
		{
			ItemGroup temp = Array.Find(itemGroups, delegate(ItemGroup gp) { return gp.groupName == "pet"; });
			if (temp != null)
			{
				List<KShopPet> _temp = new List<KShopPet>();
				foreach (KShopPet pet in temp.shopItems)
				{
					_temp.Add(pet);
				}
				_shopPets = _temp.ToArray();
			}
			else
			{
			}
		}
		return _shopPets;
	}

	//获取某种类型人物
	public KShopPlayer GetPlayer(int id)
	{
		KShopPlayer[] temp = GetPlayers();
		return Array.Find(temp, delegate(KShopPlayer p) { return p.id == id; });
	}
	
	public KShopPlayer GetPlayer(string name)
	{
		KShopPlayer[] temp = GetPlayers();
		return Array.Find(temp, delegate(KShopPlayer p) { return p.itemName == name; });
	}
	
	//获取所有人物
	public KShopPlayer[] GetPlayers()
	{
		// Unlike the egg and pet getters, a missing group caches an empty array, so the result is
		// non-null and the search is not repeated.
		if (_shopPlayers == null)
		{
			ItemGroup temp = Array.Find(itemGroups, delegate(ItemGroup gp) { return gp.groupName == "player"; });
			if (temp != null)
			{
				List<KShopPlayer> _temp = new List<KShopPlayer>();
				foreach (KShopPlayer player in temp.shopItems)
				{
					_temp.Add(player);
				}
				_shopPlayers = _temp.ToArray();
			}
			else
			{
				_shopPlayers = new KShopPlayer[0];
			}
		}
		return _shopPlayers;
	}

	//获取所有家族人物
	public KShopPlayer[] GetFamilyPlayers()
	{
		if(_shopFamilyPlayers == null)
		{
			ItemGroup temp = Array.Find(itemGroups, delegate(ItemGroup gp) { return gp.groupName == "player"; });
			if (temp != null)
			{
				List<KShopPlayer> _temp = new List<KShopPlayer>();
				// Result order follows the name list, not the group order: names [B, A] give [B,
				// A]. A name with no matching product adds nothing.
				String[] namees= KPlayerManager.Instance.getPickFimalyNames();
				for(int i = 0; i < namees.Length; i++)
				{
					foreach (KShopPlayer player in temp.shopItems)
					{
						if(player.itemName.Equals(namees[i]))
						{
							_temp.Add(player);
						}
					}
				}
				
				_shopFamilyPlayers = _temp.ToArray();
			}
			else
			{
				_shopFamilyPlayers = new KShopPlayer[0];
			}
		}
		return _shopFamilyPlayers;
	}
	
	//获取符合条件的宠物装饰品
	public KShopProp GetProp(int id)
	{
		KShopProp[] temp = GetProps();
		return Array.Find(temp, delegate(KShopProp p) { return p.id == id; });
	}
	
	public KShopProp GetProp(string name)
	{
		KShopProp[] temp = GetProps();
		return Array.Find(temp, delegate(KShopProp p) { return p.itemName == name; });
	}

	public KShopProp[] GetProps()
	{

		if (_shopProps == null)
		{
			ItemGroup temp = Array.Find(itemGroups, delegate(ItemGroup gp) { return gp.groupName == "prop"; });
			if (temp != null)
			{
				List<KShopProp> _temp = new List<KShopProp>();
				foreach (KShopProp prop in temp.shopItems)
				{
					_temp.Add(prop);
				}
				_shopProps = _temp.ToArray();
			}
			else
			{
				_shopProps = new KShopProp[0];
			}
		}

		return _shopProps;
	}
	
	//获取符合条件的coin包
	public KShopPack[] GetCoinPacks()
	{
		if (_coinPacks == null)
		{
			ItemGroup temp = Array.Find(itemGroups, delegate(ItemGroup gp) { return gp.groupName == "packCoin"; });
			if (temp != null)
			{
				List<KShopPack> _temp = new List<KShopPack>();
				foreach (KShopPack item in temp.shopItems)
				{
					_temp.Add(item);
				}
				_coinPacks = _temp.ToArray();
			}
			else
			{
			}
		}
		return _coinPacks;
	}
	
	//钻石包
	public KShopPack[] GetStonePacks()
	{
		if (_stonePacks == null)
		{
			ItemGroup temp = Array.Find(itemGroups, delegate(ItemGroup gp) { return gp.groupName == "packStone"; });
			if (temp != null)
			{
				List<KShopPack> _temp = new List<KShopPack>();
				foreach (KShopPack item in temp.shopItems)
				{
					// Product 553 is left out while its currentCount is zero or less. The check
					// runs only when the cache is built, so later count changes are not reflected
					// in the cached array.
					if (item.id == 553 && item.currentCount <= 0)
						continue;
					   _temp.Add(item);
				}
				_stonePacks = _temp.ToArray();
			}
			else
			{
			}
		}
		return _stonePacks;
	}

	//生命包
	public KShopPack[] GetLifePacks()
	{
		if (_lifePacks == null)
		{
			ItemGroup temp = Array.Find(itemGroups, delegate(ItemGroup gp) { return gp.groupName == "packLife"; });
			if (temp != null)
			{
				List<KShopPack> _temp = new List<KShopPack>();
				foreach (KShopPack item in temp.shopItems)
				{
							_temp.Add(item);
				}
				_lifePacks = _temp.ToArray();
			}
			else
			{
			}
		}
		return _lifePacks;
	}

	//礼包
	public KShopPack[] GetGiftPacks()
	{
		if (_giftPacks == null)
		{
			ItemGroup temp = Array.Find(itemGroups, delegate(ItemGroup gp) { return gp.groupName == "packGift"; });
			if (temp != null)
			{
				List<KShopPack> _temp = new List<KShopPack>();
				foreach (KShopPack item in temp.shopItems)
				{
					_temp.Add(item);
				}
				_giftPacks = _temp.ToArray();
			}
			else
			{
			}
		}
		return _giftPacks;
	}

	public KShopProduct GetRecommandItem()
	{
		return _recommandProduct;
	}

	public void SetRecommandItem(KShopProduct p)
	{
		if(p == null)
		{
			// A null argument falls back to the second coin pack, at index 1.
			_recommandProduct = GetCoinPacks()[1];
		}
		else
		{
			_recommandProduct = p;
		}
	}
	
	//购买一个物品（扣除金币）
	public void BuyProduct(KShopProduct product, Action<int, string> callback)
	{
		 
		// The callback is stored before any branch because every branch reports through
		// FinishBuyProduct, which reads it. Result codes: 0 paid, 1 refused or unknown currency, 3
		// too few coins, 4 too few stones.
		_buyCallback = callback;
		_buyingProduct = product;
		if (product.canBuy)
		{
			if (product.currMoneyType == KShopProduct.MoneyType.Coin)
			{
				if (KGameState.Coin >= product.currentPrice)
				{
					// The price is cast to int when it is deducted: a price of 500 with 800 coins
					// leaves 300.
					KGameState.Coin -= (int)product.currentPrice;	
					FinishBuyProduct(product, 0, string.Empty);	
				}
				else
				{
                    // The shortfall picks a pack to recommend. A price of 500 with 200 coins gives
                    // 300, so the first Coin pack whose currPackCount is above 300 is chosen; if
                    // none is, the second coin pack is used.
                    int needStone = (int)(product.currentPrice - KGameState.Coin);
                    _recommandProduct = Array.Find(GetCoinPacks(), delegate(KShopPack p)
                    {
                        return p.packType == KShopPack.PackType.Coin && p.currPackCount > needStone;
                    });
                    if (_recommandProduct == null)
                    {
                        _recommandProduct = GetCoinPacks()[1];
                    }
					FinishBuyProduct(product, 3, "银币不足，请去道具商城购买");
				}
			}
			else if (product.currMoneyType == KShopProduct.MoneyType.Stone)
			{
				if (KGameState.Stone >= product.currentPrice)
				{
					KGameState.Stone -= (int)product.currentPrice;
					FinishBuyProduct(product, 0, string.Empty);
				}
				else
				{

                    int needStone = (int)(product.currentPrice - KGameState.Stone);
                    // Same search among the stone packs, but with no fallback, so
                    // _recommandProduct is left null when no pack covers the shortfall.
                    _recommandProduct = Array.Find(GetStonePacks(), delegate(KShopPack p)
                    {
                        return p.packType == KShopPack.PackType.Stone && p.currPackCount > needStone;
                    });
					FinishBuyProduct(product, 4, "钻石不足，请去道具商城购买");
				}
			}
			else
			{
				FinishBuyProduct(product, 1, "未知错误");
			}
		}
		else
		{
			FinishBuyProduct(product, 1, "无法购买");
		}
		// BuyEvent fires for every attempt, whatever the outcome, after the callback has already
		// run.
		if(KPlatform.Instance)
		{
			KPlatform.Instance.BuyEvent(product.itemName);
		}
	}
		
	//人民币产品购买入口
	public void BuyRmbProduct(KShopProduct product, Action<int, string> callback)
	{
		// When canBuy is true, the result arrives later through OnPurchaseSucceeded,
		// OnPurchaseFailed or OnPurchaseCancelled. Without a KPlatform instance no payment is
		// sent, and nothing here invokes the stored callback.
		_buyCallback = callback;
		_buyingProduct = product;

		if (product.canBuy)
		{
            if (KPlatform.Instance)
            {
                KPlatform.Instance.MakePay(product.id.ToString(), KUser.accountID.ToString(), KUser.accountToken);
            }
		}
		else
		{
			FinishBuyProduct(product, 1, "无法购买");
		}
		if(KPlatform.Instance)
		{
			KPlatform.Instance.BuyEvent(product.itemName);
		}
	}

	//购买成功并更新购物界面
	private void FinishBuyProduct(KShopProduct product, int code, string error)
	{
		// The product's effect, the save and the success event happen only on code 0; the callback
		// and the log run for every code.
		_buyingProduct = null;
		
		if (code == 0)
		{
			product.Buy();
			KGameState.Save();

			if(KPlatform.Instance)
			{
				KPlatform.Instance.BuySuccessEvent(product.itemName);
			}
		}
		
		if(_buyCallback != null)
		{
			_buyCallback(code, error);
		}
		
		KLog.Log("Buy item : " + product.itemName + " code: " + code + " error: " + error);
	}

	/// <summary>
	/// 升级按钮调用入口
	/// </summary>
	public void UpgradeProduct(KShopUpgradeProduct product, Action<int, string> callback)
	{
		// Mirrors BuyProduct using the current level's price and currency. When canUpgrade is
		// false, it reports code 1.
		_upgradeCallback = callback;
		_upgradingProduct = product;
		
		if (product.canUpgrade)
		{
			int productPrice = product.currLevelPrice;
			KShopProduct.MoneyType moneyType = product.currLevelMoneyType;
			if (moneyType == KShopProduct.MoneyType.Coin)				
			{
                if (KGameState.Coin >= productPrice)
				{
					KGameState.Coin -= productPrice;
					FinishUpgradeProduct(product, 0, string.Empty);
				}
				else
				{
                    int needStone = productPrice - KGameState.Coin;
                    _recommandProduct = Array.Find(GetCoinPacks(), delegate(KShopPack p)
                    {
                        return p.packType == KShopPack.PackType.Coin && p.currPackCount > needStone;
                    });
                    if (_recommandProduct == null)
                    {
                        _recommandProduct = GetCoinPacks()[1];
                    }
					FinishUpgradeProduct(product, 3, "银币不足，请去道具商城购买");
				}
			}
			else if (moneyType == KShopProduct.MoneyType.Stone)
			{
				if (KGameState.Stone >= product.currentPrice)
				{
					KGameState.Stone -= (int)product.currentPrice;
					FinishUpgradeProduct(product, 0, string.Empty);
				}
				else
				{
					FinishUpgradeProduct(product, 4, "宝石不足，请去道具商城购买");
				}
			}
			else
			{
				FinishUpgradeProduct(product, 1, "未知错误");
			}
		}
		else
		{
			FinishUpgradeProduct(product, 1, "已经满级");
		}
		if(KPlatform.Instance)
		{
			KPlatform.Instance.BuyEvent(product.itemName);
		}
	}
	
    //人民币产品购买入口
    public void UpgradeFullProduct(KShopUpgradeProduct product, Action<int, string> callback)
	{
		_upgradeCallback = callback;
		_upgradingProduct = product;
		if (product.canUpgrade)
		{
			if (KPlatform.Instance)
			{
				// The platform is asked to charge upgradeID. The purchase callbacks treat ids
				// above 10000 as upgrades and recover the product from the id minus 10000.
				KPlatform.Instance.MakePay(product.upgradeID.ToString(), KUser.accountID.ToString(), KUser.accountToken);
			}
		}
		else
		{
			FinishUpgradeFullProduct(product, 1, "无法升级");
		}
		
	}
	
	//购买or 升级完成
	public void FinishUpgradeProduct(KShopProduct product, int code, string error)
	{
		// The upgrade is applied only when product is a KShopUpgradeProduct; any other product
		// still saves state and reports success.
		_upgradingProduct = null;
		
		if (code == 0)
		{
			KShopUpgradeProduct upgradeProduct = product as KShopUpgradeProduct;	
			if (upgradeProduct != null)
			{
				upgradeProduct.Upgrade();
			}
			KGameState.Save();

			if(KPlatform.Instance)
			{
				KPlatform.Instance.BuySuccessEvent(product.itemName);
			}
		}
		
		if(_upgradeCallback != null)
		{
			_upgradeCallback(code, error);
		}
	}
	
	//人民币无忧升级完成
	public void FinishUpgradeFullProduct(KShopProduct product, int code, string error)
	{
		// Unlike FinishUpgradeProduct, success here sends no BuySuccessEvent.
		_upgradingProduct = null;
		
		if (code == 0)
		{
			KShopUpgradeProduct upgradeProduct = product as KShopUpgradeProduct;
			if (upgradeProduct != null)
			{
				upgradeProduct.UpgradeFull();
			}
			KGameState.Save();
		}
		
		if(_upgradeCallback != null)
		{
			_upgradeCallback(code, error);
		}
	}

	/// <summary>
	/// Grants count units by id. Ids -1 to -7 add to coin, stone, life and evolution materials of
	/// levels 1 to 4. Other ids are looked up and passed to Buy(count). The warning is logged only
	/// when Instance is null; an unknown id with a live instance is skipped silently. State is
	/// saved in every case.
	/// </summary>
	public void BuyProductByID(int id, int count)
	{
		if (id == -1)
		{
			KGameState.Coin += count;
		}
		else if (id == -2)
		{
			KGameState.Stone += count;
		}
		else if (id == -3)
		{
			KLife.Life += count;
		}
		else if (id == -4)
		{
			KGameState.EvolutionMatLv1 += count;
		}
		else if (id == -5)
		{
			KGameState.EvolutionMatLv2 += count;
		}
		else if (id == -6)
		{
			KGameState.EvolutionMatLv3 += count;
		}
		else if (id == -7)
		{
			KGameState.EvolutionMatLv4 += count;
		}
		else if (Instance != null)
		{
			KShopProduct sp = Instance.GetProductByID(id);
			if (sp != null)
			{
				//宝箱用
				if(sp.id == 560 || sp.id == 561)
					KEggWidget.SelectEgg = sp as KShopEgg;
				sp.Buy(count);
			}
		}
		else
		{
			KLog.LogWarning("BuyProductByID:can't find product" + id);
		}

		KGameState.Save();
	}
	
	public void OnBillingSupported(bool supported)
	{
	}
	
	public void OnPurchaseCancelled(int productID)
	{
		string error = string.Empty;
		// Platform ids above 10000 are full-upgrade payments: 10042 maps to product 42 and
		// finishes through FinishUpgradeFullProduct. Other ids finish as ordinary buys. An unknown
		// id reaches no callback.
		if (productID > 10000)
		{
			KShopProduct product = GetProductByID(productID - 10000);
			if (product)
			{
				error = "购买已取消";
				FinishUpgradeFullProduct(product, 1, error);	
			}
		}
		else
		{
			KShopProduct product = GetProductByID(productID);
			if (product)
			{
				error = "购买已取消";
				FinishBuyProduct(product, 1, error);
			}
		}
	}

	public void OnPurchaseFailed(int productID)
	{		
		string error = string.Empty;
		if (productID > 10000)
		{
			KShopProduct product = GetProductByID(productID - 10000);
			if (product)
			{
				error = "购买失败";
				FinishUpgradeFullProduct(product, 1, error);	
			}
		}
		else
		{
			KShopProduct product = GetProductByID(productID);
			if (product)
			{
				error = "购买失败";
				FinishBuyProduct(product, 1, error);
			}
		}
	}
	
	public void OnPurchaseSucceeded(int productID)
	{
		//玩家第一次成功充值道具除首充礼包购买以外
		if( productID!=1000 && KUser.firstCharge==0 )
		{
			KUser.firstCharge=1;
		}

		if (productID > 10000)
		{
			KShopProduct product = GetProductByID(productID - 10000);
			if (product)
			{
				FinishUpgradeFullProduct(product, 0, string.Empty);	
			}
		}
		else
		{
			KShopProduct product = GetProductByID(productID);
			if (product)
			{
				FinishBuyProduct(product, 0, string.Empty);
			}
		}

		// The first-buy reward needs an id other than 1000, no earlier first buy, and the online
		// switch set to the text "true". The flag is set even in a game, but the widget is opened
		// only outside one.
		if( productID!=1000 && KUser.firstBuy==0 && KConfig.Instance.GetOnlineConfig("openFirstBuy").Equals("true") )
		{
			KUser.firstBuy=1;
			
			if((KIGameMode.Instance != null) && (!KIGameMode.Instance.isInGame))
			{
				firstBuyCallBack();
			}
			
		}

	}
	
	private void firstBuyCallBack()
	{
		// Creates the first-buy widget at most once while firstBuyItem holds it, and not at all if
		// the user already has the first buy.
		if(!KUser.hasFirstBuy && firstBuyItem == null)
		{
			firstBuyItem = KNGUIController.Instance.CreateWidget("KFirstbuyItem", false, true) as KFirstbuyItem;
		}
	}
	public KFirstbuyItem firstBuyItem;
	void Awake ()
	{
		// Instance is assigned before loading, so if Load throws, Instance is still set but the
		// tables are only partly filled.
		Instance = this;
		Load();
	}
}
