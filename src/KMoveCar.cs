/*
 * Drives the player in car mode. Swipes from the input manager become lane changes, drift turns,
 * jumps and rolls. FixedUpdate integrates height against the ground level, updates the
 * controller's helper transform and ray origins, and Update eases the visible transform toward
 * that helper, shifted sideways by realPos. SetEnable(true) has to run first: it subscribes the
 * swipe handler, sets KIMove.Instance and loads the car model whose Animation the turn methods
 * play. Turns run as a tween on the public localEulerAngles field, and each tween step copies it
 * onto the player model.
 */
using UnityEngine;
using Holoville.HOTween;

public class KMoveCar : KIMove
{
    /// <summary>
    /// Target yaw angles for the turn tweens: 20 degrees right, 20 degrees left, or straight ahead.
    /// </summary>
    Vector3 eulerAngleRight = new Vector3(0, 20, 0);
    Vector3 eulerAngleLeft = new Vector3(0, -20, 0);
    Vector3 eulerAngleNone = new Vector3(0, 0, 0);
    /// <summary>
    /// Seconds left in the current roll. A down swipe sets it from KPC.rollTime and FixedUpdate
    /// counts it down.
    /// </summary>
    private float _rollTime;
    /// <summary>
    /// Set when a roll starts in the air. While it is set, FixedUpdate drags the height toward the
    /// ground instead of integrating ySpeed. Landing or a new jump clears it.
    /// </summary>
    private bool _fastGround;
    /// <summary>
    /// 上一次平台位置
    /// </summary>
    private float lasyY;

    /// <summary>
    /// Current transform position with y replaced by the simulated height. Update eases toward it
    /// while movement is paused.
    /// </summary>
    private Vector3 movePositionY = new Vector3();
    /// <summary>
    /// Scratch vectors reused every frame, so the per-frame position math allocates nothing.
    /// </summary>
    private Vector3 tempVector3 = new Vector3();
    private Vector3 offsetVector3 = new Vector3();

    private bool enable;
    public KMoveCar(KPlayerController kPlayerController)
    {
        KPC = kPlayerController;
    }

