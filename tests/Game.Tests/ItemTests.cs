/*
 * Plays runs of level 1 in game time and checks each item, skill, pet and mini game as it starts,
 * works and ends. StartRun boots a new save, sets the level-2 flag, the character and the pet,
 * starts the level through KLevelManager, and waits until a player exists and the mode's state is
 * 1. Run advances time in 0.1 s steps and taps any guide trigger after each one. RunUntil polls a
 * condition under a time limit, and RunTo waits for a named terrain piece. Place, Swipe and OnHud
 * put an item ahead, drag on the screen and search the HUD dump.
 */
using UnityEngine;
using Xunit;
using static GameHost;

// Items, skills, pets and mini games in a run. Once level 2 is open, the piece after the start
// piece leads into the item track (Resources/Prefabs/Terrain/ItemPieces): one piece per item, then
// the move-mode pieces, the bonus letters and the mini games.
public class ItemTests
{
	// A new save with level 2 open (unless asked otherwise), the character and pet chosen, and the
	// run started and past its intro.
	static KPlayer StartRun(string player = "Player_01", string pet = "", bool level2Open = true)
	{
		GameHost.Boot();
		KUser.gameGuided = true;
		// The "lv_level 2" flag decides whether the item track follows the start piece, as the
		// track test below checks.
		KGameState.SetInt("lv_level 2", level2Open ? 1 : 0);
		KPurchasingItemManager.Instance.currentSelectedPlayer = player;
		KUser.selectPet = pet;
		KLevelManager.Instance.loadLevelName = "level 1";
		KLevelManager.Instance.StartLevel();
		// the mode and the player of an earlier run outlive it; the new player comes with the new mode
		RunUntil(() => KPlayer.Instance != null && KIGameMode.Instance.state == 1, 10f);
		return KPlayer.Instance;
	}

	// Lets game time pass; an in-run guide pauses the run until its trigger is tapped, so tap it.
	static void Run(float seconds)
	{
		// Time always passes in whole 0.1 s steps, so a request is rounded up. Run(0.25f) makes
		// three steps (0.25, 0.15, 0.05 left), which is 0.3 s.
		for (; seconds > 0f; seconds -= 0.1f)
		{
			Engine.Run(0.1f);
			GameObject trigger = UICamera.Find("trigger");
			// Tapping after every step keeps a guide's pause to one step at most.
			if (trigger != null)
				UICamera.Click(trigger);
		}
	}

	static void RunUntil(System.Func<bool> done, float seconds, string what = "")
	{
		// The condition is checked before each step, so no time passes if it already holds. A
		// timeout still falls through to the assertion, which names what was awaited.
		for (; seconds > 0f && !done(); seconds -= 0.1f)
			Run(0.1f);
		Assert.True(done(), "not reached: " + what);
	}

	static void RunTo(string piece)
	{
		// Up to 90 s, matched on the name of the piece the player is on.
		RunUntil(() => KTerrain.Instance.currPiece.pieceName == piece, 90f, piece);
	}

	// An item put in the player's lane ahead, as a piece spawns it.
	static void Place(string key, float ahead = 15f)
	{
		Transform helper = KPlayer.Instance.kPlayerController.transformHelper;
		// The point lies along the player's running direction at the given distance and 1.5 units
		// above the player, so it falls in the player's lane.
		KSpawnPool.Spawn(KGameTheme.GetPrefabByName(key), KPlayer.Instance.transform.position + helper.forward * ahead + Vector3.up * 1.5f, Quaternion.identity);
	}

	static void Swipe(float x, float y)
	{
		// The drag starts at the screen centre; a negative x is a swipe to the left.
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Engine.Drag(centre, centre + new Vector2(x, y));
	}

	// The item bar of that icon on the HUD's left widget.
	static bool OnHud(string icon)
	{
		// This matches one line of UICamera.Show's dump, so it depends on the dump's exact text
		// form.
		return UICamera.Show().Contains("KGameLWidget(Clone)/itemDurationBar/Background [sprite " + icon + "]");
	}

