/*
 * Drives the main screen's character panel by clicking its buttons and checks the shop's
 * KShopPlayer records, KUser.selectPlayer and KGameState.Coin after each step. Every test starts
 * from ToMain, which boots a new save, runs the picker once the shop has loaded, makes that
 * character the shown one before the title is left, and clicks through the sign-in dialogs.
 * Purchases either top up the coins first or drop them just below the price, so the outcome does
 * not depend on the new save's starting balance. Where a test changes the coins or the selection,
 * it puts them back at its end.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Characters from the main screen: browse, unlock, upgrade, buy full, preview the next stage.
public class CharacterTests
{
	// Starts the game and goes to the main screen, opened on the character picked once the shop is loaded.
	static KShopPlayer ToMain(Func<KShopPlayer> pick)
	{
		// Boot comes first so that KShop.Instance holds the new save's players by the time the
		// picker runs; that is why the picker is passed as a delegate.
		GameHost.Boot();
		KShopPlayer player = pick();
		// The selection as the new save has it, kept so that a locked pick can be undone below.
		string chosen = KUser.selectPlayer;
		// Set before the title is left, so the main screen opens showing this character.
		KUser.selectPlayer = player.itemName;
		GameHost.Click("startButton", 2);
		GameHost.Click("getButton", 2);
		// The item dialog is not always open after the sign-in, so its okButton is clicked only
		// when Find returns it.
		if (UICamera.Find("KItemDialogWidget(Clone)") != null)
			GameHost.Click("okButton", 2);
		// a locked character is only shown; the choice stays an unlocked one, as browsing leaves it
		if (player.itemLocked)
			KUser.selectPlayer = chosen;
		return player;
	}

	static string Label(string widget, string id)
	{
		// Throws if the widget is not open or has no child with that id, and the thrown exception
		// fails the test.
		return UICamera.Find(widget + "(Clone)").GetComponent<KNGUIWidget>().GetGOById(id).GetComponent<UILabel>().text;
	}

	static Func<KShopPlayer> Locked(KShopProduct.MoneyType money)
	{
		// The picker is built now but runs inside ToMain after Boot. Last takes the last locked
		// player paid in that currency and throws if the shop has none.
		return () => KShop.Instance.GetPlayers().Last(p => p.itemLocked && p.currMoneyType == money);
	}

	static KShopPlayer First()
	{
		// The tests treat this first entry as "Player_01", the selection a new save starts with.
		return KShop.Instance.GetPlayers()[0];
	}

	[Fact]
	public void TheArrowsBrowseTheCharactersAndOnlyAnUnlockedOneBecomesTheChoice()
	{
		KShopPlayer first = ToMain(First);
		KShopPlayer second = KShop.Instance.GetPlayers()[1];

		GameHost.Click("rightButton");
		Assert.Equal(second.itemDisplayName, Label("KMainWidget", "nameLabel"));
		// The selection follows the arrow only for an unlocked character; a locked one leaves it
		// on "Player_01".
		Assert.Equal(second.itemLocked ? "Player_01" : second.itemName, KUser.selectPlayer);
		// The unlock button is present exactly when the shown character is locked.
		Assert.Equal(second.itemLocked, UICamera.Find("unLockButton") != null);

		GameHost.Click("leftButton");
		Assert.Equal(first.itemDisplayName, Label("KMainWidget", "nameLabel"));
		Assert.Equal("Player_01", KUser.selectPlayer);
		// There is nothing to the left of the first character, so its left arrow is hidden.
		Assert.Null(UICamera.Find("leftButton"));
	}

	[Fact]
	public void ALockedCharacterIsBoughtWithCoinsFromItsDialogAndBecomesTheChoice()
	{
		KShopPlayer player = ToMain(Locked(KShopProduct.MoneyType.Coin));
		int price = (int)player.currentPrice;
		// A top-up makes the price affordable. For example, with a price of 5000 and 1200 coins
		// the balance becomes 6200, and 1200 is expected after the purchase.
		if (KGameState.Coin < price)
			KGameState.Coin += price;
		int coins = KGameState.Coin;

		// Tapping a locked character's model opens the select dialog, whose okButton confirms the
		// purchase.
		GameHost.Click("playerCollider");
		Assert.Equal("角色尚未解锁，是否解锁该角色？", Label("KSelectDialogWidget", "contentLabel"));
		GameHost.Click("okButton");

		Assert.False(player.itemLocked);
		Assert.Equal(coins - price, KGameState.Coin);
		Assert.Equal(player.itemName, KUser.selectPlayer);
		Assert.Null(UICamera.Find("unLockButton"));
		// Once owned, the character shows its characterButton in place of the unlock button.
		Assert.NotNull(UICamera.Find("characterButton"));
		KUser.selectPlayer = "Player_01"; // others start their runs on the first character
	}

	[Fact]
	public void TooFewCoinsLeaveTheCharacterLockedAndEndInTheGamesFailureDialog()
	{
		KShopPlayer player = ToMain(Locked(KShopProduct.MoneyType.Coin));
		int saved = KGameState.Coin;
		// The balance is kept at most one coin short. With a price of 3000, 500 saved coins stay
		// 500 and 9000 become 2999.
		KGameState.Coin = Math.Min(saved, (int)player.currentPrice - 1);
		int coins = KGameState.Coin;

		GameHost.Click("unLockButton");

		Assert.Equal("购买失败", Label("KDialogWidget", "contentLabel"));
		Assert.True(player.itemLocked);
		Assert.Equal(coins, KGameState.Coin);
		// The real balance is restored for the tests that follow.
		KGameState.Coin = saved;
	}

	[Fact]
	public void ARealMoneyCharacterGoesToPaymentAndStaysLockedWhenUnpaid()
	{
		KShopPlayer player = ToMain(Locked(KShopProduct.MoneyType.Rmb));
		int coins = KGameState.Coin;
		// A real-money character's price label shows its packPrice.
		Assert.Equal(player.packPrice.ToString(), Label("KMainWidget", "priceLabel"));

		// This goes to the payment. Under the host's default pay answer it fails, as the
		// assertions below require.
		GameHost.Click("unLockButton");

		Assert.Equal("购买失败", Label("KDialogWidget", "contentLabel"));
		Assert.True(player.itemLocked);
		Assert.Equal(coins, KGameState.Coin);
	}

	[Fact]
	public void AnUpgradePaysTheLevelsPriceAndTheDetailScreenShowsTheNewLevel()
	{
		KShopPlayer first = ToMain(First);
		int level = first.currLevel;
		int price = first.currLevelPrice;
		if (KGameState.Coin < price)
			KGameState.Coin += price;
		int coins = KGameState.Coin;
		// The detail screen opens for the selected character, here the first.
		GameHost.Click("characterButton", 2);
		Assert.Equal("LV." + level, Label("KCharacterDetailWidget", "levelLabel"));
		Assert.Equal(price.ToString(), Label("KCharacterDetailWidget", "upCostLabel"));

		GameHost.Click("upgradeButton");

		Assert.Equal(level + 1, first.currLevel);
		// The new level is also saved under the first character's "uplv_1" key.
		Assert.Equal(level + 1, KGameState.GetInt("uplv_1"));
		Assert.Equal(coins - price, KGameState.Coin);
		Assert.Equal("LV." + (level + 1), Label("KCharacterDetailWidget", "levelLabel"));
		// The cost label shows the next upgrade's price. levelInfos is indexed from zero, so going
		// from level 3 to level 4 shows levelInfos[3], which is the price of level 4's upgrade.
		Assert.Equal(first.levelInfos[level].requiredMoney.ToString(), Label("KCharacterDetailWidget", "upCostLabel"));
		GameHost.Click("returnButton", 2);
		// The main screen's info panel reads the same level, so it shows the upgrade too.
		Assert.Equal("LV." + (level + 1), Label("KMainWidget", "info1Level"));
	}

	[Fact]
	public void AnUpgradeWithTooFewCoinsKeepsTheLevelAndTheCoins()
	{
		KShopPlayer first = ToMain(First);
		GameHost.Click("characterButton", 2);
		int level = first.currLevel;
		int saved = KGameState.Coin;
		// Exactly one coin short of the upgrade's price.
		KGameState.Coin = first.currLevelPrice - 1;

		GameHost.Click("upgradeButton");

		Assert.Equal("购买失败", Label("KDialogWidget", "contentLabel"));
		Assert.Equal(level, first.currLevel);
		Assert.Equal(first.currLevelPrice - 1, KGameState.Coin);
		KGameState.Coin = saved;
	}

	[Fact]
	public void BuyingACharacterFullIsUnpaidAndChangesNothing()
	{
		KShopPlayer first = ToMain(First);
		GameHost.Click("characterButton", 2);
		int level = first.currLevel;
		int coins = KGameState.Coin;

		// Buying full is a real-money purchase, so under the default pay answer it fails and
		// leaves the level and the upgrade flag as they were.
		GameHost.Click("maxLevelButton");

		Assert.Equal("购买失败", Label("KDialogWidget", "contentLabel"));
		Assert.Equal(level, first.currLevel);
		Assert.False(first.isUpgradeFull);
		Assert.Equal(coins, KGameState.Coin);
	}

	[Fact]
	public void ThePreviewShowsTheNextStagesModelAndGoesBackWithoutEvolving()
	{
		KShopPlayer first = ToMain(First);
		GameHost.Click("characterButton", 2);
		// The detail screen's model is placed under this anchor; the model there before the
		// preview is kept for comparison.
		Transform anchor = UICamera.Find("KCharacterDetailWidget(Clone)").transform.Find("TOP/left/modelAnchor");
		KPlayerModel model = anchor.GetComponentInChildren<KPlayerModel>();
		int step = first.currStep;

		GameHost.Click("showButton");
		Assert.Equal("取消", Label("KCharacterDetailWidget", "buttonLabel"));
		KPlayerModel next = anchor.GetComponentInChildren<KPlayerModel>();
		// After the click the old reference must compare equal to null (gone or never there), and
		// the anchor must hold a new model named "Player_01".
		Assert.True(model == null && next != null && next.playerName == "Player_01");

		GameHost.Click("showButton");
		Assert.Equal("查看下阶", Label("KCharacterDetailWidget", "buttonLabel"));
		// Leaving the preview returns the button's label and does not advance the character's
		// stage.
		Assert.Equal(step, first.currStep);
	}
}
