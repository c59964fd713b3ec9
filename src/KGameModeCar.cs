/*
 * Runs a driving-mode level from intro camera to game over. setEnable hooks the mode's handlers to
 * static events for obstacle hits, pickups, camera triggers, animation points and the level timer.
 * startMode spawns the camera and the selected character, plus hidden copies of each unlocked
 * family member. It then either plays a chain of path-camera flybys (NextFeatureCamera and
 * onCameraComplete calling each other) or goes straight to StartRun. FixedUpdate acts on the
 * integer state: 1 is running, 0 idle or paused, -2 a delayed game-over countdown and -3 finished.
 * Game over has two stages: StartGameOver freezes play and arms the countdown, then GameOver
 * either rescues the player or opens the exit UI; CancelGameOver, Revive and ReviveByUI bring play
 * back to state 1.
 */
using UnityEngine;

using System.Collections.Generic;

using Holoville.HOTween.Path;

using Holoville.HOTween;

using Holoville.HOTween.Core;



/// <summary>
/// setEnable assigns this object to KIGameMode.Instance, and other code reaches the mode through
/// that static.
/// </summary>
public class KGameModeCar : KIGameMode

{

    /// <summary>
    /// Index into kPlayers of the character in control; slot 0 holds the character chosen in the
    /// shop.
    /// </summary>
    private int playerIndex;

    /// <summary>
    /// In startMode this is the next free slot in the spawn list. In ChangePlayer it is the index
    /// after playerIndex, wrapping to 0, and names the character the HUD shows as coming next.
    /// </summary>
    private int playerIndexNext;

    /// <summary>
    /// The character a further ChangePlayer call would activate; only its name is used, for the
    /// HUD.
    /// </summary>
    private KPlayer playerNext;

    /// <summary>
    /// Name of the first unlocked family member other than the selected one; it stays empty when
    /// there is none.
    /// </summary>
    private string nextPlayerNameAble = string.Empty;

    /// <summary>
    /// Name of the first locked family member; StartRun shows it, flagged true, only when no member
    /// is unlocked.
    /// </summary>
    private string nextPlayerNameUnAble = string.Empty;

    /// <summary>
    /// Characters ChangePlayer cycles through, sized useAbleCount + 1 with the selected character
    /// first.
    /// </summary>
    private KPlayer[] kPlayers;

    /// <summary>
    /// Number of unlocked family members besides the selected character, counted in startMode.
    /// </summary>
    private int useAbleCount;

    private bool turn;

    /// <summary>
    /// Seconds between StartGameOver and the GameOver call made from FixedUpdate.
    /// </summary>
    private float delayGameOver = 2.0f;

    /// <summary>
    /// Countdown reset to delayGameOver by StartGameOver and reduced in state -2.
    /// </summary>
    private float timeGameOver;

    /// <summary>
    /// Cause saved by StartGameOver. FixedUpdate passes it to GameOver, and Revive checks it to
    /// lift the player out of a hole.
    /// </summary>
    private GameOverType gameOverType;

    /// <summary>
    /// Suffix of the path camera name. Starting at 3 means the flyby plays pathCameraQinZi3 and
    /// then 4 before the run starts.
    /// </summary>
    private int featureCameraIndex = 3;

    /// <summary>
    /// Point the game camera looks at during the flyby; it is created once and reused on later
    /// starts.
    /// </summary>
    private Transform target;

    private Dictionary<string, KPlayerModel> otherPlayer;

    /// <summary>
    /// Keeps the outgoing character during ChangePlayer so its controller state and pet can be
    /// handed to the new one.
    /// </summary>
    private KPlayer tempKPlayer;

    public KGameModeCar()

    {
    }



    #region KIGameMode

    /// <summary>
    /// Each true call adds one subscription per event and each false call removes one, so calls
    /// should be paired. Instance is set in both branches.
    /// </summary>
    public override void setEnable(bool value)

    {
        if (value)
        {

            KItemObstacle.HitEvent += this.HitPlayer;

            KItemCollectable.CollectedEvent += this.CollectPlayer;

            KTriggerCamera.ChangeCameraEvent += this.ChangeCameraState;

            KAnimationPoint.AnimationPointEvent += OnFootDown;
            KAnimationPoint.AnimationPointTypeEvent += OnAnimationPointType;

            KGameTRWidget.TimeOver += OnTimeOver;

        }
        else
        {

            KItemObstacle.HitEvent -= this.HitPlayer;

            KItemCollectable.CollectedEvent -= this.CollectPlayer;

            KTriggerCamera.ChangeCameraEvent -= this.ChangeCameraState;

            KAnimationPoint.AnimationPointEvent -= OnFootDown;
            KAnimationPoint.AnimationPointTypeEvent -= OnAnimationPointType;

            KGameTRWidget.TimeOver -= OnTimeOver;

        }

        KIGameMode.Instance = this;
    }