	static float Speed { get { return KPlayer.Instance.kPlayerController.speed; } }

	static float BaseSpeed { get { return KPlayer.Instance.playerPro.playerSpeed; } }

	static int Coins { get { return KGameManager.Instance.gameCoin; } }

	static int KnockedAway { get { return KGameManager.Instance.ReadOjbectNum(KGameManager.hitAwayKey); } }

	[Fact]
	public void BoostersBoughtBeforeTheRunTakeEffectAtTheStart()
	{
		ToMain();
		GameHost.Click("startButton");
		GameHost.Click("level 1");
		GameHost.Click("startButton");
		int sprints = KShop.Instance.GetProp("startSprint").currentCount;
		// middle/1 buys a start sprint, which is counted in the shop's prop.
		GameHost.Click("middle/1");
		Assert.Equal(sprints + 1, KShop.Instance.GetProp("startSprint").currentCount);
		GameHost.Click("startButton", 2f);
		// The wait also requires the sprint to be active, because it is applied when the run
		// starts.
		RunUntil(() => KPlayer.Instance != null && KIGameMode.Instance.state == 1 && KPlayer.Instance.isSpeedUp, 10f);

		KPlayer player = KPlayer.Instance;
		Assert.True(OnHud("startSprint") && OnHud("speedUp"));
		Assert.Equal(2 * BaseSpeed, Speed);
		// The booster's magnet radius is 30 while the sprint lasts and 0 after it.
		Assert.Equal(30f, KFuncMagnet.Instance.attractRadius);
		Assert.True(player.hpMax > player.playerPro.maxHP, "hpUpper raises the HP");
		RunUntil(() => !player.isSpeedUp, 5f);
		// Half a second after the sprint ends gives the speed and the radius time to return.
		Run(0.5f);
		Assert.Equal(BaseSpeed, Speed);
		Assert.Equal(0f, KFuncMagnet.Instance.attractRadius);
		Assert.False(OnHud("startSprint") || OnHud("speedUp"));
	}

	[Fact]
	public void TheItemTrackFollowsTheStartOnlyOnceLevel2IsOpen()
	{
		StartRun(level2Open: false);
		// Without level 2 open, the middle piece after the start is plain running (runA or runB);
		// with it open, the item track starts with itemMagnet.
		Assert.Contains(KTerrain.Instance.currPiece.nextPieces[(int)KPiece.Index.Middle].pieceName, new[] { "runA", "runB" });
		StartRun();
		Assert.Equal("itemMagnet", KTerrain.Instance.currPiece.nextPieces[(int)KPiece.Index.Middle].pieceName);
	}

	[Fact]
	public void TheMagnetPullsInTheCoinsOfTheOtherLanesUntilItRunsOut()
	{
		KPlayer player = StartRun();
		RunTo("itemMagnet");
		RunUntil(() => player.isMagnet, 3f);
		Assert.True(OnHud("magnet"));
		int coins = Coins;
		RunTo("itemSpeedUp");
		// The player stays in the middle lane (way 0), so at least 24 extra coins can only have
		// come from the side lanes.
		Assert.Equal(0, player.kPlayerController.way);
		Assert.True(Coins >= coins + 24, "the side lanes' coins come to the middle lane");
		RunUntil(() => !player.isMagnet, 10f);
		Assert.False(OnHud("magnet"));
		// the pull itself also ends (after the few seconds the start sprint's magnet left)
		RunUntil(() => KFuncMagnet.Instance.attractRadius == 0f, 4f);
	}

	[Fact]
	public void TheSpeedUpDoublesTheSpeedKnocksObstaclesAwayAndEndsInAFlash()
	{
		KPlayer player = StartRun();
		RunTo("itemSpeedUp");
		RunUntil(() => player.isSpeedUp, 3f);
		Assert.Equal(2 * BaseSpeed, Speed);
		Assert.True(OnHud("speedUp"));
		float hp = player.hpCur;
		int knocked = KnockedAway;
		RunTo("itemGiant");
		Assert.True(KnockedAway > knocked);
		// Obstacles are knocked away during the speed-up without any loss of HP.
		Assert.Equal(hp, player.hpCur);
		RunUntil(() => !player.isSpeedUp, 6f);
		// The speed-up hands over to the flash state as it ends, and the speed is back to base.
		Assert.True(player.isFlash);
		Assert.Equal(BaseSpeed, Speed);
	}

