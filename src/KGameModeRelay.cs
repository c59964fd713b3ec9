/*
 * Runs a lane-running game session: it spawns the chosen character, an optional pet and a set of
 * display models, plays an intro camera sequence, then drives the run, collisions, HP drain and
 * the end of the game. On levels whose name is exactly nine characters long, it also spawns the
 * unlocked members of the chosen character's family, and ChangePlayer cycles through them.
 * setEnable attaches the handlers to the static obstacle, collectable, camera-trigger and
 * animation events. startMode sets up the scene and reaches StartRun either directly or through
 * the NextFeatureCamera/onCameraComplete chain. FixedUpdate is a state machine on `state`: 1 runs,
 * 0 is paused, -1 runs timers only, -2 counts down after StartGameOver and then calls GameOver,
 * and -3 only runs timers. GameOver can still rescue the player through a skill, the end-sprint
 * prop or the pet skill; the rescue and revive paths go through CancelGameOver, which sets state
 * back to 1.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Path;
using Holoville.HOTween.Core;

public class KGameModeRelay : KIGameMode {
	/// <summary>
	/// Index into kPlayers of the active character; playerIndexNext is the one after it, wrapping
	/// to 0 at the end.
	/// </summary>
	private int playerIndex=0;
	private int playerIndexNext=0;
	private KPlayer playerNext;
	/// <summary>
	/// Built in startMode only on nine-character level names and null otherwise; ChangePlayer
	/// returns before touching it on other levels.
	/// </summary>
	private KPlayer[] kPlayers=null;
	/// <summary>
	/// Number of unlocked family members other than the selected character, so kPlayers holds this
	/// plus one.
	/// </summary>
	private int useAbleCount=0;
	private bool turn;

	/// <summary>
	/// Counts down from delayGameOver, in seconds, while state is -2, and GameOver runs once it
	/// reaches zero.
	/// </summary>
	private float timeGameOver=0;
	private KIGameMode.GameOverType gameOverType;
	float delayGameOver=2;
	/// <summary>
	/// First unlocked and first locked family member names; StartRun shows the unlocked one if any
	/// exists, otherwise the locked one.
	/// </summary>
	private string nextPlayerNameAble=string.Empty;
	private string nextPlayerNameUnAble=string.Empty;

	Transform target;
	/// <summary>
	/// Number of the path camera to play next; onCameraComplete increments it and starts the run
	/// once it passes 4.
	/// </summary>
	int featureCameraIndex=3;
	/// <summary>
	/// Display models keyed by character name, placed during startMode and destroyed when the intro
	/// camera sequence ends.
	/// </summary>
	Dictionary <string, KPlayerModel> otherPlayer;
	KPlayer tempKPlayer;

	/// <summary>
	/// Accumulates fixed time so HP drains once per whole second, not every step.
	/// </summary>
	float timePassed=0;
	int delayUpdate=0;
	/// <summary>
	/// Counts fixed steps between the fall-recovery checks in FixedUpdate.
	/// </summary>
	int delayCheckBug=0;

	static Dictionary <string, int> di;
	static Dictionary <string, int> dj;
	static Dictionary <string, int> dk;
	static Dictionary <string, int> dl;
	static Dictionary <string, int> dn;

	/// <summary>
	/// Each += adds one more subscription, so every call with true needs a matching call with
	/// false. Instance is set on both paths.
	/// </summary>
	public override void setEnable(bool value) {
		if (value) {
			KItemObstacle.HitEvent += HitPlayer;
			KItemCollectable.CollectedEvent += CollectPlayer;
			KTriggerCamera.ChangeCameraEvent += ChangeCameraState;
			KAnimationPoint.AnimationPointEvent += OnFootDown;
			KAnimationPoint.AnimationPointTypeEvent+=OnAnimationPointType;
			KGameManager.DifficultyLevelChangedEvent+=OnDifficultyLevelChange;
		} else {
			KItemObstacle.HitEvent -= HitPlayer;
			KItemCollectable.CollectedEvent -= CollectPlayer;
			KTriggerCamera.ChangeCameraEvent -= ChangeCameraState;
			KAnimationPoint.AnimationPointEvent -= OnFootDown;
			KAnimationPoint.AnimationPointTypeEvent-=OnAnimationPointType;
			KGameManager.DifficultyLevelChangedEvent-=OnDifficultyLevelChange;

		}
		Instance=this;
	}
	
	void OnDifficultyLevelChange (int level)
	{
		
	}

	
	public override void startMode(){
		//不死挑战书开始增加血量;
		tempFloat=KPurchasingItemManager.Instance.CheckEffectiveOfProp("hpUpper");
		if(tempFloat > 0){
			hpUpper=tempFloat;
			KGameManager.Instance.AddObjectNum(KGameManager.hpUpperKey,1);
		}

		isInGame=true;
		Object.Instantiate(KGameSource.Instance.GetGameModuleByName("GameCamera"));
		if(KLevelManager.Instance.loadLevel.levelName=="level 99"){
			KIMove.offset=7;
			KGameCamera.Instance.showLight("fxLight");
		}

		// Slot 0 holds the selected character, and unlocked family members fill the next slots in
		// the order the family string lists them.
		KPlayer[] players = new KPlayer[3];

		if(KLevelManager.Instance.loadLevel.levelName.Length==9){
			KPlayer.Instance=players[0]=KPlayerManager.Instance.SpawnPlayer(KPurchasingItemManager.Instance.currentSelectedPlayer);

			// The family is a comma-separated list of names. The selected name is skipped,
			// unlocked names are spawned hidden, and locked ones are only remembered for the
			// widget.
			string[] families=KPlayerManager.Instance.GetFamily(KPurchasingItemManager.Instance.currentSelectedPlayer).Split(new char[]{','});
			playerIndexNext=1;
			for(int i=0;i<families.Length;i++){
				if(families[i]==KPurchasingItemManager.Instance.currentSelectedPlayer){
					continue;
				}
				if(!KShop.Instance.GetPlayer(families[i]).itemLocked){
					useAbleCount++;
					players[playerIndexNext]=KPlayerManager.Instance.SpawnPlayer(families[i]);
					players[playerIndexNext].gameObject.SetActive(false);
					playerIndexNext++;
					if(nextPlayerNameAble==string.Empty){
						nextPlayerNameAble=families[i];
					}
				}else if(nextPlayerNameUnAble==string.Empty){
					nextPlayerNameUnAble=families[i];
				}
			}

			// Copies the filled prefix of players, stopping at the first empty slot. Example:
			// family "A,B,C", A selected, B unlocked, C locked gives useAbleCount 1, kPlayers
			// [A,B], nextPlayerNameAble B and nextPlayerNameUnAble C.
			kPlayers=new KPlayer[useAbleCount+1];
			for(int i=0;i<players.Length;i++){
				if(players[i]==null){
					break;
				}
				kPlayers[i]=players[i];
			}
		}else{
			KPlayer.Instance=KPlayerManager.Instance.SpawnPlayer(KPurchasingItemManager.Instance.currentSelectedPlayer);
		}

		// The current and total skill cooldown both start at the major skill value of the spawned
		// character.
		playerSkillCoolingTimeTotal=playerSkillCoolingTime=KPlayer.Instance.playerPro.GetPlayerMajorSkillValue();

		otherPlayer=new Dictionary<string, KPlayerModel>();
		string playerName;
		// Draws display names at random without replacement: each draw rebuilds names from the
		// parts before and after index, so [A,B,C,D] with index 1 yields B and leaves [A,C,D]. i
		// advances only when the drawn name is not the current character's, so i runs 1 to 3 for
		// Player_01 to Player_03. A slot with no registered position is skipped but still
		// consumed.
		string[] names=KPlayerManager.Instance.getAllPlayerNames(true);
		for(int i=1;i<4;){
			int index=Random.Range(0,names.Length);
			playerName=names[index];
			string[] newNames=new string[names.Length-1];
			System.Array.Copy(names, newNames, index);
			System.Array.Copy(names, index+1, newNames, index, names.Length-index-1);
			names=newNames;

			if(playerName==KPlayer.Instance.playerName){
				continue;
			}

			if(KPositionSet.positonDict.ContainsKey("Player_0"+i)){
				GameObject prefab=TransformUtils.Instantiate(KPlayerManager.Instance.GetPlayerModelPrefab(playerName),null);
				KPlayerModel player=prefab.GetComponent<KPlayerModel>();
				player.transform.position=KPositionSet.positonDict["Player_0"+i];
				otherPlayer.Add(playerName,player);
			}
			i++;
		}
		
		Debug.Log("--------"+KPurchasingItemManager.Instance.currentSelectedPet);
		// HP is set to hpMax after UpdatePetPro, so the run starts at whatever maximum the pet
		// properties leave.
		if(KPurchasingItemManager.Instance.currentSelectedPet!=string.Empty){
			KPet.Instance=KPetManager.Instance.SpawnPet(KPurchasingItemManager.Instance.currentSelectedPet);
			KPlayer.Instance.kPet=KPet.Instance;
			KPet.Instance.kPlayer=KPlayer.Instance;
			KPet.Instance.setPosType(KPet.PosType.Right);
			KPet.Instance.transform.position=new Vector3(2,0,0);
			UpdatePetPro();
			KPlayer.Instance.hpCur=KPlayer.Instance.hpMax;

			petSkillCoolingTime=KPet.Instance.petPro.AcquireSelfSkillValue();
		}
		
		// The checkpoint timer restarts from zero and runs for the duration the character's
		// properties give.
		timeCheckPointCur=0;
		timeCheckPointTotal=KPlayer.Instance.playerPro.initDurationOfCheckPoint;
		
		KIMove.pauseCtrl=false;
		turn=true;
		
		// Guided users enter onCameraComplete with index 3, which moves it to 4 and plays only
		// path camera 4. New users play camera 3, then camera 4 from its completion.
		if (skipFeature) {
			StartRun();
		}else{
			if (target==null) {
				target=new GameObject("lookTarget").transform;
			}
			state=0;
			KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.ShowMode);
			if(KUser.gameGuided){
				featureCameraIndex=3;
				onCameraComplete();
			}else{
				featureCameraIndex=3;
				NextFeatureCamera();
			}
		}
	}
	
	/// <summary>
	/// Switching is refused outside nine-character levels, during or after game over, while riding
	/// or using a vehicle-like state, in a mini game, or in the last run granted by end sprint.
	/// </summary>
	public override void ChangePlayer(){
		if(KLevelManager.Instance.loadLevel.levelName.Length!=9){
			return;
		}
		if(isGameOverStart){
			return;
		}
		if(isGameOver){
			return;
		}
		if(KPlayer.Instance.isOnSkid || KPlayer.Instance.isOnRope || KPlayer.Instance.isRidePig || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave
		   || isLastRun){
			return;
		}

		// Rotates through kPlayers. With two characters, playerIndex goes 0 to 1 and
		// playerIndexNext wraps to 0.
		playerIndex++;
		if(playerIndex>=kPlayers.Length){
			playerIndex=0;
		}
		playerIndexNext=playerIndex+1;
		if(playerIndexNext>=kPlayers.Length){
			playerIndexNext=0;
		}

		RemoveAllParticle();
		RemoveAllSkillEffect();

		// The old character is hidden before the new one becomes KPlayer.Instance, and its
		// controller is passed to cloneTo on the new controller before the new one is shown.
		tempKPlayer=KPlayer.Instance;
		tempKPlayer.gameObject.SetActive(false);
		KPlayer.Instance=kPlayers[playerIndex];
		tempKPlayer.kPlayerController.cloneTo(KPlayer.Instance.kPlayerController);
		
		RemoveAllParticle();
		RemoveAllSkillEffect();

		KPlayer.Instance.gameObject.SetActive(true);

		playerSkillCoolingTimeTotal=playerSkillCoolingTime=KPlayer.Instance.playerPro.GetPlayerMajorSkillValue();

		KGameCamera.Instance.target=KPlayer.Instance.transform;
		KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Run,false);
		KPlayer.Instance.kPlayerController.kIMove.SetEnable(true);
		
		// Hands the pet over and points it back at the new character.
		if(tempKPlayer!=null){
			KPlayer.Instance.kPet=tempKPlayer.kPet;
			if(KPlayer.Instance.kPet!=null){
				KPlayer.Instance.kPet.kPlayer=KPlayer.Instance;
			}
		}
		
		AddSkillEffect(SkillEffectName.ChangePlayer,2);

		// The skill types listed here turn the skill icons on in the right-hand widget.
		switch(KPlayer.Instance.playerPro.GetPlayerSkillType()){
		case KSkillItem.playerSkillType.MagenetWhenRecover:case KSkillItem.playerSkillType.ReleaseBlackDog:
		case KSkillItem.playerSkillType.Skateboard:case KSkillItem.playerSkillType.SummonCar:
		case KSkillItem.playerSkillType.AddCoin:case KSkillItem.playerSkillType.GuardianBasketBall:
		case KSkillItem.playerSkillType.SpeedupPackage:case KSkillItem.playerSkillType.SpeedupAndSpring:
		case KSkillItem.playerSkillType.DevilRocket:case KSkillItem.playerSkillType.FreezeObstacle:
		case KSkillItem.playerSkillType.Telesport:case KSkillItem.playerSkillType.CrazyShoot:
			KGameRWidget.Instance.IconsDisplay(true);
			break;
		}

		isPlayerSkillReady=false;
		// This replaces the cooldown set above with the new character's skillValue1, and the skill
		// starts not ready.
		playerSkillCoolingTime=playerSkillCoolingTimeTotal=KPlayer.Instance.skillValue1;

		// Shows the character that the next switch will bring in.
		if(KGameRWidget.Instance){
			playerNext=kPlayers[playerIndexNext];
			KGameRWidget.Instance.PlayerChange(playerNext.playerName,false);
		}
	}
	
	/// <summary>
	/// Plays path camera N: finds the child paths named camera and target, optionally snaps their
	/// start positions, and tweens the camera along its path. Each update aims the camera at
	/// target, and on completion onCameraComplete chains the next index.
	/// </summary>
	private void NextFeatureCamera(){
		PathCamera pathCamera=KGameSource.Instance.GetPathCameraByName("pathCamera "+featureCameraIndex);
		if(pathCamera){
			PathCamera pathCameraHelper=Object.Instantiate(pathCamera) as PathCamera;
			HOPath[] pathes=pathCameraHelper.GetComponentsInChildren<HOPath>();
			HOPath cameraPath=null;
			HOPath targetPath=null;
			foreach (HOPath one in pathes) {
				switch (one.name) {
				case "camera":
					cameraPath=one;
					break;
				case "target":
					targetPath=one;
					break;
				}
			}

			if(pathCameraHelper.beginCamera){
				KGameCamera.Instance.transform.position=cameraPath.transform.position;
			}
			if(pathCameraHelper.beginTarget){
				target.transform.position=targetPath.transform.position;
			}

			// Aims once before the tween starts so the first frame already faces the target.
			onCameraUpdate();
			HOTween.To(KGameCamera.Instance.transform,pathCameraHelper.camera.durationTime,HoTweenConfig.GetTweenParms(pathCameraHelper.camera)
			           .Prop("position",cameraPath.MakePlugVector3Path())
			           .OnUpdate(onCameraUpdate)
			           .OnComplete(onCameraComplete));
			if(pathCameraHelper.animationTarget){
				HOTween.To(target,pathCameraHelper.target.durationTime,HoTweenConfig.GetTweenParms(pathCameraHelper.target)
				           .Prop("position",targetPath.MakePlugVector3Path()));
				foreach(KPlayerModel obj in otherPlayer.Values){
					obj.PlayAnimation(KPlayerModel.AnimatorState.Show2);
				}
			}

			Object.Destroy(pathCameraHelper.gameObject);
		}
		if(featureCameraIndex==4){
			KGameSource.Instance.PlaySound("cheer",false);
		}
	}

	public void onCameraUpdate(){
		KGameCamera.Instance.transform.LookAt(target);
	}
	
	/// <summary>
	/// Index 4 is the last intro camera; after it, the display models are removed and the run
	/// begins.
	/// </summary>
	public void onCameraComplete(){
		featureCameraIndex++;
		if(featureCameraIndex > 4){
			foreach(KPlayerModel model in otherPlayer.Values){
				Object.Destroy(model.gameObject);
			}
			StartRun();
		}else{
			NextFeatureCamera();
		}
	}
	
	/// <summary>
	/// On relay levels the widget shows the next switchable character, or the first locked one with
	/// the flag true, and the level timer starts.
	/// </summary>
	void StartRun(){
		if(KLevelManager.Instance.loadLevel.levelName.Length==9){
			if(KGameRWidget.Instance){
				if(useAbleCount>0){
					KGameRWidget.Instance.PlayerChange(nextPlayerNameAble,false);
				}else{
					KGameRWidget.Instance.PlayerChange(nextPlayerNameUnAble,true);
				}
				KGameTRWidget.Instance.TimeStart();
			}
		}
		KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Run,false);
		if(KPet.Instance){
			KPet.Instance.startRun=true;
		}
		
		KPlayer.Instance.startRun();

		// A skipped intro only snaps the camera onto the player. A played intro also applies the
		// start-sprint prop and the super box.
		if(skipFeature){
			skipFeature=false;

			KGameCamera.Instance.target=KPlayer.Instance.transform;
			KGameCamera.Instance.ChangeState ("P_Normal",true,true);
		}else{
			KGameCamera.Instance.ChangeState ("P_Normal");
			
			tempFloat=KPurchasingItemManager.Instance.CheckEffectiveOfProp("startSprint");
			if(tempFloat > 0){
				KGameManager.Instance.AddObjectNum(KGameManager.startSprintKey,1);
				SpeedUp(tempFloat);
				KFuncMagnet.Instance.attractDuration=tempFloat;
				KFuncMagnet.Instance.attractRadius=30;
				KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.StartSprint,tempFloat);
			}
			
			// Example: a superBox value of 0.3 multiplies hpHitLossRatio by 0.7, and Max(0, …)
			// keeps a negative value from raising the loss.
			switch(KPurchasingItemManager.Instance.CheckSuperBoxType()){
			case KPurchasingSuperBox.superBoxEffectType.HitLossDecrease:
			case KPurchasingSuperBox.superBoxEffectType.HitLossDecrease_Small:
				KPlayer.Instance.hpHitLossRatio*=(1-Mathf.Max(0,KPurchasingItemManager.Instance.CheckEffectiveOfProp("superBox")));
				break;
			case KPurchasingSuperBox.superBoxEffectType.HpLossDecrease:
			case KPurchasingSuperBox.superBoxEffectType.HpLossDecrease_Small:
				KPlayer.Instance.hpLossPerSecond-=Mathf.Max(0,KPlayer.Instance.playerPro.hpLossPerSecond*KPurchasingItemManager.Instance.CheckEffectiveOfProp("superBox"));
				break;
			}
		}


		// Resets the lane and the shared track position before the running state begins.
		KPlayer.Instance.kPlayerController.way=0;
		KIMove.realPos=0;

		KItemObstacle.isMoveAble=true;


		switch(KPlayer.Instance.playerPro.GetPlayerSkillType()){
		case KSkillItem.playerSkillType.MagenetWhenRecover:case KSkillItem.playerSkillType.ReleaseBlackDog:
		case KSkillItem.playerSkillType.Skateboard:case KSkillItem.playerSkillType.SummonCar:
		case KSkillItem.playerSkillType.AddCoin:case KSkillItem.playerSkillType.GuardianBasketBall:
		case KSkillItem.playerSkillType.SpeedupPackage:case KSkillItem.playerSkillType.SpeedupAndSpring:
		case KSkillItem.playerSkillType.DevilRocket:case KSkillItem.playerSkillType.FreezeObstacle:
		case KSkillItem.playerSkillType.Telesport:case KSkillItem.playerSkillType.CrazyShoot:
			KGameRWidget.Instance.IconsDisplay(true);
			break;
		}

		// State 1 switches FixedUpdate to the full running branch.
		state=1;
		KPlayer.Instance.EndFly(true);

	}

	/// <summary>
	/// State 0 makes FixedUpdate do nothing; pauseHP is set only when the player itself is paused.
	/// </summary>
	public override void PauseGame(bool pausePlayer=true,bool pauseCamera=true){
		state=0;
		if(pausePlayer){
			KPlayer.Instance.SetPause(true);
			pauseHP=true;
		}
		if(pauseCamera){
			KGameCamera.Instance.SetPause(true);
		}

		KItemObstacle.isMoveAble=false;
	}

	public override void PlayGame(){
		state=1;
		pauseHP=false;
		KPlayer.Instance.SetPause(false);
		KGameCamera.Instance.SetPause(false);
		KItemObstacle.isMoveAble=true;
	}

	/// <summary>
	/// Resumes through the shared mode instance, fires exit-mini-game skills, and restores the
	/// magnet for a super revive.
	/// </summary>
	public override void BackFromMiniGame(){
		KIGameMode.Instance.PlayGame();
		CheckPlayerSkill(SkillCondition.ExitMiniGame,false);
		if(isSuper){
			Magnet(9999,30,true);
		}
	}
	
	/// <summary>
	/// While winged, only Dead_Unlimited obstacles matter, and they always end the game.
	/// </summary>
	public void HitPlayer(KItemObstacle obstacle){
		if(KPlayer.Instance.isWing){
			switch(obstacle.obstacleType){
			case KItemObstacle.ObstacleType.Dead_Unlimited:
				StartGameOver(KIGameMode.GameOverType.Must);
				break;
			}
			return;
		}

		switch(obstacle.obstacleType){
		case KItemObstacle.ObstacleType.Dead_Unlimited:
			StartGameOver(KIGameMode.GameOverType.Must);
			break;
		case KItemObstacle.ObstacleType.Dead_Wall:
			if(KPlayer.Instance.isFlash){
				return;
			}else{
				StartGameOver(KIGameMode.GameOverType.Wall);
			}
			break;
		// Being bigger or sped up flings a car away instead of ending the game; flash ignores it
		// entirely.
		case KItemObstacle.ObstacleType.Dead_MovingCar:
			if(KPlayer.Instance.isFlash){
				return;
			}else if(KPlayer.Instance.isBigger || KPlayer.Instance.isSpeedUp){
				obstacle.Flyaway(35);
			}else{
				StartGameOver(KIGameMode.GameOverType.Car);
			}
			break;
		case KItemObstacle.ObstacleType.Dead_Hole:
			StartGameOver(KIGameMode.GameOverType.Hole);
			break;
		// The order of checks matters: knock-away obstacles, scoring items, flash, power-ups, then
		// one-time protections, each of which is removed on a hit, before HP is finally lost.
		default:
			if(obstacle.hitAway){
				obstacle.Flyaway(KPlayer.Instance.kPlayerController.speed);
				return;
			}else if(obstacle.hitAwayWhinRoll && KPlayer.Instance.isRooling){
				obstacle.Flyaway(KPlayer.Instance.kPlayerController.speed);
				return;
			}else if(obstacle.itemName.Equals("chicken") || obstacle.itemName.Equals("goldChicken") || obstacle.itemName.Equals("bike") || obstacle.itemName.Equals("snowBall")){
				switch(obstacle.itemName){
				case "chicken":
					KGameManager.Instance.AddObjectNum(KGameManager.whiteChicken,1);
					break;
				case "goldChicken":
					KGameManager.Instance.AddObjectNum(KGameManager.goldChicken,1);
					break;
				}
				obstacle.Flyaway(KPlayer.Instance.kPlayerController.speed);
				(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getSmallColorStarFx_50");
				KGameManager.Instance.AddScore(50,1);
				return;
			}else if(obstacle.itemName.Equals("iceGuitar")){
				(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getSmallColorStarFx_50");
				KGameManager.Instance.AddScore(50,1);
				obstacle.OnHit();
				return;
			}else if(obstacle.itemName.Equals("sheep")){
				GameObject go=TransformUtils.Instantiate(KGameSource.Instance.GetGameModuleByName("rollingSheep"),null);
				go.transform.position=obstacle.transform.position;
				go.transform.forward=KPlayer.Instance._transform.forward;
				obstacle.OnHit();
				return;
			}else if(KPlayer.Instance.isFlash){
				obstacle.OnHit();
				return;
			}else if(KPlayer.Instance.isBigger || KPlayer.Instance.isSpeedUp || KPlayer.Instance.isDriveCar){
				obstacle.Flyaway(KPlayer.Instance.kPlayerController.speed);
				(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getSmallColorStarFx_50");
				KGameManager.Instance.AddScore(50,1);
			}else if(KPlayer.Instance.isOnSkid){
				RemoveSkillEffect(SkillEffectName.PlayerSkill_Skid);
				obstacle.OnHit();
			}else if(KPlayer.Instance.isBasketball){
				RemoveSkillEffect(SkillEffectName.PlayerSkill_Basketball);
				SpeedUp(5,true);
			}else if(KPlayer.Instance.isSpringShooe){
				RemoveSkillEffect(SkillEffectName.PlayerSkill_SpringShooe);
				obstacle.OnHit();
			}else if(KPlayer.Instance.isRidePig){
				RemoveSkillEffect(SkillEffectName.RidePig);
				obstacle.OnHit();
			}else{
				if(KPlayer.Instance.isGym){
					RemoveSkillEffect(SkillEffectName.PlayerSkill_Gym);
				}
				KGameCamera.Instance.PlayAnim("ShakeScreen");

				KGameSource.Instance.PlayVoice(KPlayer.Instance.playerName,"hit",true);
				obstacle.OnHit();
				// A hit that leaves HP above zero grants four units of flash, which HitPlayer
				// treats as invulnerability.
				DamageHP(KPlayer.Instance);
				if(KPlayer.Instance.hpCur<=0){
					RemoveAllSkillEffect();
					RemoveAllParticle();
					StartGameOver(KIGameMode.GameOverType.Hit);
				}else{
					Flash(4);
				}
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Nothing happens while the magnet is active. Only collect types outside the listed ones fire
	/// collect-triggered skills.
	/// </summary>
	public void CollectPlayer(KItemCollectable collectItem){
		if(KPlayer.Instance.isMagnet){
			return;
		}

		if(collectItem.collectItemType!=KItemCollectable.CollectType.Normal
		   && collectItem.collectItemType!=KItemCollectable.CollectType.Magnet
		   && collectItem.collectItemType!=KItemCollectable.CollectType.pullUpToJumpFar
		   && collectItem.collectItemType!=KItemCollectable.CollectType.pullUpToJumpHigh
		   && collectItem.collectItemType!=KItemCollectable.CollectType.SpeedUpBoard
		   && collectItem.collectItemType!=KItemCollectable.CollectType.SuperJump
		   ){
			CheckPlayerSkill(SkillCondition.Collect,false);
		}

		if(collectItem.particleFxForPlayer!=null){
			// Known pickup effects go to playParticle, and the magnet effect also sets isMagnet.
			// Any other effect is attached at the player's collider centre unless the player is
			// bigger or sped up.
			switch(collectItem.particleFxForPlayer.gameObject.name){
			case "eatApple":
			case "eatCoinGold":
			case "eatOrange":
			case "eatCoinSilver":
			case "starFx1":
				playParticle(collectItem.particleFxForPlayer, collectItem.durationOfParticle);
				break;
			case "eatMagnetFx":
				KPlayer.Instance.isMagnet=true;
				playParticle(collectItem.particleFxForPlayer, collectItem.durationOfParticle);
				break;
			default:
				if(KPlayer.Instance.isBigger || KPlayer.Instance.isSpeedUp){
					return;
				}

				TransformUtils.Instantiate(collectItem.particleFxForPlayer,KPlayer.Instance.transform).transform.localPosition=KPlayer.Instance.boxCollider.center;	
				break;
			}
		}
	}
		
	/// <summary>
	/// RunFlat triggers set the camera ground to the trigger height, and others use the
	/// controller's minimum y.
	/// </summary>
	public void ChangeCameraState(KTriggerCamera kTriggerCamera){
		switch (kTriggerCamera.cameraState) {
		case "RunFlat":
			KGameCamera.Instance.groundY=kTriggerCamera.transform.position.y;
			break;
		default:
			KGameCamera.Instance.groundY=KPlayer.Instance.kPlayerController.yMin;
			break;
		}
		
		// Random.Range with ints excludes the upper bound, so a state X with randomCount 3 picks
		// X1, X2 or X3.
		if(kTriggerCamera.randomCount>0) {
			KGameCamera.Instance.ChangeState (kTriggerCamera.cameraState+Random.Range(1,kTriggerCamera.randomCount+1),false,false,false);
		} else {
			KGameCamera.Instance.ChangeState (kTriggerCamera.cameraState,false,false,false);
		}
	}
	
	public void ChangeGameState(KTriggerGameStates kTriggerGameStates){
		
	}
	
	private void ChangeBgMusic(){
		
	}
	
	
	/// <summary>
	/// Only the end of the revive animation has an effect here.
	/// </summary>
	public override void OnPlayerAnimationComplete(string animName){
		switch (animName) {
		case "failed":

			break;
		case "revive":
			Revive();
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// The loop sound stops before the mini-game check, so a hit during a mini game silences it but
	/// does not start game over.
	/// </summary>
	public override void StartGameOver(GameOverType gameOverType){
		if(isGameOverStart){
			return;
		}
		KGameSource.Instance.StopLoopSound();
		
		if(KMiniGameManager.Instance.isInMiniGame){
			return;
		}
		
		isReviveStart=false;
		
		isGameOverStart=true;
		
		KIMove.pauseCtrl=true;
		
		KItemObstacle.isMoveAble=false;
		
		if(KPlayer.Instance.isOnWave){
			KPlayer.Instance.kPlayerModel.PlayFX("shipWreckFx");
		}
		this.gameOverType=gameOverType;
		KPlayer.Instance.SetPauseMove(true);
		RemoveAllParticle();
		RemoveAllSkillEffect();
		// Starts the two-second countdown that FixedUpdate runs in state -2 before calling
		// GameOver.
		timeGameOver=delayGameOver;
		
		state=-2;
		
		KGameManager.Instance.fiexdTimeScale=1;
		
		KPlayer.Instance.hpCur=hpPlayer=0;
		
		KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.FailMode);
		
		switch(gameOverType){
		case GameOverType.Wall:
		case GameOverType.Hole:
		case GameOverType.Must:
		case GameOverType.Hit:
			KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Failed1);
			break;
		case GameOverType.Car:
			KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Failed2);
			break;
		case GameOverType.Time:
		case GameOverType.HP:
			KGameSource.Instance.PlayVoice(KPlayer.Instance.playerName,"tired",true);
			KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Failed3);
			break;
		}
		(KNGUIController.Instance as KTestLevelUIController).StopCameraFx("lowHp");

		if(gameOverType!=GameOverType.Hole){
			// The int overload of Random.Range gives 3 or 4 here. Hole deaths keep the current
			// camera.
			KGameCamera.Instance.ChangeState ("P_Failed"+Random.Range(3,5),false,false,false);
		}
	}
	
	/// <summary>
	/// Reached from FixedUpdate once the countdown ends. Each rescue returns before the final pause
	/// and exit.
	/// </summary>
	public override void GameOver(GameOverType gameOverType){
		if(isGameOver){
			return;
		}
		KGameSource.Instance.StopLoopSound();
		isGameOver=true;
		switch(gameOverType){
		case GameOverType.Wall:
		case GameOverType.Car:
		case GameOverType.HP:
		case GameOverType.Hit:
			// The || short-circuits, so the first skill that reports true stops the remaining
			// checks.
			if(CheckPlayerSkill(SkillCondition.Dead_HP,false) || CheckPlayerSkill(SkillCondition.Dead_Car,false) || CheckPlayerSkill(SkillCondition.Dead_Wall,false)){
				return;
			}else if(KGameManager.Instance.ReadOjbectNum(KGameManager.endSprintKey)<=0){
				tempFloat=KPurchasingItemManager.Instance.CheckEffectiveOfProp("endSprint");
				if(tempFloat>0){
					Transform tempTransform=KPlayer.Instance.transform;
					KPlayer.Instance.kPlayerController.movePosition=KPlayer.Instance.kPlayerController.transformHelper.position+Vector3.up*20;
					tempTransform.position=KPlayer.Instance.kPlayerController.transformHelper.position=KPlayer.Instance.kPlayerController.movePosition;
					KGameManager.Instance.AddObjectNum(KGameManager.endSprintKey,1);
					CancelGameOver();
					isLastRun=true;
					AddLife(10,true);
					SpeedUp(tempFloat,true);
					return;
				}
			}
		break;
		// A pet skill that reports true rescues a fall into a hole.
		case GameOverType.Hole:
			if(UpdatePetSkill(KPet.Instance)){
				return;
			}
		break;
		}
		state=0;
		KPlayer.Instance.SetPause(true);
		KNGUIController.Instance.ExitGame(false);
	}
	
	public override void WinGame(){
		KPlayer.Instance.SetPause(true);
		ExitGame();
		KNGUIController.Instance.ExitGame(true);
	}
	
	/// <summary>
	/// Setting gameGuided makes the next startMode play only intro camera 4.
	/// </summary>
	public override void ExitGame(){

		KUser.gameGuided=true;

		state=0;
		
		KItemObstacle.HitEvent -= HitPlayer;
		KItemCollectable.CollectedEvent -= CollectPlayer;
		KTriggerCamera.ChangeCameraEvent -= ChangeCameraState;
		KAnimationPoint.AnimationPointEvent -= OnFootDown;
		
		KGameManager.Instance.FinishGame();
		
		KBGMPlayManager.Instance.StopBGMusic();
		KBGMPlayManager.Instance.PlayBGMusic(string.Empty);
		KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.None,true);
		KMiniGameManager.Instance.isInMiniGame=false;
		isInGame=false;
	}
	
	/// <summary>
	/// Same teardown as ExitGame, but without FinishGame and without marking the user as guided.
	/// </summary>
	public override void BreakGame(){


		state=0;
		
		KItemObstacle.HitEvent -= HitPlayer;
		KItemCollectable.CollectedEvent -= CollectPlayer;
		KTriggerCamera.ChangeCameraEvent -= ChangeCameraState;
		KAnimationPoint.AnimationPointEvent -= OnFootDown;
		
		KBGMPlayManager.Instance.StopBGMusic();
		KBGMPlayManager.Instance.PlayBGMusic(string.Empty);
		KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.None,true);
		KMiniGameManager.Instance.isInMiniGame=false;
		isInGame=false;
	}
	
	/// <summary>
	/// Clears both game-over flags, resumes movement, and picks the animation that matches wave,
	/// cao or plain running before returning to state 1.
	/// </summary>
	public override void CancelGameOver(){
		isGameOverStart=false;
		isGameOver=false;
		KIMove.pauseCtrl=false;

		KItemObstacle.isMoveAble=true;

		KGameManager.Instance.fiexdTimeScale=-1;
		KPlayer.Instance.SetPauseMove(false);
		KPlayer.Instance.SetPause(false);
		if(KPlayer.Instance.isOnWave){
			KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.FloatMode);
		}else if(KPlayer.Instance.isCao){
			KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.CaoMode);
		}else{
			KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RunMode);
		}
		KGameCamera.Instance.ChangeLastState("P_Normal",string.Empty);
		state=1;
	}
	
	/// <summary>
	/// isReviveStart allows one revive per game over; StartGameOver clears it. Hole deaths are
	/// lifted 100 units above the controller helper.
	/// </summary>
	public void Revive(){
		if(isReviveStart){
			return;
		}
		isReviveStart=true;
		KPlayer.Instance.kPlayerModel.SetModule("bun",false);
		Flash(2);
		IgnoreHole(5);
		if(gameOverType==GameOverType.Hole){
			Transform tempTransform=KPlayer.Instance.transform;
			KPlayer.Instance.kPlayerController.movePosition=KPlayer.Instance.kPlayerController.transformHelper.position+Vector3.up*100;
			tempTransform.position=KPlayer.Instance.kPlayerController.transformHelper.position=KPlayer.Instance.kPlayerController.movePosition;
		}
		KPlayer.Instance.kPlayerModel.SetAnimatorStateSpeed(KPlayerModel.AnimatorState.All,1,true);
		KGameCamera.Instance.ChangeLastState("P_Normal",string.Empty);
		KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk,true);
		CancelGameOver();
	}

	/// <summary>
	/// A super revive lowers difficulty by 3 and a normal one by 1. Bonus time takes the place of
	/// the lift and protections.
	/// </summary>
	public override void ReviveByUI(bool enterBonusTime=false,bool isSuper=false){
		if(isSuper){
			KGameManager.Instance.decreaseDifficultyLevel(3);
		}else{
			KGameManager.Instance.decreaseDifficultyLevel(1);
		}

		AddLife(1,false);
		CancelGameOver();
		this.isSuper=isSuper;
		if(enterBonusTime){
			BonusTime (20);
		}else{
			Transform tempTransform=KPlayer.Instance.transform;
			KPlayer.Instance.kPlayerController.movePosition=KPlayer.Instance.kPlayerController.transformHelper.position+Vector3.up*100;
			tempTransform.position=KPlayer.Instance.kPlayerController.transformHelper.position=KPlayer.Instance.kPlayerController.movePosition;
			IgnoreHole(5);
			Flash(5);
			if(isSuper){
				Magnet(9999,30,true);

				// A super revive also speeds up by the first property value of the startSprint
				// item, when it has one.
				KPurchasingItem  pitem=KPurchasingItemManager.Instance.GetPurchasingItemByName("startSprint");
				if(pitem!=null){
					KPurchasingItem.ItemPropInfo[] propInfo=pitem.GetCurrentPropInfo();
					if(propInfo.Length>0){
						SpeedUp(propInfo[0].propValue,true);
					}
				}
			}
		}
	}
	
	public override void FixedUpdate(){
		switch (state) {
		case 1:
			UpdateTimers();
			updateFlash();
			updateDelay();
			CheckPlayerSkill(SkillCondition.Time,false);

			// With gym active, delayUpdate goes 1, then 2, which resets it and adds one coin, so
			// one coin is added every two fixed steps.
			if(KPlayer.Instance.isGym){
				delayUpdate++;
				if(delayUpdate>1){
					delayUpdate=0;
					KGameManager.Instance.AddCoin(1);
				}
			}

			// Every 101st step, a player more than 200 units below _pFrom.y is moved to 100 units
			// above _pFrom and given ySpeed -10.
			delayCheckBug++;
			if(delayCheckBug>100){
				delayCheckBug=0;
				float tempFloat1=KPlayer.Instance.kPlayerController._pFrom.y;
				Vector3 tempV3=KPlayer.Instance._transform.position;
				if(tempFloat1-tempV3.y>200){
					Transform tempTransform=KPlayer.Instance._transform;
					KPlayer.Instance.kPlayerController.movePosition=KPlayer.Instance.kPlayerController._pFrom+Vector3.up*100;
					tempTransform.position=KPlayer.Instance.kPlayerController.transformHelper.position=KPlayer.Instance.kPlayerController.movePosition;
					KPlayer.Instance.kPlayerController.ySpeed=-10;
				}
			}
			
			// The pet named Pet_03 has no skill update here.
			if(KPet.Instance && KPet.Instance.petName!="Pet_03"){
				UpdatePetSkill(KPet.Instance);
			}
			
			// Example: with a 0.02 fixed step, HP drops once every 50 steps, and reaching zero
			// starts an HP game over.
			timePassed+=Time.fixedDeltaTime;
			if(timePassed>=1){
				timePassed=0;
				// 血量下降
				ReduceHP(KPlayer.Instance);
				if(KPlayer.Instance.hpCur<=0){
					StartGameOver(KIGameMode.GameOverType.HP);
				}
			}
			break;
		case 0:
			break;
		case -1:
			UpdateTimers();
			updateDelay();
			CheckPlayerSkill(SkillCondition.Time,false);
			break;
		// Switching to -3 before GameOver stops the countdown branch from calling it again.
		// Time.deltaTime inside FixedUpdate returns the fixed step.
		case -2:
			UpdateTimers();
			updateDelay();
			if(timeGameOver>0){
				timeGameOver-=Time.deltaTime;
			}else{
				state=-3;
				GameOver (gameOverType);
			}
			break;
		case -3:
			UpdateTimers();
			break;
		}
	}
}
