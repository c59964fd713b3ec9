/*
 * Plays runs on "level 1" in simulated time: movement and pickups, swipes, hits and the HP drain,
 * near misses, the skill, pause, and the revive and end screens. StartRun boots, chooses the level
 * and the character, starts it and lets 9 seconds pass. Run advances time in half-second steps and
 * taps any guide trigger, because a guide otherwise holds the run. HP changes are counted through
 * the static HPChangeEvent, and each handler is removed again so it does not stay on the event
 * into later tests.
 */
using UnityEngine;
using Xunit;
using static GameHost;

public class RunTests
{
	// Starts "level 1" with Player_01 and no pet chosen (as on the main screen) and lets the intro
	// camera and the start sprint pass.
	// A guided player has finished the first (guided) run, which brings the pause screen's exit
	// button and no revive guide.
	KPlayer StartRun(bool guided = false)
	{
		GameHost.Boot();
		if (guided)
			KUser.gameGuided = true;
		KPurchasingItemManager.Instance.currentSelectedPlayer = "Player_01";
		KUser.selectPet = string.Empty;
		KLevelManager.Instance.loadLevelName = "level 1";
		KLevelManager.Instance.StartLevel();
		// Nine seconds is enough for the intro and the start sprint, which the Playing state check
		// that follows confirms.
		Run(9f);
		Assert.Equal(KGameManager.State.Playing, KGameManager.Instance.gameState);
		return KPlayer.Instance;
	}

	// Lets game time pass; an in-run guide pauses the run until its trigger is tapped, so tap it.
	static void Run(float seconds)
	{
		// Time moves in steps of 0.5 while any remains, so 0.3 runs one step and 1.2 runs three.
		for (; seconds > 0f; seconds -= 0.5f)
		{
			Engine.Run(0.5f);
			GameObject trigger = UICamera.Find("trigger");
			if (trigger != null)
				UICamera.Click(trigger);
		}
	}

	// A finger's stroke across the screen from its centre.
	static void Swipe(float x, float y)
	{
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Engine.Drag(centre, centre + new Vector2(x, y));
	}

	// Runs until HP is gone and the revive screen has opened.
	static void RunToGameOver()
	{
		// At most 300 steps of half a second, 150 seconds, pass before the check; the failure
		// message adds the text UICamera.Show returns.
		for (int i = 0; i < 300 && UICamera.Find("KReviveAndroidWidget(Clone)") == null; i++)
			Run(0.5f);
		Assert.True(UICamera.Find("KReviveAndroidWidget(Clone)") != null, "no revive screen:\n" + UICamera.Show());
		Run(1f);
	}

	[Fact]
	public void ARunMovesAlongTheTrackCollectsAndShowsOnTheHud()
	{
		KPlayer player = StartRun();
		float z = player.transform.position.z;
		int dist = KGameManager.Instance.gameDist;
		Run(3f);
		Assert.True(player.transform.position.z > z + 50f);
		Assert.True(KGameManager.Instance.gameDist > dist);
		Assert.True(KGameManager.Instance.gameCoin > 0);
		Assert.True(KGameManager.Instance.ReadOjbectNum(KGameManager.starKey) > 0);
		Assert.True(KGameManager.Instance.gameScore > 0);
		Assert.Equal(KGameManager.Instance.gameDist.ToString(), Text("KGameTRWidget(Clone)/middle/distanceLabel"));
		Assert.Equal(KGameManager.Instance.gameScore.ToString(), Text("KGameTRWidget(Clone)/middle/scoreLabel"));
	}

	[Fact]
	public void SwipesChangeLaneJumpAndRoll()
	{
		KPlayer player = StartRun();
		Swipe(-200f, 0f);
		Run(0.5f);
		Assert.Equal(-1, player.kPlayerController.way);
		// A left swipe moves to lane -1, whose x is -KIMove.offset compared to one decimal place;
		// a second left swipe stays at -1, the outer edge.
		Assert.Equal(-KIMove.offset, player.transform.position.x, 1);
		Swipe(-200f, 0f);
		Assert.Equal(-1, player.kPlayerController.way);
		Swipe(200f, 0f);
		Swipe(200f, 0f);
		Assert.Equal(1, player.kPlayerController.way);

		// The up stroke has a little x so it tests a stroke that is not straight; a height above 3
		// shows the jump started.
		Swipe(10f, 200f);
		Assert.True(player.kPlayerController.movePosition.y > 3f);
		Run(1.5f);
		Assert.True(player.kPlayerController.isOnGround);

		float height = player.boxCollider.size.y;
		Swipe(10f, -200f);
		Assert.True(player.isRooling);
		// Rolling halves the collider's height for rollTime, after which it returns to full.
		Assert.Equal(height / 2f, player.boxCollider.size.y);
		Run(player.kPlayerController.rollTime + 0.5f);
		Assert.Equal(height, player.boxCollider.size.y);

		// a stroke straight up jumps too
		Swipe(0f, 200f);
		Assert.True(player.kPlayerController.movePosition.y > 3f);
	}