	[Fact]
	public void TheGiantPotionGrowsThePlayerUntilItShrinksBack()
	{
		KPlayer player = StartRun();
		RunTo("itemGiant");
		RunUntil(() => player.isBigger, 3f);
		Assert.True(OnHud("giantPotion"));
		// The growth is animated, and the exact check of 6 holds because the tween sets the target
		// scale on its last frame.
		RunUntil(() => player.transform.localScale.y == 6f, 2f);
		Assert.Equal(6f, player.scale);
		RunUntil(() => !player.isBigger, 8f);
		Assert.Equal(1f, player.scale);
		// Shrinking back restores the unit scale exactly.
		Assert.Equal(Vector3.one, player.transform.localScale);
		Assert.False(OnHud("giantPotion"));
	}

	[Fact]
	public void TheSpringBoardThrowsThePlayerHighForFiftyPoints()
	{
		KPlayer player = StartRun();
		RunTo("itemSpring");
		int score = KGameManager.Instance.gameScore;
		RunUntil(() => player.transform.position.y > 10f, 3f);
		// The spring board adds a flat 5 to the speed, not a multiple of it.
		Assert.Equal(BaseSpeed + 5f, Speed);
		Assert.True(KGameManager.Instance.gameScore >= score + 50);
		// the extra speed goes at the next HP tick after landing (after the giant's flash)
		RunUntil(() => player.kPlayerController.isOnGround, 5f);
		RunUntil(() => Speed == BaseSpeed, 5f);
	}

	[Fact]
	public void TheHealthPotionGivesBackTheHpAHitTook()
	{
		KPlayer player = StartRun();
		RunTo("itemHealth");
		float lost = 0f;
		// Counts only drops: the changes -20 and +20 give a loss of 20, because the gain is
		// clamped to 0 by Min.
		System.Action<float> onHp = change => lost -= Mathf.Min(0f, change);
		KIGameMode.HPChangeEvent += onHp;
		RunTo("itemBlower");
		KIGameMode.HPChangeEvent -= onHp;
		// Between the potion and the blower exactly one hit's worth of HP is lost, and HP ends
		// back at the maximum when rounded to whole numbers.
		Assert.Equal(player.hpHitLossRatio, lost);
		Assert.Equal(player.hpMax, player.hpCur, 0);
		// The HUD label starts with the maximum HP followed by a slash, so the potion refilled it.
		Assert.StartsWith(player.hpMax + "/", Text("KGameTLWidget(Clone)/middle/hpLabel"));
	}

	[Fact]
	public void TheBonusStarMakesEachStarWorthTenTimesAsMuch()
	{
		StartRun();
		RunTo("itemBonusStar");
		RunUntil(() => KFuncBonusStar.Instance.isStarBonusOn, 3f);
		Assert.True(OnHud("bounsStar"));
		int stars = KGameManager.Instance.ReadOjbectNum(KGameManager.starKey);
		int score = KGameManager.Instance.gameScore;
		RunUntil(() => KGameManager.Instance.ReadOjbectNum(KGameManager.starKey) > stars, 3f);
		// A single star worth ten times its value adds at least 100 to the score.
		Assert.True(KGameManager.Instance.gameScore >= score + 100);
		RunUntil(() => !KFuncBonusStar.Instance.isStarBonusOn, 9f);
		Assert.False(OnHud("bounsStar"));
	}

