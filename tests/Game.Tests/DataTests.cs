/*
 * Checks the game's data and rules through its static APIs, with no screen clicks, after each Boot
 * has made a new save. It covers the mission data as KMissionManager serves it, an achievement
 * giving way to the next one through KUser.Reward, a save written by KGameState.Save and read back
 * with KProfiles.Load, lives spent and regained by rewriting the stored timestamp, and real-money
 * purchases refused by swapping Platform.Billing.PayAnswer.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
	[Fact]
	public void TheMissionFileIsReadThroughKJson()
	{
		GameHost.Boot();
		KMissionManager missions = KMissionManager.Instance;

		Assert.NotEmpty(missions.GetAchievements());
		Assert.NotEmpty(missions.GetUnlocks());
		Assert.NotEmpty(missions.GetCurrAchievements());
		// one daily of each group 1..5 for today, taken from the dailies
		KMission[] today = missions.GetTodayDailys();
		// The groups are sorted before the comparison, so only the set of prevIDs counts, not
		// their order.
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, today.Select(m => m.prevID).OrderBy(p => p));
		Assert.All(today, m => Assert.Contains(m, missions.GetDailys()));
		// the route's missions come sorted by distance
		int[] miles = missions.GetMileage().Select(m => m.targetMile).ToArray();
		// The distances must equal their own sorted sequence, which holds only if they are already
		// in ascending order.
		Assert.Equal(miles.OrderBy(m => m), miles);
	}

	[Fact]
	public void ARewardedAchievementGivesWayToTheNextOne()
	{
		GameHost.Boot();
		KMission current = KMissionManager.Instance.GetCurrAchievements()[0];
		// The follow-up is the achievement whose prevID is the current one's id; First throws if
		// no such achievement exists.
		KMission next = KMissionManager.Instance.GetAchievements().First(m => m.prevID == current.id);

		KUser.Reward(KPacketReward.RewardType.Achievement, current.id, null);

		Assert.True(current.rewarded);
		Assert.DoesNotContain(current, KMissionManager.Instance.GetCurrAchievements());
		Assert.Contains(next, KMissionManager.Instance.GetCurrAchievements());
		// The list of current achievement ids is saved as a comma-separated string under
		// "curr_ms".
		Assert.Contains(next.id.ToString(), KGameState.GetString("curr_ms").Split(','));
	}

	[Fact]
	public void ASaveIsReadBackFromItsFile()
	{
		GameHost.Boot();
		// Adding one makes the stored value differ from the one already there; on a new save 0
		// becomes 1.
		int value = KGameState.GetInt("test_saved") + 1;
		KGameState.SetInt("test_saved", value);
		KGameState.Coin += 7;
		KGameState.Save();

		// Load reads the file that Save wrote, so it is independent of the in-memory state.
		KProfiles loaded = KProfiles.Load();

		Assert.Equal(value, loaded.GetInt("test_saved"));
		Assert.Equal(KGameState.Coin, loaded.coin);
	}

	[Fact]
	public void LivesAreSpentAndComeBackWithTheClock()
	{
		GameHost.Boot();
		// Starting from the full count makes the numbers below fixed.
		KLife.Life = KLife.MaxLife;

		Assert.True(KLife.Use(2));
		Assert.Equal(KLife.MaxLife - 2, KLife.Life);
		// Asking for more lives than are left fails and spends none.
		Assert.False(KLife.Use(KLife.MaxLife));
		Assert.Equal(KLife.MaxLife - 2, KLife.Life);
		// With lives missing, a regain countdown is running, so the clock is not at zero.
		Assert.NotEqual("00:00", KLife.Instance.ToString());

		// one regain period and a half ago: one life is back, the clock keeps the half
		KGameState.SetDateTime("lf_ts", DateTime.Now.AddSeconds(-1.5 * KLife.endlessLife));
		// Reading Life works out regained lives from "lf_ts". With a period of 600 s, 900 s ago
		// gives back one life and leaves 300 s on the clock.
		Assert.Equal(KLife.MaxLife - 1, KLife.Life);
		// long ago: back to the full count, never above it
		KGameState.SetDateTime("lf_ts", DateTime.Now.AddDays(-1));
		Assert.Equal(KLife.MaxLife, KLife.Life);
	}

	[Theory]
	[InlineData(Platform.PayResult.Failed, "购买失败")]
	[InlineData(Platform.PayResult.Cancelled, "购买已取消")]
	public void AnUnpaidPaymentLeavesTheProductLocked(Platform.PayResult answer, string message)
	{
		GameHost.Boot();
		// Picks the first locked real-money product from players, then pets, then pack gifts.
		KShopProduct product = new[] { "player", "pet", "packGift" }.SelectMany(g => KShop.Instance.GetGroupItems(g))
			.First(p => p.itemLocked && p.currMoneyType == KShopProduct.MoneyType.Rmb);
		int coin = KGameState.Coin, stone = KGameState.Stone;
		int code = -1;
		string error = null;
		// Every payment gets this answer. The finally block brings back the default even if the
		// purchase throws, so later tests see the default.
		Platform.Billing.PayAnswer = id => answer;
		try
		{
			KShop.Instance.BuyRmbProduct(product, (c, e) => { code = c; error = e; });
		}
		finally
		{
			Platform.Billing.PayAnswer = Platform.Billing.DefaultPayAnswer;
		}

		// An unpaid purchase calls back with code 1 and the game's message for that answer, and it
		// charges neither coins nor stones.
		Assert.Equal(1, code);
		Assert.Equal(message, error);
		Assert.True(product.itemLocked);
		Assert.Equal(coin, KGameState.Coin);
		Assert.Equal(stone, KGameState.Stone);
	}
}