	[Fact]
	public void AnObstacleHitCostsHpAndHpDrainsWithTime()
	{
		KPlayer player = StartRun();
		float hits = 0f;
		// The event passes the change, negative for a loss, so subtracting sums the losses as a
		// positive total.
		System.Action<float> onHp = change => hits -= change;
		KIGameMode.HPChangeEvent += onHp;
		float hp = player.hpCur;
		// The loop runs up to 40 half-second steps, 20 seconds, until the first hit, and the
		// minus-life mark must then show.
		for (int i = 0; i < 40 && hits == 0f; i++)
			Run(0.5f);
		Assert.NotNull(UICamera.Find("KGameTLWidget(Clone)/minusLife"));
		Run(6f);
		KIGameMode.HPChangeEvent -= onHp;
		Assert.True(hits >= player.hpHitLossRatio);
		// The total HP lost exceeds the hits the event reported, and the rest is the time drain.
		Assert.True(hp - player.hpCur > hits, "HP drains besides the hits");
	}

	[Fact]
	public void PassingAnObstacleInTheNextLaneScoresANearMissAndCostsNoHp()
	{
		KPlayer player = StartRun();
		// Running in the left lane for 12 seconds must bring near misses and no HP change reported
		// by the event.
		Swipe(-200f, 0f);
		int nearMisses = KGameManager.Instance.ReadOjbectNum(KGameManager.nearMissKey);
		float hits = 0f;
		System.Action<float> onHp = change => hits -= change;
		KIGameMode.HPChangeEvent += onHp;
		Run(12f);
		KIGameMode.HPChangeEvent -= onHp;
		Assert.Equal(0f, hits);
		Assert.True(KGameManager.Instance.ReadOjbectNum(KGameManager.nearMissKey) > nearMisses);
	}

	[Fact]
	public void TheSkillButtonReleasesTheCharacterSkillOnceItHasCooledDown()
	{
		KPlayer player = StartRun(true);
		Swipe(-200f, 0f);
		GameHost.Click("KGameRWidget(Clone)/itemDurationBar", 0.5f);
		Assert.False(player.isOnSkid);
		// Waits up to 80 steps, 40 seconds, for the skill to be ready, then one more second before
		// pressing.
		for (int i = 0; i < 80 && !KIGameMode.Instance.isPlayerSkillReady; i++)
			Run(0.5f);
		Run(1f);
		GameHost.Click("KGameRWidget(Clone)/itemDurationBar", 0.5f);
		Assert.True(player.isOnSkid);
		Assert.Equal(KPlayerController.MoveType.Skid, player.kPlayerController.moveType);
		// The skid lasts skillValue2 seconds, and one second more lets it end and return to
		// running.
		Run(player.skillValue2 + 1f);
		Assert.False(player.isOnSkid);
		Assert.Equal(KPlayerController.MoveType.Run, player.kPlayerController.moveType);
	}

	[Fact]
	public void PauseStopsTheRunAndContinueCountsDownBackIntoIt()
	{
		KPlayer player = StartRun();
		GameHost.Click("pauseButton", 0.5f);
		Assert.Equal(KGameManager.State.Paused, KGameManager.Instance.gameState);
		Assert.NotNull(UICamera.Find("KPauseWidget(Clone)"));
		float z = player.transform.position.z;
		float hp = player.hpCur;
		// Engine.Run is used here instead of Run, so no guide trigger is tapped while paused;
		// position and HP must not move.
		Engine.Run(2f);
		Assert.Equal(z, player.transform.position.z);
		Assert.Equal(hp, player.hpCur);

		GameHost.Click("continueButton", 0.5f);
		Assert.NotNull(UICamera.Find("KContinueWidget(Clone)"));
		Assert.Equal(KGameManager.State.Paused, KGameManager.Instance.gameState);
		// The countdown ends within 2.5 seconds, and the state stays Paused until then.
		Engine.Run(2.5f);
		Assert.Null(UICamera.Find("KContinueWidget(Clone)"));
		Assert.Equal(KGameManager.State.Playing, KGameManager.Instance.gameState);
		Run(1f);
		Assert.True(player.transform.position.z > z);
	}