	[Fact]
	public void TheBlowerBlowsTheObstaclesAheadAway()
	{
		KPlayer player = StartRun();
		RunTo("itemBlower");
		RunUntil(() => player.isBlower, 3f);
		Assert.True(OnHud("PurchasingBlower"));
		int knocked = KnockedAway;
		float lost = 0f;
		System.Action<float> onHp = change => lost -= Mathf.Min(0f, change);
		KIGameMode.HPChangeEvent += onHp;
		RunUntil(() => !player.isBlower, 6f);
		KIGameMode.HPChangeEvent -= onHp;
		// The blower knocks away exactly two obstacles, and none of them costs HP.
		Assert.Equal(knocked + 2, KnockedAway);
		Assert.Equal(0f, lost);
		Assert.False(OnHud("PurchasingBlower"));
	}

	[Fact]
	public void TheCarrotRidesThePigFasterUntilItsTimeIsUp()
	{
		KPlayer player = StartRun();
		RunTo("itemCarrot");
		RunUntil(() => player.isRidePig, 3f);
		Assert.Equal(KPlayerController.MoveType.Ride, player.kPlayerController.moveType);
		// Riding the pig is half as fast again as the base speed.
		Assert.Equal(1.5f * BaseSpeed, Speed);
		Assert.True(OnHud("carrot"));
		RunUntil(() => !player.isRidePig, 7f);
		Assert.Equal(KPlayerController.MoveType.Run, player.kPlayerController.moveType);
		Assert.False(OnHud("carrot"));
		// The extra speed fades within 1.5 s of dismounting.
		RunUntil(() => Speed == BaseSpeed, 1.5f);
	}

	[Fact]
	public void AnObstacleThrowsThePlayerOffThePigInsteadOfCostingHp()
	{
		KPlayer player = StartRun();
		RunTo("itemCarrot");
		RunUntil(() => player.isRidePig, 3f);
		float lost = 0f;
		System.Action<float> onHp = change => lost -= Mathf.Min(0f, change);
		KIGameMode.HPChangeEvent += onHp;
		// A roadblock 15 units ahead in the rider's lane.
		Place("roadblock");
		RunUntil(() => !player.isRidePig, 2f);
		KIGameMode.HPChangeEvent -= onHp;
		Assert.Equal(KPlayerController.MoveType.Run, player.kPlayerController.moveType);
		// The hit ends the ride and the move type returns to running, but no HP is lost.
		Assert.Equal(0f, lost);
	}

	[Fact]
	public void TheSpeedRoadRollsThePlayerAtItsOwnSpeedForAWhile()
	{
		KPlayer player = StartRun();
		RunTo("itemSpeedUpRoad");
		// The speed road sets its own speed of exactly 40 while rolling; the speed returns to base
		// within 4 s.
		RunUntil(() => Speed == 40f, 3f);
		Assert.True(player.isRooling);
		RunUntil(() => Speed == BaseSpeed, 4f);
	}

	[Fact]
	public void PiecesSwitchToRopeWaveAndSliderAndBackToRunning()
	{
		KPlayer player = StartRun();
		RunTo("itemRope");
		RunUntil(() => player.kPlayerController.moveType == KPlayerController.MoveType.Rope, 1f);
		Assert.True(player.isOnRope);
		RunTo("itemWave");
		RunUntil(() => player.isOnWave, 1f);
		Assert.False(player.isOnRope);
		RunTo("itemWaveEnd");
		RunUntil(() => player.kPlayerController.moveType == KPlayerController.MoveType.Run, 2f);
		Assert.False(player.isOnWave);
		RunTo("itemSlider");
		RunUntil(() => player.kPlayerController.moveType == KPlayerController.MoveType.Slider, 1f);
		// Tilting the x axis to 0.5 moves the slider one lane to the right; putting the tilt back
		// to neutral stops further steering.
		Input.SetAcceleration(new Vector3(0.5f, 0f, -1f)); // the slider steers by the tilt
		RunUntil(() => player.kPlayerController.way == 1, 1f);
		Input.SetAcceleration(new Vector3(0f, 0f, -1f));
		RunTo("itemBonusTime1");
		RunUntil(() => player.kPlayerController.moveType == KPlayerController.MoveType.Run, 1f);
	}

