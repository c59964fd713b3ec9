/*
 * Checks that levels are looked up by name from their data, that a locked level is not loaded, and
 * that reaching the run distance unlocks one. Each test saves the shared distance and unlock flag
 * it changes and restores them at its end.
 */
using UnityEngine;
using Xunit;

public class LevelTests
{
	[Fact]
	public void LevelsComeFromTheirDataAndALockedOneIsRefused()
	{
		GameHost.Boot();
		KLevelManager manager = KLevelManager.Instance;

		Assert.Equal("level 1", manager.GetLevelByName("level 1").levelName);
		Assert.IsType<KLevelChicken>(manager.GetLevelByName("World0-01"));
		// the props to bring are the live shop's
		Assert.Same(KShop.Instance.GetProductByID(300), manager.GetLevelByName("level 1").bringItems[0]);

		int distance = KGameTempData.Instance.totalDistance;
		int unlocked = KGameState.GetInt("lv_level 3");
		KGameTempData.Instance.totalDistance = 0;
		KGameState.SetInt("lv_level 3", 0);
		manager.StartLevel("level 3");

		Assert.NotEqual("level 3", manager.loadLevelName);
		Assert.Equal(0, KGameState.GetInt("lv_level 3"));
		KGameTempData.Instance.totalDistance = distance;
		KGameState.SetInt("lv_level 3", unlocked);
	}

	[Fact]
	public void ALevelOpensOnceTheRunDistanceIsReached()
	{
		GameHost.Boot();
		KLevelManager manager = KLevelManager.Instance;
		int distance = KGameTempData.Instance.totalDistance;
		int unlocked = KGameState.GetInt("lv_level 2");
		KGameState.SetInt("lv_level 2", 0);

		// A distance of 49999 fails and 50000 passes, so the threshold sits at 50000; the passing
		// check also stores the flag as 1.
		KGameTempData.Instance.totalDistance = 49999;
		Assert.False(manager.CheckLevelUnlock("level 2"));
		KGameTempData.Instance.totalDistance = 50000;
		Assert.True(manager.CheckLevelUnlock("level 2"));
		Assert.Equal(1, KGameState.GetInt("lv_level 2"));

		KGameTempData.Instance.totalDistance = distance;
		KGameState.SetInt("lv_level 2", unlocked);
	}
}