    /// <summary>
    /// Enabling removes OnInputEvent before adding it, so repeated enables still leave a single
    /// subscription. Disabling unsubscribes and hides both ground effects.
    /// </summary>
    public override void SetEnable(bool enable)
    {
        this.enable = enable;
        if (enable)
        {
            KIMove.Instance = this;
            // Vertical speed starts at zero, so motion from the previous mode does not carry into
            // the car.
            ySpeed = 0;
            CalculateWay();
            CalculateRealPos();
            KInputManager2.inputType = KInputManager2.InputType.swipe;
            KInputManager2.OnTouchEvent -= OnInputEvent;
            KInputManager2.OnTouchEvent += OnInputEvent;
            // The car model's Animation is kept for the "left", "right" and "run" clips. It is
            // nulled on disable, and the turn methods check for that.
            carAnim = KPC.kPlayer.kPlayerModel.SetModule("car2", true).GetComponentInChildren<Animation>();
            
            KPC.kPlayer.kPlayerModel.SetSkillType(0);
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RunMode, true);
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Skill);
            KPC.kPlayer.isDriveCar = true;
        }
        else
        {
            carAnim = null;
            KInputManager2.OnTouchEvent -= OnInputEvent;
            setRollFx(false);
            setRunFx(false);
        }
    }
    /// <summary>
    /// Maps lane -1, 0, 1 to a lateral offset of -offset, 0, +offset. For example, with offset 2
    /// and way 1, realPos becomes 2. With lane changes off, the car is centred at 0. Any other way
    /// value leaves realPos unchanged.
    /// </summary>
    public override void SetChangeWayAble(bool value)
    {
        KIMove.changeWayAble = value;
        if (changeWayAble)
			switch (KPC.way)
			{
			case -1:
				realPos = -KIMove.offset;
				break;
			case 0:
				realPos = 0;
				break;
			case 1:
				realPos = KIMove.offset;
				break;
			}
		else
			realPos = 0f;
        
    }
    /// <summary>
    /// The lane index is stored even when lane changes are off. In that case realPos is still
    /// forced to 0.
    /// </summary>
    public override void ChangeWayTo(int way)
    {
        KPC.way = way;
        if (changeWayAble)
			switch (KPC.way)
			{
			case -1:
				realPos = -KIMove.offset;
				break;
			case 0:
				realPos = 0;
				break;
			case 1:
				realPos = KIMove.offset;
				break;
			}
		else
			realPos = 0f;
    }
	
    /// <summary>
    /// Drops swipes while controls or the whole game are paused. With exchangeCtrlLR set, left and
    /// right are swapped, and up and down pass through unchanged.
    /// </summary>
    private void OnInputEvent(KInputManager2.SwipeDir dir)
    {
        if (pauseCtrl)
        {
            return;
        }
        if (KPC.pauseAll)
        {
            return;
        }
        if (KIMove.exchangeCtrlLR)
        {
            switch (dir)
            {
                case KInputManager2.SwipeDir.Left:
                    dir = KInputManager2.SwipeDir.Right;
                    break;
                case KInputManager2.SwipeDir.Right:
                    dir = KInputManager2.SwipeDir.Left;
                    break;
            }
        }
        Ctrl(dir);
    }


    /// <summary>
    /// Acts only while the controller is active. In drift mode, a side swipe only turns toward the
    /// allowed side (left when driftDir is false, right when true) and marks the player as
    /// drifting. Otherwise it changes lane if one exists on that side, or plays a hit animation.
    /// </summary>
    public override void Ctrl(KInputManager2.SwipeDir dir)
    {
        if (KPC.active)
        {
            switch (dir)
            {
                case KInputManager2.SwipeDir.Left:
                    if (isDriftAble)
                    {
                        if (driftDir == false)
                        {
                            KPC.kPlayer.isDrifting = true;
                            TurnLeft();
                        }
                    }
                    else if (changeWayAble)
                    {
                        if (KPC.way > -1)
                        {
                            // A blocked side returns before the lane changes, so the car stays put
                            // and only the hit animation plays.
                            if (KPC.CheckSide(-1))
                            {
                                KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitLeft, false);
                                return;
                            }
                            ChangeWayTo(KPC.way - 1);
                            if (KPC.isOnGround == true)
                                KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Left, false);

                            // A lane change cancels any roll and its effect.
                            if (KPC.isRolling == true)
                            {
                                KPC.kPlayer.isRooling = false;
                                KPC.isRolling = false;
                                setRollFx(false);
                            }
                            
                            // Random.Range(0, 100) yields 0 to 99. Values above 50 (49 of the 100)
                            // pick sound 1, and the rest pick sound 2.
                            KGameSource.Instance.PlaySound("jumpLR" + (Random.Range(0, 100) > 50 ? "1" : "2"));
                            TurnLeft();
                        }
                        else
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitLeft, false);
                    }
                    else
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitLeft, false);
                    break;
                case KInputManager2.SwipeDir.Right:
                    if (isDriftAble)
                    {
                        if (driftDir)
                        {
                            KPC.kPlayer.isDrifting = true;
                            TurnRight();
                        }
                    }
                    else if (changeWayAble)
                    {
                        if (KPC.way < 1)
                        {
                            if (KPC.CheckSide(1))
                            {
                                KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitRight, false);
                                return;
                            }
                            ChangeWayTo(KPC.way + 1);

                            if (KPC.isOnGround == true)
                                KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Right, false);

                            if (KPC.isRolling == true)
                            {
                                KPC.kPlayer.isRooling = false;
                                KPC.isRolling = false;
                                setRollFx(false);
                            }
                            KGameSource.Instance.PlaySound("jumpLR" + (Random.Range(0, 100) > 50 ? "1" : "2"));
                            TurnRight();
                        }
                        else
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitRight, false);
                    }
                    else
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitRight, false);
                    
                    break;
                case KInputManager2.SwipeDir.Up:

                    // Jumps are counted since the last landing, and FixedUpdate resets the count
                    // to 0. For example, with multipleJump 2, a third up swipe in the air is
                    // ignored.
                    if (jumpCount >= KPC.kPlayer.playerPro.multipleJump)
                        return;

                    // From the second jump on, a player above evolution level 1 also starts
                    // flying.
                    if (jumpCount >= 1 && KPC.kPlayer.playerPro.current_evolution_level > 1)
                        KPC.kPlayer.Fly();

                    // Arms the air-time hover. FixedUpdate integrates the jump until the height
                    // first drops below the previous step's height, then holds it for jumpAirTime
                    // seconds.
                    isAirTimeAble = true;
                    isAirTimeStart = false;
                    lasyY = KPC.movePosition.y;
                    setRollFx(false);
					
					KGameSource.Instance.PlaySound("jump"+(Random.Range(0,100)>50?"1":"2"));
                    // ySpeed is subtracted from the height, so a negative value means rising. A
                    // positive bigJumpSpeed takes priority, then spring shoes add
                    // jumpStartSpeedAdd, otherwise the plain start speed is used.
                    if (KPC.bigJumpSpeed > 0)
                        Jump(-KPC.bigJumpSpeed);
                    else if (KPC.kPlayer.isSpringShooe)
                    {
                        Jump(-KPC.jumpStartSpeed - KPC.jumpStartSpeedAdd);
                    }
                    else
                        Jump(-KPC.jumpStartSpeed);
                    jumpCount++;
                    break;
                case KInputManager2.SwipeDir.Down:
                    // Rolling while airborne triggers the fast fall. Any roll also ends flight and
                    // lasts rollTime seconds.
                    if (KPC.isOnGround == false)
                    {
                        _fastGround = true;
                    }
                    KPC.kPlayer.EndFly(false);
                    _rollTime = KPC.rollTime;
                    KPC.isRolling = true;
                    KPC.kPlayer.isRooling = true;
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Roll, false);
                    KGameSource.Instance.PlaySound("roll");
                    break;
            }
        }
    }


    /// <summary>
    /// Kills a running turn tween so only one drives localEulerAngles. It then tweens to 20 degrees
    /// of yaw over 0.3 seconds and calls TurnNone when finished to straighten out.
    /// </summary>
    public override void TurnRight()
    {
        if (trunTweener != null)
            trunTweener.Kill();
        tp = new TweenParms().Prop("localEulerAngles", eulerAngleRight);
        tp.OnUpdate(TestData);
        tp.OnComplete(TurnNone);
        trunTweener = HOTween.To(this, 0.3f, tp);

        if (carAnim != null)
        {
            carAnim.Play("right");
        }



    }

    public override void TurnLeft()
    {
        if (trunTweener != null)
            trunTweener.Kill();
        tp = new TweenParms().Prop("localEulerAngles", eulerAngleLeft);
        tp.OnUpdate(TestData);
        tp.OnComplete(TurnNone);
        trunTweener = HOTween.To(this, 0.3f, tp);

        if (carAnim != null)
        {
            carAnim.Play("left");
        }

    }

    /// <summary>
    /// While drifting, the car keeps its turn angle. Otherwise it tweens back to straight with no
    /// completion callback and plays the "run" clip.
    /// </summary>
    public override void TurnNone()
    {
        if (KPC.kPlayer.isDrifting)
            return;
        if (trunTweener != null)
            trunTweener.Kill();
        tp = new TweenParms().Prop("localEulerAngles", eulerAngleNone);
        tp.OnUpdate(TestData);
        trunTweener = HOTween.To(this, 0.3f, tp);

        if (carAnim != null)
        {
            carAnim.Play("run");
        }

    }

    /// <summary>
    /// Copies the tweened angles onto the player model. HOTween finds the field by the name
    /// "localEulerAngles", so renaming the field breaks the tween.
    /// </summary>
    void TestData()
    {
        KPC.kPlayer.kPlayerModel.transform.localEulerAngles = localEulerAngles;
    }

    public UnityEngine.Vector3 localEulerAngles;

    /// <summary>
    /// Does nothing while movement is paused. From the ground it plays the normal jump. In the air
    /// it plays the jump clip with extra arguments plus the double-jump effect. Either way it sets
    /// the vertical speed and cancels rolling and fast fall.
    /// </summary>
    public void Jump(float jumpStartSpeed)
    {
        if (KPC.pauseMove)
        {
            return;
        }
        if (KPC.isOnGround)
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump);
        else{
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump,false,1);
            KPC.kPlayer.kPlayerModel.PlayFX("doubleJump");
        }
           
        _fastGround = false;
        ySpeed = jumpStartSpeed;
        KPC.kPlayer.isRooling = false;
        KPC.isRolling = false;
    }

    void Roll()
    {
    }

    private Holoville.HOTween.Tweener trunTweener;
    private Holoville.HOTween.TweenParms tp;


    /// <summary>
    /// While paused, only the height eases toward the simulated value. Otherwise the transform
    /// turns toward the helper's facing and moves toward the helper shifted by realPos. Height
    /// follows at rate 20, and x and z at rate 4. At 60 fps, x closes about 6.7% of the gap per
    /// frame, so lane changes look smooth and height settles faster.
    /// </summary>
    public override void Update()
    {
        if (KPC.pauseMove)
        {
            KPC._transform.position = Vector3.Lerp(KPC._transform.position, movePositionY, KPC.changeWaySpeed * Time.deltaTime);
        }
        else
        {
            KPC._transform.forward = Vector3.Lerp(KPC._transform.forward, KPC.transformHelper.forward, KPC.roatSpeed * Time.deltaTime);

            tempVector3.Set(KPC._transform.position.x, KPC._transform.position.y, KPC._transform.position.z);
            offsetVector3 = KPC.transformHelper.position + KPC.transformHelper.right * realPos;
            tempVector3.y = Mathf.Lerp(tempVector3.y, KPC.transformHelper.position.y, 20 * Time.deltaTime);
            tempVector3.x = Mathf.Lerp(tempVector3.x, offsetVector3.x, 4 * Time.deltaTime);
            tempVector3.z = Mathf.Lerp(tempVector3.z, offsetVector3.z, 4 * Time.deltaTime);
            KPC._transform.position = tempVector3;
        }
    }
    /// <summary>
    /// isAirTimeAble arms the hover after a jump, isAirTimeStart marks it as running, and airTime
    /// counts down its seconds.
    /// </summary>
    bool isAirTimeAble;
    bool isAirTimeStart;
    float airTime;
	
	private UnityEngine.Animation carAnim;

    /// <summary>
    /// Each physics step does the ground check, the forward move, the vertical integration and the
    /// landing or airborne handling. It then publishes the helper transform and ray origins, and
    /// finally ticks the roll timer.
    /// </summary>
    public override void FixedUpdate()
    {
        // Holes are ignored in the ground check while the player ignores holes, is enlarged or is
        // sped up.
        KPC.CheckGround(KPC.kPlayer.isIgnoreHole || KPC.kPlayer.isBigger || KPC.kPlayer.isSpeedUp);
        if (KPC.isOnGround == false)
        {
            KPC.gradient = 0;

        }
        if (KPC.pauseMove)
        {
        }
        else
        {
            KPC.Move();
            // Distance is reported as the squared length of this step's move.
            KIGameMode.Instance.AddDis(KPC._deltaMove.sqrMagnitude);
        }
        if (_fastGround)
        {
            // Moves fastGroundSpeed of the gap toward yMin - 0.5, which is below the landing
            // threshold, so landing comes in a finite number of steps. For example, with
            // fastGroundSpeed 0.5, yMin 0 and y 10, the height goes 4.75, 2.125, 0.8125, 0.156,
            // and the last value lands.
            KPC.movePosition.y += (KPC.yMin - 0.5f - KPC.movePosition.y) * KPC.fastGroundSpeed;
        }
        else
        {
            if (ySpeed < 0)
            {
                // While rising, CheckTop runs, and upward speed is cut once the height passes
                // jumpHighMax - 4.
                KPC.CheckTop();
                if (KPC.movePosition.y > KPC.jumpHighMax - 4)
                {
                    ySpeed = 0;
                }
            }
            if (isAirTimeAble)
            {
                if (isAirTimeStart)
                {
                    airTime -= Time.deltaTime;
                    if (airTime <= 0)
                    {
                        isAirTimeStart = false;
                        isAirTimeAble = false;
                    }
                }
                else
                {
                    // Rising moves by ySpeed times upSpeedAddition, limited to maxJumpSpeed. For
                    // example, ySpeed -2 with addition 1.5 and max 2.5 rises 2.5. Falling moves by
                    // ySpeed directly. Gravity then grows ySpeed per second, and maxFallSpeed caps
                    // it.
                    KPC.movePosition.y -= ySpeed < 0 ? Mathf.Max(-KPC.maxJumpSpeed, ySpeed * KPC.upSpeedAddition) : ySpeed;
                    ySpeed += KPC.gravity * Time.deltaTime;
                    ySpeed = Mathf.Min(KPC.maxFallSpeed, ySpeed);
                    // airTime is refilled every integrating step, so the hover starts with the
                    // full jumpAirTime on the first step that is lower than the last.
                    isAirTimeStart = lasyY > KPC.movePosition.y;
                    airTime = KPC.jumpAirTime;
                }
            }
            else
            {
                KPC.movePosition.y -= ySpeed < 0 ? Mathf.Max(-KPC.maxJumpSpeed, ySpeed * KPC.upSpeedAddition) : ySpeed;
                ySpeed += KPC.gravity * Time.deltaTime;
                ySpeed = Mathf.Min(KPC.maxFallSpeed, ySpeed);
            }
        }

        movePositionY.Set(KPC._transform.position.x, KPC._transform.position.y, KPC._transform.position.z);
        movePositionY.y = KPC.movePosition.y;
        // Landing allows 0.5 of tolerance above yMin, and the height then snaps to yMin.
        KPC.isOnGround = (KPC.movePosition.y <= KPC.yMin +0.5f);
        if (KPC.isOnGround)
        {
            // isFirstOnGround is set on every airborne step, so the landing effect, the
            // jumpSpeedAddOnce reset and the camera switch away from "Spring" happen once per
            // landing.
            if (isFirstOnGround)
            {
                KPC.kPlayer.kPlayerModel.PlayFX("downBoom");
                KIGameMode.Instance.jumpSpeedAddOnce = 0;
                isFirstOnGround = false;
                if (KGameCamera.Instance.curCameraConfig.stateName == "Spring")
                {
                    KGameCamera.Instance.ChangeLastState("P_Normal", "Spring", false, false, false);
                }
            }
            KPC.kPlayer.EndFly(false);
            jumpCount = 0;
            _fastGround = false;
            KPC.movePosition.y = KPC.yMin;
            if (KPC.isRolling)
            {
                setRollFx(true);
            }
            else
            {
                setRunFx(true);
                // At most every 15 seconds on the ground, a draw of 0 to 999 above 700 (299 of
                // 1000) plays a greeting and a voice line unless the player is enlarged. Every
                // other case walks.
                if (Time.time > nextRandomTime)
                {
                    nextRandomTime = Time.time + 15;
                    int i = Random.Range(0, 1000);
                    if (!KPC.kPlayer.isBigger && i > 700)
                    {
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SayHello, false);
                        KGameSource.Instance.PlayVoice(KPlayer.Instance.playerName, "random", true);
                    }
                    else
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Walk, false);
                }
                else
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Walk, false);
            }
            // Zeroing ySpeed on the ground keeps gravity from building up while the player is
            // standing.
            ySpeed = 0;
        }
        else
        {
            isFirstOnGround = true;
            setRunFx(false);
            setRollFx(false);

            if (KPC.isRolling == false)
            {
                // Without a roll, the fall animation plays only above yMin + 2, so low hops keep
                // the walk animation.
                if (KPC.movePosition.y > KPC.yMin + 2)
                {
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Fall);

                }
                else
                {
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Walk);
                }
            }

        }
        lasyY = KPC.movePosition.y;
        KPC.transformHelper.position = KPC.movePosition;
        KPC.transformHelper.forward = KPC.moveDir;

        // The ground ray starts 2 above the helper's lane point, and the side ray starts 1 above
        // the visible transform. Both are shifted by realPos.
        v3 = KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos;
        v3.y += 2;
        KPC.rayStart = v3;

        v3 = KPC._transform.position + KPC.transformHelper.right * KIMove.realPos;
        v3.y += 1;
        KPC.sideRayStart = v3;


        lastUpdateTime = Time.time;
        lastUpdatePosition = KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos;

        // When the roll timer runs out, the roll effect stops and the walk or fall animation
        // follows, depending on whether the player is grounded.
        if (KPC.isRolling)
        {
            _rollTime -= Time.deltaTime;
            if (_rollTime < 0)
            {
                setRollFx(false);
                KPC.kPlayer.isRooling = false;
                KPC.isRolling = false;
                if (KPC.isOnGround)
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Walk,true);
                else
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Fall);
            }
        }
    }
    

    Vector3 v3 = new Vector3();
    float lastUpdateTime;
    Vector3 lastUpdatePosition;
    bool isFirstOnGround = false;
    
    bool isRunFxHide;
    
    bool isRollFxHide;
    
    float nextRandomTime = 10;
    /// <summary>
    /// isRunFxHide records the hidden state, so PlayFX and StopFX run only on a change and not
    /// every step. It starts false (shown), so the first call that acts is a hide.
    /// </summary>
    public void setRunFx(bool showHide)
    {
        if (showHide)
        {
            if (isRunFxHide)
            {
                isRunFxHide = false;
                KPC.kPlayer.kPlayerModel.PlayFX("running");
            }
        }
        else
        {
            if (!isRunFxHide)
            {
                isRunFxHide = true;
                KPC.kPlayer.kPlayerModel.StopFX("running");
            }
        }
    }

    /// <summary>
    /// Same change-only guard as setRunFx, using isRollFxHide for the "rolling" effect.
    /// </summary>
    public void setRollFx(bool showHide)
    {
        if (showHide)
        {
            if (isRollFxHide)
            {
                isRollFxHide = false;
                KPC.kPlayer.kPlayerModel.PlayFX("rolling");
            }
        }
        else
        {
            if (!isRollFxHide)
            {
                isRollFxHide = true;
                KPC.kPlayer.kPlayerModel.StopFX("rolling");
            }
        }
    }
}