	[Fact]
	public void ARopeBeatCaughtInTimeScoresAndAMissedOneMovesWithoutScore()
	{
		KPlayer player = StartRun();
		RunTo("itemRope");
		KTriggerChangeWay beat = null;
		// A fired trigger is recorded only while the static eventType is false; otherwise the
		// handler keeps the earlier value.
		System.Action<KTriggerChangeWay> onBeat = t => beat = KTriggerChangeWay.eventType ? beat : t;
		KTriggerChangeWay.ChangeWayEvent += onBeat;
		RunUntil(() => beat != null, 3f);
		int score = KGameManager.Instance.gameScore;
		Swipe(-200f, 0f);
		// A left swipe right after a beat moves the player to lane -1 and adds at least 500
		// points.
		Assert.Equal(-1, player.kPlayerController.way);
		Assert.True(KGameManager.Instance.gameScore >= score + 500);
		beat = null;
		RunUntil(() => beat != null, 3f);
		score = KGameManager.Instance.gameScore;
		// With no swipe the player still moves back to lane 0, but the score rises by less than
		// 500.
		RunUntil(() => player.kPlayerController.way == 0, 2f);
		KTriggerChangeWay.ChangeWayEvent -= onBeat;
		Assert.True(KGameManager.Instance.gameScore < score + 500);
	}

	[Fact]
	public void TheNineBonusLettersLightUpOnTheHudAndStartTheBonusTime()
	{
		KPlayer player = StartRun();
		RunTo("itemBonusTime1");
		// The label has one letter per bonus letter and shows the collected ones in capitals: here
		// the first three.
		RunUntil(() => Text("KGameTLWidget(Clone)/bonesTimeBg/bonusTimeLabel") == "BONustime", 5f);
		RunUntil(() => KMiniGameManager.Instance.isInMiniGame, 12f);
		// Once the mini game starts, the label is back to all lower case.
		Assert.Equal("bonustime", Text("KGameTLWidget(Clone)/bonesTimeBg/bonusTimeLabel"));
	}

	[Fact]
	public void TheSuperManMiniGameFliesUpCollectingCoinsThenReturnsToTheTrack()
	{
		KPlayer player = StartRun();
		// The mini-game item is placed ahead directly, so no track piece is awaited.
		Place("miniGame1");
		RunUntil(() => player.kPlayerController.moveType == KPlayerController.MoveType.SuperMan, 3f);
		Assert.True(KMiniGameManager.Instance.isInMiniGame);
		float hp = player.hpCur, y = player.transform.position.y;
		int coins = Coins;
		Run(3f);
		Swipe(-200f, 0f);
		Run(0.5f);
		// After a left swipe the player is to the left of the camera target and over 10 units
		// above the starting height.
		Assert.True(player.transform.position.x < KMoveSuperMan.cameraTarget.position.x);
		Assert.True(player.transform.position.y > y + 10f);
		RunUntil(() => !KMiniGameManager.Instance.isInMiniGame, 25f);
		Assert.True(Coins > coins);
		Assert.Equal(hp, player.hpCur);
		Assert.Equal(KPlayerController.MoveType.Run, player.kPlayerController.moveType);
		// After the mini game the mode is back in state 1, and the player must land within 10 s.
		Assert.Equal(1, KIGameMode.Instance.state);
		RunUntil(() => player.kPlayerController.isOnGround, 10f);
	}

	[Fact]
	public void TheFlightMiniGameFliesItsOwnTrackThenTheRunGoesOn()
	{
		KPlayer player = StartRun();
		RunTo("itemMagnetCoins");
		Place("miniGame3");
		RunUntil(() => player.kPlayerController.moveType == KPlayerController.MoveType.Flight2, 3f);
		Assert.True(KTerrain.Instance.miniGame);
		// The flight mini game swaps in its own terrain piece, "flight", while the terrain's
		// miniGame flag is set.
		Assert.Equal("flight", KTerrain.Instance.currPiece.pieceName);
		Assert.True(OnHud("PlaneIcon"));
		int coins = Coins;
		Run(2f);
		Assert.Equal(player.kPlayerController.flySpeed, Speed);
		Assert.True(Coins > coins);
		RunUntil(() => !KMiniGameManager.Instance.isInMiniGame, 25f);
		Assert.False(KTerrain.Instance.miniGame);
		Assert.Equal(KPlayerController.MoveType.Run, player.kPlayerController.moveType);
		RunUntil(() => player.kPlayerController.isOnGround, 20f);
		// After landing the run goes on on the item track, whose piece names start with "item".
		Assert.StartsWith("item", KTerrain.Instance.currPiece.pieceName);
	}

