/*
 * Drives the ranking, ladder award, sharing, free-reward and notice screens by clicks, checking
 * saved state, on-screen labels and what the platform layer prints. Logged collects everything
 * written to Console.Error while an action runs and then restores the previous writer.
 * WithOnlineConfig writes the given text to a file beside the save directory and points
 * GAME_ONLINE_CONFIG at it only for the action's duration. The one-argument Text and Open come
 * from GameHost.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameHost;

public class SocialTests
{
	// What the phone SDK stand-in logs while the action runs.
	static string Logged(Action action)
	{
		// The current writer is kept so the finally block can put it back even when the action
		// throws; otherwise later tests would keep writing into this log.
		TextWriter error = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetError(error);
		}
		return log.ToString();
	}

	// Runs the action with the online settings stand-in answering from a file of that text.
	static void WithOnlineConfig(string text, Action action)
	{
		// The file sits next to SaveDir, not inside it, because the name is SaveDir with
		// "-online.txt" appended.
		string file = GameHost.SaveDir + "-online.txt";
		File.WriteAllText(file, text);
		Environment.SetEnvironmentVariable("GAME_ONLINE_CONFIG", file);
		try
		{
			action();
		}
		finally
		{
			// Only the variable is cleared; the file stays on disk and is overwritten by the next
			// call.
			Environment.SetEnvironmentVariable("GAME_ONLINE_CONFIG", null);
		}
	}

	[Fact]
	public void ANicknameWithASensitiveWordIsRefusedAndAGoodOneOpensTheRanking()
	{
		ToMain();
		// An empty name is what makes the rank button open the naming dialog instead of the
		// ranking.
		KLeaderboard.Instance.myName = string.Empty; // a player without a nickname
		GameHost.Click("rankButton");
		Assert.Equal("进入天梯前给自己取一个名字吧", Text("KLadderDialogWidget(Clone)/middle/aboutLabel"));

		UICamera.Type(UICamera.Find("inputLabel"), "我是管理员"); // a name that holds a listed word
		GameHost.Click("KLadderDialogWidget(Clone)/middle/okButton");
		Assert.Equal("昵称包含敏感词，请重新输入", Text("KDialogWidget(Clone)/middle/contentLabel"));
		// The refused name leaves myName empty, so the same dialog takes the next try.
		Assert.Equal(string.Empty, KLeaderboard.Instance.myName);
		GameHost.Click("KDialogWidget(Clone)/middle/okButton");

		UICamera.Type(UICamera.Find("inputLabel"), "小明");
		GameHost.Click("KLadderDialogWidget(Clone)/middle/okButton");
		Assert.Equal("创建成功", Text("KDialogWidget(Clone)/middle/contentLabel"));
		GameHost.Click("KDialogWidget(Clone)/middle/okButton");

		// An accepted name is saved under "lb_my", the main screen closes, and the ranking opens.
		Assert.Equal("小明", KGameState.GetString("lb_my"));
		Assert.Null(Open<KMainWidget>());
		// The MyRank row is excluded, so 50 counts only the listed entries.
		Assert.Equal(50, Open<KRankingListWidget>().GetComponentsInChildren<KRankingListItem>().Count(i => i.name != "MyRank"));
		Assert.Equal("小明", Text("MyRank/middle/nameLabel"));
		// GetMyIndex is zero-based while the label is one-based; index 0 shows "1".
		Assert.Equal((KLeaderboard.Instance.GetMyIndex() + 1).ToString(), Text("MyRank/middle/rankLabel"));
	}

	[Fact]
	public void TheLadderInfoGivesACupsAwardOnceItsCreditsAreReached()
	{
		ToMain();
		KLeaderboard.Instance.myName = "小明";
		KLadderInfoCfg.Cup cup = KLadderInfoCfg.Instance.cupsForAndroid[0];
		// The score equals the first cup's threshold exactly, so the award is due at the boundary;
		// Cup1Got is cleared so it has not been claimed yet.
		KLeaderboard.Instance.myScore = cup.ladderCredits; // as runs add ladder credits
		KNGUIConfigs.Cup1Got = false;
		int coins = KGameState.Coin;
		GameHost.Click("rankButton");
		GameHost.Click("rankAwardButton");
		Assert.Equal(cup.ladderCredits.ToString(), Text("creditsNowLabel"));

		GameHost.Click("gotButton");
		Assert.Equal(coins + cup.awardCount, KGameState.Coin); // the first cup gives coins (id -1)
		Assert.True(KNGUIConfigs.Cup1Got);
		GameHost.Click("KItemDialogWidget(Clone)/middle/okButton");

		// With Cup1Got now set, a second click is refused and the coin count stays where the first
		// claim left it.
		GameHost.Click("gotButton");
		Assert.Equal("您还不满足领取条件", Text("KDialogWidget(Clone)/middle/contentLabel"));
		Assert.Equal(coins + cup.awardCount, KGameState.Coin);
		GameHost.Click("KDialogWidget(Clone)/middle/okButton");
		GameHost.Click("returnButton");
		Assert.NotNull(Open<KRankingListWidget>());
	}

	[Fact]
	public void AMilestonesRewardIsSharedToTheChosenChannelOnce()
	{
		ToMain();
		KMission mile = KMissionManager.Instance.GetMileage()[0];
		KNGUIController.Instance.OpenMileMissionRewardDialog(0); // as the route does for a finished milestone
		Engine.Run(1f);
		GameHost.Click("KProcessSystemDialogWidget(Clone)/middle/shareButton");

		string log = Logged(() => GameHost.Click("shareWeiBoButton"));

		// Only lines with this prefix count, so other platform output in the log does not affect
		// the single-share check.
		string[] shares = log.Split('\n').Where(l => l.StartsWith("[platform] share sina ")).ToArray();
		Assert.Single(shares);
		Assert.Contains(mile.missionName, shares[0]);
		GameHost.Click("KShareWidget(Clone)/off");
		Assert.Null(Open<KShareWidget>());
	}

	[Fact]
	public void TheFreeRewardsHaveNoVideoToShowSoNothingIsGiven()
	{
		ToMain();
		GameHost.Click("freePackButton");
		// With no online config set, the widget has no KFreeItem children.
		Assert.Empty(Open<KLimitedRewardWidget>().GetComponentsInChildren<KFreeItem>()); // the online defaults offer none

		// one partner app, written with a closing ';'
		WithOnlineConfig("freeCoinPackIOS=true\napp_list=YNJ,1,20;\n", () =>
		{
			// ToMain runs again inside the config so the screen is rebuilt from the new settings.
			ToMain();
			GameHost.Click("freePackButton");
			Assert.Equal(2, Open<KLimitedRewardWidget>().GetComponentsInChildren<KFreeItem>().Length);
			int coins = KGameState.Coin;
			Assert.Equal("免费", Text("KFreeItem(Clone)/middle/coinFreePack/getTitle"));
			string log = Logged(() => GameHost.Click("coinFreePack"));
			// The video is reported unavailable, so the click grants nothing and the coins are
			// unchanged.
			Assert.Contains("[platform] video 1 unavailable", log);
			Assert.Equal(coins, KGameState.Coin);
		});
	}

	[Fact]
	public void AnOperatorsNewNoticeIsShownOnceOnStartBeforeTheSignIn()
	{
		WithOnlineConfig("\n周末双倍银币\n", () =>
		{
			GameHost.Boot();
			GameHost.Click("startButton");
			Assert.Equal("周末双倍银币", Text("KNoticeWidget(Clone)/middle/contentLabel"));
			GameHost.Click("confirmButton");
			Assert.Null(Open<KNoticeWidget>());
			Assert.NotNull(Open<KDailyBonusWidget>());

			// After a restart with the same config the notice is not shown again, but the sign-in
			// still follows the start button.
			GameHost.Restart();
			GameHost.Click("startButton");
			Assert.Null(Open<KNoticeWidget>());
			Assert.NotNull(Open<KDailyBonusWidget>());
		});
	}
}
