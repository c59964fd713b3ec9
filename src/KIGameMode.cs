/*
 * Runs the shared logic of a running-game mode: player HP and the run speed derived from it, timed
 * skill effects and particles, pet and player skills, mini-game entry and exit, and taps on the
 * screen. All timed work sits in one list of TimerItem entries. AddSkillEffect and playParticle
 * add entries, and two dictionaries keyed by effect name or particle prefab mean a repeat call
 * only resets the remaining time. UpdateTimers counts the entries down and OnTimerItemComplete
 * undoes what the start case did; many completions chain into further effects. In this file the
 * controller speed is written only by HpToSpeed, from speedDouble, jumpSpeedAddOnce and the
 * targetSpeed override, so code that changes those must call it afterwards.
 */
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base class for game modes. The static Instance field and the static events give other code one
/// place to reach the active mode. Most members are virtual, so a subclass can replace one step,
/// such as AddSkillEffect or OnTimerItemComplete, and keep the rest.
/// </summary>
public class KIGameMode {
	public enum GameModeType
	{
		Relay
	}

	/// <summary>
	/// Reason handed to the StartGameOver and GameOver hooks; this class only passes it through and
	/// never branches on it.
	/// </summary>
	public enum GameOverType
	{
		Delay,
		Time,
		Wall,
		Car,
		Hole,
		HP,
		Must,
		Hit,
        Win
	}

	/// <summary>
	/// Reason passed to CheckPlayerSkill. In this file Time drives cooldown ticking for the button
	/// skills, and Dead_Car, Dead_Wall and Dead_HP are the only values that let SecondLife fire.
	/// CheckSkillLose passes None together with force.
	/// </summary>
	public enum SkillCondition
	{
		Dead_HP,
		Dead_Wall,
		Dead_Car,
		Dead_Hole,
		Collect,
		ExitMiniGame,
		Recover,
		Time,
		None,
	}

	/// <summary>
	/// Keys for timed effects in skillEffects; at most one timer per name runs at a time. Each
	/// PetSkill_*_1 name is a short intro stage whose completion starts the matching _2 stage. The
	/// BonusTimeFont pairs go on to a _3 stage that clears the chosen font effect.
	/// </summary>
	public enum SkillEffectName
	{
		Magnet,
		BigJump,
		Bigger,
		SpeedUp,
		SpeedUpOnly,
		SpeedTo,
		Flash,
		IgnoreHole,
		SpringJump,

		PetSkill_Bigger_1,
		PetSkill_Bigger_2,
		PetSkill_SpeedUp_1,
		PetSkill_SpeedUp_2,
		PetSkill_Magnet_1,
		PetSkill_Magnet_2,
		PetSkill_BonusStar_1,
		PetSkill_BonusStar_2,
		PetSkill_BonusStarToCoin_1,
		PetSkill_BonusStarToCoin_2,
		PetSkill_BonusTimeFontRandom_1,
		PetSkill_BonusTimeFontRandom_2,
		PetSkill_BonusTimeFontRandom_3,
		PetSkill_BonusTimeFontAbs_1,
		PetSkill_BonusTimeFontAbs_2,
		PetSkill_BonusTimeFontAbs_3,
		PetSkill_Football_1,
		PetSkill_Football_2,
		PetSkill_BonusCoinBigger_1,
		PetSkill_BonusCoinBigger_2,
		PetSkill_Random_1,
		PetSkill_Random_2,
		PetSkill_CoinRain_1,
		PetSkill_CoinRain_2,
		PetSkill_IceBall_1,
		PetSkill_IceBall_2,
		PetSkill_AddHp_1,
		PetSkill_AddHp_2,
		PetSkill_Obs2Coin_1,
		PetSkill_Obs2Coin_2,

		ChangePlayer,
		PlayerSkill_Skid,
		PlayerSkill_BlackDog,
		PlayerSkill_Magnet,
		PlayerSkill_Revive,
		PlayerSkill_Gym,
		PlayerSkill_Car,
		PlayerSkill_Basketball,
		PlayerSkill_SpringShooe,
		PlayerSkill_Rpg,
		PlayerSkill_RunBag,
		PlayerSkill_Guitar,
		PlayerSkill_Wing,
		PlayerSkill_Gun,
		Player_LowSpeed,

		MiniGame_BonusTime,
		MiniGame_Flight,
		MiniGame_Flight2,
		MiniGame_Gold,

		Blower,
		RidePig,
	}
	/// <summary>
	/// Raised from HpToSpeed when the low-HP slow state is cleared, always with false because
	/// isHpSlow is reset just before. The loop sound is stopped only when this event has a
	/// listener.
	/// </summary>
	public static event System.Action<bool> HPSlowEvent;

	/// <summary>
	/// Raised at the end of AddLife with this mode, but only while neither isGameOver nor
	/// isGameOverStart is set, so listeners hear of no healing during a game over.
	/// </summary>
	public static event System.Action<KIGameMode> AddLifeEvent;

	public static event System.Action<KIGameMode> CheckPointEvent;

	/// <summary>
	/// Receives the signed HP change before clamping. DamageHP passes -hpHitLossRatio, and AddLife
	/// passes the full amount added, even when the hpMax clamp cuts part of it off.
	/// </summary>
	public static event System.Action<float> HPChangeEvent;

	/// <summary>
	/// Raised by OnHitChicken with the counter key, the running total under that key and the world
	/// position of the hit.
	/// </summary>
	public static event System.Action<System.String, int, Vector3> HitChickenEvent;

	/// <summary>
	/// Raised by OnGetABox with a count of 1.
	/// </summary>
	public static event System.Action<int> GetABoxEvent;

    /// <summary>
    /// Ratio of current to maximum HP, recomputed after every HP change in this class. For example,
    /// hpCur 30 with hpMax 120 gives 0.25.
    /// </summary>
    public float hpPlayer = 1.0f;

	/// <summary>
	/// Maps a particle prefab to its one live instance and timer. Entries are never removed here,
	/// so playing the same prefab again reuses the instance instead of creating another.
	/// </summary>
	private Dictionary<KFx, TimerItemParticle> particleSystems = new Dictionary<KFx, TimerItemParticle>();

	/// <summary>
	/// Holds the single running timer for each effect name. AddSkillEffect adds to this dictionary
	/// and to timerItems together. Every removal path takes the item out of timerItems and then
	/// calls OnTimerItemComplete, which drops the key first.
	/// </summary>
	private Dictionary<SkillEffectName, TimerItemSkillEffect> skillEffects = new Dictionary<SkillEffectName, TimerItemSkillEffect>();
	public float checkPoint;

    public float moveDistence;

	public bool isInGame;

	/// <summary>
	/// partileSystem, timerItem, timerItemI, timerItemParticle and timerItemSkillEffect are working
	/// fields shared by the timer, particle and removal methods in place of locals. After any of
	/// those calls they hold whatever the last loop step left in them.
	/// </summary>
	private KFx partileSystem;

	private TimerItem timerItem;

	private int timerItemI;

	private TimerItemParticle timerItemParticle;

	private TimerItemSkillEffect timerItemSkillEffect;

	/// <summary>
	/// One list for both particle and skill-effect timers. Every pass over it runs from the last
	/// index down, so RemoveAt on the current index never shifts an entry that has not been visited
	/// yet.
	/// </summary>
	private List<TimerItem> timerItems = new List<TimerItem>();

	/// <summary>
	/// Static handle to the active mode; nothing in this class assigns it.
	/// </summary>
	public static KIGameMode Instance;

	public static bool skipFeature;

	/// <summary>
	/// Checked by BonusTime, Flight, Flight2, Gold, AddLife and ReleasePlayerSkill. While it is
	/// set, no mini-game starts, AddLifeEvent stays silent and player skill releases are refused.
	/// </summary>
	public bool isGameOverStart;

	/// <summary>
	/// Checked together with isGameOverStart by AddLife and ReleasePlayerSkill.
	/// </summary>
	public bool isGameOver;

	public bool isReviveStart;

	/// <summary>
	/// When set, the next end of SpeedUp outside a mini-game takes 20 HP from the player and clears
	/// this flag.
	/// </summary>
	public bool isLastRun;

	/// <summary>
	/// Blocks Bigger and the BiggerAndSpeedUp pet skill.
	/// </summary>
	public bool biggerDisable;

	/// <summary>
	/// Blocks SpeedUp and the SpeedUp pet skill. CheckPlayerSkill also hides the icon of some ready
	/// player skills while it is set.
	/// </summary>
	public bool speedUpDisable;

	/// <summary>
	/// Stops ReduceHP and DamageHP; AddLife and ReviveHP still change HP while it is set.
	/// </summary>
	public bool pauseHP;

	protected float timeCheckPointTotal;

	protected float timeCheckPointCur;

	private string str;

	/// <summary>
	/// Frame counter for the Flash blink; updateFlash toggles visibility each time it runs out.
	/// </summary>
	private int countFrameToFlash;

	/// <summary>
	/// Current blink phase: true while the player is shrunk to scaleNone.
	/// </summary>
	private bool isFlashNone;

	protected string targetCameraState;

	protected string cameraState;

	/// <summary>
	/// Flat bonus added to the computed run speed in HpToSpeed. SpringJump and SuperJump set it,
	/// and PetSkillAngelComplete clears it through SpringJump(0.3f, 0).
	/// </summary>
	public float jumpSpeedAddOnce;

	/// <summary>
	/// Compared against None in CheckSkillLose; this class never assigns it.
	/// </summary>
	private KSkillItem.playerSkillType playerSkillLose;

	/// <summary>
	/// Duration of a mini-game asked for while the player is on a rope. CheckSkillLose replays it
	/// through BonusTime after SpeedUp or Bigger ends, whichever of the four entry methods stored
	/// it.
	/// </summary>
	private float bonusTimeLose;

	public bool isSuper;

	/// <summary>
	/// Set to 2 when RidePig starts and to 3 when a running RidePig is refreshed; this class only
	/// writes it.
	/// </summary>
	public int pigHitCount;

	public float tempFloat;

	public float hpUpper;

	private float slowPersent;

	public bool isShakeFoot;

	/// <summary>
	/// Zero scale used to hide the player during the Flash blink.
	/// </summary>
	private Vector3 scaleNone = Vector3.zero;

	/// <summary>
	/// Set when Magnet gets a duration of 9999 or more. While it is set, every later Magnet call is
	/// ignored until the Magnet effect completes and clears it.
	/// </summary>
	public bool superMagnet;

	/// <summary>
	/// Last HP delta applied by DamageHP or AddLife, kept so the same value feeds both hpCur and
	/// HPChangeEvent.
	/// </summary>
	private float lifeDiff;

	/// <summary>
	/// Scale tween for Bigger. It is completed and killed before a new one starts, so the player
	/// lands on the old end scale instead of two tweens fighting over localScale.
	/// </summary>
	private Tweener biggerTweener;

	/// <summary>
	/// Scale tween for the Wing dash squash and restore, handled the same way as biggerTweener.
	/// </summary>
	private Tweener scaleTweener;

	/// <summary>
	/// Speed multiplier read by HpToSpeed: 2 for SpeedUp and SpeedUpOnly, 1.5 for RidePig, 10
	/// during a Wing dash and 1 once those end.
	/// </summary>
	public float speedDouble = 1.0f;

	/// <summary>
	/// Fixed speed override; 99999 means none. SpeedTo and Player_LowSpeed set it, and their
	/// completions put 99999 back.
	/// </summary>
	private float targetSpeed = 99999.0f;

	/// <summary>
	/// Set to -1 when a mini-game effect starts and to 1 when it completes.
	/// </summary>
	public int state;

	private float lastSpeed;

	private List<TimerItem> lastList;

	private Sequence bigAnimation;

	/// <summary>
	/// Name of the font effect picked in a BonusTimeFont _2 stage, kept so the following _3 stage
	/// stops that same effect.
	/// </summary>
	private string bonustimeFontSelect;

	/// <summary>
	/// Pet skill cooldown in seconds. Starting at -100 lets the first UpdatePetSkill call fire at
	/// once, because -100 minus the frame time is already at or below zero.
	/// </summary>
	public float petSkillCoolingTime = -100;

	/****************Player技能********************/
	public float playerSkillCoolingTime = -100;
	/// <summary>
	/// Total cooldown passed to the skill widget next to the remaining time, for display.
	/// </summary>
	public float playerSkillCoolingTimeTotal = 100;
	/// <summary>
	/// Set by CheckPlayerSkill once playerSkillCoolingTime drops below zero; a player skill
	/// completion sets it back to false.
	/// </summary>
	public bool isPlayerSkillReady = false;
	KFx skillKFX;
	/// <summary>
	/// Result flag shared by CheckPlayerSkill and ReleasePlayerSkill; each method resets it on
	/// entry and returns it.
	/// </summary>
	private bool isActivePlayerSkill = false;
	/// <summary>
	/// Whether CheckPlayerSkill shows the skill icon this call; reset on entry, then set per skill
	/// type.
	/// </summary>
	bool isPlayerSkillIconShowAble = false;
	/// <summary>
	/// Limits the skill-button guide to one showing per mode instance, on top of the stored counter
	/// check.
	/// </summary>
	bool needGuidePlayerSkill = true;
	/****************Player技能结束********************/

	public bool unClickAble = true;
	/// <summary>
	/// Offset of the pet above the player while the angel revive tween runs.
	/// </summary>
	private static Vector3 petOverPlayerOffset = new Vector3(0, 3, 0);

	/// <summary>
	/// True while the PetSkill_CoinRain_2 stage runs; updateDelay drops coins only then.
	/// </summary>
	private bool petSkillCoinRain;

	/// <summary>
	/// Frame counters for updateDelay: the gun fires when shootDelay passes 16, and the Wing cycle
	/// keys off wingDelay reaching 50 and 60.
	/// </summary>
	private int shootDelay;
    private int wingDelay;
	/// <summary>
	/// Dashes left in the Wing skill: 3 plus wingCountAdd, which the AddMoveCount pet skill sets to
	/// 1.
	/// </summary>
	private int wingCount;
	public int wingCountAdd = 0;

	/// <summary>
	/// Frame counter for coin drops in the CoinRain pet stage.
	/// </summary>
	private int rainDelay;

	private GameObject coinRain;
	
	/// <summary>
	/// Empty virtual hooks; a subclass supplies the mode-specific flow for enabling, starting,
	/// switching player and returning from a mini-game.
	/// </summary>
	public virtual void setEnable(bool value)
	{
	}

	public virtual void ChangePlayer() { }

	public virtual void startMode() { }

	public virtual void BackFromMiniGame() { }

	/// <summary>
	/// Re-raises a chicken hit to HitChickenEvent listeners, if there are any.
	/// </summary>
	public virtual void OnHitChicken(string name, int count, Vector3 position)
	{
		if (KIGameMode.HitChickenEvent != null)
		{
			KIGameMode.HitChickenEvent(name, count, position);
		}
		
	}

	/// <summary>
	/// Game-over and pause flow is left to subclasses. CancelGameOver is called from
	/// PetSkillAngelComplete once the pet revive lands.
	/// </summary>
	public virtual void StartGameOver(GameOverType gameOverType) { }

	public virtual void OnPlayerAnimationComplete(string animName) { }

	public virtual void GameOver(GameOverType gameOverType) { }

	/// <summary>
	/// BonusTime, Flight, Flight2 and Gold call this with both arguments false before moving the
	/// player into a mini-game.
	/// </summary>
	public virtual void PauseGame(bool pausePlayer = true, bool pauseCamera = true) { }

	public virtual void PlayGame() { }

	public virtual void WinGame() { }

	public virtual void ExitGame() { }

	public virtual void BreakGame() { }

	public virtual void CancelGameOver() { }

