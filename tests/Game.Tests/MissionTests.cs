/*
 * Covers the reward screen's achievements, the route screen's distance milestones, redeem codes
 * and the daily sign-in, each driven by clicks from the main screen. Progress is forced straight
 * into the mission or distance values instead of being earned by runs. The coins, stones and saved
 * flags are then compared before and after. The redeem test runs a local HTTP server on a free
 * port and points the game's host mapping at it, then undoes the config, the variable and the
 * server in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using static GameHost;

public class MissionTests
{
	// The reward list's row whose buttons are named after this index.
	static KRewardItem Row(int index)
	{
		return UICamera.Find("KRewardItem(Clone)/middle/" + index).GetComponentInParent<KRewardItem>();
	}

	[Fact]
	public void AFinishedAchievementIsClaimedForItsRewardAndGivesWayToTheNext()
	{
		ToMain();
		KMission ach = KMissionManager.Instance.GetCurrAchievements()[0];
		ach.currValue = ach.maxValue; // as a run's game-out counts it
		int coins = KGameState.Coin, stones = KGameState.Stone;
		GameHost.Click("rewardButton"); // opens on the achievements, one being finished
		Assert.Equal(1, Open<KRewardWidget>().GetGOById("tabGroup").GetComponent<KNGUITabGroup>().currTab);
		Assert.Equal("领取", Row(0).buttonTitle.label.text);

		GameHost.Click("KRewardItem(Clone)/middle/0");

		string bonus = ach.bonusDescriptions[0];
		// A bonus description is one leading character followed by the amount, so Substring(1)
		// gives the number; the icon name decides whether it went to stones or to coins.
		int gained = int.Parse(bonus.Substring(1));
		Assert.Equal(ach.bonusIconNames[0] == "stonePack2" ? new[] { coins, stones + gained } : new[] { coins + gained, stones },
			new[] { KGameState.Coin, KGameState.Stone });
		Assert.True(ach.rewarded);
		Assert.Equal("True", KGameState.GetString("ms_" + ach.id));
		Assert.Equal(bonus, Open<KItemDialogWidget>().GetGOById("nameLabel1").GetComponent<UILabel>().text);
		// The achievement that replaces a claimed one is the one whose prevID is the claimed id,
		// and it then takes row 0.
		KMission next = KMissionManager.Instance.GetAchievements().First(m => m.prevID == ach.id);
		Assert.Equal(next.description, Row(0).contentLabel.text);
	}

	[Fact]
	public void AnUnfinishedAchievementOffersItsWayThereAndNoReward()
	{
		ToMain();
		KMission[] current = KMissionManager.Instance.GetCurrAchievements();
		KMission ach = current.First(m => !m.done);
		int index = Array.IndexOf(current, ach);
		int coins = KGameState.Coin;
		GameHost.Click("rewardButton");
		GameHost.Click("tabGroup/1");

		KRewardItem row = Row(index);
		Assert.Equal(ach.description, row.contentLabel.text);
		Assert.Equal("前往", row.buttonTitle.label.text);
		// An unfinished row shows only the go button, and clicking it closes the reward screen
		// without rewarding anything.
		Assert.True(row.goButton.activeSelf && !row.getButton.activeSelf);
		GameHost.Click("KRewardItem(Clone)/middle/" + index);

		Assert.False(ach.rewarded);
		Assert.Equal(coins, KGameState.Coin);
		Assert.Null(Open<KRewardWidget>());
	}

	[Fact]
	public void AReachedMilestoneIsCompletedForItsPriceAndItsRewardClaimed()
	{
		ToMain();
		KMission[] miles = KMissionManager.Instance.GetMileage();
		int index = Array.FindIndex(miles, m => !m.done);
		KMission mile = miles[index];
		int price = (int)KShop.Instance.GetProductByID(5503).currentPrice;
		if (KGameTempData.Instance.totalDistance < mile.targetMile)
			KGameTempData.Instance.totalDistance = mile.targetMile + 1; // as runs add up
		if (KGameState.Coin < price)
			KGameState.Coin += price;
		int coins = KGameState.Coin, stones = KGameState.Stone;
		GameHost.Click("routeButton");
		GameHost.Click("map/" + index);
		Assert.Equal(price.ToString(), Text("KRouteUnCompleteWidget(Clone)/middle/completeButtonTitle"));

		GameHost.Click("KRouteUnCompleteWidget(Clone)/bg/bg/bg/completeButton");
		Assert.True(mile.done);
		Assert.Equal(coins - price, KGameState.Coin);
		Assert.Equal(mile.missionName, Text("KProcessSystemDialogWidget(Clone)/middle/achievementNameLabel"));

		GameHost.Click("KProcessSystemDialogWidget(Clone)/middle/getButton");
		Assert.True(mile.rewarded);
		// Claiming gives the first bonus as coins and the second as stones, each parsed past its
		// leading character, on top of the balance already reduced by the price.
		Assert.Equal(coins - price + int.Parse(mile.bonusDescriptions[0].Substring(1)), KGameState.Coin);
		Assert.Equal(stones + int.Parse(mile.bonusDescriptions[1].Substring(1)), KGameState.Stone);
		Assert.Null(Open<KProcessSystemDialogWidget>());
	}

	[Fact]
	public void AMilestoneNotYetReachedShowsItsGoalWithoutAPrice()
	{
		ToMain();
		KMission[] miles = KMissionManager.Instance.GetMileage();
		// Picks the first milestone still beyond the run total, so it opens without a complete
		// button.
		int index = Array.FindIndex(miles, m => m.targetMile > KGameTempData.Instance.totalDistance);
		int coins = KGameState.Coin;
		GameHost.Click("routeButton");
		GameHost.Click("map/" + index);

		Assert.Equal("累计奔跑达" + miles[index].targetMile + "米", Text("KRouteUnCompleteWidget(Clone)/middle/topone"));
		Assert.Null(UICamera.Find("KRouteUnCompleteWidget(Clone)/bg/bg/bg/completeButton"));
		GameHost.Click("KRouteUnCompleteWidget(Clone)/bg/bg/bg/closeButton");
		Assert.Null(Open<KRouteUnCompleteWidget>());
		Assert.False(miles[index].done);
		Assert.Equal(coins, KGameState.Coin);
	}

	[Fact]
	public void ACDKeyGivesItsRewardsOnceAndAnEmptyOneIsRefused()
	{
		string dir = Path.Combine(Path.GetTempPath(), "redeem-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		string keys = Path.Combine(dir, "keys.txt");
		// One key line holds the code and its rewards, which the test expects as 300 coins, 3
		// stones and one of product 300.
		File.WriteAllText(keys, "GOOD1 coin:300,gem:3,300:1\n");
		// Binding to port 0 lets the system pick a free port, and the listener is stopped at once
		// so the redeem server can take that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HttpListener server = RedeemServer.Start(port, keys);
		Environment.SetEnvironmentVariable("GAME_HOSTS", "redeem.example=127.0.0.1:" + port);
		try
		{
			ToMain();
			GameHost.Click("rewardButton");
			GameHost.Click("tabGroup/2");
			Assert.Null(Open<KCDKItem>()); // the online parameter's default hides it
			KConfig.Instance.ConfigOnlineParameters("show_exchange_code", "true"); // as the SDK answers where it is on
			GameHost.Click("tabGroup/0");
			GameHost.Click("tabGroup/2");
			KShopProduct prop = KShop.Instance.GetProductByID(300);
			int coins = KGameState.Coin, stones = KGameState.Stone, props = prop.currentCount;

			UICamera.Type(UICamera.Find("KCDKItem(Clone)/middle/input"), "GOOD1");
			GameHost.Click("KCDKItem(Clone)/middle/button");
			Assert.Equal(new[] { coins + 300, stones + 3, props + 1 }, new[] { KGameState.Coin, KGameState.Stone, prop.currentCount });
			Assert.Equal("x300", Open<KItemDialogWidget>().GetGOById("nameLabel1").GetComponent<UILabel>().text);
			GameHost.Click("okButton");

			// The same key a second time and then a blank one are each refused with a dialog, and
			// coins stay at the single payout.
			GameHost.Click("KCDKItem(Clone)/middle/button");
			Assert.Equal("兑换码已经使用", Text("KDialogWidget(Clone)/middle/contentLabel"));
			GameHost.Click("KDialogWidget(Clone)/middle/okButton");
			UICamera.Type(UICamera.Find("KCDKItem(Clone)/middle/input"), " ");
			GameHost.Click("KCDKItem(Clone)/middle/button");
			Assert.Equal("输入内容不能为空", Text("KDialogWidget(Clone)/middle/contentLabel"));
			Assert.Equal(coins + 300, KGameState.Coin);
		}
		finally
		{
			KConfig.Instance.ConfigOnlineParameters("show_exchange_code", "false");
			Environment.SetEnvironmentVariable("GAME_HOSTS", null);
			server.Stop();
		}
	}

	[Fact]
	public void TheStartOpensTheSignInWhileTodayIsUnsignedWhateverElseIsSignedAndTheThirdDayAddsTheBonus()
	{
		GameHost.Boot();
		int day = KDailySign.Instance.currDay;
		// The sign date is set to today so the week counts as current; the upper 16 bits of the
		// int hold one bit per signed day.
		KGameState.SetDateTime("day_sign", DateTime.Now.Date);
		// The value 3 sets bits 0 and 1 and 12 sets bits 2 and 3, so today's bit is never among
		// them: for day 1, 12 marks days 2 and 3; for day 2, 3 marks days 0 and 1.
		KGameState.SetInt("day_sign", (day >= 2 ? 3 : 12) << 16); // two other days of this week signed (Monday and Tuesday where they are past)
		GameHost.Restart();
		KDailySign sign = KDailySign.Instance;
		KDailySign.Award award = sign.awards[day], bonus = sign.addAwards[0];
		int coins = KGameState.Coin, stones = KGameState.Stone;
		int props = award.shopProp != null ? award.shopProp.currentCount : 0;
		GameHost.Click("startButton");
		Assert.Equal("签到", Text("getTitle"));

		GameHost.Click("getButton");
		Assert.True(sign.weekStatus[day]);
		Assert.NotEqual(0, (KGameState.GetInt("day_sign") >> 16) & (1 << day));
		// With today signed the week holds three signed days, so the first extra award is added to
		// today's award.
		Assert.Equal(new[] { coins + award.coin + bonus.coin, stones + award.stone + bonus.stone }, new[] { KGameState.Coin, KGameState.Stone });
		if (award.shopProp != null)
			Assert.Equal(props + 1, award.shopProp.currentCount);
		GameHost.Click("okButton");
		Assert.Equal("x" + bonus.coin, Text("KItemDialogWidget(Clone)/middle/item2/nameLabel2"));
		GameHost.Click("okButton");
		Assert.NotNull(Open<KMainWidget>());

		// After a restart on the same day the start goes straight to the main screen and no award
		// is paid twice.
		GameHost.Restart();
		GameHost.Click("startButton");
		Assert.Null(Open<KDailyBonusWidget>());
		Assert.NotNull(Open<KMainWidget>());
		Assert.Equal(coins + award.coin + bonus.coin, KGameState.Coin);
	}
}
