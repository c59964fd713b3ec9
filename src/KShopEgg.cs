/*
 * An egg product that hatches into one of its give items by weighted random choice when bought.
 * Two kinds of egg have their own rules first. It also keeps lists of reward icons and texts for
 * display.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class KShopEgg : KShopProduct
{
	//孵出来的食物
	public KShopProduct[] giveItems;
	/// <summary>
	/// Weights line up by index with giveItems; a larger weight gives a proportionally larger
	/// chance.
	/// </summary>
	public int[] giveItemWeights;
	public KShopPet openPet;
	public Color bgColor = Color.white;
	
	private List<string> _openIconNames = new List<string>();
	private List<string> _openDescriptions = new List<string>();
	
	public string[] openIconNames {
		get {return _openIconNames.ToArray();}
	}
	
	public string[] openDescriptions
	{
		get {return _openDescriptions.ToArray();}
	}
	
	public void GiveCoin(int count)
	{
        _openIconNames.Add("coinPack2");
        _openDescriptions.Add("银币x" + count);
	}
	
	public void GiveProp(KShopProp prop, int count)
	{
		if (prop != null)
		{
			_openIconNames.Add(prop.iconName);
			_openDescriptions.Add(prop.itemDisplayName + "x" + count);
		}
	}
	
	public void GiveClear()
	{
		_openIconNames.Clear();
		_openDescriptions.Clear();
		openPet = null;
	}
	
	public void Hatch()
	{
		KShopProduct[] temp = giveItems;
		// For "egg 2", a counter under egg_bd starts at 1 and rises by one each hatch. When it
		// reads 5, it resets to 1 and the hatch gives a random S-rarity pet, so every fifth hatch
		// gives one if any exist.
		if (itemName == "egg 2")
		{
			int egg300count = KGameState.GetInt("egg_bd", 1);
			if (egg300count > 4)
			{
				KGameState.SetInt("egg_bd", 1);
				List<KShopPet> _spTemp = new List<KShopPet>();
				// Each give item is cast to KShopPet here, so a non-pet give item throws
				// InvalidCastException.
				foreach (KShopPet sp in temp)
				{
					if (sp.rarityDescription == "S")
					{
						_spTemp.Add(sp);
					}
				}
				if (_spTemp.Count > 0)
				{
					openPet = _spTemp[UnityEngine.Random.Range(0, _spTemp.Count)];
					if (openPet.itemLocked == false)
					{
						openPet.Upgrade();
					}
					else
					{
						openPet.Buy();
					}
					return;
				}
			}
			else
			{
				KGameState.SetInt("egg_bd", egg300count + 1);
			}
		}
		else
		{
			foreach (KShopPet sp in temp)
			{
				// Other eggs hand out pet 211 first while it is still locked.
				if (sp.id == 211 && sp.itemLocked == true)
				{
					openPet = sp;
					openPet.Buy();
					return;
				}
			}
		}
			
		int[] weights = giveItemWeights;
		int sum = 0;
		foreach (int t in weights)
		{
			sum += t;
		}
		
		KShopProduct temp_p = null;
		// With weights [50, 30, 20] the sum is 100. A roll of 65 skips the first item, leaving 15;
		// that is under 30, so the second item wins.
		int tr = UnityEngine.Random.Range(0, sum);
		for (int i = 0; i < weights.Length; i++)
		{
			int w = weights[i];
			if (tr >= w)
			{
				tr -= w;
			}
			else
			{
				temp_p = temp[i];
				break;
			}
		}

		// Only a pet result is applied: an unlocked pet is upgraded and a locked one is bought.
		// Other items leave openPet as it was.
		if (temp_p is KShopPet)
		{
			openPet = (KShopPet)temp_p;
			if (openPet.itemLocked == false)
			{
				openPet.Upgrade();
			}
			else
			{
				openPet.Buy();
			}
		}
	}
	
	//购买宠物实体
	public override bool Buy()
	{
        Hatch();
		return true;
	}
	
	//仅仅计算购买结果
	public override bool Buy(int count)
	{
		Hatch();
		return true;
	}
}