	/// <summary>
	/// Refreshes the player properties first, then the pet's. UpdatePetPro multiplies hpMax and
	/// hpHitLossRatio in place, so calling it twice without a fresh player refresh stacks those
	/// factors.
	/// </summary>
	public void UpdatePros()
	{
		KPlayer.Instance.UpdatePlayerPro();
		UpdatePetPro();
	}

	/// <summary>
	/// Reloads the pet's property item by pet name and applies its relationship bonus to the game
	/// manager or the player. It then scales hpMax by the pet max-HP bonus, if that handler exists.
	/// Nothing happens without an active pet.
	/// </summary>
	public virtual void UpdatePetPro() {
		if (KPet.Instance != null)
		{
			KPet.Instance.petPro = KPurchasingItemManager.Instance.GetPurchasingItemByName(KPet.Instance.petName) as KPetPropertyItem;
			// The relationship skill applies only when its target is the current player or
			// "All_Player". For any matching skill type the hit loss is then scaled by 1 minus the
			// pet's increase, with a negative increase treated as 0. For example, an increase of
			// 0.2 turns a hit loss of 25 into 20.
			if (KPet.Instance.petPro.petRelationshipSkill.effectedPlayerName == KPlayer.Instance.playerName
				||	KPet.Instance.petPro.petRelationshipSkill.effectedPlayerName == "All_Player")
			{
				switch (KPet.Instance.petPro.petRelationshipSkill.skillType)
				{
					case KSkillItem.petSkillType.IncreaseCoinAcquire:
						// Flat coin and score bonuses are floored to whole numbers, so a skill
						// value of 2.7 gives 2. The percentage variants keep the float as it is.
						KGameManager.Instance.extraCoin = Mathf.FloorToInt(	KPet.Instance.petPro.AcquireRelationshipSkillValue());
						break;
					case KSkillItem.petSkillType.IncreaseScore:
						KGameManager.Instance.extraScore = Mathf.FloorToInt(KPet.Instance.petPro.AcquireRelationshipSkillValue());
						break;
					case KSkillItem.petSkillType.IncreaseCoinByPersent:
						KGameManager.Instance.coinByPersent = KPet.Instance.petPro.AcquireRelationshipSkillValue();
						break;
					case KSkillItem.petSkillType.IncreaseScoreByPersent:
						KGameManager.Instance.scoreByPersent = KPet.Instance.petPro.AcquireRelationshipSkillValue();
						break;
					case KSkillItem.petSkillType.IncreaseBonusTime:
						KPlayer.Instance.bounsTime = KPet.Instance.petPro.AcquireRelationshipSkillValue();
						break;

					case KSkillItem.petSkillType.IncreaseSpeedUpDuration:
						KPlayer.Instance.speedUpDuration = KPet.Instance.petPro.AcquireRelationshipSkillValue();
						break;
					case KSkillItem.petSkillType.IncreaseMagnetDuration:
						KPlayer.Instance.magnetTimeUp = KPet.Instance.petPro.AcquireRelationshipSkillValue();
						break;
					case KSkillItem.petSkillType.DecreaseHarmness:
						// No value is set for DecreaseHarmness in this switch; the hit-loss
						// scaling after the switch runs for it as for every other matching type.
						break;
					case KSkillItem.petSkillType.AddMoveCount:
						// Adds one extra Wing dash, through wingCount in AddSkillEffect.
						wingCountAdd = 1;
						break;
					default:
						break;
				}

				// 这个单独处理
				KPlayer.Instance.hpHitLossRatio *= 1 - Mathf.Max(0, KPlayer.Instance.kPet.petPro.hpHitLossRatioIncrease);
			}

			if (KFuncSkillDataHandler.Instance != null)
			{
				// Multiplies the current hpMax, so a bonus of 0.1 turns 100 into 110. Repeating
				// the call without resetting hpMax first compounds the bonus.
				KPlayer.Instance.hpMax *= 1 + KFuncSkillDataHandler.Instance.maxHpIncreaseWithPet;
			}
		}
	}

	/// <summary>
	/// Rebuilds the hit loss from the player's base value and then applies the pet factor once.
	/// Because it starts from the base, calling it again gives the same result, unlike the in-place
	/// scaling in UpdatePetPro.
	/// </summary>
	public void UpdatePlayerHitLossRatio()
	{
		KPlayer.Instance.hpHitLossRatio = KPlayer.Instance.playerPro.hpHitLossRatio;

		if (KPlayer.Instance.kPet != null)
		{
			// A pet increase of 0.3 leaves 70% of the base loss; negative increases are ignored by
			// the Max with 0.
			KPlayer.Instance.hpHitLossRatio *= 1 - Mathf.Max(0, KPlayer.Instance.kPet.petPro.hpHitLossRatioIncrease);
		}
	}

	/// <summary>
	/// Drains hpLossPerSecond once per call, with no Time.deltaTime scaling, so the caller sets the
	/// rate. No drain happens in a mini-game, while HP is paused, or while the player is big,
	/// blinking, sped up or on a rope.
	/// </summary>
	protected virtual void ReduceHP(KPlayer player)
	{
		if (KMiniGameManager.Instance.isInMiniGame) return;
		if (pauseHP) return;
		if (player.isBigger) return;
		if (player.isFlash) return;
		if (player.isSpeedUp) return;
		if (player.isOnRope) return;

		// HP is floored at 0: hpCur 5 with a loss of 8 ends at 0, not -3.
		player.hpCur -= player.hpLossPerSecond;
		if (player.hpCur <= 0)
		{
			player.hpCur = 0;
		}

		// The ratio and the speed are refreshed after every drain, even when it hits zero; this
		// method raises no event.
		hpPlayer = player.hpCur / player.hpMax;

		HpToSpeed(player);
	}

	/// <summary>
	/// Applies one hit. The amount is hpHitLossRatio used as an absolute HP value, not a fraction
	/// of hpMax. Only the mini-game and pauseHP guards apply here.
	/// </summary>
	public virtual void DamageHP(KPlayer player)
    {
		if (KMiniGameManager.Instance.isInMiniGame) return;
		if (pauseHP) return;

		lifeDiff = player.hpHitLossRatio;

		player.hpCur -= lifeDiff;
		// The event gets the unclamped delta: hpCur 10 hit for 25 reports -25 and then settles at
		// 0.
		if (KIGameMode.HPChangeEvent != null)
		{
			KIGameMode.HPChangeEvent(-lifeDiff);
		}
		if (player.hpCur <= 0)
		{
			player.hpCur = 0;
		}

		hpPlayer = player.hpCur / player.hpMax;

		HpToSpeed(player);
	}

	/// <summary>
	/// Sets the controller speed. HP itself plays no part: a set targetSpeed wins outright,
	/// otherwise the base speed is scaled by speedDouble and jumpSpeedAddOnce is added. The second
	/// half leaves the low-HP slow state whenever it is active or force is passed.
	/// </summary>
	public virtual void HpToSpeed(KPlayer player, bool force = false)
	{
		// 99999 marks no override; any other targetSpeed, such as the half speed from
		// Player_LowSpeed, is used directly.
		if (targetSpeed != 99999)
		{
			player.kPlayerController.speed = targetSpeed;
		}
		else
		{
			// Example: base speed 20 with speedDouble 2 and a jump bonus of 5 gives 45.
			player.kPlayerController.speed =
				player.playerPro.playerSpeed * speedDouble + jumpSpeedAddOnce;
		}
		// Clears the slow flag, resets the walk animation speed to 1 and stops the lowHp camera
		// effect before notifying listeners. That is why HPSlowEvent always receives false.
		if (player.isHpSlow || force)
		{
			player.isHpSlow = false;
			KPlayer.Instance.kPlayerModel.SetAnimatorStateSpeed(KPlayerModel.AnimatorState.Walk, 1, true);
			(KNGUIController.Instance as KTestLevelUIController).StopCameraFx("lowHp");
			if (KIGameMode.HPSlowEvent != null)
			{
				KGameSource.Instance.StopLoopSound();
				KIGameMode.HPSlowEvent(player.isHpSlow);
			}
		}
	}

	/// <summary>
	/// Empty hook for a revive started from the UI.
	/// </summary>
	public virtual void ReviveByUI(bool enterBonusTime = false, bool isSuper = false)
	{ }

	/// <summary>
	/// Recovers hpRecoverPerSecond once per call while HP is below hpMax; once HP is at or above
	/// hpMax it is set to hpMax.
	/// </summary>
	protected virtual void ReviveHP(KPlayer player)
	{
		if (player.hpCur < player.hpMax)
		{
			player.hpCur += player.playerPro.hpRecoverPerSecond;
		}
		else
		{
			player.hpCur = player.hpMax;
		}

		hpPlayer = player.hpCur / player.hpMax;

		HpToSpeed(player);
	}

	/// <summary>
	/// Plays a particle prefab for duration seconds, using one instance per prefab. A repeat call
	/// sets the remaining time to duration rather than adding to it, and reactivates the instance
	/// if a finished timer had turned it off.
	/// </summary>
	public virtual void playParticle(KFx particleSystem, float duration)
	{
		if (particleSystems.ContainsKey(particleSystem))
		{
			timerItemParticle = particleSystems[particleSystem];
			partileSystem = timerItemParticle.obj;
			timerItemParticle.time = duration;
			// Completion of a particle timer only deactivates the object, so it has to be switched
			// back on here.
			if (partileSystem.gameObject.activeSelf) { }
			else partileSystem.gameObject.SetActive(true);
		}
		else
		{
			// The first play of a prefab instantiates it under the player transform at the player
			// position and registers it with type 1, which OnTimerItemComplete treats as a
			// particle.
			timerItemParticle = new TimerItemParticle();
			timerItemParticle.type = 1;
			timerItemParticle.time = duration;
			timerItemParticle.prefab = particleSystem;
			timerItemParticle.obj = partileSystem = TransformUtils.Instantiate(particleSystem, KPlayer.Instance._transform) as KFx;
			partileSystem.transform.position = KPlayer.Instance.PlayerPosition;
			particleSystems.Add(particleSystem, timerItemParticle);
		}

		// Emits a third of maxParticles as an immediate burst; with a maximum of 90 that is 30
		// particles.
		if(partileSystem.particle)
			partileSystem.particle.Emit(partileSystem.particle.maxParticles / 3);

		// A finished timer leaves timerItems but stays in particleSystems, so the item is added
		// back to the list only when it is missing.
		if (!timerItems.Contains(timerItemParticle))
		{
			timerItems.Add(timerItemParticle);
		}
	}

	/// <summary>
	/// Ends every particle timer at once with fast set, deactivating each instance. Skill-effect
	/// timers in the same list are left running.
	/// </summary>
	public virtual void RemoveAllParticle()
	{
		timerItemI = timerItems.Count;

		while (timerItemI-- > 0)
		{
			timerItem = timerItems[timerItemI];
			if (timerItem is TimerItemParticle)
			{
				timerItems.RemoveAt(timerItemI);
				OnTimerItemComplete(timerItem, true);
			}
		}
	}

