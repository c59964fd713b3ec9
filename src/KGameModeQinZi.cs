/*
 * Runs a level mode in which the player races with a group of related characters that can be
 * swapped mid-run, while obstacles, chickens and collectables change score, HP and skill effects.
 * startMode spawns the selected character plus unlocked relatives, then plays a scripted camera
 * fly-through (or skips it) before StartRun sets state 1. setEnable wires HitPlayer,
 * CollectPlayer, ChangeCameraState and the timer's OnTimeOver to static events, so gameplay reacts
 * through those callbacks. FixedUpdate drives an integer state: 1 runs and drains HP, -2 counts
 * down after StartGameOver, and -3 follows GameOver; Revive, ReviveByUI and CancelGameOver return
 * the run to state 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class KGameModeQinZi : KIGameMode 
{

	private static Dictionary<string, int> da;
	private static Dictionary<string, int> db;
	/// <summary>
	/// Name of the first unlocked relative, shown as the next character when at least one can be
	/// swapped in; the UnAble name is the fallback for the first locked one.
	/// </summary>
	private string nextPlayerNameAble = string.Empty;
	private string nextPlayerNameUnAble = string.Empty;
	
	/// <summary>
	/// playerIndex is the slot in kPlayers currently controlled; playerIndexNext is the slot the
	/// swap widget announces as coming next.
	/// </summary>
	private int playerIndex = 0;
	private int playerIndexNext = 0;
	private KPlayer playerNext = null;
	private KPlayer[] kPlayers = null;
	private KPlayer tempKPlayer = null;
	
	/// <summary>
	/// Number of relatives that were unlocked and spawned; kPlayers holds this many plus the
	/// starting character.
	/// </summary>
	private int useAbleCount = 0;
	private bool turn = false;
	
	/// <summary>
	/// Seconds spent in state -2 between StartGameOver and GameOver; timeGameOver counts down from
	/// this value.
	/// </summary>
	private float delayGameOver = 5f;
	private float timeGameOver = 0f;
	private KIGameMode.GameOverType gameOverType;

	/// <summary>
	/// Number of the path camera played next during the intro; startMode always sets it to 3, and
	/// onCameraComplete finishes the intro once it passes 4.
	/// </summary>
	private int featureCameraIndex = 3 ;
	/// <summary>
	/// Point the camera looks at during the intro; it is created once in startMode and moved along
	/// the "target" path.
	/// </summary>
	private Transform target = null;
	private static Dictionary<string, int> dd;
	private static Dictionary<string, int> df;
	private static Dictionary<string, int> dg;
	private static Dictionary<string, int> dh;
	private Dictionary<string, KPlayerModel> otherPlayer;

	private KLevelChicken kLevelChicken = null;
	
	public KGameModeQinZi() 
	{
		kLevelChicken = KLevelManager.Instance.loadLevel as KLevelChicken;
	}
	
	/// <summary>
	/// Events are detached with fresh delegate instances; this works because C# delegate removal
	/// compares target and method, not the instance. Instance is set to this for both true and
	/// false.
	/// </summary>
	public override void setEnable(bool value) 
	{
		if (value) 
		{
			KItemObstacle.HitEvent += new Action<KItemObstacle>(HitPlayer);
			KItemCollectable.CollectedEvent += new Action<KItemCollectable>(CollectPlayer);

		    KTriggerCamera.ChangeCameraEvent += new Action<KTriggerCamera>(ChangeCameraState);
            KAnimationPoint.AnimationPointEvent += new Action<KAnimationPoint>(OnFootDown);

			KAnimationPoint.AnimationPointTypeEvent += new Action<string>(OnAnimationPointType);
			
			KGameManager.DifficultyLevelChangedEvent += new Action<int>(OnDifficultyLevelChange);

			KGameTRWidget.TimeOver += new Action(OnTimeOver);
		}
		else
		{
			KItemObstacle.HitEvent -= new Action<KItemObstacle>(HitPlayer);
			KItemCollectable.CollectedEvent -= new Action<KItemCollectable>(CollectPlayer);

			KTriggerCamera.ChangeCameraEvent -= new Action<KTriggerCamera>(ChangeCameraState);
            KAnimationPoint.AnimationPointEvent -= new Action<KAnimationPoint>(OnFootDown);
			
			KAnimationPoint.AnimationPointTypeEvent -= new Action<string>(OnAnimationPointType);

			KGameManager.DifficultyLevelChangedEvent -= new Action<int>(OnDifficultyLevelChange);
			
			KGameTRWidget.TimeOver -= new Action(OnTimeOver);
		}
		KIGameMode.Instance = this;
	}

	void OnDifficultyLevelChange(int level)
	{ 

	}
	
	/// <summary>
	/// An effective "hpUpper" prop raises the HP cap and counts one use in the game manager.
	/// </summary>
	public override void startMode() 
	{
		tempFloat = KPurchasingItemManager.Instance.CheckEffectiveOfProp("hpUpper");
		if (tempFloat > 0f)
		{
			hpUpper = tempFloat;
			KGameManager.Instance.AddObjectNum(KGameManager.hpUpperKey, 1f );	
		}

		isInGame = true;

		UnityEngine.Object.Instantiate(KGameSource.Instance.GetGameModuleByName("GameCamera"));

		// A local array shadows the field: up to three characters are spawned here, then the field
		// is sized to match only the filled slots.
		KPlayer[] kPlayers = new KPlayer[ 3 ];
		KPlayer.Instance = kPlayers [ 0 ] = KPlayerManager.Instance.SpawnPlayer(KPurchasingItemManager.Instance.currentSelectedPlayer);
		
		string[] selfFamilys;
		// Player_09 and Player_10 are paired directly; any other character reads its
		// comma-separated family list from the player manager.
		switch (KPurchasingItemManager.Instance.currentSelectedPlayer)
		{
		case "Player_09":
			selfFamilys = new string[]{"Player_10"};
			break;
		case "Player_10":
			selfFamilys = new string[]{"Player_09"};
			break;
		default:
			selfFamilys = KPlayerManager.Instance.GetFamily(KPurchasingItemManager.Instance.currentSelectedPlayer).Split( new char[]{','} );
			break;
		}
		
		playerIndexNext = 1;
		// The selected character is skipped even if listed in its own family. Example: selecting
		// Player_09 gives {"Player_10"}; if that is unlocked, it spawns inactive in slot 1,
		// useAbleCount becomes 1 and nextPlayerNameAble is "Player_10".
		for (int i = 0; i < selfFamilys.Length; i++) 
		{
			if ( selfFamilys[ i ] == KPurchasingItemManager.Instance.currentSelectedPlayer)
			{
				continue;
			}
			if (KShop.Instance.GetPlayer( selfFamilys[ i ] ).itemLocked == false)
			{
				useAbleCount ++ ;
				kPlayers[ playerIndexNext ] = KPlayerManager.Instance.SpawnPlayer( selfFamilys[ i ] );
				kPlayers[ playerIndexNext ].gameObject.SetActive( false );
				playerIndexNext ++ ;
				if (nextPlayerNameAble == string.Empty)
				{
					nextPlayerNameAble = selfFamilys[ i ];
				}
			} 
			else
			{
				if (nextPlayerNameUnAble == string.Empty)
				{
					nextPlayerNameUnAble = selfFamilys[ i ];
				}
			}
		}
		// Copying stops at the first null slot; because unlocked relatives fill slots 1, 2 in
		// order, the field ends up holding the starting character plus each spawned relative.
		this.kPlayers = new KPlayer[ useAbleCount + 1 ];
		for (int i = 0; i < kPlayers.Length; i++) 
		{
			if ( kPlayers[ i ] == null)
			{
				break;
			}
			this.kPlayers[ i ] = kPlayers[ i ];
		}
		
		// The skill cooldown is reset to the current character's major skill value; ChangePlayer
		// repeats this after each swap.
		playerSkillCoolingTimeTotal = playerSkillCoolingTime = KPlayer.Instance.playerPro.GetPlayerMajorSkillValue();
		
		//玩家被打击降低HP的比例
		KPlayer.Instance.hpHitLossRatio = kLevelChicken.hitLossPlayer;

		//检查点相关
		timeCheckPointCur = 0;
		timeCheckPointTotal = KPlayer.Instance.playerPro.initDurationOfCheckPoint;

		//暂停运动
		KIMove.pauseCtrl = false;
		
		turn = true;

		// With skipFeature the run starts at once; otherwise the intro fly-through runs first and
		// StartRun is reached through onCameraComplete.
		if ( KIGameMode.skipFeature == true)
		{	
			StartRun();
		} 
		else 
		{
			if ( this.target == null)
			{
				this.target = new GameObject("lookTarget").transform;
			}
			state = 0;
			KPlayer.Instance.PlayAnimation( KPlayerModel.AnimatorState.ShowMode );
			// Once the game has been guided, onCameraComplete bumps the index to 4 so only the
			// last path camera plays; otherwise both path 3 and path 4 play.
			if ( KUser.gameGuided == true)
			{
				featureCameraIndex = 3 ;
				this.onCameraComplete();
			} 
			else 
			{
				featureCameraIndex = 3 ;
				NextFeatureCamera();
			}
		}
	}
	
	/// <summary>
	/// Swaps only on levels whose name has exactly nine characters, and never during game over or
	/// while on a skid, rope, pig, wave, mini game or last run.
	/// </summary>
	public override void ChangePlayer()
	{
        if (KLevelManager.Instance.loadLevel.levelName.Length != "Level_101".Length)
        {
            return;
        }
		if ( isGameOverStart == true)
		{
			return;
		}
		if (isGameOver == true)
		{
			return;
		}
		if ( KPlayer.Instance.isOnSkid || 
		    KPlayer.Instance.isOnRope || 
		    KPlayer.Instance.isRidePig || 
		    KMiniGameManager.Instance.isInMiniGame || 
		    KPlayer.Instance.isOnWave || 
		    isLastRun) 
		{
			return;
		}
		
		// Cycles through kPlayers. Example with three slots: index 0 becomes 1 with next 2; index
		// 2 wraps to 0 with next 1.
		playerIndex ++;
		if ( playerIndex >= kPlayers.Length ) 
		{
			playerIndex = 0 ;
		}
		
		playerIndexNext = playerIndex + 1;
		if ( playerIndexNext >= kPlayers.Length)
		{
			playerIndexNext = 0;
		}

		// Effects are cleared both before and after the swap, so effects on the outgoing character
		// and any left on the incoming one are removed.
		RemoveAllParticle();
		RemoveAllSkillEffect();

		tempKPlayer = KPlayer.Instance;
		tempKPlayer.gameObject.SetActive( false );
		
		KPlayer.Instance = kPlayers[ playerIndex ];
		// The outgoing controller state is copied into the incoming one so the new character
		// continues from the same position and movement.
		tempKPlayer.kPlayerController.cloneTo( KPlayer.Instance.kPlayerController );

		RemoveAllParticle();
		RemoveAllSkillEffect();
		
		KPlayer.Instance.gameObject.SetActive( true );
		playerSkillCoolingTimeTotal = playerSkillCoolingTime = KPlayer.Instance.playerPro.GetPlayerMajorSkillValue();
		
		KGameCamera.Instance.target = KPlayer.Instance.transform;
		
		KPlayer.Instance.kPlayerController.ChangeMoveMode( KPlayerController.MoveType.Run , false);
		KPlayer.Instance.kPlayerController.kIMove.SetEnable( true );
		
		// The pet moves to the new character and its back-reference is updated so it follows the
		// active player.
		if ( tempKPlayer != null)
		{
			KPlayer.Instance.kPet = tempKPlayer.kPet;
			if ( KPlayer.Instance.kPet != null)
			{
				KPlayer.Instance.kPet.kPlayer = KPlayer.Instance;
			}
		};
		
		KPlayer.Instance.EndFly( true );
		
		// The right-side widget is told which character comes after the one just activated.
		if (KGameRWidget.Instance)
		{
			playerNext = kPlayers[playerIndexNext];
			KGameRWidget.Instance.PlayerChange(playerNext.playerName);
		}
	}

	/// <summary>
	/// Plays one intro camera move from the prefab named "pathCameraQinZi" plus the index. The
	/// clone's child paths named "camera" and "target" give the camera route and the look-at route.
	/// </summary>
	private void NextFeatureCamera() 
	{
		PathCamera pathCamera = KGameSource.Instance.GetPathCameraByName("pathCameraQinZi" + featureCameraIndex);
		Debug.Log( pathCamera );
		if (pathCamera) 
		{
			PathCamera pathCameraClone = UnityEngine.Object.Instantiate(pathCamera) as PathCamera;
			
			Holoville.HOTween.Path.HOPath[] hOPaths = pathCameraClone.GetComponentsInChildren<Holoville.HOTween.Path.HOPath>();
			
			Holoville.HOTween.Path.HOPath hOPathCamera = null;
			Holoville.HOTween.Path.HOPath hOPathTarget = null;	
			foreach(Holoville.HOTween.Path.HOPath hOPath in hOPaths) 
			{
				switch(hOPath.name) 
				{
				case "camera":
					hOPathCamera = hOPath;
					break;
				case "target":
					hOPathTarget = hOPath;
					break;
				}
			}
			// Flags on the path camera decide whether the camera and look target first snap to
			// their path starts.
			if ( pathCameraClone.beginCamera == true)
			{
				KGameCamera.Instance.transform.position = hOPathCamera.transform.position;
			}
			if ( pathCameraClone.beginTarget )
			{
				target.transform.position = hOPathTarget.transform.position;
			}
			// The camera is aimed once before the tween and then on each update, so it faces the
			// target from the first frame; completion chains to onCameraComplete.
			onCameraUpdate();
			Holoville.HOTween.HOTween.To( KGameCamera.Instance.transform , 
			                             pathCameraClone.camera.durationTime , 
			                             HoTweenConfig.GetTweenParms( pathCameraClone.camera ).Prop("position", hOPathCamera.MakePlugVector3Path() ).OnUpdate(onCameraUpdate).OnComplete(onCameraComplete) );
			if (pathCameraClone.animationTarget) 
			{
				Holoville.HOTween.HOTween.To( target , 
				                             pathCameraClone.target.durationTime , 
				                             HoTweenConfig.GetTweenParms( pathCameraClone.target ).Prop("position", hOPathTarget.MakePlugVector3Path()));
			}
			// The clone is destroyed right after the tweens are started; the tweens use the path
			// plugs built from it above.
			GameObject.Destroy( pathCameraClone.gameObject );
		}
		// The final intro shot (index 4) also plays the cheer sound.
		if (featureCameraIndex == 4)
		{
			KGameSource.Instance.PlaySound("cheer");
		}
	}
	
	//--camera move end call-------------------------------------
	public void onCameraUpdate()
	{
		KGameCamera.Instance.transform.LookAt( target );
	}
	public void onCameraComplete()
	{
		// Example: starting at 3, the first shot finishes, the index becomes 4 and the second shot
		// plays; when that ends it becomes 5 and StartRun begins.
		featureCameraIndex ++;
		if ( featureCameraIndex > 4 )
		{
			StartRun();
		} 
		else
		{
			NextFeatureCamera();
		}
	}
	//--camera move end call-------------------------------------

	private void StartRun() 
	{
		if (KGameRWidget.Instance) 
		{
			if (useAbleCount > 0)
			{
				KGameRWidget.Instance.PlayerChange(nextPlayerNameAble);
			}
			else
			{
				KGameRWidget.Instance.PlayerChange(nextPlayerNameUnAble, true);
			}
			KGameTRWidget.Instance.TimeStart();
		}
		
		KPlayer.Instance.kPlayerController.ChangeMoveMode( KPlayerController.MoveType.Run , false);

		if ( KPet.Instance)
		{
			KPet.Instance.startRun = true;
		}
		KPlayer.Instance.startRun();
		
		// Coming from skipFeature, the camera is bound to the player and switched with the first
		// flags set; the flag is cleared so the next start plays the intro.
		if ( KIGameMode.skipFeature == true)
		{
			KIGameMode.skipFeature = false;
			
			KGameCamera.Instance.target = KPlayer.Instance.transform;
			KGameCamera.Instance.ChangeState("P_Normal", true, true, true);
		} 
		else 
		{
			KGameCamera.Instance.ChangeState("P_Normal", false, false, true);
		}
		// Lane and shared position start at 0 for the run.
		KPlayer.Instance.kPlayerController.way = 0;
		KIMove.realPos = 0;
		
		KItemObstacle.isMoveAble = true;
		
		if (KStartAnim.I != null) {
			KStartAnim.I.startAnim();
		}
		
		KPlayer.Instance.EndFly( true );
		
		unClickAble = false;

		// State 1 turns on the running branch of FixedUpdate.
		state = 1;
	}

	/// <summary>
	/// State 0 stops FixedUpdate work; the player, camera, obstacles, boss and timer are all
	/// paused, with HP drain suspended via pauseHP when the player is paused.
	/// </summary>
	public override void PauseGame( bool pausePlayer = true , bool pauseCamera = true)
	{
		unClickAble = true;
		state = 0;
		
		if ( pausePlayer )
		{
			KPlayer.Instance.SetPause(true);
			pauseHP = true;
		}
		
		if ( pauseCamera )
		{
			KGameCamera.Instance.SetPause(true);
		}
		
		KItemObstacle.isMoveAble = false;


		KBossBigChicken.Instance.pauseAttack = true;
		KBossBigChicken.Instance.pauseMove = true;
		KGameTRWidget.Instance.PauseTime(true);
	}
	
	/// <summary>
	/// Undoes PauseGame in full regardless of which parts were paused, and resets the chicken hand
	/// hint to a far-off point (99999 on each axis).
	/// </summary>
	public override void PlayGame()
	{
		unClickAble = false;
		state = 1;
		
		pauseHP = false;
		KPlayer.Instance.SetPause(false);
		KGameCamera.Instance.SetPause(false);
		KItemObstacle.isMoveAble = true;

		KBossBigChicken.Instance.pauseAttack = false;
		KBossBigChicken.Instance.pauseMove = false;
		KGameTRWidget.Instance.PauseTime(false);

		KGameTWidget.Instance.RefreshHandOnChicken( new Vector3( 99999f , 99999f, 99999f ) );	
	}
	
	/// <summary>
	/// After a mini game, play resumes, skills tied to leaving a mini game are checked, and a super
	/// revive re-applies its magnet.
	/// </summary>
	public override void BackFromMiniGame() 
	{
		KIGameMode.Instance.PlayGame();
		CheckPlayerSkill(KIGameMode.SkillCondition.ExitMiniGame);
		
		if (isSuper)
		{
			Magnet(9999f ,  30f , true);
		}
	}

	public void HitPlayer( KItemObstacle obstacle ) 
	{
		// While winged, only Dead_Unlimited obstacles end the game; every other hit is ignored.
		if (KPlayer.Instance.isWing ) 
		{
			switch (obstacle.obstacleType) 
			{
			case KItemObstacle.ObstacleType.Dead_Unlimited:
				StartGameOver(GameOverType.Must);
				break;
			default:
				break;
			}
			return;
		}
		switch (obstacle.obstacleType) 
		{
		case KItemObstacle.ObstacleType.Dead_Unlimited:
			StartGameOver(GameOverType.Must);
			break;
		case KItemObstacle.ObstacleType.Dead_Wall:
			// A flashing player passes through walls and moving cars.
			if (KPlayer.Instance.isFlash) 
			{
				return;
			}
			StartGameOver(GameOverType.Wall);
			break;
		case KItemObstacle.ObstacleType.Dead_MovingCar:
			if (KPlayer.Instance.isFlash) 
			{
				return;
			}

			// A big or sped-up player knocks cars away instead of dying.
			if (KPlayer.Instance.isBigger || KPlayer.Instance.isSpeedUp) 
			{
				obstacle.Flyaway(35f);
			} 
			else 
			{
				StartGameOver(GameOverType.Car);
			}
			break;
		case KItemObstacle.ObstacleType.Dead_Hole:
			StartGameOver(GameOverType.Hole);
			break;
		default:

			// "bigChicken", "bike" and "snowBall" pass this test but have no case in the switch
			// below, so they return with no effect.
			if (obstacle.itemName.Equals("chicken") || obstacle.itemName.Equals("bigChicken") || obstacle.itemName.Equals("blackChicken") || obstacle.itemName.Equals("goldChicken") || obstacle.itemName.Equals("bike") || obstacle.itemName.Equals("snowBall"))
			{
				switch (obstacle.itemName)
				{
				case "chicken":
					// A white chicken adds to the chicken count and 100 score, is moved far out of
					// range of the character and is handed to the boss to shoot.
					KGameManager.Instance.AddObjectNum(KGameManager.whiteChicken,1);
					(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getSmallColorStarFx_100");
					KGameManager.Instance.AddScore(100f);
					obstacle.distanceToMoveFromCharacter = 999999f;
					KBossBigChicken.Instance.shootChicken(obstacle.transform);
					
					TransformUtils.Instantiate<KFx>( obstacle.flyAwaySoundFx , null );
					
					break;
				case "blackChicken"://挨打
					KGameCamera.Instance.PlayAnim("ShakeScreen");
					KGameSource.Instance.PlayVoice(KPlayer.Instance.playerName, "hit" , true);
				
					// Black chickens take the hit-loss ratio from the level, while ordinary hits
					// below take it from the player's own properties; each is set right before
					// DamageHP.
					KPlayer.Instance.hpHitLossRatio = kLevelChicken.hitLossPlayer;
					DamageHP( KPlayer.Instance );
				
					obstacle.OnHit();
					break;
				case "goldChicken"://宝箱
					Debug.Log("怎滴宝箱");
					KGameSource.Instance.PlaySound("getABox");
					KGameManager.Instance.AddObjectNum( KGameManager.treasureBoxKey,1);
					obstacle.OnHit();
					this.OnGetABox();
					break;
				}
				return;
			} 
			else if (obstacle.itemName.Equals("iceGuitar"))
			{
                (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getSmallColorStarFx_50");
				KGameManager.Instance.AddScore(50f);
				obstacle.OnHit();
				return;
			}
			
			// For any other obstacle, flashing destroys it without damage; otherwise the first
			// active effect decides the outcome, in the order listed.
			if (KPlayer.Instance.isFlash)
			{
				obstacle.OnHit();
				return;
			}
			// Big, sped-up or driving players knock the obstacle away at the current run speed and
			// gain 50 score.
			if (KPlayer.Instance.isBigger || 
			    KPlayer.Instance.isSpeedUp ||
			    KPlayer.Instance.isDriveCar) {
				
				obstacle.Flyaway( KPlayer.Instance.kPlayerController.speed );
                (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getSmallColorStarFx_50");
				KGameManager.Instance.AddScore(50f);
			} else if (KPlayer.Instance.isOnSkid) {
				RemoveSkillEffect( KIGameMode.SkillEffectName.PlayerSkill_Skid );
				obstacle.OnHit();
			} else if (KPlayer.Instance.isBasketball) {
				RemoveSkillEffect( KIGameMode.SkillEffectName.PlayerSkill_Basketball );
				SpeedUp(5f, true);
			} else if (KPlayer.Instance.isSpringShooe) {
				RemoveSkillEffect( KIGameMode.SkillEffectName.PlayerSkill_SpringShooe );
				obstacle.OnHit();
			} else if (KPlayer.Instance.isRidePig) {
				RemoveSkillEffect( KIGameMode.SkillEffectName.RidePig );
				obstacle.OnHit();
			}else {
				// An unprotected hit ends any gym effect, shakes the camera, deals HP damage and
				// grants one second of flash so the next obstacle is not hit at once.
				if (KPlayer.Instance.isGym) 
				{
					RemoveSkillEffect( KIGameMode.SkillEffectName.PlayerSkill_Gym );
				}

				KGameCamera.Instance.PlayAnim("ShakeScreen");
				KGameSource.Instance.PlayVoice(KPlayer.Instance.playerName, "hit" , true);
				
				KPlayer.Instance.hpHitLossRatio = KPlayer.Instance.playerPro.hpHitLossRatio;
				DamageHP( KPlayer.Instance );
				
				Flash( 1f );
				obstacle.OnHit();
				
				break;
			}
			break;
		}
	}
    public void CollectPlayer(KItemCollectable collectItem)
    {
		// While the magnet is active, collecting triggers neither skill checks nor effects here.
		if ( KPlayer.Instance.isMagnet )
		{
			return;
		}
		
		// Coins, magnets, jump pickups, speed boards and super jumps skip the collect skill check;
		// every other type runs it.
		switch (collectItem.collectItemType)
		{
		//金钱、磁铁等
        case KItemCollectable.CollectType.Normal:
        case KItemCollectable.CollectType.Magnet:
        case KItemCollectable.CollectType.pullUpToJumpFar:
        case KItemCollectable.CollectType.pullUpToJumpHigh:
        case KItemCollectable.CollectType.SpeedUpBoard:
        case KItemCollectable.CollectType.SuperJump:
			break;
		default:
			CheckPlayerSkill(KIGameMode.SkillCondition.Collect);
			break;
		}
		
		if ( collectItem.particleFxForPlayer != null)
		{
			switch ( collectItem.particleFxForPlayer.gameObject.name )
			{
			case "eatApple":
				this.playParticle( collectItem.particleFxForPlayer , collectItem.durationOfParticle );
				break;
			case "eatCoinGold":
				this.playParticle( collectItem.particleFxForPlayer , collectItem.durationOfParticle );
				break;
			case "eatOrange":
				this.playParticle( collectItem.particleFxForPlayer , collectItem.durationOfParticle );
				break;
			case "eatCoinSilver":
				this.playParticle( collectItem.particleFxForPlayer , collectItem.durationOfParticle );
				break;
			case "eatMagnetFx":
				KPlayer.Instance.isMagnet = true;
				this.playParticle( collectItem.particleFxForPlayer , collectItem.durationOfParticle );
				break;
			case "starFx1":
				this.playParticle( collectItem.particleFxForPlayer , collectItem.durationOfParticle );
				break;
			// Other effects are attached to the player at the collider centre, except while big or
			// sped up.
			default:
				//是大的吧！不接豆了
				if ( KPlayer.Instance.isBigger )
				{
					return;
				}
				if ( KPlayer.Instance.isSpeedUp )
				{
					return;
				}
				TransformUtils.Instantiate<KFx>( collectItem.particleFxForPlayer , KPlayer.Instance.transform ).transform.localPosition = KPlayer.Instance.boxCollider.center;
				break;
			}
		}
		
    }
	public void ChangeCameraState(KTriggerCamera kTriggerCamera)
	{
		// A "RunFlat" trigger sets the camera ground to its own height; any other state uses the
		// controller's lowest Y.
		switch ( kTriggerCamera.cameraState )
		{
		case "RunFlat":
			KGameCamera.Instance.groundY = kTriggerCamera.transform.position.y;
			break;
		default:
			KGameCamera.Instance.groundY = KPlayer.Instance.kPlayerController.yMin;
			break;
		}
		// With randomCount set, a numbered variant is picked. Example: cameraState "Run" and
		// randomCount 3 give Range(1, 4), so "Run1", "Run2" or "Run3".
		if ( kTriggerCamera.randomCount > 0 )
		{
			KGameCamera.Instance.ChangeState(kTriggerCamera.cameraState + UnityEngine.Random.Range( 1 , kTriggerCamera.randomCount + 1), false, false, false);
		}
		else
		{
			KGameCamera.Instance.ChangeState(kTriggerCamera.cameraState , false, false, false);
		}
	}
	
	public void ChangeGameState( KTriggerGameStates kTriggerGameStates )
	{
	}

	/*切换bgm (现在没用了，因为单机都用游戏自带的几个bgm)*/
	private void ChangeBgMusic()
	{
	}
	
	/// <summary>
	/// Finishing the "revive" animation triggers Revive; "failed" does nothing here.
	/// </summary>
	public override void OnPlayerAnimationComplete(string animName)
	{
		switch ( animName )
		{
		case "failed":
			break;
		case "revive":
			Revive();
			break;
		}
	}

	/// <summary>
	/// Begins the fail or win sequence once; state -2 then waits delayGameOver seconds before
	/// FixedUpdate calls GameOver.
	/// </summary>
	public override void StartGameOver(KIGameMode.GameOverType gameOverType)
	{
		if (isGameOverStart == true)
		{
			return;
		}
		
		KGameTRWidget.Instance.PauseTime(true);
		
		unClickAble = true;
		
		KGameSource.Instance.StopLoopSound();
		// In a mini game, only the timer, input and loop sound are stopped; isGameOverStart stays
		// false, so a later call runs the whole sequence.
		if (KMiniGameManager.Instance.isInMiniGame)
		{
			return;
		}
		
		isReviveStart = false;
		isGameOverStart = true;
		KIMove.pauseCtrl = true;
		KItemObstacle.isMoveAble = false;
		if (KPlayer.Instance.isOnWave)
		{
			KPlayer.Instance.kPlayerModel.PlayFX("shipWreckFx");
		}
		// Stored so GameOver and Revive can later branch on the cause.
		this.gameOverType = gameOverType;
		
		KPlayer.Instance.SetPauseMove(true);
		RemoveAllParticle();
		RemoveAllSkillEffect();
	
		timeGameOver = delayGameOver;
		state = -2;
		
		KGameManager.Instance.fiexdTimeScale = 1.0f;
		switch (gameOverType)
		{
		case GameOverType.Time:
            case GameOverType.Wall:
            case GameOverType.Car:
            case GameOverType.Hole:
            case GameOverType.HP:
            case GameOverType.Must:
            case GameOverType.Hit:
    			KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.FailMode);
    			KGameSource.Instance.PlayVoice(KPlayer.Instance.playerName , "tired" , true);
    			KPlayer.Instance.PlayAnimation( KPlayerModel.AnimatorState.Failed1 );
			
			KBossBigChicken.Instance.win();
			break;
            case GameOverType.Win:
                KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.None);
                KPlayer.Instance.kPlayerModel.PlayAnimationForce(KPlayerModel.SHOW3);
                break;
        }
        (KNGUIController.Instance as KTestLevelUIController).StopCameraFx("lowHp");

        // A hole ending keeps the current camera; every other type switches to the failed-boss
        // view.
        if (gameOverType != GameOverType.Hole)
        {
            KGameCamera.Instance.ChangeState("P_FailedBoss", false, false, false);
        }
    }
	/// <summary>
	/// Finishes a game over once: stops input and sound, then pauses the controller and opens the
	/// exit UI.
	/// </summary>
	public override void GameOver(KIGameMode.GameOverType gameOverType ) 
	{
		if (isGameOver == true)
		{
			return;
		}
		
		unClickAble = true;
		
		KGameSource.Instance.StopLoopSound();
		
		isGameOver = true;
		switch (gameOverType) 
		{
		case GameOverType.Wall:
		case GameOverType.Car:
		case GameOverType.HP:
            case GameOverType.Hit:
			break;
		case GameOverType.Hole:
			// For a hole, if the pet skill update returns true the method returns before pausing
			// and exiting, with isGameOver already set.
			if (UpdatePetSkill(KPet.Instance))	
			{
				return;
			}
			break;
		case GameOverType.Delay:
			break;
		}
		state = 0;
		KPlayer.Instance.kPlayerController.SetPause(true);
		KNGUIController.Instance.ExitGame(false);
	}

	/// <summary>
	/// 时间结束失败调用
	/// </summary>
	private void OnTimeOver()
	{
		StartGameOver(GameOverType.Time);
	}

	public override void WinGame() 
	{
		KPlayer.Instance.kPlayerController.SetPause(true);
		ExitGame();
		KNGUIController.Instance.ExitGame(true);
	}
	
	/// <summary>
	/// Marks the game as guided, so later starts play only the last intro shot, then detaches
	/// gameplay events and clears the mode instance.
	/// </summary>
	public override void ExitGame() 
	{
		KUser.gameGuided = true;
		state = 0;
		
		KItemObstacle.HitEvent -= new Action<KItemObstacle>(HitPlayer);
		KItemCollectable.CollectedEvent -= new Action<KItemCollectable>(CollectPlayer);

		KTriggerCamera.ChangeCameraEvent -= new Action<KTriggerCamera>(ChangeCameraState);
        KAnimationPoint.AnimationPointEvent -= new Action<KAnimationPoint>(OnFootDown);
		
		KGameManager.Instance.FinishGame();
		KBGMPlayManager.Instance.StopBGMusic();
		KBGMPlayManager.Instance.PlayBGMusic(string.Empty);
		KPlayer.Instance.kPlayerController.ChangeMoveMode( KPlayerController.MoveType.None , true );
		KMiniGameManager.Instance.isInMiniGame = false;
		isInGame = false;
		
		KIGameMode.Instance = null;
	}
	/// <summary>
	/// Stops the run and detaches events like ExitGame, but leaves gameGuided, the finish call and
	/// Instance untouched.
	/// </summary>
	public override void BreakGame() 
	{
		state = 0;
		KItemObstacle.HitEvent -= new Action<KItemObstacle>(HitPlayer);
		KItemCollectable.CollectedEvent -= new Action<KItemCollectable>(CollectPlayer);	
		KTriggerCamera.ChangeCameraEvent -= new Action<KTriggerCamera>(ChangeCameraState);
        KAnimationPoint.AnimationPointEvent -= new Action<KAnimationPoint>(OnFootDown);
		KBGMPlayManager.Instance.StopBGMusic();
		KBGMPlayManager.Instance.PlayBGMusic(string.Empty);
		KPlayer.Instance.kPlayerController.ChangeMoveMode( KPlayerController.MoveType.None , true );
		KMiniGameManager.Instance.isInMiniGame = false;
		isInGame = false;
	}
	
	/// <summary>
	/// Clears both game-over flags, resumes movement and obstacles, restores the run or float
	/// animation and returns the camera to normal, ending in state 1.
	/// </summary>
	public override void CancelGameOver() 
	{
		unClickAble = false;
		
		isGameOverStart = false;
		isGameOver = false;
		KIMove.pauseCtrl = false;
		KItemObstacle.isMoveAble = true;
		KGameManager.Instance.fiexdTimeScale = -1.0f;
		KPlayer.Instance.SetPauseMove(false);
		KPlayer.Instance.SetPause( false );
		if (KPlayer.Instance.isOnWave)
		{
			KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.FloatMode);
		}
		else
		{
			KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RunMode);

		}

		KGameCamera.Instance.ChangeLastState("P_Normal" , string.Empty, false, false, true);
		state = 1;
	}

	/// <summary>
	/// Guarded by isReviveStart, which StartGameOver clears, so each game over allows one revive.
	/// The player gets 2 s flash and 5 s hole immunity.
	/// </summary>
	public void Revive() 
	{
		if ( isReviveStart == true)
		{
			return;
		}
		
		isReviveStart = true;
		
		KPlayer.Instance.kPlayerModel.SetModule("bun", false);
		Flash(2f);
		IgnoreHole(5f);
		// After falling into a hole the player is lifted 100 units above the helper position;
		// movePosition, the helper and the transform all get the same point so they stay in sync.
		if (gameOverType == GameOverType.Hole) 
		{
			Transform playerTransform = KPlayer.Instance.transform;
			Vector3 temporaryVector3;

			KPlayer.Instance.kPlayerController.movePosition =
				temporaryVector3 = KPlayer.Instance.kPlayerController.transformHelper.position + Vector3.up * 100;
			KPlayer.Instance.kPlayerController.transformHelper.position =
				temporaryVector3 ;
			
			playerTransform.position = temporaryVector3;
		}
		
		KPlayer.Instance.kPlayerModel.SetAnimatorStateSpeed( KPlayerModel.AnimatorState.All , 1);
		
		KGameCamera.Instance.ChangeLastState("P_Normal" , string.Empty, false, false, true);
		KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk , true);
		CancelGameOver();
	}
	
	/// <summary>
	/// A super revive lowers difficulty by 3 instead of 1; both add one life and cancel the game
	/// over before choosing bonus time or a lifted restart.
	/// </summary>
	public override void ReviveByUI(bool enterBonusTime = false,bool isSuper = false) 
	{
		if (isSuper) 
		{
			KGameManager.Instance.decreaseDifficultyLevel(3);
		}
		else
		{
			KGameManager.Instance.decreaseDifficultyLevel(1);
		}

		AddLife(1f, false);	
		CancelGameOver();
		this.isSuper = isSuper;
		if (enterBonusTime)
		{
			BonusTime( 20f );
		}
		else 
		{
			Transform playerTransform = KPlayer.Instance.transform;
			Vector3 temporaryVector3;
			
			KPlayer.Instance.kPlayerController.movePosition =
				temporaryVector3 = KPlayer.Instance.kPlayerController.transformHelper.position + Vector3.up * 100;
			
			KPlayer.Instance.kPlayerController.transformHelper.position =
				temporaryVector3 ;
			
			playerTransform.position = temporaryVector3;
			IgnoreHole(5f);
			Flash(5f);
			// A super revive also grants the long magnet and, if the "startSprint" item has prop
			// info, a speed-up of its first prop value.
			if (isSuper) 
			{
				Magnet(9999f ,  30f , true);
				KPurchasingItem purchasingItem = KPurchasingItemManager.Instance.GetPurchasingItemByName("startSprint");
				if (purchasingItem != null)
				{
					KPurchasingItem.ItemPropInfo[] itemPropInfos = purchasingItem.GetCurrentPropInfo();
					if (itemPropInfos.Length > 0)
					{
						SpeedUp( itemPropInfos[ 0 ].propValue, true);	
					}
				}
			}
		}
	}

	/// <summary>
	/// delayUpdate spaces gym coin rewards; delayCheckBug spaces the fall check; timePassed
	/// accumulates time for the once-per-second HP drain.
	/// </summary>
	private int delayUpdate = 0;
	private int delayCheckBug = 0;

	private float timePassed = 0;

	public override void FixedUpdate( ) 
	{
		switch (state) 
		{
		case 1:
			UpdateTimers();
			updateFlash();
			updateDelay();	
			// While the gym effect is active a coin is added every second fixed step (counter goes
			// 1, 2, then resets).
			if ( KPlayer.Instance.isGym)
			{
				delayUpdate ++;
				if ( delayUpdate > 1)
				{
					delayUpdate = 0;
					KGameManager.Instance.AddCoin( 1 );
				}
			}
			//US4094
			delayCheckBug++;
			// Every 101st step, a player more than 200 units below the controller's _pFrom height
			// is placed 100 units above _pFrom with a downward speed of 10.
			if (delayCheckBug > 100)
			{
				delayCheckBug = 0;
				float y = KPlayer.Instance.kPlayerController._pFrom.y;
				Vector3 temporaryVector3;
				
				
				if (y - KPlayer.Instance._transform.position.y > 200)
				{
					Transform playerTransform = KPlayer.Instance._transform;
					KPlayer.Instance.kPlayerController.movePosition =
						temporaryVector3 = KPlayer.Instance.kPlayerController._pFrom + Vector3.up * 100;
					
					KPlayer.Instance.kPlayerController.transformHelper.position =
						temporaryVector3 ;
					
					playerTransform.position = temporaryVector3;
					KPlayer.Instance.kPlayerController.ySpeed = -10;
				}
			}

			// Pet skills update each step, except for "Pet_03".
			if (KPet.Instance && KPet.Instance.petName != "Pet_03"){
				UpdatePetSkill(KPet.Instance);
			}
			// Example: with a 0.02 s fixed step, 50 steps reach 1 s, HP is reduced once and the
			// game ends if HP is at or below zero.
			timePassed += Time.fixedDeltaTime;
			if (timePassed >= 1f)
			{
				timePassed = 0f;
				
				ReduceHP( KPlayer.Instance );
				if ( KPlayer.Instance.hpCur <= 0f)
				{
					StartGameOver(KIGameMode.GameOverType.HP);
				}
			}
			break;
		case 0:
			break;
		case -1:
			UpdateTimers();
			updateDelay();
			break;
		case -2:UpdateTimers();
			updateDelay();	
			if (timeGameOver > 0f ) 
			{
				// Time.deltaTime inside FixedUpdate returns the fixed step, so the 5-second delay
				// lasts 250 steps at 0.02 s before GameOver runs and state -3 keeps only timers
				// ticking.
				timeGameOver -= Time.deltaTime;
			} 
			else 
			{
				state = -3;
				GameOver( gameOverType );
			}
			break;
		case -3:UpdateTimers();
			break;
		default:
			break;
		}
	}

}
