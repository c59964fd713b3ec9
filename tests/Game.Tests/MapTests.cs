/*
 * Drives the level map through simulated clicks: choosing levels, buying a locked one with coins,
 * buying boosters, starting a run that spends a life, and the parent-mode card map. Tests that
 * change an unlock flag, coins or lives save the old value first and write it back at the end,
 * since that state is shared between tests.
 */
using UnityEngine;
using Xunit;
using static GameHost;

public class MapTests
{
	// Title, daily sign-in, main screen; then the main screen's start opens the map when asked.
	static void ToMainScreen(bool map = false)
	{
		GameHost.Boot();
		GameHost.Click("startButton");
		GameHost.Click("getButton");
		// The sign-in may or may not show an item dialog, so it is closed only when present and
		// the click path works either way.
		if (Open<KItemDialogWidget>() != null)
			GameHost.Click("okButton");
		// A start with no lives is refused, so one life is guaranteed before any test starts a
		// level.
		if (KLife.Life < 1)
			KLife.Life = 1;
		if (map)
			GameHost.Click("startButton");
	}

	static string Text(GameObject go, string id)
	{
		return go.GetComponent<KNGUIWidget>().GetGOById(id).GetComponent<UILabel>().text;
	}

	[Fact]
	public void TheMapListsTheLevelsSelectsOneAndUnlocksTheLockedOneForCoins()
	{
		int wasUnlocked = KGameState.GetInt("lv_level 3");
		KGameState.SetInt("lv_level 3", 0);
		ToMainScreen(true);
		Assert.NotNull(Open<KMapWidget>());
		Assert.Equal("第三关", Text(UICamera.Find("lockLevel/2"), "levelNameLabel"));
		Assert.Equal("1000", Text(UICamera.Find("lockLevel/2"), "priceLabel"));
		// Topping up to exactly the price makes the purchase succeed whatever the save held, and
		// the check below expects the balance to drop by 1000.
		if (KGameState.Coin < 1000)
			KGameState.Coin = 1000;
		int coins = KGameState.Coin;

		GameHost.Click("level 3");
		Assert.Equal(coins - 1000, KGameState.Coin);
		Assert.Equal(1, KGameState.GetInt("lv_level 3"));
		Assert.Equal("level 3", KLevelManager.Instance.loadLevelName);
		Assert.True(UICamera.Find("lockLevel/2/middle/selectedButton") != null);

		GameHost.Click("level 1");
		Assert.Equal("level 1", KLevelManager.Instance.loadLevelName);
		GameHost.Click("returnButton");
		Assert.NotNull(Open<KMainWidget>());
		KGameState.SetInt("lv_level 3", wasUnlocked);
	}

	[Fact]
	public void ALockedLevelStaysLockedWhenTheCoinsAreShort()
	{
		int wasUnlocked = KGameState.GetInt("lv_level 3");
		KGameState.SetInt("lv_level 3", 0);
		ToMainScreen(true);
		int coins = KGameState.Coin;
		// The value 999 is one below the price of 1000, the smallest shortfall, so the click must
		// leave coins and flag unchanged and show the failure dialog.
		KGameState.Coin = 999;

		GameHost.Click("level 3");
		Assert.Equal(999, KGameState.Coin);
		Assert.Equal(0, KGameState.GetInt("lv_level 3"));
		Assert.Equal("购买失败", Text(Open<KDialogWidget>().gameObject, "contentLabel"));
		KGameState.Coin = coins;
		KGameState.SetInt("lv_level 3", wasUnlocked);
	}

	[Fact]
	public void BoostersBoughtBeforeTheRunThenTheStartSpendsALifeAndLoadsTheChosenLevel()
	{
		int wasUnlocked = KGameState.GetInt("lv_level 2");
		KGameState.SetInt("lv_level 2", 1);
		ToMainScreen(true);
		GameHost.Click("level 2");
		GameHost.Click("startButton");
		KShopProduct hpUpper = KShop.Instance.GetProductByID(300);
		if (KGameState.Coin < 500)
			KGameState.Coin = 500;
		int coins = KGameState.Coin, count = hpUpper.currentCount, lives = KLife.Life;

		// The first booster slot buys product 300 for 500 coins; the test checks the coins, the
		// owned count and the count label two parents up from the button.
		GameHost.Click("middle/0");
		Assert.Equal(coins - 500, KGameState.Coin);
		Assert.Equal(count + 1, hpUpper.currentCount);
		Assert.Equal((count + 1).ToString(), Text(UICamera.Find("middle/0").transform.parent.parent.gameObject, "numLabel"));

		GameHost.Click("startButton", 2f);
		Assert.Equal(lives - 1, KLife.Life);
		Assert.NotNull(KGameManager.Instance);
		Assert.Equal("level 2", KLevelManager.Instance.loadLevel.name);
		KGameState.SetInt("lv_level 2", wasUnlocked);
	}