	/// <summary>
	/// Applies the pet's follow-up skill after SpeedUp, Bigger, Blower or Magnet. Only the
	/// addMagnet, addDouble and addLife types do anything and play the skill sound; any other type
	/// returns before the sound.
	/// </summary>
	private void CheckPetRSkill(string fromType)
	{
		// 宠物 跟随技能
		if (KPet.Instance != null)
		{
			switch (KPet.Instance.petPro.selfSkillType)
			{
				case KSkillItem.petSkillType.addMagnet:
            		// Magnet calls back in here with "Magnet". Returning skips a second Magnet
            		// call that would bring control straight back, so the two methods don't call
            		// each other forever.
            		if (fromType == "Magnet") return;
					Magnet(KPet.Instance.petPro.AcquireSelfSkillValue(), 30,true);
					break;
				case KSkillItem.petSkillType.addDouble:
					// The pet skill value serves as the star bonus duration and as the widget
					// value.
					KFuncBonusStar.Instance.bonusDuration_Star = KPet.Instance.petPro.AcquireSelfSkillValue();
					KFuncBonusStar.Instance.startStarBonus();
					KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.BonusStar, KPet.Instance.petPro.AcquireSelfSkillValue());
					break;
				case KSkillItem.petSkillType.addLife:
					// Heals by the skill value as an absolute HP amount, since byValue is true.
					AddLife(KPet.Instance.petPro.AcquireSelfSkillValue(), true);
					break;
				default:
					return;
			}

			KGameSource.Instance.PlaySound("skillYang");
		}
	}

	#region skill

	/// <summary>
	/// The speed has to be stored before AddSkillEffect, because the SpeedTo start case calls
	/// HpToSpeed, which reads targetSpeed. While SpeedTo is already running, a new call only
	/// updates the field and the timer.
	/// </summary>
	public virtual void SpeedTo(float duration, float speed)
	{
		targetSpeed = speed;
		AddSkillEffect(SkillEffectName.SpeedTo, duration);
	}

	public virtual void SpeedUpOnly(float duration)
	{
		AddSkillEffect(SkillEffectName.SpeedUpOnly, duration);
	}

	/// <summary>
	/// Flash makes the player blink through updateFlash and skips the HP drain in ReduceHP while it
	/// runs.
	/// </summary>
	public virtual void Flash(float duration)
	{
		AddSkillEffect(SkillEffectName.Flash, duration);
	}

	/// <summary>
	/// Sets isIgnoreHole for the given time; if the effect is already running, its remaining time
	/// is set to this duration, not extended.
	/// </summary>
	public virtual void IgnoreHole(float duration)
	{
		AddSkillEffect(SkillEffectName.IgnoreHole, duration);
	}

	/// <summary>
	/// Starts a speed boost of duration seconds with hole immunity of the same length. The camera
	/// switches only outside a mini-game, and the widget icon only when showIcon is set. The pet
	/// follow-up runs last.
	/// </summary>
	public virtual void SpeedUp(float duration, bool showIcon = true)
	{
		if (speedUpDisable)
			return;

		IgnoreHole(duration);
		AddSkillEffect(SkillEffectName.SpeedUp, duration);

		if (!KMiniGameManager.Instance.isInMiniGame)
		{
			KGameCamera.Instance.ChangeState("P_SpeedUp");
		}

		if (showIcon)
		{
			KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.SpeedUp, duration);
		}

		CheckPetRSkill("SpeedUp");
	}

	/// <summary>
	/// Starts giant mode for duration seconds with hole immunity of the same length and the widget
	/// icon. The camera state is picked at random outside mini-games, and the pet follow-up runs
	/// last.
	/// </summary>
	public virtual void Bigger(float duration, bool frontAble = false)
	{
		if (biggerDisable)
			return;

		KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.GiantLiquid, duration);
		IgnoreHole(duration);
		AddSkillEffect(SkillEffectName.Bigger, duration);
		if (!KMiniGameManager.Instance.isInMiniGame)
		{
			// Random.Range with ints excludes the upper bound: frontAble picks P_Bigger1 to
			// P_Bigger3, otherwise only P_Bigger1 or P_Bigger2.
			if (frontAble)
				KGameCamera.Instance.ChangeState("P_Bigger" + Random.Range(1, 4));
			else KGameCamera.Instance.ChangeState("P_Bigger" + Random.Range(1, 3));
		}

		CheckPetRSkill("Bigger");
	}

	/// <summary>
	/// Starts the blower effect and then the pet follow-up.
	/// </summary>
	public virtual void Blower(float duration)
	{
		AddSkillEffect(SkillEffectName.Blower, duration);

		CheckPetRSkill("Blower");
	}

	/// <summary>
	/// Counts one carrot, sets the 1.5 speed multiplier and starts RidePig with hole immunity of
	/// the same length. The start case in AddSkillEffect mounts the pig and clears conflicting
	/// skills.
	/// </summary>
	public virtual void RidePig(float duration)
	{
		KGameManager.Instance.AddObjectNum(KGameManager.carrotKey, 1);
		speedDouble = 1.5f;

		AddSkillEffect(SkillEffectName.RidePig, duration);
		IgnoreHole(duration);
	}

	/// <summary>
	/// Footstep animation callback. While Bigger has set isShakeFoot it shakes the camera with a
	/// heavy step sound. Otherwise it plays a random foot1 to foot4 step, but only when music is
	/// off and the device level is above 0.
	/// </summary>
	public void OnFootDown(KAnimationPoint kAnimationPoint)
	{
		if (isShakeFoot)
		{
			KGameCamera.Instance.PlayAnim("FootShakeScreen");
			KGameSource.Instance.PlaySound("footBig");
		}
		else
		{
			if (KSoundManager.Instance._musicEnable)
				return;
			if (KQuality.DeviceLevel > 0)
				KGameSource.Instance.PlaySound("foot" + Random.Range(1, 5));
		}
	}

	/// <summary>
	/// Animation event callback; "hideBun" hides the bun module that the PlayerSkill_Revive
	/// completion shows.
	/// </summary>
	public void OnAnimationPointType(string type)
	{
		switch (type)
		{
			case "hideBun":
				KPlayer.Instance.kPlayerModel.SetModule("bun", false);
				break;
		}
	}

	/// <summary>
	/// Starts Player_LowSpeed, whose start case fixes the speed at half the base speed until it
	/// completes.
	/// </summary>
	public virtual void LowSpeed(float duration)
	{
		AddSkillEffect(SkillEffectName.Player_LowSpeed, duration);
	}

	/// <summary>
	/// Grants the magnet for duration plus magnetTimeUp. With appendTime the time is added to what
	/// is left, otherwise it replaces it. Example: 3 seconds left, Magnet(5) and magnetTimeUp 2
	/// gives a duration of 7, 10 seconds of attraction and a widget showing 10. The Magnet effect
	/// timer itself runs for 7.
	/// </summary>
	public virtual void Magnet(float duration, float radius = 30,bool appendTime = true)
	{
		duration += KPlayer.Instance.magnetTimeUp;
		// An active super magnet swallows the call entirely, so the radius, duration and effect
		// timer all stay as they are.
		if (superMagnet)
			return;
		// A duration of 9999 or more, counted after the magnetTimeUp bonus, switches on super
		// magnet.
		superMagnet = (duration >= 9999) ? true : false;
		if (appendTime)
		{
			KFuncMagnet.Instance.attractDuration += duration;
		}
		else
		{
			KFuncMagnet.Instance.attractDuration = duration;
		}
		KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.Magnet, KFuncMagnet.Instance.attractDuration);
		KFuncMagnet.Instance.attractRadius = radius;
		AddSkillEffect(SkillEffectName.Magnet, duration);
		CheckPetRSkill("Magnet");
	}

	/// <summary>
	/// Launches a spring jump with startSpeed and keeps speedAdd as the flat speed bonus until the
	/// next jump sets it. If the magnet has run out, it grants 8 seconds of finite magnet at radius
	/// 30. A one-second SpringJump effect shows the speed-line camera effect.
	/// </summary>
	public virtual void SpringJump(float startSpeed, float speedAdd)
	{
		KGameSource.Instance.PlayVoice(KPlayer.Instance.playerName, "spring", true);
		jumpSpeedAddOnce = speedAdd;
		KPlayer.Instance.kPlayerController.SpringJump(startSpeed);
		HpToSpeed(KPlayer.Instance);

		// This only tops up an expired magnet; one that is still running keeps its own duration
		// and radius.
		if (KFuncMagnet.Instance.attractDuration <= 0)
		{
			KFuncMagnet.Instance.attractDuration += 8;
			KFuncMagnet.Instance.attractRadius = 30;
			KFuncMagnet.Instance.enableInfinityTime = false;
		}
		AddSkillEffect(SkillEffectName.SpringJump, 1);
	}

	/// <summary>
	/// Starts a big jump. BigJump lasts ctrlTime, and its completion sets bigJumpSpeed back to 0.
	/// </summary>
	public virtual void SuperJump(float ctrlTime, float startSpeed, float speedAdd = 0)
	{
		KGameSource.Instance.PlayVoice(KPlayer.Instance.playerName, "spring", true);
		AddSkillEffect(SkillEffectName.BigJump, ctrlTime);
		jumpSpeedAddOnce = speedAdd;
		KPlayer.Instance.kPlayerController.bigJumpSpeed = startSpeed;
		HpToSpeed(KPlayer.Instance);
	}


	/// <summary>
	/// Enters the BonusTime mini-game unless a game over is starting or a mini-game is already
	/// running. On a rope the request is stored in bonusTimeLose and replayed later by
	/// CheckSkillLose.
	/// </summary>
	public virtual void BonusTime(float duration)
	{
		if (isGameOverStart)
		{
			return;
		}

		if (KMiniGameManager.Instance.isInMiniGame)
		{
			return;
		}
		KGameSource.Instance.StopLoopSound();
		// The duration grows by the player's bonus time and the pet skill bonus: 10 + 2 + 1.5
		// gives 13.5 seconds.
		duration += KPlayer.Instance.bounsTime;
		if (KFuncSkillDataHandler.Instance != null)
		{
			duration += KFuncSkillDataHandler.Instance.bonusTimeIncreaseOfPet;
		}

		if (KPlayer.Instance.kPlayerController.moveType == KPlayerController.MoveType.Rope)
		{
			bonusTimeLose = duration;
			return;
		}

		// The chained assignment puts the player transform, the helper and movePosition all at the
		// helper position plus 100 units up, lifting the player out of the run before the camera
		// blink.
		PauseGame(false, false);

		Transform _t = KPlayer.Instance._transform;
		_t.position = KPlayer.Instance.kPlayerController.transformHelper.position =
			KPlayer.Instance.kPlayerController.movePosition = KPlayer.Instance.kPlayerController.transformHelper.position + Vector3.up * 100;
		KGameCamera.Instance.BlinkToBonusTime();
		// Particles and effects are cleared with fast completion before the mini-game timer is
		// added; in the other order RemoveAllSkillEffect would end the new timer as well.
		RemoveAllParticle();
		RemoveAllSkillEffect();
		AddSkillEffect(SkillEffectName.MiniGame_BonusTime, duration);
		KGameManager.Instance.AddObjectNum(KGameManager.bonusTimeKey, 1);
	}

	/// <summary>
	/// Same flow as BonusTime for the Flight mini-game, without the duration bonuses. It also shows
	/// the widget and saves the move state before the mini-game timer starts.
	/// </summary>
	public virtual void Flight(float duration)
	{
		if (isGameOverStart)
		{
			return;
		}

		if (KMiniGameManager.Instance.isInMiniGame)
		{
			return;
		}
		KGameSource.Instance.StopLoopSound();
		if (KPlayer.Instance.kPlayerController.moveType == KPlayerController.MoveType.Rope)
		{
			bonusTimeLose = duration;
			return;
		}
		KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.miniGame2, duration);
		PauseGame(false, false);
		Transform _t = KPlayer.Instance._transform;
		_t.position = KPlayer.Instance.kPlayerController.transformHelper.position =
			KPlayer.Instance.kPlayerController.movePosition = KPlayer.Instance.kPlayerController.transformHelper.position + Vector3.up * 100;
		KGameCamera.Instance.BlinkToBonusTime();
		RemoveAllParticle();
		RemoveAllSkillEffect();
		KPlayer.Instance.kPlayerController.saveMoveState();
		AddSkillEffect(SkillEffectName.MiniGame_Flight, duration);
	}

	/// <summary>
	/// Same flow as Flight for Flight2. The airplane counter goes up before the rope check, so it
	/// is counted even when the start is stored for later.
	/// </summary>
	public virtual void Flight2(float duration)
	{
		if (isGameOverStart)
		{
			return;
		}

		if (KMiniGameManager.Instance.isInMiniGame)
		{
			return;
		}
		KGameManager.Instance.AddObjectNum(KGameManager.airPlaneKey, 1);
		KGameSource.Instance.StopLoopSound();
		if (KPlayer.Instance.kPlayerController.moveType == KPlayerController.MoveType.Rope)
		{
			bonusTimeLose = duration;
			return;
		}
		KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.miniGame2, duration);
		PauseGame(false, false);
		Transform _t = KPlayer.Instance._transform;
		_t.position = KPlayer.Instance.kPlayerController.transformHelper.position =
			KPlayer.Instance.kPlayerController.movePosition = KPlayer.Instance.kPlayerController.transformHelper.position + Vector3.up * 100;
		KGameCamera.Instance.BlinkToBonusTime();
		RemoveAllParticle();
		RemoveAllSkillEffect();
		KPlayer.Instance.kPlayerController.saveMoveState();
		AddSkillEffect(SkillEffectName.MiniGame_Flight2, duration);
	}

	/// <summary>
	/// Same flow as Flight for the Gold mini-game, with the gold camera blink and no widget call at
	/// the start.
	/// </summary>
	public virtual void Gold(float duration)
	{
		if (isGameOverStart)
		{
			return;
		}

		if (KMiniGameManager.Instance.isInMiniGame)
		{
			return;
		}

		KGameSource.Instance.StopLoopSound();
		if (KPlayer.Instance.kPlayerController.moveType == KPlayerController.MoveType.Rope)
		{
			bonusTimeLose = duration;
			return;
		}
		PauseGame(false, false);
		Transform _t = KPlayer.Instance._transform;
		_t.position = KPlayer.Instance.kPlayerController.transformHelper.position =
			KPlayer.Instance.kPlayerController.movePosition = KPlayer.Instance.kPlayerController.transformHelper.position + Vector3.up * 100;
		KGameCamera.Instance.BlinkToGold();
		RemoveAllParticle();
		RemoveAllSkillEffect();
		KPlayer.Instance.kPlayerController.saveMoveState();
		AddSkillEffect(SkillEffectName.MiniGame_Gold, duration);
	}

	#endregion

	#region api

	/// <summary>
	/// Heals the player. With byValue, life is an HP amount; otherwise it is a fraction of hpMax,
	/// so 0.25 with hpMax 120 adds 30. HP is then capped at hpMax and the speed refreshed.
	/// </summary>
	public virtual void AddLife(float life, bool byValue = false)
	{
		if (byValue)
		{
			lifeDiff = life;
		}
		else
		{
			lifeDiff = life * KPlayer.Instance.hpMax;
		}
		
		KPlayer.Instance.hpCur += lifeDiff;
		// Listeners get the full lifeDiff even when the cap below cuts part of it off.
		if (KIGameMode.HPChangeEvent != null)
		{
			KIGameMode.HPChangeEvent(lifeDiff);
		}
		if (KPlayer.Instance.hpCur > KPlayer.Instance.hpMax)
		{
			KPlayer.Instance.hpCur = KPlayer.Instance.hpMax;
		}

		hpPlayer = KPlayer.Instance.hpCur / KPlayer.Instance.hpMax;

		HpToSpeed(KPlayer.Instance);

		// HP and speed change even during a game over; only the AddLifeEvent notification is
		// skipped then.
		if (isGameOver) return;
		if (isGameOverStart) return;
		if (KIGameMode.AddLifeEvent != null)
		{
			KIGameMode.AddLifeEvent(this);
		}
	}

	/// <summary>
	/// Starts or refreshes a timed effect. When the name is already running, only its time is set
	/// to duration (plus a widget update for RidePig and Blower), and the start case is not
	/// repeated. A new name runs its start case, is registered as a type 2 timer in both
	/// collections, and the timers are updated at once.
	/// </summary>
	public virtual void AddSkillEffect(SkillEffectName skillEffectName, float duration)
	{
		// Refreshing sets the time, it doesn't add: 2 seconds left and a new duration of 5 leaves
		// 5.
		if (skillEffects.ContainsKey(skillEffectName))
		{
			timerItemSkillEffect = skillEffects[skillEffectName];
			switch (skillEffectName)
			{
				case SkillEffectName.RidePig:
					pigHitCount = 3;
					KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.Carrot, duration);
					break;
				case SkillEffectName.Blower:
					KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.Blower, duration);
					break;
			}
			// Refreshing doesn't rerun the start case, so values such as speedDouble or
			// targetSpeed set by the caller are not pushed through HpToSpeed here.
			timerItemSkillEffect.time = duration;
		}
		else
		{
			// Start cases run before the new timer is registered, so RemoveSkillEffect calls
			// inside them can't remove the effect being started.
			switch (skillEffectName)
			{
				case SkillEffectName.Magnet:
					KPlayer.Instance.isMagnet = true;
					KGameSource.Instance.PlaySound("magnet");
					KPlayer.Instance.kPlayerModel.PlayFX("magnetFx");
					break;
				// SpeedUp ends Wing first. The run visuals change only outside mini-games, but the
				// doubled speed and the isSpeedUp flag apply everywhere.
				case SkillEffectName.SpeedUp:
					if (KPlayer.Instance.isWing)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Wing);
					}

					if (KMiniGameManager.Instance.isInMiniGame)
					{
					}
					else
					{
						(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("airLineFx");
						KPlayer.Instance.kPlayerModel.SetRunType(2);
						KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk);
						KPlayer.Instance.kPlayerModel.PlayFX("speedUpFx");
						KPlayer.Instance.kPlayerModel.StopFX("running");
					}
					KGameSource.Instance.PlaySound("speedUp");
					speedDouble = 2;
					HpToSpeed(KPlayer.Instance);
					KPlayer.Instance.isSpeedUp = true;
					break;
				// Doubles the speed without the SpeedUp visuals or the isSpeedUp flag; SummonCar
				// and the spring shoe skill rely on this.
				case SkillEffectName.SpeedUpOnly:
					if (KPlayer.Instance.isWing)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Wing);
					}
					speedDouble = 2;
					HpToSpeed(KPlayer.Instance);
					(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("airLineFx");
					break;
				// Applies the targetSpeed that SpeedTo stored just before.
				case SkillEffectName.SpeedTo:
					HpToSpeed(KPlayer.Instance);
					(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("airLineFx");
					break;
				// Giant mode ends Wing, Car and RidePig, finishes any running scale tween, and
				// briefly triggers bullet time. The player then tweens to scale 2 inside a
				// mini-game or 6 in the run, with animations at half speed.
				case SkillEffectName.Bigger:
					if (KPlayer.Instance.isWing)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Wing);
					}
					if (KPlayer.Instance.isDriveCar)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Car);
					}
					if (KPlayer.Instance.isRidePig)
					{
						RemoveSkillEffect(SkillEffectName.RidePig);
					}

					// Finishing the old tween first snaps the scale to its end value, so the new
					// tween starts from a settled size.
					if (biggerTweener != null)
					{
						biggerTweener.Complete();
						biggerTweener.Kill();
					}
					KGameManager.Instance.BulletTime(0.3f, 0.2f);
					KPlayer.Instance.kPlayerModel.PlayFX("biggerFx");
					if (KMiniGameManager.Instance.isInMiniGame)
					{
						KPlayer.Instance.kPlayerModel.SetAnimatorStateSpeed(KPlayerModel.AnimatorState.All, 0.5f, true);
						KPlayer.Instance.isBigger = true;
						biggerTweener = HOTween.To(
							KPlayer.Instance._transform,
							0.8f,
							new TweenParms().Prop("localScale", new Vector3(2, 2, 2)));
						KPlayer.Instance.SetScale(2);
					}
					else
					{
						KPlayer.Instance.kPlayerModel.SetAnimatorStateSpeed(KPlayerModel.AnimatorState.All, 0.5f, true);
						KPlayer.Instance.isBigger = true;
						// Foot shake and the safety module are used only in the run, and the
						// completion undoes them only outside mini-games.
						isShakeFoot = true;
						KPlayer.Instance.kPlayerModel.SetModule("safety", true);
						biggerTweener = HOTween.To(
							KPlayer.Instance._transform,
							0.8f,
							new TweenParms().Prop("localScale", new Vector3(6, 6, 6)));
						KPlayer.Instance.SetScale(6);
					}
					break;
				// Blower ends every other transformation skill that could be active before it
				// equips the blower modules and switches to skill animation type 2.
				case SkillEffectName.Blower:
					if (KPlayer.Instance.isRpg)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Rpg);
					}
					if (KPlayer.Instance.isRunBag)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_RunBag);
					}
					if (KPlayer.Instance.isDriveCar)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Car);
					}
					if (KPlayer.Instance.isOnSkid)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Skid);
					}
					if (KPlayer.Instance.isRidePig)
					{
						RemoveSkillEffect(SkillEffectName.RidePig);
					}
					if (KPlayer.Instance.isGun)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Gun);
					}
					if (KPlayer.Instance.isWing)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Wing);
					}
					if (KPlayer.Instance.isGuitar)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Guitar);
					}
					KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.Blower, duration);
					KGameSource.Instance.PlaySound("blower", true);
					KPlayer.Instance.kPlayerModel.SetModule("blower", true);
					KPlayer.Instance.kPlayerModel.SetModule("blower_Wind", true);
					KPlayer.Instance.kPlayerModel.SetSkillType(2);//blower
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RunMode, false);
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Skill, false);
					KPlayer.Instance.isBlower = true;
					break;

				case SkillEffectName.ChangePlayer:
					KPlayer.Instance.kPlayerModel.SetModule("blower_Wind", true);
					break;

				// Riding the pig ends the conflicting player skills and Flash, grants a magnet for
				// the ride's length, and switches the controller to Ride move mode.
				case SkillEffectName.RidePig:
					if (KPlayer.Instance.isRpg)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Rpg);
					}
					if (KPlayer.Instance.isRunBag)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_RunBag);
					}
					if (KPlayer.Instance.isDriveCar)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Car);
					}
					if (KPlayer.Instance.isOnSkid)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Skid);
					}
					if (KPlayer.Instance.isBlower)
					{
						RemoveSkillEffect(SkillEffectName.Blower);
					}
					if (KPlayer.Instance.isGun)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Gun);
					}
					if (KPlayer.Instance.isGuitar)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Guitar);
					}
					if (KPlayer.Instance.isWing)
					{
						RemoveSkillEffect(SkillEffectName.PlayerSkill_Wing);
					}

					RemoveSkillEffect(SkillEffectName.Flash);
					pigHitCount = 2;
					// Radius 10.1 works as a marker: the RidePig completion zeroes the magnet only
					// if the radius is still 10.1, so a magnet whose radius has been changed since
					// keeps running.
					KFuncMagnet.Instance.attractDuration = duration;
					KFuncMagnet.Instance.attractRadius = 10.1f;
					(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("airLineFx");

					KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.Carrot, duration);

					KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Ride);
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RideMode, false);
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RideRun, false);
					KPlayer.Instance.isRidePig = true;
					break;

				case SkillEffectName.Flash:
					KPlayer.Instance.isFlash = true;
					break;

				// Fixes the speed at half the base speed, e.g. 10 for a base of 20, by setting
				// targetSpeed before HpToSpeed.
				case SkillEffectName.Player_LowSpeed:
					KPlayer.Instance.isLowSpeed = true;
					targetSpeed = KPlayer.Instance.playerPro.playerSpeed * 0.5f;
					HpToSpeed(KPlayer.Instance);
					break;

				case SkillEffectName.IgnoreHole:
					KPlayer.Instance.isIgnoreHole = true;
					break;

				// Each pet _1 stage plays the pet's skill animation and moves it to the front of
				// the player; the real effect comes when the stage ends.
				case SkillEffectName.PetSkill_Bigger_1:
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				case SkillEffectName.PetSkill_Bigger_2:
					KPet.Instance.PlayFX("petSkill_Bigger");
					break;

				case SkillEffectName.PetSkill_SpeedUp_1:
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				case SkillEffectName.PetSkill_SpeedUp_2:
					KPet.Instance.PlayFX("petSkill_SpeedUp");
					break;

				case SkillEffectName.PetSkill_Random_1:
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				case SkillEffectName.PetSkill_Random_2:
					KPet.Instance.PlayFX("petSkill_SpeedUp");
					break;

				case SkillEffectName.PetSkill_AddHp_1:
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				case SkillEffectName.PetSkill_AddHp_2:
					KPet.Instance.PlayFX("petSkill_SpeedUp");
					break;

				case SkillEffectName.PetSkill_Obs2Coin_1:
					KGameSource.Instance.PlaySound("skillNianShou");
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				// Marks the pet as turning obstacles into coins until the PetSkill_Obs2Coin_2
				// completion clears the flag.
				case SkillEffectName.PetSkill_Obs2Coin_2:
					KPet.Instance.isObs2CoinSkill = true;
					KPet.Instance.PlayFX("petSkill_SpeedUp");
					break;

				case SkillEffectName.PetSkill_CoinRain_1:
					KGameSource.Instance.PlaySound("petSkill14");
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				// Starts the coin rain: the pet flies ahead, and updateDelay drops coins while
				// petSkillCoinRain is set, the first one after 41 calls because the counter starts
				// at 0.
				case SkillEffectName.PetSkill_CoinRain_2:
					KPet.Instance.setPosType(KPet.PosType.FlyForward);
					petSkillCoinRain = true;
					rainDelay = 0;
					KPet.Instance.PlayFX("petSkill_SpeedUp");
					break;

				case SkillEffectName.PetSkill_IceBall_1:
					KGameSource.Instance.PlaySound("skillDeer");
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				// The snow ball flag itself is set in UpdatePetSkill before the _1 stage; this
				// stage only moves the pet and plays the snow effect.
				case SkillEffectName.PetSkill_IceBall_2:
					KPet.Instance.setPosType(KPet.PosType.FlyForward2);
					KPet.Instance.PlayFX("petSkill_Snow");
					break;

				case SkillEffectName.PetSkill_Magnet_1:
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				case SkillEffectName.PetSkill_Magnet_2:
					KPet.Instance.PlayFX("petSkill_Magnet");
					break;

				case SkillEffectName.PetSkill_BonusStar_1:
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				// Spawns the pet's skill prefab at the pet, facing along the player's helper, and
				// hands it to the bonus star handler. The star bonus lasts the pet's second skill
				// value.
				case SkillEffectName.PetSkill_BonusStar_2:
					KPet.Instance.PlayFX("petSkill_BonusStar");
					KGameSource.Instance.PlaySound("petSkill");
					KFuncBonusStar.Instance.detectingObject = Object.Instantiate(
						KPet.Instance.skillShootPrefab,
						KPet.Instance.transform.position,
						KPlayer.Instance.kPlayerController.transformHelper.rotation) as GameObject;
					KFuncBonusStar.Instance.bonusDuration_Star = KPet.Instance.petPro.AcquireSelfSkillValue2();
					KFuncBonusStar.Instance.startStarBonus();
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill2, false);
					break;

				case SkillEffectName.PetSkill_BonusStarToCoin_1:
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				case SkillEffectName.PetSkill_BonusStarToCoin_2:
					KPet.Instance.PlayFX("petSkill_Transform");
					KGameSource.Instance.PlaySound("petSkill");
					KFuncBonusStar.Instance.detectTransformObject = Object.Instantiate(
						KPet.Instance.skillShootPrefab,
						KPet.Instance.transform.position,
						KPlayer.Instance.kPlayerController.transformHelper.rotation) as GameObject;
					KFuncBonusStar.Instance.startObjectChanging(KPet.Instance.petPro.AcquireSelfSkillValue2());
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill2, false);
					break;

				case SkillEffectName.PetSkill_BonusCoinBigger_1:
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				case SkillEffectName.PetSkill_BonusCoinBigger_2:
					KPet.Instance.PlayFX("petSkill_BonusStar");
					KGameSource.Instance.PlaySound("lion");
					KFuncBonusStar.Instance.detectingObject = Object.Instantiate(
						KPet.Instance.skillShootPrefab,
						KPet.Instance.transform.position,
						KPlayer.Instance.kPlayerController.transformHelper.rotation) as GameObject;
					KFuncBonusStar.Instance.bonusDuration_Coin = KPet.Instance.petPro.AcquireSelfSkillValue2();
					KFuncBonusStar.Instance.startCoinBonus();
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill2, false);
					break;

				case SkillEffectName.PetSkill_BonusTimeFontRandom_1:
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				case SkillEffectName.PetSkill_BonusTimeFontRandom_2:
					KPet.Instance.PlayFX("petSkill_BonusTimeFontRandom");
					KPet.Instance.PlayFX("bonustimeFont");
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill2, false);
					break;

				case SkillEffectName.PetSkill_BonusTimeFontRandom_3:
					break;

				case SkillEffectName.PetSkill_BonusTimeFontAbs_1:
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				case SkillEffectName.PetSkill_BonusTimeFontAbs_2:
					KPet.Instance.PlayFX("petSkill_BonusTimeFontAbs");
					KPet.Instance.PlayFX("bonustimeFont");
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill2, false);
					break;

				case SkillEffectName.PetSkill_BonusTimeFontAbs_3:
					break;

				case SkillEffectName.PetSkill_Football_1:
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill1, false);
					KPet.Instance.setPosType(KPet.PosType.CenterFront);
					break;

				case SkillEffectName.PetSkill_Football_2:
					KPet.Instance.PlayFX("petSkill_Transform");
					KGameSource.Instance.PlaySound("football");
					// Spawns the pet's skill prefab at the player position, rotated like the pet;
					// the spawned object isn't kept.
					Object.Instantiate(KPet.Instance.skillShootPrefab,
						KPlayer.Instance._transform.position,
						KPet.Instance.transform.rotation);
					KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill2, false);
					break;

				case SkillEffectName.SpringJump:
					(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("airLineFx");
					break;

				case SkillEffectName.PlayerSkill_Skid:
					if (KPlayer.Instance.isRidePig)
					{
						RemoveSkillEffect(SkillEffectName.RidePig);
					}
					KPlayer.Instance.isOnSkid = true;
					KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Skid);
					break;

				case SkillEffectName.PlayerSkill_Magnet:
					KPlayer.Instance.kPlayerModel.SetState(KPlayerModel.STATE.PlayerSkill);
					break;

				case SkillEffectName.PlayerSkill_BlackDog:
					KPlayer.Instance.isBlackDog = true;
					KPlayer.Instance.kPlayerModel.SetModule("bone", true);
					KPlayer.Instance.kPlayerModel.SetRunType(1);
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk, true);
					Object.Instantiate(KPlayer.Instance.blackDogPrefab,
						KPlayer.Instance._transform.position,
						KPlayer.Instance.kPlayerController.transformHelper.rotation);
					break;

				// Second life: plays the revive effect and restores skillValue1 as an absolute HP
				// amount. The short timer set by CheckPlayerSkill then runs the completion that
				// plays the eat animation.
				case SkillEffectName.PlayerSkill_Revive:
					KPlayer.Instance.kPlayerModel.PlayFX("revive2");
					AddLife(KPlayer.Instance.skillValue1, true);
					KGameCamera.Instance.Blink();
					break;

				case SkillEffectName.PlayerSkill_Gym:
					if (KPlayer.Instance.isRidePig)
					{
						RemoveSkillEffect(SkillEffectName.RidePig);
					}
					KPlayer.Instance.isGym = true;
					KPlayer.Instance.kPlayerModel.PlayFX("skillGymenBegin");
					KPlayer.Instance.kPlayerModel.PlayFX("skillGym");
					KPlayer.Instance.kPlayerModel.SetSkillType(1);//gym
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RunMode, false);
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Skill, false);
					break;

				case SkillEffectName.PlayerSkill_Car:
					if (KPlayer.Instance.isRidePig)
					{
						RemoveSkillEffect(SkillEffectName.RidePig);
					}
					KGameSource.Instance.PlaySound("skillCar");
					KPlayer.Instance.kPlayerModel.SetModule("car", true);
					KPlayer.Instance.kPlayerModel.SetSkillType(0);
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RunMode, false);
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Skill, false);
					KPlayer.Instance.isDriveCar = true;
					if (KPlayer.Instance.kPet != null) KPlayer.Instance.kPet.setPosType(KPet.PosType.InCar);
					break;

				case SkillEffectName.PlayerSkill_Basketball:
					if (KPlayer.Instance.isRidePig)
					{
						RemoveSkillEffect(SkillEffectName.RidePig);
					}
					KGameSource.Instance.PlaySound("skillBasketball");
					KPlayer.Instance.kPlayerModel.SetModule("basketBall", true);
					KPlayer.Instance.kPlayerModel.PlayFX("skillBasketball");
					KPlayer.Instance.isBasketball = true;
					break;

				// Spring shoes show both shoe objects and unlock two multi-jumps. The completion
				// brings the count back to the level-based value.
				case SkillEffectName.PlayerSkill_SpringShooe:
					KGameSource.Instance.PlaySound("skillBasketball");
					KPlayer.Instance.kPlayerModel.shooeLeft.gameObject.SetActive(true);
					KPlayer.Instance.kPlayerModel.shooeRight.gameObject.SetActive(true);
					KPlayer.Instance.kPlayerModel.PlayFX("shooe");
					KPlayer.Instance.isSpringShooe = true;
					KPlayer.Instance.playerPro.UnlockMultiJump(2);
					break;

				case SkillEffectName.PlayerSkill_Rpg:
					if (KPlayer.Instance.isRidePig)
					{
						RemoveSkillEffect(SkillEffectName.RidePig);
					}
					KPlayer.Instance.kPlayerModel.SetModule("rpg", true);
					KPlayer.Instance.kPlayerModel.SetSkillType(3);//rpg
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RunMode, false);
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Skill, false);
					Object.Instantiate(
						KPlayer.Instance.blackDogPrefab,
						KPlayer.Instance._transform.position,
						KPlayer.Instance.kPlayerController.transformHelper.rotation);
					KPlayer.Instance.isRpg = true;
					break;

				// The run bag unlocks three multi-jumps and sets skill animation type 4.
				case SkillEffectName.PlayerSkill_RunBag:
					if (KPlayer.Instance.isRidePig)
					{
						RemoveSkillEffect(SkillEffectName.RidePig);
					}
					KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.SpeedupPackage, duration);
					KPlayer.Instance.kPlayerModel.SetSkillType(4);//runbag
					KPlayer.Instance.playerPro.UnlockMultiJump(3);
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RunMode, false);
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Skill, false);
					KPlayer.Instance.isRunBag = true;
					break;

				case SkillEffectName.PlayerSkill_Guitar:
					if (KPlayer.Instance.isRidePig)
					{
						RemoveSkillEffect(SkillEffectName.RidePig);
					}
					if (KPlayer.Instance.isBlower)
					{
						RemoveSkillEffect(SkillEffectName.Blower);
					}
					KGameSource.Instance.PlaySound("guitar", true);
					KPlayer.Instance.kPlayerModel.SetModule("guitar", true);
					KPlayer.Instance.kPlayerModel.PlayFX("guitar");
					KPlayer.Instance.kPlayerModel.SetSkillType(5);//guitar
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RunMode, false);
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Skill, false);
					KPlayer.Instance.isGuitar = true;
					break;
					
				// Wing sets up the dash cycle driven by updateDelay. The counter starts at 40, so
				// the first dash comes 10 calls later at 50, and the restore at 60 resets it to 0.
				// Later dashes then come 50 calls apart.
				case SkillEffectName.PlayerSkill_Wing:
					IgnoreHole(duration);
					wingDelay = 40;
					// With 3 dashes, wingCount goes 3→2→1→0 on three dashes, and the next check
					// takes it to -1 and ends the skill. AddMoveCount makes that four dashes.
					wingCount = 3 + wingCountAdd;
					KPlayer.Instance.isWing = true;
					break;

				case SkillEffectName.PlayerSkill_Gun:
					if (KPlayer.Instance.isRidePig)
					{
						RemoveSkillEffect(SkillEffectName.RidePig);
					}
					KPlayer.Instance.kPlayerModel.SetModule("gun", true);
					KPlayer.Instance.kPlayerModel.SetSkillType(2);//gun
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RunMode, false);
					KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Skill, false);
					KPlayer.Instance.isGun = true;
					break;

				#region Mini Game

				// Mini-game cases set state to -1 and start the mini-game for duration seconds.
				// The effect timer runs alongside, and its completion ends the mini-game.
				case SkillEffectName.MiniGame_BonusTime:
					state = -1;
					KMiniGameManager.Instance.startMiniGame(duration, KMiniGameManager.MiniGameType.SuperMan);
					break;

				case SkillEffectName.MiniGame_Flight:
					state = -1;
					KMiniGameManager.Instance.startMiniGame(duration, KMiniGameManager.MiniGameType.Flight);
					break;

				case SkillEffectName.MiniGame_Flight2:
					state = -1;
					KMiniGameManager.Instance.startMiniGame(duration, KMiniGameManager.MiniGameType.Flight2);
					break;

				case SkillEffectName.MiniGame_Gold:
					state = -1;
					KMiniGameManager.Instance.startMiniGame(duration, KMiniGameManager.MiniGameType.Glod);
					break;
				#endregion
			}

			// New timers get type 2 so OnTimerItemComplete treats them as skill effects. They go
			// into the list and the dictionary together to keep the two in step.
			timerItemSkillEffect = new TimerItemSkillEffect();
			timerItemSkillEffect.skillEffectName = skillEffectName;
			timerItemSkillEffect.type = 2;
			timerItemSkillEffect.time = duration;

			timerItems.Add(timerItemSkillEffect);
			skillEffects.Add(skillEffectName, timerItemSkillEffect);
			lastList = timerItems;
			// The immediate update also takes one frame's Time.deltaTime off every other timer. A
			// duration at or below that frame time completes right away, unless this call comes
			// from inside UpdateTimers, where the guard skips it.
			UpdateTimers();
		}
	}

	/// <summary>
	/// Undoes a finished timer. The caller must already have removed the item from timerItems.
	/// Particle items are only deactivated. For skill items the name leaves skillEffects first, so
	/// a chained AddSkillEffect with the same name starts fresh. fast is true on bulk or forced
	/// removal and skips follow-ups such as the closing Flash.
	/// </summary>
	public virtual void OnTimerItemComplete(TimerItem timerItem, bool fast = false)
	{
		switch (timerItem.type)
		{
			// Type 1: turn the instance off and keep it in particleSystems for reuse.
			case 1:
				partileSystem = ((TimerItemParticle)timerItem).obj;
				partileSystem.gameObject.SetActive(false);
				break;
			// Type 2: any effect name without a case here only loses its dictionary entry.
			case 2:
				timerItemSkillEffect = (TimerItemSkillEffect)timerItem;
				skillEffects.Remove(timerItemSkillEffect.skillEffectName);
				switch (timerItemSkillEffect.skillEffectName)
				{
					case SkillEffectName.Magnet:
						KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.Magnet, 0);
						KPlayer.Instance.isMagnet = false;
						superMagnet = false;
						KPlayer.Instance.kPlayerModel.StopFX("magnetFx");
						KPlayer.Instance.kPlayerModel.SetModule("magnet", false);
						KPlayer.Instance.kPlayerModel.SetRunType(0);
						KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk, true);
						break;

					// SpeedUp ends in every context by resetting the multiplier, the speed and
					// isSpeedUp. Visuals, the camera and the closing blink apply only outside
					// mini-games.
					case SkillEffectName.SpeedUp:                    
						KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.SpeedUp, 0);
						speedDouble = 1;

						HpToSpeed(KPlayer.Instance);

						KPlayer.Instance.isSpeedUp = false;

						if (KMiniGameManager.Instance.isInMiniGame)
						{
						}
						else
						{
							// A pending last run costs 20 HP once, when the boost ends.
							if (isLastRun)
							{
								isLastRun = false;
								KPlayer.Instance.hpCur -= 20;
								HpToSpeed(KPlayer.Instance);
							}
							(KNGUIController.Instance as KTestLevelUIController).StopCameraFx("airLineFx");
							KPlayer.Instance.kPlayerModel.StopFX("speedUpFx");
							KPlayer.Instance.kPlayerModel.SetRunType(0);
							KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk);

							KGameCamera.Instance.ChangeLastState("P_Normal", "SpeedUp");
							// On a natural end the player gets two seconds of blink and hole
							// immunity. CheckSkillLose then replays a mini-game or skill that was
							// put off while on a rope.
							if (!fast)
							{
								Flash(2);
								IgnoreHole(2);
								CheckSkillLose();
							}
						}
						break;

					case SkillEffectName.SpeedUpOnly:
						speedDouble = 1;
						HpToSpeed(KPlayer.Instance);
						(KNGUIController.Instance as KTestLevelUIController).StopCameraFx("airLineFx");
						break;

					case SkillEffectName.SpeedTo:
						targetSpeed = 99999;
						(KNGUIController.Instance as KTestLevelUIController).StopCameraFx("airLineFx");
						break;

					// Giant mode ends with the widget cleared and the old tween finished. A fast
					// end snaps to scale 1 and restores at once; otherwise a 0.8-second shrink
					// calls OnBigToNormal when it finishes.
					case SkillEffectName.Bigger:
						KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.GiantLiquid, 0);
						if (biggerTweener != null)
						{
							biggerTweener.Complete();
							biggerTweener.Kill();
						}
						KPlayer.Instance.kPlayerModel.StopFX("biggerFx");
						if (fast)
						{
							KPlayer.Instance._transform.localScale = Vector3.one;
							OnBigToNormal();
						}
						else
						{
							biggerTweener = HOTween.To(
								KPlayer.Instance._transform,
								0.8f,
								new TweenParms()
									.Prop("localScale", new Vector3(1, 1, 1))
									.OnComplete(OnBigToNormal));
						}
						if (KMiniGameManager.Instance.isInMiniGame)
						{
						}
						else
						{
							KGameCamera.Instance.ChangeLastState("P_Normal", "Bigger");
							isShakeFoot = false;
							KPlayer.Instance.kPlayerModel.SetModule("safety", false);
							CheckSkillLose();
						}
						break;

					case SkillEffectName.Blower:
						KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.Blower, 0);
						KPlayer.Instance.isBlower = false;
						KPlayer.Instance.kPlayerModel.SetModule("blower", false);
						KPlayer.Instance.kPlayerModel.SetModule("blower_Wind", false);
						KGameSource.Instance.PlaySound("blower", true);
						KGameSource.Instance.StopLoopSound();
						KPlayer.Instance.kPlayerModel.SetSkillType(0);
						KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk, true);
						break;

					// Ends the wind module; a natural end adds a 3-second magnet at radius 30.
					case SkillEffectName.ChangePlayer: // 使用了blower
						KPlayer.Instance.kPlayerModel.SetModule("blower_Wind", false);
						if (!fast)
						{
							Magnet(3, 30);
						}
						break;

					// Dismounts the pig and resets speedDouble to 1. The controller goes back to
					// running unless the player is on a rope.
					case SkillEffectName.RidePig:
						(KNGUIController.Instance as KTestLevelUIController).StopCameraFx("airLineFx");
						KPlayer.Instance.isRidePig = false;
						speedDouble = 1;
						if (KFuncMagnet.Instance.attractRadius == 10.1f)
						{
							KFuncMagnet.Instance.attractDuration = 0;
						}

						if (!KPlayer.Instance.isOnRope)
						{
							KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Run, true);
						}
						KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.Carrot, 0);
						break;

					case SkillEffectName.BigJump:
						KPlayer.Instance.kPlayerController.bigJumpSpeed = 0;
						break;

					// Restores the full scale, since the blink may have ended with the player
					// shrunk to zero.
					case SkillEffectName.Flash:
						KPlayer.Instance.isFlash = false;
						KPlayer.Instance._transform.localScale = new Vector3(
							KPlayer.Instance.scale,
							KPlayer.Instance.scale,
							KPlayer.Instance.scale);
						break;

					// Drops the half-speed override and recomputes the normal speed.
					case SkillEffectName.Player_LowSpeed:
						KPlayer.Instance.isLowSpeed = false;
						targetSpeed = 99999;
						HpToSpeed(KPlayer.Instance);
						break;

					case SkillEffectName.IgnoreHole:
						KPlayer.Instance.isIgnoreHole = false;
						break;

					// Each pet _1 completion starts its _2 stage. Most _2 stages last 0.5 to 2
					// seconds; Obs2Coin, CoinRain and IceBall use the pet's second skill value.
					case SkillEffectName.PetSkill_Bigger_1:
						AddSkillEffect(SkillEffectName.PetSkill_Bigger_2, 0.5f);
						break;

					case SkillEffectName.PetSkill_Bigger_2:
						KPet.Instance.StopFX("petSkill_Bigger");
						Bigger(KPet.Instance.petPro.AcquireSelfSkillValue2(), false);
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right);
						break;

					case SkillEffectName.PetSkill_SpeedUp_1:
						AddSkillEffect(SkillEffectName.PetSkill_SpeedUp_2, 0.5f);
						break;

					case SkillEffectName.PetSkill_SpeedUp_2:
						KPet.Instance.StopFX("petSkill_SpeedUp");
						SpeedUp(KPet.Instance.petPro.AcquireSelfSkillValue2());
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right);
						break;

					case SkillEffectName.PetSkill_Random_1:
						AddSkillEffect(SkillEffectName.PetSkill_Random_2, 0.5f);
						break;

					case SkillEffectName.PetSkill_Random_2:
						KPet.Instance.StopFX("petSkill_SpeedUp");
						// Random.Range(1, 5) on ints yields 1 to 4, so each of the four skills has
						// an equal chance.
						switch (Random.Range(1, 5))
						{
							case 1:
								SpeedUp(KPet.Instance.petPro.AcquireSelfSkillValue2());
								break;
							case 2:
								Magnet(KPet.Instance.petPro.AcquireSelfSkillValue2());
								break;
							case 3:
								Bigger(KPet.Instance.petPro.AcquireSelfSkillValue2(), false);
								break;
							case 4:
								Blower(KPet.Instance.petPro.AcquireSelfSkillValue2());
								break;
						}
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right);
						break;

					case SkillEffectName.PetSkill_AddHp_1:
						AddSkillEffect(SkillEffectName.PetSkill_AddHp_2, 0.5f);
						break;

					case SkillEffectName.PetSkill_AddHp_2:
						KPet.Instance.StopFX("petSkill_SpeedUp");
						KPlayer.Instance.kPlayerModel.PlayFX("addHpEff");
						KGameSource.Instance.PlaySound("baozi");
						// The pet heal is a fixed 20 HP, not a fraction of hpMax.
						AddLife(20, true);
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right);
						break;

					case SkillEffectName.PetSkill_Obs2Coin_1:
						AddSkillEffect(SkillEffectName.PetSkill_Obs2Coin_2, KPet.Instance.petPro.AcquireSelfSkillValue2());
						break;

					case SkillEffectName.PetSkill_Obs2Coin_2:
						KPet.Instance.StopFX("petSkill_SpeedUp");
						KPet.Instance.isObs2CoinSkill = false;
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right);
						break;

					// When this stage ends through a fast removal, the _2 stage it just added is
					// removed at once, so a bulk removal doesn't leave coin rain running. The new
					// item sits past the index the removal loop has already passed.
					case SkillEffectName.PetSkill_CoinRain_1:
						AddSkillEffect(SkillEffectName.PetSkill_CoinRain_2, KPet.Instance.petPro.AcquireSelfSkillValue2());
						if (fast)
							RemoveSkillEffect(SkillEffectName.PetSkill_CoinRain_2);
						break;

					case SkillEffectName.PetSkill_CoinRain_2:
						petSkillCoinRain = false;
						KPet.Instance.StopFX("petSkill_SpeedUp");
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right, true);
						break;

					case SkillEffectName.PetSkill_IceBall_1:
						AddSkillEffect(SkillEffectName.PetSkill_IceBall_2, KPet.Instance.petPro.AcquireSelfSkillValue2());
						if (fast)
							RemoveSkillEffect(SkillEffectName.PetSkill_IceBall_2);
						break;

					case SkillEffectName.PetSkill_IceBall_2:
						KPet.Instance.StopFX("petSkill_Snow");
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right, true);
						KPet.Instance.isSnowBallSkill = false;
						break;

					case SkillEffectName.PetSkill_Magnet_1:
						AddSkillEffect(SkillEffectName.PetSkill_Magnet_2, 0.5f);
						break;

					case SkillEffectName.PetSkill_Magnet_2:
						KPet.Instance.StopFX("petSkill_Magnet");
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right);
						Magnet(KPet.Instance.petPro.AcquireSelfSkillValue2());
						break;

					case SkillEffectName.PetSkill_BonusStar_1:
						AddSkillEffect(SkillEffectName.PetSkill_BonusStar_2, 1);
						break;

					case SkillEffectName.PetSkill_BonusStar_2:
						KPet.Instance.StopFX("petSkill_BonusStar");
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right);
						break;

					case SkillEffectName.PetSkill_BonusStarToCoin_1:
						AddSkillEffect(SkillEffectName.PetSkill_BonusStarToCoin_2, 1);
						break;

					case SkillEffectName.PetSkill_BonusStarToCoin_2:
						KPet.Instance.StopFX("petSkill_Transform");
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right);
						break;

					case SkillEffectName.PetSkill_BonusTimeFontRandom_1:
						AddSkillEffect(SkillEffectName.PetSkill_BonusTimeFontRandom_2, 2);
						break;

					case SkillEffectName.PetSkill_BonusTimeFontRandom_2:
						KPet.Instance.StopFX("petSkill_BonusTimeFontRandom");
						KPet.Instance.StopFX("bonustimeFont");
						// Appends the character picked by the bonus-time handler to the effect
						// name and plays it for 1.2 seconds in the _3 stage.
						bonustimeFontSelect = "bonustimeFontSelect" + KFuncBonusTime.Instance.RandomCollectOneCharacter();
						KPet.Instance.PlayFX(bonustimeFontSelect);
						AddSkillEffect(SkillEffectName.PetSkill_BonusTimeFontRandom_3, 1.2f);
						break;

					case SkillEffectName.PetSkill_BonusTimeFontRandom_3:
						KPet.Instance.StopFX(bonustimeFontSelect);
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right);
						break;

					case SkillEffectName.PetSkill_BonusTimeFontAbs_1:
						AddSkillEffect(SkillEffectName.PetSkill_BonusTimeFontAbs_2, 2);
						break;

					case SkillEffectName.PetSkill_BonusTimeFontAbs_2:
						KPet.Instance.StopFX("petSkill_BonusTimeFontAbs");
						KPet.Instance.StopFX("bonustimeFont");
						bonustimeFontSelect = "bonustimeFontSelect" + KFuncBonusTime.Instance.CollectAbsentCharacter();
						KPet.Instance.PlayFX(bonustimeFontSelect);
						AddSkillEffect(SkillEffectName.PetSkill_BonusTimeFontAbs_3, 1.2f);
						break;

					case SkillEffectName.PetSkill_BonusTimeFontAbs_3:
						KPet.Instance.StopFX(bonustimeFontSelect);
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right);
						break;

					case SkillEffectName.PetSkill_Football_1:
						AddSkillEffect(SkillEffectName.PetSkill_Football_2, 1);
						break;

					case SkillEffectName.PetSkill_Football_2:
						KPet.Instance.StopFX("petSkill_Transform");
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right);
						break;

					case SkillEffectName.PetSkill_BonusCoinBigger_1:
						AddSkillEffect(SkillEffectName.PetSkill_BonusCoinBigger_2, 1);
						break;

					case SkillEffectName.PetSkill_BonusCoinBigger_2:
						KPet.Instance.StopFX("petSkill_BonusStar");
						KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
						KPet.Instance.setPosType(KPet.PosType.Right);
						break;

					// While SpeedUp is still active, the method returns here, keeping SpeedUp's
					// speed lines and the current magnet radius.
					case SkillEffectName.SpringJump:
						if (KPlayer.Instance.isSpeedUp)
							return;
						(KNGUIController.Instance as KTestLevelUIController).StopCameraFx("airLineFx");
						KFuncMagnet.Instance.attractRadius = 30;
						break;

					#region skill

					// Each player skill completion starts the cooldown at skillValue1 and clears
					// isPlayerSkillReady, so CheckPlayerSkill counts it down again.
					case SkillEffectName.PlayerSkill_Skid:
						KPlayer.Instance.isOnSkid = false;
						// Until now the cooldown held the large sentinel set by
						// ReleasePlayerSkill, which stopped a second release while the skill was
						// active.
						playerSkillCoolingTime = KPlayer.Instance.skillValue1;
						isPlayerSkillReady = false;
						if (!KPlayer.Instance.isOnRope)
						{
							KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Run, true);
						}
						break;

					case SkillEffectName.PlayerSkill_Magnet:
						KPlayer.Instance.kPlayerModel.SetState(KPlayerModel.STATE.Run);
						playerSkillCoolingTime = KPlayer.Instance.skillValue1;
						isPlayerSkillReady = false;
						break;

					case SkillEffectName.PlayerSkill_BlackDog:
						KPlayer.Instance.kPlayerModel.SetModule("bone", false);
						KPlayer.Instance.kPlayerModel.SetRunType(0);
						KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk, true);
						playerSkillCoolingTime = KPlayer.Instance.skillValue1;
						isPlayerSkillReady = false;
						KPlayer.Instance.isBlackDog = false;
						break;

					case SkillEffectName.PlayerSkill_Revive:
						KPlayer.Instance.kPlayerModel.SetSkillType(0);
						KGameCamera.Instance.ChangeState("P_RvevieEat", true, false, true);
						KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RunMode, false);
						KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Skill, false);
						KPlayer.Instance.kPlayerModel.SetModule("bun", true);
						IgnoreHole(10);
						break;

					case SkillEffectName.PlayerSkill_Gym:
						KPlayer.Instance.isGym = false;
						KPlayer.Instance.kPlayerModel.StopFX("skillGym");
						KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk, true);
						playerSkillCoolingTime = KPlayer.Instance.skillValue1;
						isPlayerSkillReady = false;
						break;

					// Leaving the car puts the pet back to the right and adds a 2-second blink,
					// unless the player is giant at that moment.
					case SkillEffectName.PlayerSkill_Car:
						if (KPlayer.Instance.kPet != null)
							KPlayer.Instance.kPet.setPosType(KPet.PosType.Right);
						KPlayer.Instance.isDriveCar = false;
						KPlayer.Instance.kPlayerModel.SetModule("car", false);
						KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk, true);
						if (KPlayer.Instance.isBigger)
						{
						}
						else
						{
							Flash(2);
						}
						playerSkillCoolingTime = KPlayer.Instance.skillValue1;
						isPlayerSkillReady = false;
						break;

					case SkillEffectName.PlayerSkill_Basketball:
						KPlayer.Instance.kPlayerModel.SetModule("basketBall", false);
						KPlayer.Instance.kPlayerModel.StopFX("skillBasketball");
						KPlayer.Instance.isBasketball = false;
						playerSkillCoolingTime = KPlayer.Instance.skillValue1;
						isPlayerSkillReady = false;
						break;

					case SkillEffectName.PlayerSkill_SpringShooe:
						KPlayer.Instance.kPlayerModel.shooeLeft.gameObject.SetActive(false);
						KPlayer.Instance.kPlayerModel.shooeRight.gameObject.SetActive(false);
						KPlayer.Instance.isSpringShooe = false;
						RemoveSkillEffect(SkillEffectName.SpeedUpOnly);
						playerSkillCoolingTime = KPlayer.Instance.skillValue1;
						isPlayerSkillReady = false;
						// Multi-jump goes back to 2 when the item level has reached the end of
						// itemLevels, otherwise to 1.
						if (KPlayer.Instance.playerPro.currentItemLevel >= KPlayer.Instance.playerPro.itemLevels.Length)
						{
							KPlayer.Instance.playerPro.UnlockMultiJump(2);
						}
						else
						{
							KPlayer.Instance.playerPro.UnlockMultiJump(1);
						}
						break;

					case SkillEffectName.PlayerSkill_Rpg:
						KPlayer.Instance.isRpg = false;
						KPlayer.Instance.kPlayerModel.SetModule("rpg", false);
						KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk, true);
						playerSkillCoolingTime = KPlayer.Instance.skillValue1;
						isPlayerSkillReady = false;
						break;

					case SkillEffectName.PlayerSkill_RunBag:
						KPlayer.Instance.isRunBag = false;
						if (KPlayer.Instance.playerPro.currentItemLevel >= KPlayer.Instance.playerPro.itemLevels.Length)
						{
							KPlayer.Instance.playerPro.UnlockMultiJump(2);
						}
						else
						{
							KPlayer.Instance.playerPro.UnlockMultiJump(1);
						}
						KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk, true);
						playerSkillCoolingTime = KPlayer.Instance.skillValue1;
						isPlayerSkillReady = false;
						break;

					case SkillEffectName.PlayerSkill_Guitar:
						KPlayer.Instance.isGuitar = false;
						KGameSource.Instance.StopLoopSound();
						KPlayer.Instance.kPlayerModel.SetModule("guitar", false);
						KPlayer.Instance.kPlayerModel.StopFX("guitar");
						KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk, true);
						playerSkillCoolingTime = KPlayer.Instance.skillValue1;
						isPlayerSkillReady = false;
						break;

					// Ends the Wing skill. It finishes any squash tween and puts the model back at
					// its local origin, undoing OnNormalToScale's 9999 offset. It also resets
					// scale, speed and material, then grants two seconds of hole immunity.
					case SkillEffectName.PlayerSkill_Wing:
						if (scaleTweener != null)
						{
							scaleTweener.Complete();
							scaleTweener.Kill();
						}
						if (!fast)
						{
							KPlayer.Instance.kPlayerModel.PlayFX("appear");
							KGameSource.Instance.PlaySound("appear2");
						}

						KPlayer.Instance.kPlayerModel.transform.localPosition = Vector3.zero;
						KPlayer.Instance._transform.localScale = new Vector3(1, 1, 1);
						speedDouble = 1;
						HpToSpeed(KPlayer.Instance);
						OnScaleToNormal();
						playerSkillCoolingTime = KPlayer.Instance.skillValue1;
						isPlayerSkillReady = false;
						IgnoreHole(2);
						KPlayer.Instance.isWing = false;
						break;


					case SkillEffectName.PlayerSkill_Gun:
						KPlayer.Instance.isGun = false;
						KPlayer.Instance.kPlayerModel.SetModule("gun", false);
						KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk, true);
						playerSkillCoolingTime = KPlayer.Instance.skillValue1;
						isPlayerSkillReady = false;
						break;
					#endregion

					#region Mini Game
					// Mini-game completions end the mini-game, give two seconds of blink and hole
					// immunity, and set state to 1.
					case SkillEffectName.MiniGame_BonusTime:
						KMiniGameManager.Instance.MiniGameEnd();
						Flash(2);
						IgnoreHole(2);
						state = 1;
						break;

					case SkillEffectName.MiniGame_Flight:
						KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.miniGame2, 0);
						KMiniGameManager.Instance.MiniGameEnd();
						Flash(2);
						IgnoreHole(2);
						state = 1;
						break;

					case SkillEffectName.MiniGame_Flight2:
						KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.miniGame2, 0);
						KMiniGameManager.Instance.MiniGameEnd();
						Flash(2);
						IgnoreHole(2);
						state = 1;
						break;

					case SkillEffectName.MiniGame_Gold:
						KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.miniGame3, 0);
						KMiniGameManager.Instance.MiniGameEnd();
						Flash(2);
						IgnoreHole(2);
						state = 1;
						break;
					#endregion
					default:
						break;
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Ends every skill effect with fast completion, so no closing blinks or chained follow-ups
	/// run. The magnet handler is reset first.
	/// </summary>
	public virtual void RemoveAllSkillEffect()
	{
		if (KFuncMagnet.Instance)
		{
			KFuncMagnet.Instance.ResetMagnetFunc();
		}

		timerItemI = timerItems.Count;

		while (timerItemI-- > 0)
		{
			timerItem = timerItems[timerItemI];
			if (timerItem is TimerItemSkillEffect)
			{
				timerItems.RemoveAt(timerItemI);
				OnTimerItemComplete(timerItem, true);
			}
		}
	}

	/// <summary>
	/// Ends one named effect with fast completion. skillEffects allows one timer per name, so the
	/// loop stops at the first match found from the end; if none is running, nothing happens.
	/// </summary>
	public virtual void RemoveSkillEffect(SkillEffectName name)
	{
		timerItemI = timerItems.Count;
		while (timerItemI-- > 0)
		{
			timerItem = timerItems[timerItemI];
			if (timerItem is TimerItemSkillEffect)
			{
				timerItemSkillEffect = timerItem as TimerItemSkillEffect;
				if (timerItemSkillEffect.skillEffectName == name)
				{
					timerItems.RemoveAt(timerItemI);
					OnTimerItemComplete(timerItem, true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Ticks the pet skill cooldown and fires the pet's skill when it is due, by starting the
	/// skill's _1 stage. The cooldown keeps counting while the player is on a wave or rope, but
	/// nothing fires then. A missing pet returns false before any tick.
	/// </summary>
	public bool UpdatePetSkill(KPet kPet)
	{
		if (kPet == null) return false;
		petSkillCoolingTime -= Time.deltaTime;
		if (KPlayer.Instance.isOnWave) return false;
		if (KPlayer.Instance.isOnRope) return false;

		switch (kPet.petPro.selfSkillType)
		{
			case KSkillItem.petSkillType.SpeedUp:
				if (speedUpDisable) return false;
				// Firing resets the cooldown to the pet's first skill value and counts one more
				// use in countRelationshipSkill.
				if (petSkillCoolingTime <= 0)
				{
					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();

					AddSkillEffect(SkillEffectName.PetSkill_SpeedUp_1, 0.7f);
					return true;
				}
				break;
			case KSkillItem.petSkillType.BiggerAndSpeedUp:
				if (biggerDisable) return false;
				if (petSkillCoolingTime <= 0)
				{
					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();
					AddSkillEffect(SkillEffectName.PetSkill_Bigger_1, 0.7f);
					return true;
				}
				break;
			case KSkillItem.petSkillType.BonusCharacterFiller_Random:
				if (petSkillCoolingTime <= 0)
				{
					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();
					AddSkillEffect(SkillEffectName.PetSkill_BonusTimeFontRandom_1, 0.7f);
					return true;
				}
				break;
			case KSkillItem.petSkillType.BonusCharacterFiller_Effective:
				if (petSkillCoolingTime <= 0)
				{
					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();
					AddSkillEffect(SkillEffectName.PetSkill_BonusTimeFontAbs_1, 0.7f);
					return true;
				}
				break;
			case KSkillItem.petSkillType.BonusStar:
				if (petSkillCoolingTime <= 0)
				{
					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();
					// The cooldown restarts even when the pet has no shoot prefab, in which case
					// no effect is started.
					if (kPet.skillShootPrefab)
					{
						AddSkillEffect(SkillEffectName.PetSkill_BonusStar_1, 0.7f);
					}
					return true;
				}
				break;
			case KSkillItem.petSkillType.TransformStarToCoin:
				if (petSkillCoolingTime <= 0)
				{
					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();
					if (kPet.skillShootPrefab)
					{
						AddSkillEffect(SkillEffectName.PetSkill_BonusStarToCoin_1, 0.7f);
					}
					return true;
				}
				break;
			// The revive pet has no cooldown: while the use count is below the skill value, each
			// call that gets here revives, e.g. the first two with a value of 2.
			case KSkillItem.petSkillType.RevivePlayer:
				if (kPet.countRelationshipSkill < kPet.petPro.AcquireSelfSkillValue())
				{
					kPet.countRelationshipSkill++;
					PetSkillAngel();
					return true;
				}
				break;
			// From here on, a firing skill still ends in the final return false; only the cases
			// above return true when they fire.
			case KSkillItem.petSkillType.MagnetEffect:
				if (petSkillCoolingTime <= 0)
				{
					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();
					AddSkillEffect(SkillEffectName.PetSkill_Magnet_1, 0.7f);
				}
				break;
			case KSkillItem.petSkillType.ClearObstacle:
				if (petSkillCoolingTime <= 0)
				{
					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();
					AddSkillEffect(SkillEffectName.PetSkill_Football_1, 0.7f);
				}
				break;

			case KSkillItem.petSkillType.BonusCoin:
				if (petSkillCoolingTime <= 0)
				{

					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();
					AddSkillEffect(SkillEffectName.PetSkill_BonusCoinBigger_1, 0.7f);
				}
				break;

			case KSkillItem.petSkillType.RandomSkill:
				if (petSkillCoolingTime <= 0)
				{

					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();
					AddSkillEffect(SkillEffectName.PetSkill_Random_1, 0.7f);
				}
				break;

			case KSkillItem.petSkillType.CoinRain:
				if (petSkillCoolingTime <= 0)
				{

					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();
					AddSkillEffect(SkillEffectName.PetSkill_CoinRain_1, 0.7f);
				}
				break;

			// The snow ball flag is set before the _1 stage and cleared by the PetSkill_IceBall_2
			// completion.
			case KSkillItem.petSkillType.ChangeToSnowBall:
				if (petSkillCoolingTime <= 0)
				{

					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();
					kPet.isSnowBallSkill = true;
					AddSkillEffect(SkillEffectName.PetSkill_IceBall_1, 0.7f);
				}
				break;

			case KSkillItem.petSkillType.AddHP:
				if (petSkillCoolingTime <= 0)
				{

					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();
					AddSkillEffect(SkillEffectName.PetSkill_AddHp_1, 0.7f);
				}
				break;

			case KSkillItem.petSkillType.Obs2Coin:
				if (petSkillCoolingTime <= 0)
				{

					kPet.countRelationshipSkill++;
					petSkillCoolingTime = kPet.petPro.AcquireSelfSkillValue();
					AddSkillEffect(SkillEffectName.PetSkill_Obs2Coin_1, 0.7f);
				}
				break;
			default:
				break;
		}
		return false;
	}

	/// <summary>
	/// Pet revive: heals by the pet's second skill value as a fraction of hpMax, then carries the
	/// player along a 3-second linear path while the pet follows above. The pet's run state is
	/// switched off until PetSkillAngelComplete turns it back on.
	/// </summary>
	private void PetSkillAngel()
	{
		KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
		KPet.Instance.PlayFX("petSkill_AngelTail");
		KPlayer.Instance.kPlayerModel.SetModule("angel", true);
		KPet.Instance.SetModule("wing", true);
		KPet.Instance.startRun = false;
		AddLife(KPet.Instance.petPro.AcquireSelfSkillValue2());

		// Path points: the start, 20 units along the player's up axis, and 40 world units up plus
		// 10 along the player's forward axis.
		Vector3[] path = new Vector3[]{
			KPlayer.Instance._transform.position,
			KPlayer.Instance._transform.position + KPlayer.Instance._transform.up * 20,
			KPlayer.Instance._transform.position + Vector3.up * 40 + KPlayer.Instance._transform.forward * 10};
		HOTween.To(
			KPlayer.Instance._transform,
			3,
			new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Linear))
			.Ease(EaseType.Linear)
			.OnUpdate(UpdatePetPos)
			.OnComplete(PetSkillAngelComplete));
		KGameCamera.Instance.ChangeState("HoleOuting");
		KPlayer.Instance.kPlayerModel.PlayAnimation(KPlayerModel.AnimatorState.RopeMode, false);
		KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.Skill2, false);
	}

	/// <summary>
	/// Tween update callback; keeps the pet 3 units above the player at every step of the flight.
	/// </summary>
	private void UpdatePetPos()
	{
		KPet.Instance.transform.position = KPlayer.Instance._transform.position + petOverPlayerOffset;
	}

	/// <summary>
	/// Lands the revive: moves the controller's helper and movePosition by the same 40-up,
	/// 10-forward offset measured from the helper, clears the angel visuals and cancels the game
	/// over. The player then gets 5 seconds of blink and hole immunity plus a small spring jump.
	/// </summary>
	private void PetSkillAngelComplete()
	{
		KPlayer.Instance.kPlayerController.transformHelper.position
			= KPlayer.Instance.kPlayerController.movePosition
			= KPlayer.Instance.kPlayerController.transformHelper.position + Vector3.up * 40 + KPlayer.Instance.kPlayerController.transformHelper.forward * 10;
		KPet.Instance.SetModule("wing", false);
		KPlayer.Instance.kPlayerModel.SetModule("angel", false);
		KPet.Instance.StopFX("petSkill_AngelTail");
		KPlayer.Instance.kPlayerModel.PlayFX("revive");
		KPet.Instance.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
		KPet.Instance.startRun = true;
		CancelGameOver();
		IgnoreHole(5);
		Flash(5);
		// Besides the jump, this sets jumpSpeedAddOnce to 0 and may grant the 8-second magnet.
		SpringJump(0.3f, 0);
	}

	/// <summary>
	/// Re-entry guard: AddSkillEffect calls UpdateTimers, and completions called by UpdateTimers
	/// can call AddSkillEffect again.
	/// </summary>
	private bool isUpdatingTimers;

	/// <summary>
	/// Subtracts one frame's time from every timer and completes those at or below zero. Items are
	/// taken out of the list before their completion runs, so handlers see a list without them.
	/// </summary>
	public virtual void UpdateTimers()
	{
		if (isUpdatingTimers) return;
		isUpdatingTimers = true;
		try
		{
			timerItemI = timerItems.Count;

			while (timerItemI-- > 0)
			{
				timerItem = timerItems[timerItemI];
				timerItem.time -= Time.deltaTime;
				if (timerItem.time <= 0)
				{
					// Removing before completing lets a handler add a new timer with the same
					// name; the new item lands at the end of the list, past the index this loop
					// has already passed.
					timerItems.RemoveAt(timerItemI);
					OnTimerItemComplete(timerItem);
				}
			}
		}
		finally
		{
			// The finally block clears the guard even if a handler throws, so later updates are
			// not blocked for good.
			isUpdatingTimers = false;
		}
	}

	/// <summary>
	/// Blinks the player while isFlash is set by swapping between zero scale and
	/// KPlayer.Instance.scale.
	/// </summary>
	public virtual void updateFlash()
	{
		if (KPlayer.Instance.isFlash)
		{
			// After a reset to 4, the post-decrement reaches the check at 0 on the fifth call, so
			// visibility flips every five calls.
			if (countFrameToFlash-- <= 0)
			{
				countFrameToFlash = 4;
				isFlashNone = !isFlashNone;
				if (isFlashNone)
				{
					KPlayer.Instance._transform.localScale = scaleNone;
				}
				else
				{
					KPlayer.Instance._transform.localScale = new Vector3(
						KPlayer.Instance.scale,
						KPlayer.Instance.scale,
						KPlayer.Instance.scale);
				}
			}
		}
	}

	/// <summary>
	/// Replays work put off while on a rope. A stored mini-game takes priority and is consumed
	/// before BonusTime runs again; only when none is stored does a pending player skill get a
	/// forced check.
	/// </summary>
	public virtual void CheckSkillLose()
	{
		if (bonusTimeLose > 0)
		{
			float lose = bonusTimeLose;
			bonusTimeLose = 0;
			BonusTime(lose);
			return;
		}

		if (playerSkillLose != KSkillItem.playerSkillType.None)
		{
			CheckPlayerSkill(SkillCondition.None, true);
			return;
		}
	}

	/// <summary>
	/// Per-call check of the player's skill, by type. Button skills tick their cooldown on Time
	/// calls and update the widget. The icon is hidden while the skill is active, or while it is
	/// ready but a blocking state such as a rope, pig, wave or mini-game holds. SecondLife instead
	/// reacts to deaths.
	/// </summary>
	public virtual bool CheckPlayerSkill(SkillCondition condition, bool force = false)
	{
		// Both flags start false, so skill types without a case end with the icon hidden.
		isActivePlayerSkill = false;
		isPlayerSkillIconShowAble = false;
		skillKFX = KPlayer.Instance.playerPro.GetSkillKfx();
		switch (KPlayer.Instance.playerPro.GetPlayerSkillType())
		{
			// Any condition other than Time returns before IconsDisplay, so the icon keeps its
			// last state.
			case KSkillItem.playerSkillType.MagenetWhenRecover:
				if (condition != SkillCondition.Time) return false;
				if (!isPlayerSkillReady)
				{
					playerSkillCoolingTime -= Time.deltaTime;
					KGameRWidget.Instance.Skill(KSkillItem.playerSkillType.MagenetWhenRecover, playerSkillCoolingTime, playerSkillCoolingTimeTotal);
					isPlayerSkillReady = playerSkillCoolingTime < 0;
				}
				// During cooldown only the active flag hides the icon: the blocking states count
				// only once the skill is ready.
				if (KPlayer.Instance.isMagnet || isPlayerSkillReady && (KPlayer.Instance.isOnRope || KPlayer.Instance.isRidePig || KPlayer.Instance.isCao || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave))
				{

				}
				else
				{
					isPlayerSkillIconShowAble = true;
				}
				break;
			case KSkillItem.playerSkillType.Skateboard:
				if (condition != SkillCondition.Time) return false;

				if (!isPlayerSkillReady)
				{
					playerSkillCoolingTime -= Time.deltaTime;
					KGameRWidget.Instance.Skill(KSkillItem.playerSkillType.Skateboard, playerSkillCoolingTime, playerSkillCoolingTimeTotal);
					isPlayerSkillReady = playerSkillCoolingTime < 0;
				}
				if (KPlayer.Instance.isOnSkid || isPlayerSkillReady && (KPlayer.Instance.isOnRope || KPlayer.Instance.isRidePig || KPlayer.Instance.isCao || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave))
				{

				}
				else
				{
					isPlayerSkillIconShowAble = true;
				}
				break;
			// SecondLife fires on a car, wall or HP death, but never on a wave. It is limited to
			// skillValue2 uses: with 1, the first death revives and the second does not. It alone
			// makes this method return true.
			case KSkillItem.playerSkillType.SecondLife:
				if (condition != SkillCondition.Dead_Car
					&& condition != SkillCondition.Dead_Wall
					&& condition != SkillCondition.Dead_HP)
					return false;
				if (KPlayer.Instance.isOnWave) return false;
				if (KPlayer.Instance.skillUseCount >= KPlayer.Instance.skillValue2) return false;
				KPlayer.Instance.skillUseCount++;
				AddSkillEffect(SkillEffectName.PlayerSkill_Revive, 0.2f);
				isActivePlayerSkill = true;
				break;
			case KSkillItem.playerSkillType.ReleaseBlackDog:
				if (condition != SkillCondition.Time) return false;
				if (!isPlayerSkillReady)
				{
					playerSkillCoolingTime -= Time.deltaTime;
					KGameRWidget.Instance.Skill(KSkillItem.playerSkillType.ReleaseBlackDog, playerSkillCoolingTime, playerSkillCoolingTimeTotal);
					isPlayerSkillReady = playerSkillCoolingTime < 0;
				}
				if (KPlayer.Instance.isBlackDog || isPlayerSkillReady && (KPlayer.Instance.isSpeedUp || KPlayer.Instance.isOnRope || KPlayer.Instance.isBlower || KPlayer.Instance.isRidePig || KPlayer.Instance.isCao || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave))
				{

				}
				else
				{
					isPlayerSkillIconShowAble = true;
				}
				break;
			case KSkillItem.playerSkillType.AddCoin:
				if (condition != SkillCondition.Time) return false;
				if (!isPlayerSkillReady)
				{
					playerSkillCoolingTime -= Time.deltaTime;
					isPlayerSkillReady = playerSkillCoolingTime < 0;
					KGameRWidget.Instance.Skill(KSkillItem.playerSkillType.AddCoin, playerSkillCoolingTime, playerSkillCoolingTimeTotal);
				}
				if (KPlayer.Instance.isGym || isPlayerSkillReady && (KPlayer.Instance.isSpeedUp || KPlayer.Instance.isOnRope || KPlayer.Instance.isBlower || KPlayer.Instance.isRidePig || KPlayer.Instance.isCao || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave))
				{

				}
				else
				{
					isPlayerSkillIconShowAble = true;
				}
				break;
			case KSkillItem.playerSkillType.SummonCar:
				if (condition != SkillCondition.Time) return false;
				if (!isPlayerSkillReady)
				{
					playerSkillCoolingTime -= Time.deltaTime;
					isPlayerSkillReady = playerSkillCoolingTime < 0;
					KGameRWidget.Instance.Skill(KSkillItem.playerSkillType.SummonCar, playerSkillCoolingTime, playerSkillCoolingTimeTotal);
				}
				if (KPlayer.Instance.isDriveCar || isPlayerSkillReady && (speedUpDisable || KPlayer.Instance.isBigger || KPlayer.Instance.isOnRope || KPlayer.Instance.isBlower || KPlayer.Instance.isRidePig || KPlayer.Instance.isCao || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave))
				{

				}
				else
				{
					isPlayerSkillIconShowAble = true;
				}
				break;
			case KSkillItem.playerSkillType.GuardianBasketBall:
				if (condition != SkillCondition.Time) return false;
				if (!isPlayerSkillReady)
				{
					playerSkillCoolingTime -= Time.deltaTime;
					isPlayerSkillReady = playerSkillCoolingTime < 0;
					KGameRWidget.Instance.Skill(KSkillItem.playerSkillType.GuardianBasketBall, playerSkillCoolingTime, playerSkillCoolingTimeTotal);
				}
				if (KPlayer.Instance.isBasketball || isPlayerSkillReady && (speedUpDisable || KPlayer.Instance.isOnRope || KPlayer.Instance.isCao || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave))
				{

				}
				else
				{
					isPlayerSkillIconShowAble = true;
				}
				break;
			case KSkillItem.playerSkillType.SpeedupAndSpring:
				if (condition != SkillCondition.Time) return false;
				if (!isPlayerSkillReady)
				{
					playerSkillCoolingTime -= Time.deltaTime;
					isPlayerSkillReady = playerSkillCoolingTime < 0;
					KGameRWidget.Instance.Skill(KSkillItem.playerSkillType.SpeedupAndSpring, playerSkillCoolingTime, playerSkillCoolingTimeTotal);
				}
				if (KPlayer.Instance.isSpringShooe || isPlayerSkillReady && (speedUpDisable || KPlayer.Instance.isOnRope || KPlayer.Instance.isCao || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave))
				{

				}
				else
				{
					isPlayerSkillIconShowAble = true;
				}
				break;
			case KSkillItem.playerSkillType.DevilRocket:
				if (condition != SkillCondition.Time) return false;
				if (!isPlayerSkillReady)
				{
					playerSkillCoolingTime -= Time.deltaTime;
					isPlayerSkillReady = playerSkillCoolingTime < 0;
					KGameRWidget.Instance.Skill(KSkillItem.playerSkillType.DevilRocket, playerSkillCoolingTime, playerSkillCoolingTimeTotal);
				}
				if (KPlayer.Instance.isRpg || isPlayerSkillReady && (speedUpDisable || KPlayer.Instance.isOnRope || KPlayer.Instance.isBlower || KPlayer.Instance.isRidePig || KPlayer.Instance.isCao || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave))
				{

				}
				else
				{
					isPlayerSkillIconShowAble = true;
				}
				break;
			case KSkillItem.playerSkillType.SpeedupPackage:
				if (condition != SkillCondition.Time) return false;
				if (!isPlayerSkillReady)
				{
					playerSkillCoolingTime -= Time.deltaTime;
					isPlayerSkillReady = playerSkillCoolingTime < 0;
					KGameRWidget.Instance.Skill(KSkillItem.playerSkillType.SpeedupPackage, playerSkillCoolingTime, playerSkillCoolingTimeTotal);
				}
				if (KPlayer.Instance.isRunBag || isPlayerSkillReady && (speedUpDisable || KPlayer.Instance.isOnRope || KPlayer.Instance.isBlower || KPlayer.Instance.isRidePig || KPlayer.Instance.isCao || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave))
				{

				}
				else
				{
					isPlayerSkillIconShowAble = true;
				}
				break;
			case KSkillItem.playerSkillType.FreezeObstacle:
				if (condition != SkillCondition.Time) return false;
				if (!isPlayerSkillReady)
				{
					playerSkillCoolingTime -= Time.deltaTime;
					isPlayerSkillReady = playerSkillCoolingTime < 0;
					KGameRWidget.Instance.Skill(KSkillItem.playerSkillType.FreezeObstacle, playerSkillCoolingTime, playerSkillCoolingTimeTotal);
				}
				if (KPlayer.Instance.isGuitar || isPlayerSkillReady && (KPlayer.Instance.isOnRope || KPlayer.Instance.isBlower || KPlayer.Instance.isRidePig || KPlayer.Instance.isCao || (KPet.Instance != null && KPet.Instance.isSnowBallSkill) || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave))
				{

				}
				else
				{
					isPlayerSkillIconShowAble = true;
				}
				break;
			case KSkillItem.playerSkillType.Telesport:
				if (condition != SkillCondition.Time) return false;
				if (!isPlayerSkillReady)
				{
					playerSkillCoolingTime -= Time.deltaTime;
					isPlayerSkillReady = playerSkillCoolingTime < 0;
					KGameRWidget.Instance.Skill(KSkillItem.playerSkillType.Telesport, playerSkillCoolingTime, playerSkillCoolingTimeTotal);
				}
				if (KPlayer.Instance.isWing || isPlayerSkillReady && (KPlayer.Instance.isBigger || KPlayer.Instance.isOnRope || KPlayer.Instance.isBlower || KPlayer.Instance.isRidePig || KPlayer.Instance.isCao || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave))
				{

				}
				else
				{
					isPlayerSkillIconShowAble = true;
				}
				break;
			case KSkillItem.playerSkillType.CrazyShoot:
				if (condition != SkillCondition.Time) return false;
				if (!isPlayerSkillReady)
				{
					playerSkillCoolingTime -= Time.deltaTime;
					isPlayerSkillReady = playerSkillCoolingTime < 0;
					KGameRWidget.Instance.Skill(KSkillItem.playerSkillType.CrazyShoot, playerSkillCoolingTime, playerSkillCoolingTimeTotal);
				}
				if (KPlayer.Instance.isGun || isPlayerSkillReady && (KPlayer.Instance.isOnRope || KPlayer.Instance.isBlower || KPlayer.Instance.isRidePig || KPlayer.Instance.isCao || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave))
				{

				}
				else
				{
					isPlayerSkillIconShowAble = true;
				}
				break;
		}
		KGameRWidget.Instance.IconsDisplay(isPlayerSkillIconShowAble);

		// 引导
		if (needGuidePlayerSkill && isPlayerSkillIconShowAble && isPlayerSkillReady && KGameState.GetInt("playerSkillGuide") < 1)
		{
			// The guide opens at most once per stored counter and once per mode instance, and only
			// when the icon is shown and the skill is ready.
			KGameState.SetInt("playerSkillGuide", KGameState.GetInt("playerSkillGuide") + 1);
			needGuidePlayerSkill = false;
			KNGUIController.Instance.OpenGameGuide("点击这个“技能按钮”来使出绝招吧！", true, false, null, false, false);
		}

		return isActivePlayerSkill;

	}

	/// <summary>
	/// Releases the given skill when its cooldown has gone below zero. The cooldown then holds a
	/// large sentinel until the effect's completion sets the real value. During a game over the
	/// skill is put on cooldown and hidden instead.
	/// </summary>
	public bool ReleasePlayerSkill(KSkillItem.playerSkillType playerKillType)
	{
		if (isGameOver || isGameOverStart)
		{
			playerSkillCoolingTime = KPlayer.Instance.skillValue1;
			isPlayerSkillReady = false;
			KGameRWidget.Instance.IconsDisplay(false);
			return false;
		}

		isActivePlayerSkill = false;

		switch (playerKillType)
		{
			case KSkillItem.playerSkillType.MagenetWhenRecover:
				if (playerSkillCoolingTime < 0)
				{
					// 99999, like 9999 for AddCoin, keeps the cooldown far above zero, so another
					// release can't pass the check while the effect runs.
					playerSkillCoolingTime = 99999;
					Magnet(KPlayer.Instance.skillValue2);
					AddSkillEffect(SkillEffectName.PlayerSkill_Magnet, KPlayer.Instance.skillValue2);
					KPlayer.Instance.skillUseCount += 1;
					isActivePlayerSkill = true;
				}

				break;
			case KSkillItem.playerSkillType.Skateboard:
				if (playerSkillCoolingTime < 0)
				{
					playerSkillCoolingTime = 99999;
					AddSkillEffect(SkillEffectName.PlayerSkill_Skid, KPlayer.Instance.skillValue2);
					KPlayer.Instance.skillUseCount += 1;
					isActivePlayerSkill = true;
				}

				break;

			case KSkillItem.playerSkillType.ReleaseBlackDog:
				if (playerSkillCoolingTime < 0)
				{
					playerSkillCoolingTime = 99999;
					AddSkillEffect(SkillEffectName.PlayerSkill_BlackDog, KPlayer.Instance.skillValue2);
					KPlayer.Instance.skillUseCount += 1;
					isActivePlayerSkill = true;
				}
				break;

			case KSkillItem.playerSkillType.AddCoin:
				if (playerSkillCoolingTime < 0)
				{
					playerSkillCoolingTime = 9999;
					AddSkillEffect(SkillEffectName.PlayerSkill_Gym, KPlayer.Instance.skillValue2);
					KPlayer.Instance.skillUseCount += 1;
					isActivePlayerSkill = true;
				}
				break;

			// The car also doubles the speed, grants hole immunity for the same skillValue2
			// seconds and switches the camera to P_SpeedUp.
			case KSkillItem.playerSkillType.SummonCar:
				if (playerSkillCoolingTime < 0)
				{
					playerSkillCoolingTime = 99999;
					AddSkillEffect(SkillEffectName.PlayerSkill_Car, KPlayer.Instance.skillValue2);
					AddSkillEffect(SkillEffectName.SpeedUpOnly, KPlayer.Instance.skillValue2);
					IgnoreHole(KPlayer.Instance.skillValue2);
					KGameCamera.Instance.ChangeState("P_SpeedUp");
					KPlayer.Instance.skillUseCount += 1;
					isActivePlayerSkill = true;
				}
				break;
			case KSkillItem.playerSkillType.GuardianBasketBall:
				if (playerSkillCoolingTime < 0)
				{
					playerSkillCoolingTime = 99999;
					AddSkillEffect(SkillEffectName.PlayerSkill_Basketball, KPlayer.Instance.skillValue2);
					IgnoreHole(KPlayer.Instance.skillValue2);
					KPlayer.Instance.skillUseCount += 1;
					isActivePlayerSkill = true;
				}

				break;
			case KSkillItem.playerSkillType.SpeedupAndSpring:
				if (playerSkillCoolingTime < 0)
				{
					playerSkillCoolingTime = 99999;
					AddSkillEffect(SkillEffectName.PlayerSkill_SpringShooe, KPlayer.Instance.skillValue2);
					KPlayer.Instance.skillUseCount += 1;
					isActivePlayerSkill = true;
				}

				break;
			case KSkillItem.playerSkillType.DevilRocket:
				if (playerSkillCoolingTime < 0)
				{
					playerSkillCoolingTime = 99999;
					AddSkillEffect(SkillEffectName.PlayerSkill_Rpg, KPlayer.Instance.skillValue2);
					KPlayer.Instance.skillUseCount += 1;
					isActivePlayerSkill = true;
				}

				break;
			case KSkillItem.playerSkillType.SpeedupPackage:
				if (playerSkillCoolingTime < 0)
				{
					playerSkillCoolingTime = 99999;
					AddSkillEffect(SkillEffectName.PlayerSkill_RunBag, KPlayer.Instance.skillValue2);
					KPlayer.Instance.skillUseCount += 1;
					isActivePlayerSkill = true;
				}

				break;
			case KSkillItem.playerSkillType.FreezeObstacle:
				if (playerSkillCoolingTime < 0)
				{
					playerSkillCoolingTime = 99999;
					AddSkillEffect(SkillEffectName.PlayerSkill_Guitar, KPlayer.Instance.skillValue2);
					KPlayer.Instance.skillUseCount += 1;
					isActivePlayerSkill = true;
				}

				break;
			case KSkillItem.playerSkillType.Telesport:
				if (playerSkillCoolingTime < 0)
				{
					playerSkillCoolingTime = 99999;
					AddSkillEffect(SkillEffectName.PlayerSkill_Wing, KPlayer.Instance.skillValue2);
					KPlayer.Instance.skillUseCount += 1;
					isActivePlayerSkill = true;
				}

				break;
			case KSkillItem.playerSkillType.CrazyShoot:
				if (playerSkillCoolingTime < 0)
				{
					playerSkillCoolingTime = 99999;
					AddSkillEffect(SkillEffectName.PlayerSkill_Gun, KPlayer.Instance.skillValue2);
					KPlayer.Instance.skillUseCount += 1;
					isActivePlayerSkill = true;
				}

				break;
		}
		// A successful release ends any flight and plays the player's skill voice line.
		if (isActivePlayerSkill)
		{
			KPlayer.Instance.EndFly(false);
			KGameSource.Instance.PlayVoice(KPlayer.Instance.playerName, "skill", true);
		}
		return isActivePlayerSkill;
	}

	/// <summary>
	/// Frame-based timers for coin rain, gun fire and the Wing dash. They count calls, not seconds,
	/// so the rate depends on how often this is called.
	/// </summary>
	public void updateDelay()
	{
		if (petSkillCoinRain)
		{
			rainDelay++;
			if (rainDelay > 40)
			{
				// After a drop, the counter restarts at 0 to 29, so the next coin comes after 12
				// to 41 calls.
				rainDelay = UnityEngine.Random.Range(0, 30);
				GameObject proj = KSpawnPool.Spawn(KPet.Instance.skillShootPrefab, KPet.Instance.transform.position, Quaternion.identity);
				KGameSource.Instance.PlaySound("dropCoin");
			}
		}

		if (KPlayer.Instance.isGun)
		{
			shootDelay++;
			// Fires once every 17 calls, playing bullet1 or bullet2 and spawning the prefab one
			// unit ahead of the right hand.
			if (shootDelay > 16)
			{
				shootDelay = 0;
				KGameSource.Instance.PlaySound("bullet" + UnityEngine.Random.Range(1, 3));
				KPlayer.Instance.kPlayerModel.PlayFX("spark");
				Object.Instantiate(KPlayer.Instance.blackDogPrefab,
					KPlayer.Instance.kPlayerModel.handRight.position + KPlayer.Instance.kPlayerController.transformHelper.forward * 1,
					KPlayer.Instance.kPlayerController.transformHelper.rotation);
			}
		}

		if (KPlayer.Instance.isWing)
		{
			wingDelay++;
			// At 60 the dash ends: after a 0.5-second delay the player tweens back to full scale
			// and speed returns to normal. Resetting to 0 puts the next dash 50 calls away.
			if (wingDelay == 60)
			{
				if (scaleTweener != null)
				{
					scaleTweener.Complete();
					scaleTweener.Kill();
				}
				KPlayer.Instance.kPlayerModel.transform.localPosition = Vector3.zero;
				KPlayer.Instance.kPlayerModel.PlayFX("appear");
				KGameSource.Instance.PlaySound("appear2");
				scaleTweener = HOTween.To(
					KPlayer.Instance._transform,
					0.4f,
					new TweenParms()
						.Prop("localScale", new Vector3(1, 1, 1))
						.OnComplete(OnScaleToNormal)
						.Ease(EaseType.EaseOutCubic)
						.Delay(0.5f));
				speedDouble = 1;
				HpToSpeed(KPlayer.Instance);
				wingDelay = 0;
			}
			else if (wingDelay == 50)
			{
				// At 50 a dash is used; once wingCount drops below zero the Wing skill is removed
				// instead of dashing.
				wingCount--;
				if (wingCount < 0)
				{
					RemoveSkillEffect(SkillEffectName.PlayerSkill_Wing);
				}
				else
				{
					if (scaleTweener != null)
					{
						scaleTweener.Complete();
						scaleTweener.Kill();
					}

					KPlayer.Instance.kPlayerModel.changeMaterial("white");
					KGameSource.Instance.PlaySound("appear1");
					// The squash tween flattens x to 0 with a white material; its callback then
					// moves the model far away until the restore at 60.
					scaleTweener = HOTween.To(
						KPlayer.Instance._transform,
						0.4f,
						new TweenParms()
							.Prop("localScale", new Vector3(0, 1, 1))
							.OnComplete(OnNormalToScale)
							.Ease(EaseType.EaseOutElastic));
					// A tenfold multiplier: base speed 20 becomes 200 for the dash.
					speedDouble = 10;
					HpToSpeed(KPlayer.Instance);
				}
			}
		}
	}

	/// <summary>
	/// Passes travelled distance on to the game manager.
	/// </summary>
	public virtual void AddDis(float deltaDis)
	{
		KGameManager.Instance.AddDist(deltaDis);
	}

	/// <summary>
	/// Finishes giant mode after the shrink: animation speed back to 1, flag and scale reset, then
	/// two seconds of hole immunity and blink.
	/// </summary>
	private void OnBigToNormal()
	{
		KPlayer.Instance.kPlayerModel.SetAnimatorStateSpeed(KPlayerModel.AnimatorState.All, 1, true);
		KPlayer.Instance.isBigger = false;
		KPlayer.Instance.SetScale(1);
		IgnoreHole(2);
		Flash(2);
	}

	/// <summary>
	/// Moves the model 9999 units up its local y axis so it is out of view while squashed.
	/// </summary>
	private void OnNormalToScale()
	{
		KPlayer.Instance.kPlayerModel.transform.localPosition = new Vector3(0, 9999, 0);
	}

	/// <summary>
	/// Restores the model's own material after the white dash material.
	/// </summary>
	private void OnScaleToNormal()
	{
		KPlayer.Instance.kPlayerModel.changeMaterial("self");
	}

	/// <summary>
	/// Working fields for OnScreenTouch, reused on each tap.
	/// </summary>
	Ray ray;
	[HideInInspector]
	public RaycastHit raycaseHit;
	KItem kItem;
	KItemScoreItem kItemScoreItem;
	KItemObstacle kItemObstacle;
	/// <summary>
	/// Handles a tap by raycasting from the camera through the screen point, up to 100 units on the
	/// click layer, and reacting to the item hit. Taps are ignored while unClickAble is set.
	/// </summary>
	public virtual void OnScreenTouch(Vector3 screenPoint)
	{
		if (unClickAble) return;
		ray = KGameCamera.Instance.CAMERA.ScreenPointToRay(screenPoint);
		Debug.DrawRay(ray.origin, ray.direction * 10, Color.yellow);
		if (Physics.Raycast(ray.origin, ray.direction, out raycaseHit, 100, KGameManager.layerMaskClick.value))
		{
			kItem = raycaseHit.collider.gameObject.GetComponent<KItem>();
			if (kItem != null)
			{
				// All chicken kinds add to the whiteChicken counter, by 1, 2, 5 or 10, and report
				// the new total with the hit position.
				switch (kItem.itemName)
				{
					case "chicken":
						kItemObstacle = kItem as KItemObstacle;
						KGameManager.Instance.AddObjectNum(KGameManager.whiteChicken, 1);
						OnHitChicken(KGameManager.whiteChicken, KGameManager.Instance.ReadOjbectNum(KGameManager.whiteChicken), kItemObstacle.transform.position);
						kItemObstacle.OnHit();
						break;
					case "bigChicken":
						kItemObstacle = kItem as KItemObstacle;
						KGameManager.Instance.AddObjectNum(KGameManager.whiteChicken, 2);
						(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("chicken_2");
						OnHitChicken(KGameManager.whiteChicken, KGameManager.Instance.ReadOjbectNum(KGameManager.whiteChicken), kItemObstacle.transform.position);
						kItemObstacle.OnHit();
						break;
					case "goldChicken":
						kItemObstacle = kItem as KItemObstacle;
						KGameManager.Instance.AddObjectNum(KGameManager.whiteChicken, 5);
						(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("chicken_5");
						OnHitChicken(KGameManager.whiteChicken, KGameManager.Instance.ReadOjbectNum(KGameManager.whiteChicken), kItemObstacle.transform.position);
						kItemObstacle.OnHit();
						break;
					case "blueChicken":
						kItemObstacle = kItem as KItemObstacle;
						KGameManager.Instance.AddObjectNum(KGameManager.whiteChicken, 10);
						(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("chicken_10");
						OnHitChicken(KGameManager.whiteChicken, KGameManager.Instance.ReadOjbectNum(KGameManager.whiteChicken), kItemObstacle.transform.position);
						kItemObstacle.OnHit();
						break;
					// A big star is collected directly by the tap.
					case "bigStar":
						kItemScoreItem = kItem as KItemScoreItem;
						kItemScoreItem.Collected();
						break;
					default:
						break;
				}
			}
		}
	}

	/// <summary>
	/// Empty virtual hooks. In this class UpdateTimers is called only from AddSkillEffect, and
	/// updateFlash and updateDelay are not called at all.
	/// </summary>
	public virtual void FixedUpdate()
	{
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Reports one box to GetABoxEvent listeners, if there are any.
	/// </summary>
	public virtual void OnGetABox()
	{
		if (KIGameMode.GetABoxEvent != null)
		{
			KIGameMode.GetABoxEvent(1);
		}
	}

	#endregion

	#region util

	/// <summary>
	/// Base timer entry. type selects the completion path in OnTimerItemComplete: 1 for particles,
	/// 2 for skill effects, and any other value is ignored.
	/// </summary>
	public class TimerItem
	{
		public int type;
		/// <summary>
		/// Remaining seconds; UpdateTimers subtracts the frame time and completes the item at or
		/// below zero.
		/// </summary>
		public float time;
	}

	/// <summary>
	/// Particle timer: prefab is the key in particleSystems, and obj is the instance that gets
	/// deactivated and reused.
	/// </summary>
	public class TimerItemParticle : TimerItem
	{
		public KFx prefab;
		public KFx obj;
	}

	/// <summary>
	/// Skill-effect timer; the name links it back to its skillEffects entry and chooses the
	/// completion case.
	/// </summary>
	public class TimerItemSkillEffect : TimerItem
	{
		public SkillEffectName skillEffectName;
	}
	#endregion
}
