/*
 * Exercises the pet screens reached from the main screen: choosing a pet, upgrading it, the
 * handbook and the two eggs. OwnedPet buys product 211 when every pet is locked, so each test that
 * needs an owned pet has one. Tests read labels through the widget's own id lookup, and some
 * restore the selected pet or the stone count they changed.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Pets and eggs from the main screen: select, upgrade, the handbook, the free and the super egg.
public class PetTests
{
	// Starts the game and goes from the main screen, on the first character, to the pet screen.
	static void ToPets()
	{
		GameHost.ToMain();
		GameHost.Click("petButton", 2);
	}

	static KNGUIWidget Screen(string widget)
	{
		GameObject go = UICamera.Find(widget + "(Clone)");
		// Returns null when the widget's clone is not open, so tests can assert that a screen is
		// absent.
		return go != null ? go.GetComponent<KNGUIWidget>() : null;
	}

	static string Label(string widget, string id)
	{
		return Screen(widget).GetGOById(id).GetComponent<UILabel>().text;
	}

	// A pet the player owns, hatched the way an egg grants one when none is owned yet.
	static KShopPet OwnedPet()
	{
		if (KShop.Instance.GetPets().All(p => p.itemLocked))
			KShop.Instance.BuyProductByID(211, 1);
		return KShop.Instance.GetPets().First(p => !p.itemLocked);
	}

	[Fact]
	public void APetPickedInThePetScreenIsTheChoiceAndFollowsOnTheMainScreen()
	{
		ToPets();
		KShopPet pet = OwnedPet();
		string chosen = KUser.selectPet;
		KUser.selectPet = string.Empty;
		// Leaving and reopening the pet screen rebuilds it with no pet chosen before the clicks.
		GameHost.Click("returnButton", 2);
		GameHost.Click("petButton", 2);

		// Clicking the chosen pet again clears the choice, so the three clicks select it, clear it
		// and select it again.
		GameHost.Click("bg/" + pet.id);
		Assert.Equal(pet.itemName, KUser.selectPet);
		Assert.NotNull(UICamera.Find("selectedTitle"));
		GameHost.Click("bg/" + pet.id);
		Assert.Equal(string.Empty, KUser.selectPet);
		GameHost.Click("bg/" + pet.id);

		GameHost.Click("returnButton", 2);
		Assert.Equal(pet.itemName, Screen("KMainWidget").GetComponentInChildren<KPetModel>().petName);
		GameHost.Click("petCollider", 2);
		Assert.Equal(pet.itemDisplayName, Label("KPetDetailWidget", "nameLabel"));
		KUser.selectPet = chosen;
	}

	[Fact]
	public void AnUpgradeInThePetDetailPaysThePriceAndRaisesTheLevel()
	{
		ToPets();
		KShopPet pet = OwnedPet();
		// The screen is reopened so it lists the pet OwnedPet may just have unlocked.
		GameHost.Click("returnButton", 2);
		GameHost.Click("petButton", 2);
		int level = pet.currLevel;
		int price = pet.currLevelPrice;
		if (KGameState.Coin < price)
			KGameState.Coin += price;
		int coins = KGameState.Coin;
		GameHost.Click("middle/" + pet.id, 2);
		Assert.Equal(price.ToString(), Label("KPetDetailWidget", "priceLabel"));

		GameHost.Click("upgradeButton");

		Assert.Equal(level + 1, pet.currLevel);
		Assert.Equal(coins - price, KGameState.Coin);
		Assert.Equal("等级:" + (level + 1), Label("KPetDetailWidget", "cuLevelLabel"));
		GameHost.Click("returnButton", 2);
		Assert.Equal("等级:" + (level + 1), UICamera.Find("middle/" + pet.id).GetComponentInParent<KPetItem>().levelLabel.text);
	}

	[Fact]
	public void TheHandbookListsEveryPetAndALockedOneLeadsToTheEggs()
	{
		ToPets();
		KShopPet[] pets = KShop.Instance.GetPets();
		GameHost.Click("handbookButton", 2);
		// The handbook puts three pets in each item, so the item count is the pet count divided by
		// 3, rounded up: 7 pets give (7+2)/3 = 3 items.
		Assert.Equal((pets.Length + 2) / 3, UnityEngine.Object.FindObjectsOfType(typeof(KPetHandbookItem)).Length);

		int locked = Array.FindIndex(pets, p => p.itemLocked);
		// The handbook's children are named by pet index, so the first locked pet is clicked by
		// its index.
		GameHost.Click("KPetHandbookItem(Clone)/" + locked, 2);
		Assert.Equal(pets[locked].itemDisplayName, Label("KPetDetailWidget", "nameLabel"));
		Assert.Equal("未获取", Label("KPetDetailWidget", "notGetLabel"));
		Assert.Null(UICamera.Find("upgradeButton"));
		Assert.Equal("获取宠物", Label("KBottomWidget", "redButtonLabel"));

		GameHost.Click("redButton", 2);
		Assert.NotNull(Screen("KEggWidget"));
	}

	[Fact]
	public void TheFreeEggHatchesAPetThenWaitsOnItsCooldown()
	{
		ToPets();
		// The minimum time puts the last free egg far in the past, so the free egg is available.
		KNGUIConfigs.eggTime = DateTime.MinValue;
		KShopEgg egg = KShop.Instance.GetEggs()[0];
		GameHost.Click("stakeButton", 2);

		GameHost.Click("KEggItem(Clone)/middle/0");
		GameHost.Click("KopenEggWidget(Clone)/bg", 3);

		KShopPet pet = egg.openPet;
		Assert.Contains(pet, egg.giveItems);
		Assert.False(pet.itemLocked);
		Assert.Equal(pet.itemDisplayName, Label("KEggResultWidget", "nameLabel"));
		// Hatching stamps the egg time with now, and the free slot's button then gives way to the
		// interval label.
		Assert.True((DateTime.Now - KNGUIConfigs.eggTime).TotalMinutes < 1);

		GameHost.Click("returnButton", 2);
		Assert.Null(UICamera.Find("KEggItem(Clone)/middle/0"));
		Assert.NotNull(UICamera.Find("intervalLabel"));
	}

	[Fact]
	public void EveryFifthSuperEggPaidWithStonesHatchesAnSPet()
	{
		ToPets();
		GameHost.Click("stakeButton", 2);
		// Setting egg_bd to 5 makes this hatch the fifth, which must give an S pet and set the
		// count back to 1.
		KGameState.SetInt("egg_bd", 5);
		KGameState.Stone += 100;
		int stones = KGameState.Stone;

		GameHost.Click("KEggItem(Clone)/middle/1");
		GameHost.Click("KopenEggWidget(Clone)/bg", 3);

		Assert.Equal(stones - 100, KGameState.Stone);
		Assert.Equal(1, KGameState.GetInt("egg_bd"));
		Assert.Equal("S", KEggWidget.SelectEgg.openPet.rarityDescription);
		Assert.Equal(KEggWidget.SelectEgg.openPet.itemDisplayName, Label("KEggResultWidget", "nameLabel"));
	}

	[Fact]
	public void ASuperEggWithTooFewStonesHatchesNothing()
	{
		ToPets();
		GameHost.Click("stakeButton", 2);
		int saved = KGameState.Stone;
		KGameState.Stone = 99;
		// The counter, read with a default of 1, must not change, since a refused purchase hatches
		// nothing.
		int count = KGameState.GetInt("egg_bd", 1);

		GameHost.Click("KEggItem(Clone)/middle/1");

		Assert.Equal("购买失败", Label("KDialogWidget", "contentLabel"));
		Assert.Null(Screen("KopenEggWidget"));
		Assert.Equal(99, KGameState.Stone);
		Assert.Equal(count, KGameState.GetInt("egg_bd", 1));
		KGameState.Stone = saved;
	}
}