	[Fact]
	public void QuittingFromThePauseScreenGoesBackToTheMainScreen()
	{
		StartRun(true);
		GameHost.Click("pauseButton", 0.5f);
		GameHost.Click("exitButton", 2f);
		Assert.NotNull(UICamera.Find("KMainWidget(Clone)"));
		Assert.True(KGameManager.Instance == null);
		Assert.False(KIGameMode.Instance.isInGame);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ReviveWithCoinsContinuesTheRun()
	{
		KPlayer player = StartRun(true);
		RunToGameOver();
		int price = (int)KShop.Instance.GetProduct("revive").currentPrice;
		if (KGameState.Coin < price)
			KGameState.Coin += price;
		int coins = KGameState.Coin;
		int gameCoin = KGameManager.Instance.gameCoin;
		GameHost.Click("goonButton", 1f);
		Assert.Equal(coins - price, KGameState.Coin);
		Assert.Null(UICamera.Find("KReviveAndroidWidget(Clone)"));
		// A paid revive adds 3000 to the run's coins, takes the revive price from the saved coins
		// and leaves HP above zero.
		Assert.Equal(gameCoin + 3000, KGameManager.Instance.gameCoin);
		Assert.True(player.hpCur > 0f);
		float z = player.transform.position.z;
		Run(2f);
		Assert.Equal(1, KIGameMode.Instance.state);
		Assert.True(player.transform.position.z > z);
	}

	[Fact]
	public void ReviveWithTooFewCoinsOrUnpaidSuperReviveKeepsTheRunOver()
	{
		KPlayer player = StartRun(true);
		RunToGameOver();
		int price = (int)KShop.Instance.GetProduct("revive").currentPrice;
		int coins = KGameState.Coin;
		// One coin below the price, so the paid revive must fail; the super revive only opens a
		// dialog that is dismissed.
		KGameState.Coin = price - 1;
		GameHost.Click("superRevive", 1f);
		Assert.NotNull(UICamera.Find("KDialogWidget(Clone)"));
		GameHost.Click("okButton", 1f);
		GameHost.Click("goonButton", 1f);
		Assert.Equal(price - 1, KGameState.Coin);
		KGameState.Coin = coins;
		Assert.NotNull(UICamera.Find("KReviveAndroidWidget(Clone)"));
		Assert.Equal(0f, player.hpCur);
		Assert.NotEqual(1, KIGameMode.Instance.state);
	}

	[Fact]
	public void DecliningTheReviveEndsWithScoreCoinsAndTheHighScoreSavedThenReturnsViaTheRoute()
	{
		StartRun(true);
		RunToGameOver();
		int coins = KGameState.Coin;
		int highScore = KUser.highScore;
		float level = KUser.userLevel;
		GameHost.Click("KReviveAndroidWidget(Clone)/returnButton", 6f);
		Assert.Null(UICamera.Find("KReviveAndroidWidget(Clone)"));
		Assert.NotNull(UICamera.Find("KGameEndWidget(Clone)"));
		int score = KGameManager.Instance.gameScore;
		Assert.True(score > 0);
		Assert.Equal(score.ToString(), Text("KGameEndWidget(Clone)/middle/scoreLabel"));
		Assert.Equal(KGameManager.Instance.gameCoin.ToString(), Text("KGameEndWidget(Clone)/middle/coinLabel"));
		// The run's coins are added to the saved total when the run ends.
		Assert.Equal(coins + KGameManager.Instance.gameCoin, KGameState.Coin);
		Assert.Equal(Mathf.Max(highScore, score), KUser.highScore);
		Assert.True(KUser.userLevel > level, "the score's experience is added");
		Assert.False(KIGameMode.Instance.isInGame);
		GameHost.Click("KBottomWidget(Clone)/middle/returnButton", 2f);
		Assert.Equal(KGameTempData.Instance.totalDistance + "米", Text("KRouteWidget(Clone)/middle/distanceLabel"));
		GameHost.Click("KRouteWidget(Clone)/middle/returnButton", 2f);
		Assert.NotNull(UICamera.Find("KMainWidget(Clone)"));
		// quitting the game writes the save
		Engine.Reset();
		Assert.Equal(KGameState.Coin, KProfiles.Load().coin);
	}
}
