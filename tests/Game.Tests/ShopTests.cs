// The economy shop (KEconomyWidget tabs) and the pop-up bundles, clicked through as a player does.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static GameHost;

public class ShopTests
{
	/// <summary>
	/// Reads the text of the UILabel on the child with the given id under w.
	/// </summary>
	static string Text(KNGUIWidget w, string id)
	{
		return w.GetGOById(id).GetComponent<UILabel>().text;
	}

	static string Dialog()
	{
		// Null when no dialog is open, so tests can compare the message and its absence the same
		// way.
		KDialogWidget d = Open<KDialogWidget>();
		return d != null ? Text(d, "contentLabel") : null;
	}

	// Runs the clicks with the payment answering `answer`; gives the product ids asked for.
	static List<string> Paying(Platform.PayResult answer, Action clicks)
	{
		var asked = new List<string>();
		// Every product id sent to payment is recorded in order, and each one gets the same
		// answer.
		Platform.Billing.PayAnswer = id => { asked.Add(id); return answer; };
		try { clicks(); }
		finally { Platform.Billing.PayAnswer = Platform.Billing.DefaultPayAnswer; }
		return asked;
	}

	// Sets the coins (or stones) for the clicks and puts the old count back after them.
	static void WithCoins(int coins, Action clicks)
	{
		int saved = KGameState.Coin;
		// Only KGameState.Coin is set here; the saved value comes back in finally whatever the
		// clicks do.
		KGameState.Coin = coins;
		try { clicks(); }
		finally { KGameState.Coin = saved; }
	}

	[Fact]
	public void UpgradingAPropSpendsItsPriceAndSavesTheNextLevel()
	{
		ToMain();
		GameHost.Click("giftButton");
		GameHost.Click("tabGroup/0");
		KShopProp prop = KShop.Instance.GetProps()[0];
		int level = prop.currLevel, price = prop.currLevelPrice;
		// Giving exactly price + 5 coins makes a successful upgrade leave 5; a price of 300 means
		// 305 coins, then 5.
		WithCoins(price + 5, () =>
		{
			GameHost.Click("KItemUpgradeItem(Clone)/middle/0");
			// Checked inside the block because WithCoins restores the old count when it ends.
			Assert.Equal(5, KGameState.Coin);
		});
		// The new level is saved under "uplv_" plus the prop id, and the label beside the clicked
		// button shows it too.
		Assert.Equal(level + 1, KGameState.GetInt("uplv_" + prop.id));
		Assert.Equal("等级:" + (level + 1), UICamera.Find("KItemUpgradeItem(Clone)/middle/0").transform.parent.Find("levelLabel").GetComponent<UILabel>().text);
	}

	[Fact]
	public void AnUpgradeWithTooFewCoinsEndsInTheUnpaidCoinPackAndKeepsTheLevel()
	{
		ToMain();
		GameHost.Click("giftButton");
		GameHost.Click("tabGroup/0");
		KShopProp prop = KShop.Instance.GetProps()[0];
		int level = prop.currLevel, stone = KGameState.Stone;
		List<string> asked = null;
		// Zero coins forces the chain in the comment below; the payment answers Failed for every
		// product asked.
		WithCoins(0, () => asked = Paying(Platform.PayResult.Failed, () => GameHost.Click("KItemUpgradeItem(Clone)/middle/0")));
		// coins short -> a coin pack for stones -> stones short -> a stone pack for money, unpaid
		Assert.Equal(new[] { "530" }, asked);
		Assert.Equal("购买失败", Dialog());
		// A default of 1 is what the read returns when no level was ever saved.
		Assert.Equal(level, KGameState.GetInt("uplv_" + prop.id, 1));
		Assert.Equal(stone, KGameState.Stone);
	}