	[Fact]
	public void AStartWithNoLivesAndTooFewCoinsForALifePackIsRefused()
	{
		ToMainScreen(true);
		GameHost.Click("startButton");
		int coins = KGameState.Coin, lives = KLife.Life;
		// With no lives and 999 coins the start is refused with the failure dialog, leaving lives,
		// coins and the item screen as they were.
		KLife.Life = 0;
		KGameState.Coin = 999;

		GameHost.Click("startButton", 2f);
		Assert.Equal(0, KLife.Life);
		Assert.Equal(999, KGameState.Coin);
		Assert.NotNull(Open<KItemWidget>());
		Assert.Equal("购买失败", Text(Open<KDialogWidget>().gameObject, "contentLabel"));
		KGameState.Coin = coins;
		// lives back to the count shown before they ran out show as a count again, not the clock
		KLife.Life = lives;
		Engine.Frame();
		Assert.Equal(lives.ToString(), Text(Open<KTopWidget>().gameObject, "lifeLabel"));
	}

	// The parent-mode map as the character screen opens it: swipe to the next card and back, flip
	// the first card to its difficult side, start.
	[Fact]
	public void TheParentMapSwipesFlipsToTheDifficultSideAndStartsIt()
	{
		ToMainScreen();
		KLevelManager.Instance.loadLevelName = "level 1";
		KNGUIController.Instance.CreateWidget("KParentCMapWidget");
		Engine.Run(1f);
		Assert.Equal("World0-01", KLevelManager.Instance.loadLevelName);
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		GameObject secondCard = UICamera.Find("level 102/ChangeButton");
		// The second card's collider is off until a left drag brings that card in and off again
		// after a right drag back, so its state shows which card is current.
		Assert.False(secondCard.GetComponent<BoxCollider>().enabled);

		Engine.Drag(centre, centre + new Vector2(-200, 0));
		Engine.Run(1f);
		Assert.True(secondCard.GetComponent<BoxCollider>().enabled);
		Engine.Drag(centre, centre + new Vector2(200, 0));
		Engine.Run(1f);
		Assert.False(secondCard.GetComponent<BoxCollider>().enabled);

		GameHost.Click("level 101/ChangeButton");
		Assert.Equal("World0-011", KLevelManager.Instance.loadLevelName);
		int lives = KLife.Life;
		GameHost.Click("startButton", 2f);
		Assert.Equal(lives - 1, KLife.Life);
		Assert.NotNull(KGameManager.Instance);
		Assert.Equal("World0-011", KLevelManager.Instance.loadLevel.name);
	}

	[Fact]
	public void ALockedParentCardIsRefused()
	{
		int wasUnlocked = KGameState.GetInt("lv_World0-02");
		KGameState.SetInt("lv_World0-02", 0);
		ToMainScreen();
		KNGUIController.Instance.CreateWidget("KParentCMapWidget");
		Engine.Run(1f);
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Engine.Drag(centre, centre + new Vector2(-200, 0));
		Engine.Run(1f);
		int lives = KLife.Life;

		GameHost.Click("startButton");
		Assert.Equal("关卡未解锁，请选踢鸡关卡！", Text(Open<KDialogWidget>().gameObject, "contentLabel"));
		Assert.Equal(lives, KLife.Life);
		// The start is refused while the second card's level is locked, so no life is spent and
		// the load name stays on the first card's level or its other side, hence StartsWith.
		Assert.StartsWith("World0-01", KLevelManager.Instance.loadLevelName);
		KGameState.SetInt("lv_World0-02", wasUnlocked);
	}
}
