using System.Linq;
using UnityEngine;
using Xunit;
using static GameHost;

// The parent-mode levels started from the parent-mode map: the boss chicken fight ("level 101")
// and the car ("level 102"). Both end on the parent-mode end screen, whose stars give evolution
// materials kept in the save.
public class ModeTests
{
	// From a new save (changed first as asked) to the parent-mode map, opened as the character
	// screen's 前往 opens it; turns to the card and starts it, then lets the intro pass.
	static void StartFromParentMap(int card, System.Action change = null)
	{
		ToMain();
		if (change != null)
			change();
		KNGUIController.Instance.CreateWidget("KParentCMapWidget");
		Engine.Run(1f);
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		for (int i = 0; i < card; i++)
		{
			Engine.Drag(centre, centre + new Vector2(-200, 0));
			Engine.Run(1f);
		}
		GameHost.Click("startButton", 6f);
		Assert.Equal(1, KIGameMode.Instance.state);
	}

	// A finger's tap on the screen where the object shows, as the start program's click does.
	static void Tap(Component item)
	{
		BoxCollider box = item.GetComponent<BoxCollider>();
		Vector3 at = Camera.main.WorldToScreenPoint(item.transform.TransformPoint(box.center));
		Input.SetMouse(at, true);
		Engine.Frame();
		Input.SetMouse(at, false);
		Engine.Frame();
	}

	static T[] Live<T>() where T : Component
	{
		return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}

	// The first-tier evolution materials the end screen gave: its stars' rewards and what its
	// treasure boxes held of that tier.
	static int Gained()
	{
		int stars = Enumerable.Range(1, 3).Count(i => UICamera.Find("KParentGameEndWidget(Clone)/center/scoreBg/star" + i) != null);
		string boxes = Text("KParentGameEndWidget(Clone)/middle/boxNum1");
		return KLevelManager.Instance.loadLevel.starRewards.Take(stars).Sum(r => r.count) + (boxes.Length > 1 ? int.Parse(boxes.Substring(1)) : 0);
	}

	[Fact]
	public void TheBossChickenFightIsWonByTappingTheBossAndItsEggsAndItsStarsAreSaved()
	{
		StartFromParentMap(0);
		Assert.IsType<KGameModeQinZi>(KIGameMode.Instance);
		int materials = KGameState.EvolutionMatLv1;
		Engine.Run(3f);
		Assert.Equal("100/[FF9000]100[-]", Text("KGameBWidget(Clone)/middle/hpLabel"));
		Assert.True(int.Parse(Text("KGameTRWidget(Clone)/middle/timeLabel/intLabel")) < 90);
		Assert.NotNull(UICamera.Find("KGameTWidget(Clone)/hand"));

		// once it can be tapped, a tap on the boss makes it lay its chickens at once, the first of a
		// kind with its tip
		int laid = Live<KItemObstacle>().Length;
		Tap(KBossBigChicken.Instance);
		Assert.True(Live<KItemObstacle>().Length > laid);
		Assert.Contains(Text("KGameGuideWidgetB(Clone)/middle/contentLabel"), new[] { "撞白鸡，把它踢回大母鸡", "躲开黑鸡", "撞金鸡得宝箱" });

		// the player kicks the white ones back at it; past half its life it throws eggs, and a tapped
		// egg flies back and hits it
		for (int i = 0; i < 120 && UICamera.Find("KParentGameEndWidget(Clone)") == null; i++)
		{
			foreach (KDropEgg egg in Live<KDropEgg>())
				Tap(egg);
			Engine.Run(0.5f);
		}
		Assert.Equal("0/[FF9000]100[-]", Text("KGameBWidget(Clone)/middle/hpLabel"));
		Engine.Run(5f);
		Assert.NotNull(UICamera.Find("KParentGameEndWidget(Clone)/center/scoreBg/star3"));
		Assert.Equal("x3", Text("KParentGameEndWidget(Clone)/middle/starNum3"));
		int gained = Gained();
		Assert.Equal(materials + gained, KGameState.EvolutionMatLv1);

		GameHost.Click("returnButton", 3f);
		Assert.NotNull(UICamera.Find("KMainWidget(Clone)"));
		Engine.Reset();
		Assert.Equal(materials + gained, KProfiles.Load().GetInt("EvolutionMaterialLv1"));
	}

	[Fact]
	public void TheBossFightStartsAndCountsDownOnAPhoneThatWritesADecimalComma()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			StartFromParentMap(0);
			Engine.Run(3f);
			Assert.True(int.Parse(Text("KGameTRWidget(Clone)/middle/timeLabel/intLabel")) < 90);
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void TheCarChangesLaneHitsChickensAndEndsWhenTheTimeRunsOutWithItsStarsSaved()
	{
		StartFromParentMap(1, () => KGameState.SetInt("lv_World0-02", 1));
		Assert.IsType<KGameModeCar>(KIGameMode.Instance);
		Assert.IsType<KMoveCar>(KPlayer.Instance.kPlayerController.kIMove);
		Assert.True(KPlayer.Instance.isDriveCar);
		int materials = KGameState.EvolutionMatLv1;

		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Engine.Drag(centre, centre + new Vector2(-200, 0));
		Assert.Equal(-1, KPlayer.Instance.kPlayerController.way);

		// a tapped chicken counts as hit
		int hit = KGameManager.Instance.ReadOjbectNum(KGameManager.whiteChicken);
		Camera camera = Camera.main;
		KItemObstacle chicken = Live<KItemObstacle>().Where(c => c.itemName == "chicken")
			.OrderBy(c => camera.WorldToScreenPoint(c.transform.position).z).First(c => camera.WorldToScreenPoint(c.transform.position).z > 0f);
		Tap(chicken);
		Assert.Equal(hit + 1, KGameManager.Instance.ReadOjbectNum(KGameManager.whiteChicken));
		Assert.False(chicken.gameObject.activeInHierarchy);

		for (int i = 0; i < 100 && UICamera.Find("KParentGameEndWidget(Clone)") == null; i++)
			Engine.Run(1f);
		Assert.Equal("00", Text("KGameTRWidget(Clone)/middle/timeLabel/intLabel"));
		Engine.Run(5f);
		int gained = Gained();
		Assert.True(gained > 0);
		Assert.Equal(materials + gained, KGameState.EvolutionMatLv1);
		Engine.Reset();
		Assert.Equal(materials + gained, KProfiles.Load().GetInt("EvolutionMaterialLv1"));
	}

	// The family members relay: once the player button's bar has run out, it brings the other
	// (unlocked) member of the family in the chosen one's place.
	[Fact]
	public void InTheBossFightThePlayerButtonSwitchesToTheUnlockedFamilyMember()
	{
		StartFromParentMap(0, () => KShop.Instance.GetPlayer("Player_02").itemLocked = false);
		KPlayer first = KPlayer.Instance;
		Assert.Equal("Player_01", first.playerName);
		GameHost.Click("KGameRWidget(Clone)/playerDurationBar");
		Assert.Same(first, KPlayer.Instance);

		Engine.Run(20f);
		GameHost.Click("KGameRWidget(Clone)/playerDurationBar");
		Assert.Equal("Player_02", KPlayer.Instance.playerName);
		Assert.False(first.gameObject.activeSelf);
		Assert.Same(KPlayer.Instance.transform, KGameCamera.Instance.target);
	}
}