	[Fact]
	public void ALifePackBoughtWithCoinsShowsInTheLivesAndTheBars()
	{
		ToMain();
		GameHost.Click("lifeButton");
		int life = KLife.Life;
		// Ending at 0 from 1000 shows the first life pack costs exactly 1000 coins.
		WithCoins(1000, () =>
		{
			GameHost.Click("KEconomyItem(Clone)/middle/0");
			Assert.Equal(0, KGameState.Coin);
		});
		Assert.Equal(life + 5, KGameState.GetInt("lf_num"));
		Assert.Equal((life + 5).ToString(), Text(Open<KTopWidget>(), "lifeLabel"));
		// The economy widget shows the new life count with a leading "+".
		Assert.Equal("+" + (life + 5), Text(Open<KEconomyWidget>(), "lifeCountLabel"));
	}

	[Fact]
	public void ACoinPackIsPaidInStonesOrWithTooFewStonesEndsUnpaid()
	{
		ToMain();
		GameHost.Click("addCoinButton");
		Assert.Equal(2, Open<KEconomyWidget>().tabGroup.currTab);
		int coin = KGameState.Coin, stone = KGameState.Stone;
		// 50 stones is exactly the first coin pack's price: stones fall to 0 and coins rise by
		// 5000.
		KGameState.Stone = 50;
		GameHost.Click("KEconomyItem(Clone)/middle/0");
		Assert.Equal(0, KGameState.Stone);
		Assert.Equal(coin + 5000, KGameState.Coin);
		Assert.Equal((coin + 5000).ToString(), Text(Open<KTopWidget>(), "coinLabel"));

		// With 0 stones the same click now asks payment for product 530, and the Failed answer
		// adds no coins.
		List<string> asked = Paying(Platform.PayResult.Failed, () => GameHost.Click("KEconomyItem(Clone)/middle/0"));
		Assert.Equal(new[] { "530" }, asked);
		Assert.Equal("购买失败", Dialog());
		Assert.Equal(coin + 5000, KGameState.Coin);
		KGameState.Stone = stone;
	}

	[Fact]
	public void AGiftPackOpensItsBagAndEndsUnpaidWithNothingGranted()
	{
		ToMain();
		GameHost.Click("giftButton");
		KShopPack gift = KShop.Instance.GetGiftPacks()[0];
		int coin = KGameState.Coin, life = KLife.Life, count = gift.currentCount;
		GameHost.Click("KEconomyItem(Clone)/middle/0");
		KgiftBagWidget bag = Open<KgiftBagWidget>();
		Assert.True(bag.transform.Find("MiaoShaItems").gameObject.activeSelf);
		Assert.StartsWith("仅需0.1元", Text(bag, "giftInfoLabel"));

		// The bag asks payment with the pack's own id as text; after the failure the bag stays
		// open and coins, lives and the "pd_" count are untouched.
		Assert.Equal(new[] { gift.id.ToString() }, Paying(Platform.PayResult.Failed, () => GameHost.Click("KgiftBagWidget(Clone)/Button")));
		Assert.Equal("购买失败", Dialog());
		Assert.NotNull(Open<KgiftBagWidget>());
		Assert.Equal(coin, KGameState.Coin);
		Assert.Equal(life, KLife.Life);
		Assert.Equal(count, KGameState.GetInt("pd_" + gift.id, 0));
	}

	[Fact]
	public void APaidGiftPackIsGrantedOnceAndThenRefused()
	{
		ToMain();
		GameHost.Click("giftButton");
		KShopPack gift = KShop.Instance.GetGiftPacks()[1];
		int coin = KGameState.Coin;
		// The pack may already be bought in the saved state; buying only when its count is 0 lets
		// the refusal below be checked either way.
		if (gift.currentCount == 0)
		{
			GameHost.Click("KEconomyItem(Clone)/middle/1");
			Paying(Platform.PayResult.Paid, () => GameHost.Click("KgiftBagWidget(Clone)/Button"));
			// A paid pack grants 5888 coins, sets its "pd_" count to 1 and closes the bag.
			Assert.Equal(coin + 5888, KGameState.Coin);
			Assert.Equal(1, KGameState.GetInt("pd_" + gift.id));
			Assert.Null(Open<KgiftBagWidget>());
		}
		GameHost.Click("KEconomyItem(Clone)/middle/1");
		// A count above 0 makes the same item refuse with a message and open no bag.
		Assert.Equal("该礼包不能重复购买", Dialog());
		Assert.Null(Open<KgiftBagWidget>());
	}