	[Fact]
	public void ThePlaneFollowsTheTiltOfThePhone()
	{
		KPlayer player = StartRun();
		RunTo("itemMagnetCoins");
		Place("miniGame3");
		RunUntil(() => player.kPlayerController.moveType == KPlayerController.MoveType.Flight2, 3f);
		int score = KGameManager.Instance.gameScore;
		Run(1f);
		// Flying straight for a second adds no score.
		Assert.Equal(score, KGameManager.Instance.gameScore);
		// Tilting left for 1.2 s, then a neutral x with the same y tilt, leaves the plane on the
		// left line.
		Input.SetAcceleration(new Vector3(-0.5f, -0.3f, -1f));
		Run(1.2f);
		Input.SetAcceleration(new Vector3(0f, -0.3f, -1f));
		Run(2f);
		// More than 4 units left of the lane's helper transform.
		Assert.True(player.transform.position.x < player.kPlayerController.transformHelper.position.x - 4f);
		Assert.True(KGameManager.Instance.gameScore > score); // the stars of the flight track's left line
	}

	[Fact]
	public void TheCoinSkillShowsItsCooldownThenGivesCoinsWhileItLasts()
	{
		// Player_07 with no pet and the item track closed, so only its own skill is tested.
		KPlayer player = StartRun("Player_07", "", false);
		Swipe(-200f, 0f);
		// The character skill's bar on the right-hand widget shows the coin icon, and its cooldown
		// runs from the start.
		Assert.Contains("KGameRWidget(Clone)/itemDurationBar/Background [sprite addCoin]", UICamera.Show());
		RunUntil(() => KIGameMode.Instance.isPlayerSkillReady, 40f);
		Run(0.5f);
		int coins = Coins;
		// The skill is used by clicking its duration bar once it is ready.
		GameHost.Click("KGameRWidget(Clone)/itemDurationBar", 1f);
		Assert.True(player.isGym);
		Assert.True(Coins > coins + 10, "a coin every other step");
		// The skill lasts skillValue2 seconds; afterwards it is not ready again, and its cooldown
		// restarts at skillValue1 when rounded to whole numbers.
		RunUntil(() => !player.isGym, player.skillValue2 + 1f);
		Assert.False(KIGameMode.Instance.isPlayerSkillReady);
		Assert.Equal(player.skillValue1, KIGameMode.Instance.playerSkillCoolingTime, 0);
	}

	[Fact]
	public void ThePetFollowsAndItsMagnetSkillFiresOnItsCooldown()
	{
		KPlayer player = StartRun("Player_01", "Pet_11", false);
		KPet pet = KPet.Instance;
		Assert.NotNull(pet);
		// The pet runs level with the player in z and to the right of it in x.
		Assert.Equal(player.transform.position.z, pet.transform.position.z, 0);
		Assert.True(pet.transform.position.x > player.transform.position.x);
		Swipe(-200f, 0f);
		// The pet's magnet must fire within its cooldown (the first skill value) plus 2 s, and
		// must end within its duration (the second value) plus 1 s.
		RunUntil(() => player.isMagnet, pet.petPro.AcquireSelfSkillValue() + 2f);
		Assert.True(OnHud("magnet"));
		RunUntil(() => !player.isMagnet, pet.petPro.AcquireSelfSkillValue2() + 1f);
		// The cooldown has restarted on firing, so after the magnet's run only its duration and a
		// little slack have gone off it.
		Assert.True(KIGameMode.Instance.petSkillCoolingTime > pet.petPro.AcquireSelfSkillValue() - pet.petPro.AcquireSelfSkillValue2() - 2f);
	}
}
