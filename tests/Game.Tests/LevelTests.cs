using UnityEngine;
using Xunit;

public class LevelTests
{
	[Fact]
	public void LevelsComeFromTheirDataAndALockedOneIsRefused()
	{
		Engine.Reset();
		new GameObject("KGameState").AddComponent<KGameState>();
		KLevelManager manager = GameHost.Spawn<KLevelManager>("Prefabs/System/KLevelManager");

		Assert.Equal("level 1", manager.GetLevelByName("level 1").levelName);
		Assert.IsType<KLevelChicken>(manager.GetLevelByName("level 101"));
		Assert.False(manager.GetLevelByName("level 2").unLocked);

		manager.StartLevel("level 2");
		Assert.Equal("level 1", manager.loadLevelName);
	}
}