	[Fact]
	public void TheMonthPackIsClaimedOncePerDayAfterItIsPaid()
	{
		ToMain();
		GameHost.Click("addCoinButton");
		KShopPack month = (KShopPack)KShop.Instance.GetProductByID(552);
		// The pack's count is restored in finally, so later tests that read product 552 see the
		// value from before this test.
		int count = month.currentCount;
		try
		{
			Assert.Equal(new[] { "552" }, Paying(Platform.PayResult.Paid, () => GameHost.Click("KEconomyItem(Clone)/middle/3")));
			// Paying sets 30 claims, and the item's title switches to "领取".
			Assert.Equal(30, KGameState.GetInt("pd_552"));
			Assert.Equal("领取", UICamera.Find("KEconomyItem(Clone)/middle/3/buyTitle").GetComponent<UILabel>().text);

			int coin = KGameState.Coin;
			GameHost.Click("KEconomyItem(Clone)/middle/3");
			Assert.Equal(coin + 3000, KGameState.Coin);
			// Each claim adds 3000 coins and uses one of the 30.
			Assert.Equal(29, KGameState.GetInt("pd_552"));
			Assert.Equal("x3000", Text(Open<KItemDialogWidget>(), "nameLabel1"));
			GameHost.Click("okButton");

			GameHost.Click("KEconomyItem(Clone)/middle/3");
			// A second claim on the same day is refused and adds no coins.
			Assert.Equal("您今天已经领取过奖励啦", Dialog());
			Assert.Equal(coin + 3000, KGameState.Coin);
		}
		finally
		{
			month.LoadCount(count);
		}
	}

	// The shop's pack buttons show when their online rate is above 0; each opens its bundle.
	[Theory]
	[InlineData("playerPackageRate", "playerPack", "KZuiyouhuiItem(Clone)/middle/gotButton", "503")]
	[InlineData("childPackageRate", "childrenPack", "KQuanjiesuoItem(Clone)/middle/gotButton", "502")]
	[InlineData("monthPackageRate", "monthPack", "KMonthPackageItem(Clone)/middle/buyButton", "552")]
	public void AShopPackButtonOpensItsBundleWhichEndsUnpaid(string rate, string button, string buy, string product)
	{
		ToMain();
		// The rate "100" makes the chosen button show.
		KConfig.Instance.ConfigOnlineParameters(rate, "100");
		GameHost.Click("giftButton");
		GameHost.Click(button);
		int coin = KGameState.Coin, count = KShop.Instance.GetProductByID(552).currentCount;

		Assert.Equal(new[] { product }, Paying(Platform.PayResult.Failed, () => GameHost.Click(buy)));
		Assert.Equal("购买失败", Dialog());
		Assert.Equal(coin, KGameState.Coin);
		// A failed month bundle payment adds no claims to product 552.
		Assert.Equal(count, KShop.Instance.GetProductByID(552).currentCount);
		Assert.False(KNGUIConfigs.playerPackage || KNGUIConfigs.childrenPackage);
	}

	[Fact]
	public void ThePetsBundleOpensFromTheGiftTabAndEndsUnpaid()
	{
		ToMain();
		// "petsUnlock" set to "100" makes the fourth gift-tab item open KFavourableWidget.
		KConfig.Instance.ConfigOnlineParameters("petsUnlock", "100");
		GameHost.Click("giftButton");
		GameHost.Click("KEconomyItem(Clone)/middle/3");
		Assert.NotNull(Open<KFavourableWidget>());

		Assert.Equal(new[] { "516" }, Paying(Platform.PayResult.Failed, () => GameHost.Click("KFavourableWidget(Clone)/middle/buyButton")));
		Assert.Equal("购买失败", Dialog());
		Assert.False(KNGUIConfigs.hasBuyAllPets);
		GameHost.Click("KFavourableWidget(Clone)/CloseButton");
		Assert.Null(Open<KFavourableWidget>());
	}