    public override void startMode()
    {
        // A prop value above 0 means the hpUpper purchase is in effect; it raises hpUpper and is
        // counted once for the run.
        tempFloat = KPurchasingItemManager.Instance.CheckEffectiveOfProp("hpUpper");
        if (tempFloat > 0)
        {
            hpUpper = tempFloat;
            KGameManager.Instance.AddObjectNum(KGameManager.hpUpperKey, 1);
        }

        // 能否操作的标志

        isInGame = true;

        // 生成游戏相机

        Object.Instantiate(KGameSource.Instance.GetGameModuleByName("GameCamera"));



        // 生成玩家

        KPlayer[] playerList = new KPlayer[3];

        // The selected character is spawned into slot 0, becomes KPlayer.Instance and stays
        // active.
        KPlayer.Instance = playerList[0] = KPlayerManager.Instance.SpawnPlayer(KPurchasingItemManager.Instance.currentSelectedPlayer);



        #region 如果有多个角色单位，则生成
        // The family comes back as one comma-separated string. The selected character's own name
        // appears in it and is skipped, since it is already spawned.
        string all = KPlayerManager.Instance.GetFamily(KPurchasingItemManager.Instance.currentSelectedPlayer);
        string[] players = all.Split(',');

        // Filling starts at slot 1 because slot 0 is taken.
        playerIndexNext = 1;


        for (int i = 0; i < players.Length; i++)
        {
            // 选择第N个角色，已经生成，不需要重复生成
            if (players[i] == KPurchasingItemManager.Instance.currentSelectedPlayer)
                continue;

            // 角色可用
            if (KShop.Instance.GetPlayer(players[i]).itemLocked == false)
            {
                // Unlocked members are spawned hidden and stored in spawn order, so ChangePlayer
                // visits them in the order the family string lists them.
                useAbleCount++;

                playerList[playerIndexNext] = KPlayerManager.Instance.SpawnPlayer(players[i]);
                playerList[playerIndexNext].gameObject.SetActive(false);
                playerIndexNext += 1;

                // Only the first unlocked and the first locked name are remembered; later matches
                // leave them unchanged.
                if (nextPlayerNameAble == string.Empty)
                {
                    nextPlayerNameAble = players[i];
                }

            }
            else
            {
                if (nextPlayerNameUnAble == string.Empty)
                {
                    nextPlayerNameUnAble = players[i];
                }
            }
        }



        #endregion



        // Sized exactly: for example, the selected character plus two unlocked members gives
        // useAbleCount 2 and length 3.
        kPlayers = new KPlayer[useAbleCount + 1];

        // Slots were filled without gaps from 0, so the first null marks the end of the spawned
        // characters.
        for (int i = 0; i < playerList.Length; i++)
        {
            if (playerList[i] == null)
                break;

            kPlayers[i] = playerList[i];
        }



        // 剧本段

        playerSkillCoolingTimeTotal = playerSkillCoolingTime = KPlayer.Instance.playerPro.GetPlayerMajorSkillValue();

        // The checkpoint timer restarts from zero, with its length taken from the lead character's
        // properties.
        timeCheckPointCur = 0;

        timeCheckPointTotal = KPlayer.Instance.playerPro.initDurationOfCheckPoint;



        // Movement control is unlocked here. StartGameOver locks it again and CancelGameOver
        // unlocks it.
        KIMove.pauseCtrl = false;

        turn = true;



        // 跳过，直接开跑

        if (skipFeature)
        {
            // StartRun also clears skipFeature and attaches the camera to the player, so the next
            // start plays the intro again.
            StartRun();
        }
        // 显示游戏特性

        else
        {
            // Created on the first flyby and kept for later runs.
            if (target == null)
            {
                target = (new GameObject("lookTarget")).transform;
            }

            // State 0 keeps FixedUpdate from running timers or draining HP while the intro plays.
            state = 0;

            KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.ShowMode, false, 0);

            // Guided players see one shot: onCameraComplete raises the index from 3 to 4 and plays
            // pathCameraQinZi4, then 5 starts the run. New players go 3 → 4 → 5 and see both
            // shots.
            if (KUser.gameGuided)
            {
                featureCameraIndex = 3;
                onCameraComplete();
            }
            else
            {
                featureCameraIndex = 3;

                NextFeatureCamera();
            }
        }

    }



    public override void ChangePlayer()
    {

        #region 解锁条件

        // Switching is allowed only on levels whose name is exactly 9 characters long, and never
        // once game over has begun or ended.
        if (KLevelManager.Instance.loadLevel.levelName.Length != 9)
        {
            return;
        }

        if (isGameOverStart)
            return;

        if (isGameOver)
            return;

        #endregion



        // 在游泳，绳子，猪或者小游戏中不能换角色

        if (KPlayer.Instance.isOnSkid || KPlayer.Instance.isOnRope || KPlayer.Instance.isRidePig || KMiniGameManager.Instance.isInMiniGame || KPlayer.Instance.isOnWave || isLastRun)
            return;



        // Cycles round the array. With 3 characters and playerIndex 2, this gives playerIndex 0
        // and next 1. With a single character both stay 0, so the same character is hidden and
        // shown again.
        playerIndex++;

        if (playerIndex >= kPlayers.Length)

            playerIndex = 0;


        playerIndexNext = playerIndex + 1;
        if (playerIndexNext >= kPlayers.Length)
            playerIndexNext = 0;

        // 清除上个角色的特效

        RemoveAllParticle();
        // Runs while KPlayer.Instance is still the outgoing character. The same calls after the
        // switch repeat the clearing for the new instance.
        RemoveAllSkillEffect();

        tempKPlayer = KPlayer.Instance;

        // The old character is hidden before KPlayer.Instance changes, so only one character is
        // ever visible.
        tempKPlayer.gameObject.SetActive(false);

        KPlayer.Instance = kPlayers[playerIndex];



        // 复制上个角色的操作、方向和状态

        tempKPlayer.kPlayerController.cloneTo(KPlayer.Instance.kPlayerController);

        // 清除上个角色的特效

        RemoveAllParticle();
        RemoveAllSkillEffect();

        KPlayer.Instance.gameObject.SetActive(true);

        // Skill cooldown restarts from the new character's major skill value rather than carrying
        // over.
        playerSkillCoolingTimeTotal = playerSkillCoolingTime = KPlayer.Instance.playerPro.GetPlayerMajorSkillValue();

        KGameCamera.Instance.target = KPlayer.Instance.transform;



        // Run movement is set before the move component is enabled, so the new character does not
        // move with stale settings.
        KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Run, false);

        KPlayer.Instance.kPlayerController.kIMove.SetEnable(true);

        // The pet follows the switch: the new character takes the pet, and the pet's
        // back-reference points at it.
        if (tempKPlayer != null)
        {
            KPlayer.Instance.kPet = tempKPlayer.kPet;

            if (KPlayer.Instance.kPet != null)

                KPlayer.Instance.kPet.kPlayer = KPlayer.Instance;
        }
        // The car model, skill type 0 and the animations are applied to the incoming character.
        // isDriveCar lets HitPlayer's default branch knock ordinary obstacles away instead of
        // penalising.
        KPlayer.Instance.kPlayerModel.SetModule("car", true);
        KPlayer.Instance.kPlayerModel.SetSkillType(0);
        KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RunMode, false, 0);
        KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Skill, false, 0);

        KPlayer.Instance.isDriveCar = true;

        // The HUD shows the character the next switch would bring, using the playerIndexNext
        // computed above.
        if (KGameRWidget.Instance)
        {
            playerNext = kPlayers[playerIndexNext];
            KGameRWidget.Instance.PlayerChange(playerNext.playerName, false);
        }
    }

    #endregion



    #region 关卡流程和状态控制

    //开始上路
    private void NextFeatureCamera()
    {

        // The asset name comes from the index: 3 gives "pathCameraQinZi3". A flyby is built only
        // when such an asset exists.
        PathCamera target = KGameSource.Instance.GetPathCameraByName("pathCameraQinZi" + featureCameraIndex);

        Debug.Log(target);
        if (target)
        {
            // A copy is instantiated so its child paths can be read; the copy is destroyed once
            // the tweens have been set up.
            PathCamera pathCamera = Object.Instantiate(target) as PathCamera;



            HOPath[] paths = pathCamera.GetComponentsInChildren<HOPath>();

            HOPath path1 = null;

            HOPath path2 = null;

            // Only children named "camera" and "target" are used: the first moves the camera and
            // the second moves the look target.
            foreach (HOPath hoPath in paths)
            {
                switch (hoPath.name)
                {
                    case "camera":
                        path1 = hoPath;
                        break;
                    case "target":
                        path2 = hoPath;
                        break;
                }
            }



            // When flagged, the camera and the look target jump to the start of their paths
            // instead of tweening from where they are.
            if (pathCamera.beginCamera)
            {
                KGameCamera.Instance.transform.position = path1.transform.position;
            }



            if (pathCamera.beginTarget)
            {
                this.target.transform.position = path2.transform.position;
            }



            // Called once before the tween, so the first frame already faces the target.
            onCameraUpdate();

            // The camera moves along the camera path for its duration and re-aims on every update;
            // when it completes, the chain continues through onCameraComplete.
            HOTween.To(KGameCamera.Instance.transform, pathCamera.camera.durationTime,

                       HoTweenConfig.GetTweenParms(pathCamera.camera)

                       .Prop("position", path1.MakePlugVector3Path())

                       .OnUpdate(onCameraUpdate)

                       .OnComplete(onCameraComplete)

                      );



            // The look target moves only when animationTarget is set; otherwise it stays where it
            // was placed.
            if (pathCamera.animationTarget)
            {
                HOTween.To(this.target, pathCamera.target.durationTime,

                           HoTweenConfig.GetTweenParms(pathCamera.target)

                           .Prop("position", path2.MakePlugVector3Path())

                          );

            }
            Object.Destroy(pathCamera.gameObject);
        }

        // The cheer plays with the last flyby shot.
        if (featureCameraIndex == 4)
        {
            KGameSource.Instance.PlaySound("cheer");
        }

    }



    /// <summary>
    /// Re-aiming on each update keeps the camera pointed at the target while both are moving.
    /// </summary>
    public void onCameraUpdate()
    {
        KGameCamera.Instance.transform.LookAt(target);
    }



    /// <summary>
    /// Any index above 4 ends the intro and starts the run; lower values play the next shot.
    /// </summary>
    public void onCameraComplete()
    {
        featureCameraIndex++;


        if (featureCameraIndex > 4)
        {
            StartRun();
        }
        else
        {
            NextFeatureCamera();
        }
    }



    private void StartRun()
    {
        // 初始化显示
        if (KGameRWidget.Instance)
        {
            // When there is no unlocked family member, the locked one is shown with the flag set
            // to true.
            if (useAbleCount > 0)
            {
                KGameRWidget.Instance.PlayerChange(nextPlayerNameAble, false);
            }
            else
            {
                KGameRWidget.Instance.PlayerChange(nextPlayerNameUnAble, true);
            }

            // The level timer is started only when the HUD widget exists.
            KGameTRWidget.Instance.TimeStart();
        }



        // 速度

        KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Car, false);



        // 宠物随玩家起跑

        if (KPet.Instance)
        {
            KPet.Instance.startRun = true;
        }



        // 初始化玩家操作

        KPlayer.Instance.startRun();



        // The camera is attached to the player only on the skipped path. The startSprint and
        // superBox purchases below apply only after a full intro.
        if (skipFeature)
        {
            skipFeature = false;

            KGameCamera.Instance.target = KPlayer.Instance.transform;

            KGameCamera.Instance.ChangeState("P_Normal", true, true, true);
        }
        else
        {
            KGameCamera.Instance.ChangeState("P_Normal", false, false, true);

            // With startSprint, one value sets both the speed-up length and the magnet length,
            // with an attraction radius of 30, and the HUD shows the item.
            tempFloat = KPurchasingItemManager.Instance.CheckEffectiveOfProp("startSprint");
            if (tempFloat > 0)
            {
                KGameManager.Instance.AddObjectNum(KGameManager.startSprintKey, 1);
                SpeedUp(tempFloat, false);
                KFuncMagnet.Instance.attractDuration = tempFloat;
                KFuncMagnet.Instance.attractRadius = 30;
                KGameLWidget.Instance.CollectItem(KItemCollectable.CollectType.StartSprint, tempFloat);
            }

            switch (KPurchasingItemManager.Instance.CheckSuperBoxType())
            {
                case KPurchasingSuperBox.superBoxEffectType.HitLossDecrease:
                case KPurchasingSuperBox.superBoxEffectType.HitLossDecrease_Small:
                    {
                        // The hit-loss ratio is scaled by 1 minus the prop value, with the value
                        // floored at 0: a value of 0.2 turns a ratio of 1 into 0.8.
                        KPlayer.Instance.hpHitLossRatio *= (1 - Mathf.Max(0, KPurchasingItemManager.Instance.CheckEffectiveOfProp("superBox")));
                    }
                    break;
                case KPurchasingSuperBox.superBoxEffectType.HpLossDecrease:
                case KPurchasingSuperBox.superBoxEffectType.HpLossDecrease_Small:
                    {
                        // A share of the base loss is subtracted, floored at 0: a base of 2 per
                        // second and a value of 0.25 lowers the loss by 0.5.
                        KPlayer.Instance.hpLossPerSecond -= (Mathf.Max(0, KPlayer.Instance.playerPro.hpLossPerSecond * KPurchasingItemManager.Instance.CheckEffectiveOfProp("superBox")));
                    }
                    break;
            }



        }



        // The run starts from lane 0 and position 0.
        KPlayer.Instance.kPlayerController.way = 0;

        KIMove.realPos = 0;



        KItemObstacle.isMoveAble = true;



        unClickAble = false;

        // State 1 enables the running branch of FixedUpdate: timers, HP drain and pet skills.
        state = 1;
    }



    // 暂停

    public override void PauseGame(bool pausePlayer = true, bool pauseCamera = true)
    {
        // State 0 halts FixedUpdate work. pauseHP is set only when the player is paused, but
        // PlayGame clears it whatever was paused.
        unClickAble = true;

        state = 0;

        if (pausePlayer)
        {
            KPlayer.Instance.SetPause(true);
            pauseHP = true;
        }



        if (pauseCamera)
        {
            KGameCamera.Instance.SetPause(true);
        }



        //  暂停障碍物的移动

        KItemObstacle.isMoveAble = false;
    }



    // 继续

    public override void PlayGame()
    {

        // Everything is resumed regardless of which flags the matching PauseGame call used.
        unClickAble = false;

        state = 1;



        pauseHP = false;



        KPlayer.Instance.SetPause(false);



        KGameCamera.Instance.SetPause(false);



        //  继续障碍物的移动

        KItemObstacle.isMoveAble = true;



    }



    /// <summary>
    /// Goes through KIGameMode.Instance, which setEnable points at this mode.
    /// </summary>
    public override void BackFromMiniGame()
    {
        // 回到主流程

        KIGameMode.Instance.PlayGame();



        // 速度技能起效

        CheckPlayerSkill(SkillCondition.ExitMiniGame);



        // 无敌技能起效

        if (isSuper)
        {
            // isSuper comes from ReviveByUI; a 9999-second magnet with radius 30 effectively lasts
            // the rest of the run.
            Magnet(9999, 30, true);
        }

    }



    //玩家受击

    public void HitPlayer(KItemObstacle obstacle)
    {
        // While isWing is set, only Dead_Unlimited obstacles end the run; every other obstacle is
        // ignored.
        if (KPlayer.Instance.isWing)
        {
            switch (obstacle.obstacleType)
            {
                case KItemObstacle.ObstacleType.Dead_Unlimited:
                    StartGameOver(GameOverType.Must);
                    break;
            }
            return;
        }

        switch (obstacle.obstacleType)
        {

            // Dead_Unlimited ends the run whatever state the player is in.
            case KItemObstacle.ObstacleType.Dead_Unlimited:

                StartGameOver(GameOverType.Must);

                break;

            case KItemObstacle.ObstacleType.Dead_Wall:

                // While flashing, walls and moving cars do nothing.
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

                // Being bigger or speeded up knocks the car away at speed 35 instead of ending the
                // run.
                if (KPlayer.Instance.isBigger || KPlayer.Instance.isSpeedUp)
                {
                    obstacle.Flyaway(35);
                }
                else
                {
                    StartGameOver(GameOverType.Car);
                }

                break;

            // Holes end the run even while flashing.
            case KItemObstacle.ObstacleType.Dead_Hole:

                StartGameOver(GameOverType.Hole);

                break;



            // Bike and snowBall go down the chicken path: they add no count but are still consumed
            // and reported like chickens.
            default:


                //生成飞出的小鸡

                if (obstacle.itemName.Equals("chicken") ||

                    obstacle.itemName.Equals("bigChicken") ||

                    obstacle.itemName.Equals("goldChicken") ||

                    obstacle.itemName.Equals("blueChicken")

                    || obstacle.itemName.Equals("bike")

                    || obstacle.itemName.Equals("snowBall")

                   )
                {
                    // Chickens add 1, 2, 5 or 10 to the white-chicken count, and all but the plain
                    // one trigger a matching screen effect.
                    switch (obstacle.itemName)
                    {
                        case "chicken":
                            KGameManager.Instance.AddObjectNum(KGameManager.whiteChicken, 1);
                            break;
                        case "bigChicken":
                            KGameManager.Instance.AddObjectNum(KGameManager.whiteChicken, 2);
                            (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("chicken_2");
                            break;
                        case "goldChicken":
                            KGameManager.Instance.AddObjectNum(KGameManager.whiteChicken, 5);
                            (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("chicken_5");
                            break;
                        case "blueChicken":
                            KGameManager.Instance.AddObjectNum(KGameManager.whiteChicken, 10);
                            (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("chicken_10");
                            break;
                    }

                    obstacle.OnHit();

                    // The running total is reported after each chicken hit.
                    OnHitChicken(KGameManager.whiteChicken, KGameManager.Instance.ReadOjbectNum(KGameManager.whiteChicken), KPlayer.Instance.transform.position);

                }
                else if (obstacle.itemName.Equals("iceGuitar"))
                {

                    (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getSmallColorStarFx_50");
                    // An ice guitar gives 50 points and an effect with no penalty.
                    KGameManager.Instance.AddScore(50, 1);

                    obstacle.OnHit();

                }
                else
                {
                    // A flashing player consumes the obstacle with no penalty.
                    if (KPlayer.Instance.isFlash)
                    {
                        obstacle.OnHit();
                        return;
                    }

                    // 穿过一次无碰撞道具

                    if (KPlayer.Instance.isBigger || KPlayer.Instance.isSpeedUp || KPlayer.Instance.isDriveCar)
                    {

                        // isDriveCar alone is enough here, so a character in the car knocks the
                        // obstacle away at its current speed for 50 points.
                        obstacle.Flyaway(KPlayer.Instance.kPlayerController.speed);

                        (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getSmallColorStarFx_50");
                        KGameManager.Instance.AddScore(50, 1);
                    }
                    else if (KPlayer.Instance.isOnSkid)
                    {


                        // The checks run in a fixed order: skid, basketball, spring shoe, pig. The
                        // first active one is removed and absorbs the hit.
                        RemoveSkillEffect(KIGameMode.SkillEffectName.PlayerSkill_Skid);

                        obstacle.OnHit();
                    }
                    else if (KPlayer.Instance.isBasketball)
                    {

                        // Basketball is removed and replaced by a 5-second speed-up; unlike the
                        // other states, the obstacle's OnHit is not called.
                        RemoveSkillEffect(KIGameMode.SkillEffectName.PlayerSkill_Basketball);


                        SpeedUp(5f, true);

                    }
                    else if (KPlayer.Instance.isSpringShooe)
                    {

                        RemoveSkillEffect(KIGameMode.SkillEffectName.PlayerSkill_SpringShooe);

                        obstacle.OnHit();

                    }


                    else if (KPlayer.Instance.isRidePig)
                    {

                        RemoveSkillEffect(KIGameMode.SkillEffectName.RidePig);

                        obstacle.OnHit();
                    }
                    else
                    {
                        // +++大胖子技能常驻

                        if (KPlayer.Instance.isGym)
                        {
                            // The gym effect is removed, but the hit penalty below still applies.
                            RemoveSkillEffect(KIGameMode.SkillEffectName.PlayerSkill_Gym);
                        }
                        // +++



                        // 碰撞

                        KGameCamera.Instance.PlayAnim("ShakeScreen");


                        KGameSource.Instance.PlayVoice(KPlayer.Instance.playerName, "hit", true);

                        obstacle.OnHit();

                        // The penalty is 3 seconds of low speed. Flash(1) follows, used as Revive
                        // uses Flash under its invincibility comment.
                        AddSkillEffect(KIGameMode.SkillEffectName.Player_LowSpeed, 3f);

                        Flash(1);



                    }
                }


                break;
        }

    }

    public void CollectPlayer(KItemCollectable collectItem)
    {
        // 吸铁石状态下不处理收集
        if (KPlayer.Instance.isMagnet)
        {
            // While the magnet is active, the handler returns before skill checks and effects for
            // every pickup.
            return;
        }
        // 任意技能

        if ((int)collectItem.collectItemType != 0 &&
            collectItem.collectItemType != KItemCollectable.CollectType.Magnet &&
            collectItem.collectItemType != KItemCollectable.CollectType.pullUpToJumpFar &&
            collectItem.collectItemType != KItemCollectable.CollectType.pullUpToJumpHigh &&
            collectItem.collectItemType != KItemCollectable.CollectType.SpeedUpBoard &&
            collectItem.collectItemType != KItemCollectable.CollectType.SuperJump
            )
        {
            // Skills trigger on every pickup except type 0, the magnet, the pull-up jumps, the
            // speed board and super jump.
            CheckPlayerSkill(SkillCondition.Collect);
        }

        if (collectItem.particleFxForPlayer != null)
        {
            // The effect is chosen by the particle object's name. Fruit, coins and stars play a
            // tracked particle for the item's duration.
            switch (collectItem.particleFxForPlayer.gameObject.name)
            {
                case "eatApple":
                case "eatCoinGold":
                case "eatOrange":
                case "eatCoinSilver":
                case "starFx1":
                    {
                        playParticle(collectItem.particleFxForPlayer, collectItem.durationOfParticle);
                    }
                    break;

                case "eatMagnetFx":
                    {
                        // Picking up a magnet sets isMagnet, so later pickups return early at the
                        // top until it is cleared.
                        KPlayer.Instance.isMagnet = true;
                        playParticle(collectItem.particleFxForPlayer, collectItem.durationOfParticle);
                    }
                    break;

                // Other effects are skipped while bigger or speeded up. Otherwise the effect is
                // parented to the player and centred on its collider.
                default:
                    {
                        // 没有大小变化的吃物效
                        if (KPlayer.Instance.isBigger)
                            return;

                        if (KPlayer.Instance.isSpeedUp)
                            return;

                        //吃物时的粒子特效，比如加血时的剪头

                        KFx fx = TransformUtils.Instantiate<KFx>(collectItem.particleFxForPlayer, KPlayer.Instance.transform);

                        fx.transform.localPosition = KPlayer.Instance.boxCollider.center;
                    }
                    break;
            }
        }


    }



    public void ChangeCameraState(KTriggerCamera kTriggerCamera)
    {
        switch (kTriggerCamera.cameraState)
        {
            // RunFlat sets the camera ground to the trigger's height; other states use the
            // controller's yMin.
            case "RunFlat":
                {
                    KGameCamera.Instance.groundY = kTriggerCamera.transform.position.y;
                }
                break;
            default:
                {
                    KGameCamera.Instance.groundY = KPlayer.Instance.kPlayerController.yMin;
                }
                break;
        }

        // The integer Random.Range excludes its upper bound, so randomCount 3 on state "X" picks
        // "X1", "X2" or "X3".
        if (kTriggerCamera.randomCount > 0)
        {
            KGameCamera.Instance.ChangeState(kTriggerCamera.cameraState + Random.Range(1, kTriggerCamera.randomCount + 1), false, false, false);
        }
        else
        {
            KGameCamera.Instance.ChangeState(kTriggerCamera.cameraState, false, false, false);
        }



    }

    public void ChangeGameState(KTriggerGameStates kTriggerGameStates)
    {
    }



    private void ChangeBgMusic()

    {


    }



    /// <summary>
    /// Only the "revive" animation leads anywhere; "failed" is accepted and ignored.
    /// </summary>
    public override void OnPlayerAnimationComplete(string animName)
    {
        switch (animName)
        {
            case "failed":
                break;
            case "revive":
                Revive();
                break;
        }

    }



    public override void StartGameOver(GameOverType gameOverType)
    {
        // Further calls are ignored once game over has begun.
        if (isGameOverStart)
            return;

        // Input is blocked and loop sounds stop even inside a mini game, but the game over itself
        // does not start there.
        unClickAble = true;

        KGameSource.Instance.StopLoopSound();



        if (KMiniGameManager.Instance.isInMiniGame)
            return;



        // Clearing isReviveStart lets Revive run again for this death.
        isReviveStart = false;

        isGameOverStart = true;

        KIMove.pauseCtrl = true;

        KItemObstacle.isMoveAble = false;

        if (KPlayer.Instance.isOnWave)
        {
            KPlayer.Instance.kPlayerModel.PlayFX("shipWreckFx");
        }

        this.gameOverType = gameOverType;

        // 暂停角色的移动

        KPlayer.Instance.SetPauseMove(true);

        // 去掉粒子和技能

        RemoveAllParticle();

        RemoveAllSkillEffect();



        // Arms the countdown that state -2 spends before GameOver.
        timeGameOver = delayGameOver;

        state = -2;

        KGameManager.Instance.fiexdTimeScale = 1.0f;


        // HP is zeroed both on the player and in the mode's own copy.
        KPlayer.Instance.hpCur = hpPlayer = 0;


        KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.FailMode, false, 0);



        // Wall, hole, must and hit play Failed1; car plays Failed2; time and HP play the tired
        // voice and Failed3. Other causes keep only FailMode.
        switch (gameOverType)
        {

            case GameOverType.Wall:

            case GameOverType.Hole:

            case GameOverType.Must:
            case GameOverType.Hit:
                KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Failed1, false, 0);

                break;



            case GameOverType.Car:

                KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Failed2, false, 0);

                break;



            case GameOverType.Time:
            case GameOverType.HP:

                KGameSource.Instance.PlayVoice(KPlayer.Instance.playerName, "tired", true);

                KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Failed3, false, 0);

                break;

        }

        (KNGUIController.Instance as KTestLevelUIController).StopCameraFx("lowHp");
        // Picks P_Failed3 or P_Failed4, since the upper bound 5 is excluded. Holes keep the
        // current camera.
        if (gameOverType != GameOverType.Hole)
            KGameCamera.Instance.ChangeState("P_Failed" + Random.Range(3, 5), false, false, false);



    }



    public override void GameOver(GameOverType gameOverType)
    {

        // Runs once until CancelGameOver clears isGameOver.
        if (isGameOver)

            return;
        unClickAble = true;

        KGameSource.Instance.StopLoopSound();

        isGameOver = true;

        switch (gameOverType)
        {

            case GameOverType.Wall:

            case GameOverType.Car:

            case GameOverType.HP:
            case GameOverType.Hit:

                // Any of the three death skills succeeding stops the game over here. Time-outs are
                // not in this case list and end directly.
                if (CheckPlayerSkill(SkillCondition.Dead_HP) || CheckPlayerSkill(SkillCondition.Dead_Car) || CheckPlayerSkill(SkillCondition.Dead_Wall))
                {
                    return;
                }

                // endSprint rescues at most once per run, tracked by endSprintKey. The player is
                // lifted 20 units, play resumes with 10 life and a speed-up, and isLastRun blocks
                // ChangePlayer.
                if (KGameManager.Instance.ReadOjbectNum(KGameManager.endSprintKey) <= 0)
                {
                    tempFloat = KPurchasingItemManager.Instance.CheckEffectiveOfProp("endSprint");
                    if (tempFloat > 0)
                    {


                        KPlayer.Instance.kPlayerController.movePosition = KPlayer.Instance.kPlayerController.transformHelper.position += Vector3.up * 20.0f;

                        KPlayer.Instance.transform.position = KPlayer.Instance.kPlayerController.transformHelper.position;

                        KGameManager.Instance.AddObjectNum(KGameManager.endSprintKey, 1);
                        CancelGameOver();
                        isLastRun = true;
                        AddLife(10, true);
                        SpeedUp(tempFloat, true);
                        return;
                    }
                }

                break;
            case GameOverType.Hole:
                {
                    // For a hole, the pet's skill can rescue the player.
                    if (UpdatePetSkill(KPet.Instance))
                    {
                        return;
                    }
                }
                break;
            case GameOverType.Delay:
                break;
        }

        // 指定动画 - Failed

        state = 0;

        KPlayer.Instance.SetPause(true);



        // + 界面 - 游戏结束界面呈现

        KNGUIController.Instance.ExitGame();

    }

    /// <summary>
    /// Called by the level timer widget when time runs out; it takes the same delayed path as any
    /// other death.
    /// </summary>
    private void OnTimeOver()
    {
        StartGameOver(KIGameMode.GameOverType.Time);
    }

    public override void WinGame()
    {
        // ExitGame tears the level down before the UI receives true for a win.
        KPlayer.Instance.SetPause(true);
        ExitGame();

        KNGUIController.Instance.ExitGame(true);
        // + 界面 - 游戏结束界面呈现
    }

    public override void ExitGame()
    {
        // After any finished game, the next startMode plays only the second flyby shot.
        KUser.gameGuided = true;

        state = 0;

        KItemObstacle.HitEvent -= this.HitPlayer;
        KItemCollectable.CollectedEvent -= this.CollectPlayer;
        KTriggerCamera.ChangeCameraEvent -= this.ChangeCameraState;

        KAnimationPoint.AnimationPointEvent -= OnFootDown;

        KGameManager.Instance.FinishGame();

        KBGMPlayManager.Instance.StopBGMusic();
        KBGMPlayManager.Instance.PlayBGMusic(string.Empty);

        KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.None, true);
        KMiniGameManager.Instance.isInMiniGame = false;

        isInGame = false;

    }

    /// <summary>
    /// Same teardown as ExitGame, but without setting gameGuided or calling FinishGame.
    /// </summary>
    public override void BreakGame()
    {
        state = 0;

        KItemObstacle.HitEvent -= this.HitPlayer;
        KItemCollectable.CollectedEvent -= this.CollectPlayer;
        KTriggerCamera.ChangeCameraEvent -= this.ChangeCameraState;

        KAnimationPoint.AnimationPointEvent -= OnFootDown;

        KBGMPlayManager.Instance.StopBGMusic();
        KBGMPlayManager.Instance.PlayBGMusic(string.Empty);

        KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.None, true);
        KMiniGameManager.Instance.isInMiniGame = false;

        isInGame = false;
    }

    // 继续游戏

    public override void CancelGameOver()
    {
        // Undoes StartGameOver: input, obstacles, movement and pause. fiexdTimeScale goes to -1
        // here, against 1 during game over.
        unClickAble = false;
        isGameOverStart = false;

        isGameOver = false;



        KIMove.pauseCtrl = false;

        // 唤醒障碍物的移动

        KItemObstacle.isMoveAble = true;
        KGameManager.Instance.fiexdTimeScale = -1f;



        // 继续角色的移动

        KPlayer.Instance.SetPauseMove(false);

        KPlayer.Instance.SetPause(false);



        // The player resumes floating on a wave, otherwise running.
        if (KPlayer.Instance.isOnWave)
        {
            KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.FloatMode, false, 0);
        }
        else
        {
            // 指定动画 - 默认

            KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RunMode, false, 0);
        }



        // 恢复相机

        KGameCamera.Instance.ChangeLastState("P_Normal");



        // State 1 resumes the running FixedUpdate branch.
        state = 1;



    }



    public void Revive()
    {
        // Ignored until the next StartGameOver clears the flag, so one death triggers at most one
        // revive.
        if (isReviveStart)
            return;

        isReviveStart = true;

        KPlayer.Instance.kPlayerModel.SetModule("bun", false);

        // 无敌

        Flash(2);

        // 跳过未收集的地洞

        IgnoreHole(5);

        // After a hole death, the player is lifted 100 units before movement resumes.
        if (gameOverType == GameOverType.Hole)
        {
            KPlayer.Instance.kPlayerController.movePosition = KPlayer.Instance.kPlayerController.transformHelper.position += Vector3.up * 100.0f;

            KPlayer.Instance.transform.position = KPlayer.Instance.kPlayerController.transformHelper.position;
        }



        // 动画加速 + 播放动作加速

        KPlayer.Instance.kPlayerModel.SetAnimatorStateSpeed(KPlayerModel.AnimatorState.All, 1, true);

        // 恢复相机

        KGameCamera.Instance.ChangeLastState("P_Normal");



        KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.Walk, true, 0);



        // Called last, so the animations and camera are set before play resumes.
        CancelGameOver();



    }



    // 继续游戏

    public override void ReviveByUI(bool enterBonusTime = false, bool isSuper = false)
    {
        // A super revive lowers difficulty by 3 levels, a normal one by 1.
        if (isSuper)
        {
            KGameManager.Instance.decreaseDifficultyLevel(3);
        }
        else
        {
            KGameManager.Instance.decreaseDifficultyLevel(1);
        }

        AddLife(1);

        CancelGameOver();

        // Stored for BackFromMiniGame, which renews the magnet while it is set.
        this.isSuper = isSuper;



        // Bonus time takes the place of the lift, hole skip and flash below.
        if (enterBonusTime)
        {
            BonusTime(20);
        }
        else
        {
            KPlayer.Instance.kPlayerController.movePosition = KPlayer.Instance.kPlayerController.transformHelper.position += Vector3.up * 100.0f;

            KPlayer.Instance.transform.position = KPlayer.Instance.kPlayerController.transformHelper.position;

            IgnoreHole(5f);

            Flash(5f);

            if (isSuper)
            {
                // A super revive also grants a long magnet and a speed-up using the first prop
                // value of the startSprint item, when the item exists.
                Magnet(9999f, 30, true);

                KPurchasingItem item = KPurchasingItemManager.Instance.GetPurchasingItemByName("startSprint");

                if (item != null)
                {
                    KPurchasingItem.ItemPropInfo[] items = item.GetCurrentPropInfo();

                    if (items.Length > 0)
                    {
                        SpeedUp(items[0].propValue, true);
                    }
                }
            }
        }

    }

    public override void FixedUpdate()
    {
        switch (state)
        {
            case 1:

                UpdateTimers();

                updateFlash();


                updateDelay();

                // With gym active, a coin is added every second physics step: the counter goes 1,
                // then 2, which resets it and pays.
                if (KPlayer.Instance.isGym)
                {
                    delayUpdate++;
                    if (delayUpdate > 1)
                    {
                        delayUpdate = 0;
                        KGameManager.Instance.AddCoin(1);
                    }
                }

                // Every 101st step, a player more than 200 units below _pFrom is put 100 units
                // above it with downward speed 10.
                delayCheckBug++;
                if (delayCheckBug > 100)
                {
                    delayCheckBug = 0;
                    float y1 = KPlayer.Instance.kPlayerController._pFrom.y;
                    Vector3 pos = KPlayer.Instance._transform.position;
                    if (y1 - pos.y > 200)
                    {
                        KPlayer.Instance.kPlayerController.movePosition = KPlayer.Instance.kPlayerController.transformHelper.position = KPlayer.Instance.kPlayerController._pFrom + Vector3.up * 100.0f;
                        KPlayer.Instance._transform.position = KPlayer.Instance.kPlayerController.transformHelper.position;
                        KPlayer.Instance.kPlayerController.ySpeed = -10;
                    }
                }

                // Pet skills update on every step for any pet except Pet_03.
                if (KPet.Instance && KPet.Instance.petName != "Pet_03")
                {
                    UpdatePetSkill(KPet.Instance);
                }

                // HP drains once per accumulated second. The timer resets to 0 rather than keeping
                // the excess, and HP at or below 0 starts an HP game over.
                timePassed += Time.fixedDeltaTime;
                if (timePassed >= 1)
                {
                    timePassed = 0;
                    ReduceHP(KPlayer.Instance);

                    if (KPlayer.Instance.hpCur <= 0)
                    {
                        StartGameOver(KIGameMode.GameOverType.HP);
                    }
                }


                break;

            case 0:

                break;

            // States -1 and -2 keep timers and delays running but drain no HP.
            case -1:

                UpdateTimers();

                updateDelay();

                break;

            case -2:

                UpdateTimers();

                updateDelay();

                // Once the countdown is spent, the state moves to -3 before GameOver is called, so
                // GameOver fires only once.
                if (timeGameOver > 0)
                {
                    timeGameOver -= Time.deltaTime;
                }
                else
                {
                    state = -3;

                    GameOver(gameOverType);
                }

                break;

            case -3:

                UpdateTimers();

                break;
        }

    }

    /// <summary>
    /// Physics-step counter for the gym coin payout.
    /// </summary>
    int delayUpdate = 0;

    /// <summary>
    /// Seconds accumulated toward the next HP drain.
    /// </summary>
    float timePassed = 0;

    /// <summary>
    /// Physics-step counter for the fall-recovery check.
    /// </summary>
    int delayCheckBug;

    #endregion
}