	[Fact]
	public void TheVipBagShowsTheVillageHeadWhileHeIsLockedAndEndsUnpaid()
	{
		ToMain();
		KNGUIController.Instance.OpenGift(4);
		// The widget only exists after running the engine; one second is enough here.
		Engine.Run(1f);
		KgiftBagWidget bag = Open<KgiftBagWidget>();
		Assert.True(bag.transform.Find("VIPItems").gameObject.activeSelf);
		Assert.False(bag.transform.Find("MiaoShaItems").gameObject.activeSelf);
		// The cunzhang child is active exactly when player 10's item is locked.
		Assert.Equal(KShop.Instance.GetPlayer(10).itemLocked, bag.transform.Find("VIPItems/cunzhang").gameObject.activeSelf);

		Assert.Equal(new[] { "517" }, Paying(Platform.PayResult.Failed, () => GameHost.Click("KgiftBagWidget(Clone)/Button")));
		Assert.Equal("购买失败", Dialog());
	}

	[Fact]
	public void TheFirstBuyEndsUnpaidWithItsButtonStillBuying()
	{
		ToMain();
		KNGUIController.Instance.OpenFirstBuyDialog();
		Engine.Run(1f);
		int coin = KGameState.Coin, first = KUser.firstBuy;

		Assert.Equal(new[] { "500" }, Paying(Platform.PayResult.Failed, () => GameHost.Click("KFirstbuyItem(Clone)/middle/gotButton")));
		Assert.Equal("购买失败", Dialog());
		// After a failed payment the button still reads "购买" and firstBuy is unchanged.
		Assert.Equal("购买", Text(Open<KFirstbuyItem>(), "gotButtonlabel"));
		Assert.Equal(coin, KGameState.Coin);
		Assert.Equal(first, KUser.firstBuy);
		GameHost.Click("KFirstbuyItem(Clone)/closeButton");
		Assert.Null(Open<KFirstbuyItem>());
	}

	[Fact]
	public void APaidFirstBuyTurnsIntoAClaimThatGrantsItsRewards()
	{
		ToMain();
		KNGUIController.Instance.OpenFirstBuyDialog();
		Engine.Run(1f);
		Paying(Platform.PayResult.Paid, () => GameHost.Click("KFirstbuyItem(Clone)/middle/gotButton"));
		KFirstbuyItem item = Open<KFirstbuyItem>();
		Assert.Equal("领取", Text(item, "gotButtonlabel"));
		// Once paid, the button becomes a claim and the close button is hidden.
		Assert.False(item.transform.Find("closeButton").gameObject.activeSelf);

		int coin = KGameState.Coin, life = KLife.Life, props = KShop.Instance.GetProductByID(300).currentCount;
		GameHost.Click("KFirstbuyItem(Clone)/middle/gotButton");
		// The claim grants 10000 coins, 5 lives and 5 of product 300, sets hasFirstBuy and closes
		// the item.
		Assert.Equal(coin + 10000, KGameState.Coin);
		Assert.Equal(life + 5, KLife.Life);
		Assert.Equal(props + 5, KShop.Instance.GetProductByID(300).currentCount);
		Assert.True(KUser.hasFirstBuy);
		Assert.Null(Open<KFirstbuyItem>());
	}

	[Fact]
	public void TheFreeGiftGrantsCoinsAndPropsAndIsMarkedShown()
	{
		ToMain();
		KNGUIController.Instance.CreateWidget("KMMFreeGiftWidget", false, true);
		Engine.Run(1f);
		int coin = KGameState.Coin, p300 = KShop.Instance.GetProductByID(300).currentCount, p301 = KShop.Instance.GetProductByID(301).currentCount;

		GameHost.Click("KMMFreeGiftWidget(Clone)/middle/getButton");
		// Coins rise by 28888 and products 300 and 301 gain 3 each in their "pd_" keys; the widget
		// closes and is marked shown.
		Assert.Equal(coin + 28888, KGameState.Coin);
		Assert.Equal(p300 + 3, KGameState.GetInt("pd_300"));
		Assert.Equal(p301 + 3, KGameState.GetInt("pd_301"));
		Assert.True(KNGUIConfigs.hasShowMMFreePackage);
		Assert.Null(Open<KMMFreeGiftWidget>());
	}
}
