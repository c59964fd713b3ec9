/*
 * Four ways the player moves in a run, each a KIMove that KPlayerController (KPC) drives: running
 * and skidding on three lanes with swipes, the slider steered by tilting the phone, and the
 * superman flight steered by dragging. SetEnable(true) makes a mode KIMove.Instance and hooks its
 * input where it has any. In the lane modes FixedUpdate steps height, ground state and animations
 * and places KPC.transformHelper, and Update then eases the visible transform toward that helper
 * plus the lane offset KIMove.realPos. realPos, changeWayAble, offset and pauseCtrl are static on
 * KIMove, so the modes share one lane state.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Running: a swipe left or right moves one lane, up jumps (as many times in the air as
/// playerPro.multipleJump allows), and down rolls for KPC.rollTime seconds, or drops fast when
/// airborne.
/// </summary>
public class KMoveRun : KIMove
{
    /// <summary>
    /// Seconds of roll left, counted down in FixedUpdate; the roll ends when it goes below zero.
    /// </summary>
    private float _rollTime;

    /// <summary>
    /// Set by a down swipe in the air; while set, FixedUpdate pulls the height toward the ground
    /// instead of applying jump speed, and a jump or a landing clears it.
    /// </summary>
    private bool _fastGround;

    /// <summary>
    /// The height at the end of the last step (or at the jump), compared with the new height to
    /// find the step where a jump starts to come down.
    /// </summary>
    private float lasyY;

    bool enable;

    /// <summary>
    /// isAirTimeAble is set by each jump; isAirTimeStart marks the hover at the top of the jump,
    /// which lasts airTime seconds.
    /// </summary>
    private bool isAirTimeAble;
    private bool isAirTimeStart;

    private float airTime;


    private float lastUpdateTime;

    private Vector3 lastUpdatePosition;

    Vector3 v3 = new Vector3();

    bool isFirstOnGround = false;

    /// <summary>
    /// True once the effect has been stopped, so setRunFx and setRollFx call PlayFX or StopFX only
    /// when the state changes.
    /// </summary>
    bool isRunFxHide = false;
    bool isRollFxHide = false;

    /// <summary>
    /// Time.time after which a grounded runner may play a random greeting; the first chance comes
    /// at 10 seconds.
    /// </summary>
    float nextRandomTime = 10;

    public KMoveRun(KPlayerController kPlayerController)
    {
        KPC = kPlayerController;
        
    }

    /// <summary>
    /// Enabling makes this mode the current one, clears vertical speed and hooks swipe input and
    /// lane-change triggers; disabling unhooks them and stops the run and roll effects.
    /// </summary>
    public override void SetEnable(bool enable)
    {
        this.enable = enable;
        if (enable)
        {
            KIMove.Instance = this;
            ySpeed = 0;

            CalculateWay();
            CalculateRealPos();

            KInputManager2.inputType = KInputManager2.InputType.swipe;

            // Removing before adding keeps a single subscription when the mode is enabled again;
            // delegates to the same method of the same object compare equal, so the removal
            // matches.
            KInputManager2.OnTouchEvent -= new System.Action<KInputManager2.SwipeDir>(OnInputEvent);
            KInputManager2.OnTouchEvent += new System.Action<KInputManager2.SwipeDir>(OnInputEvent);

            KTriggerChangeWay.ChangeWayEvent -= new System.Action<KTriggerChangeWay>(ChangeWayEvent);
            KTriggerChangeWay.ChangeWayEvent += new System.Action<KTriggerChangeWay>(ChangeWayEvent);

            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RunMode, true);
        }
        else
        {
            KInputManager2.OnTouchEvent -= new System.Action<KInputManager2.SwipeDir>(OnInputEvent);
            KTriggerChangeWay.ChangeWayEvent -= new System.Action<KTriggerChangeWay>(ChangeWayEvent);
            setRollFx(false);
            setRunFx(false);
        }
    }

    /// <summary>
    /// A KTriggerChangeWay on the track moves the player straight to its targetWay, without the
    /// side check or animation a swipe gets.
    /// </summary>
    void ChangeWayEvent(KTriggerChangeWay tcw)
    {
        ChangeWayTo(tcw.targetWay);
    }

    /// <summary>
    /// With lane changes allowed, realPos follows the lane: -1, 0 and 1 map to -offset, 0 and
    /// offset, and another way value leaves realPos as it was; without them the player is held on
    /// the centre line while KPC.way is kept.
    /// </summary>
    public override void SetChangeWayAble(bool value)
    {
        KIMove.changeWayAble = value;
        if (KIMove.changeWayAble)
        {
            switch (KPC.way)
            {
                case -1:
                    KIMove.realPos = -KIMove.offset;
                    break;
                case 0:
                    KIMove.realPos = 0;
                    break;
                case 1:
                    KIMove.realPos = KIMove.offset;
                    break;
            }
        }
        else
        {
            KIMove.realPos = 0;
        }
    }

    /// <summary>
    /// Sets the lane and moves realPos by the same mapping as SetChangeWayAble; the visible move
    /// happens in Update, which eases toward the new offset.
    /// </summary>
    public override void ChangeWayTo(int way)
    {
        KPC.way = way;
        if (KIMove.changeWayAble)
        {
            switch (KPC.way)
            {
                case -1:
                    KIMove.realPos = -KIMove.offset;
                    break;
                case 0:
                    KIMove.realPos = 0;
                    break;
                case 1:
                    KIMove.realPos = KIMove.offset;
                    break;
            }
        }
        else
        {
            KIMove.realPos = 0;
        }
    }

    void OnInputEvent(KInputManager2.SwipeDir dir)
    {
        if (KIMove.pauseCtrl)
            return;
        if (KPC.pauseAll)
            return;

        // With exchangeCtrlLR set, left and right swipes are swapped before Ctrl sees them; up and
        // down are untouched.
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
                default:
                    break;
            }
        }
        Ctrl(dir);
    }

    /// <summary>
    /// Handles one swipe while KPC.active; pauseCtrl and pauseAll are checked by OnInputEvent, so a
    /// direct call skips them.
    /// </summary>
    public override void Ctrl(KInputManager2.SwipeDir dir)
    {
        if (KPC.active)
        {
            switch (dir)
            {
                case KInputManager2.SwipeDir.Left:
                    // At the edge lane (way -1) or with lane changes off, the swipe only plays the
                    // bump animation.
                    if (KIMove.changeWayAble && KPC.way > -1)
                    {
                        // A true CheckSide(-1) stops the move with the bump animation, and the
                        // lane stays as it was.
                        if (KPC.CheckSide(-1))
                        {
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitLeft);
                            return;
                        }
                        this.ChangeWayTo(KPC.way - 1);
                        if (KPC.isOnGround)
                        {
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Left);
                        }
                        // Changing lane ends a roll early and stops its effect.
                        if (KPC.isRolling)
                        {
                            KPC.kPlayer.isRooling = false;
                            KPC.isRolling = false;
                            setRollFx(false);
                        }
                        // Random.Range(0, 100) gives 0 to 99, so 51 to 99 pick sound 1 (49 in 100)
                        // and 0 to 50 pick sound 2.
                        KGameSource.Instance.PlaySound("jumpLR" + ((Random.Range(0, 100) > 50) ? 1 : 2));
                    }
                    else
                    {
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitLeft);
                    }
                    break;
                case KInputManager2.SwipeDir.Right:
                    if (KIMove.changeWayAble && KPC.way < 1)
                    {
                        if (KPC.CheckSide(1))
                        {
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitRight);
                            return;
                        }
                        this.ChangeWayTo(KPC.way + 1);

                        if (KPC.isOnGround)
                        {
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Right);
                        }
                        if (KPC.isRolling)
                        {
                            KPC.kPlayer.isRooling = false;
                            KPC.isRolling = false;
                            setRollFx(false);
                        }
                        KGameSource.Instance.PlaySound("jumpLR" + ((Random.Range(0, 100) > 50) ? 1 : 2));
                    }
                    else
                    {
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitRight);

                    }
                    break;
                case KInputManager2.SwipeDir.Up:
                    // jumpCount counts jumps since the last landing; with multipleJump 2, a third
                    // swipe up before landing is refused.
                    if (jumpCount >= KPC.kPlayer.playerPro.multipleJump)
                        return;
                    // From the second jump in the air on, a player past evolution level 1 flies.
                    if (jumpCount >= 1 && KPC.kPlayer.playerPro.current_evolution_level > 1)
                    {
                        KPC.kPlayer.Fly();
                    }
                    
                    // Arms the hover: FixedUpdate starts it in the first step where the height
                    // falls below lasyY, which is measured from here.
                    this.isAirTimeAble = true;
                    this.isAirTimeStart = false;

                    this.lasyY = KPC.movePosition.y;
                    
                    setRollFx(false);
                    KGameSource.Instance.PlaySound("jump" + ((Random.Range(0, 100) > 50) ? 1 : 2));
                    // Speeds are negative because FixedUpdate subtracts ySpeed from the height: a
                    // big-jump speed wins over the spring shoe's extra jumpStartSpeedAdd, and a
                    // plain jump uses jumpStartSpeed.
                    if (KPC.bigJumpSpeed > 0)
                    {
                        Jump(-KPC.bigJumpSpeed);
                    }
                    else if (KPC.kPlayer.isSpringShooe)
                    {
                        Jump(-KPC.jumpStartSpeed - KPC.jumpStartSpeedAdd);
                    }
                    else
                    {
                        
                        Jump(-KPC.jumpStartSpeed);
                    }
                    jumpCount++;
                    break;
                // A down swipe in the air sets _fastGround so the player drops at once; either way
                // it ends flying and starts a roll of KPC.rollTime seconds.
                case KInputManager2.SwipeDir.Down:
                    if (!KPC.isOnGround)
                    {
                        _fastGround = true;
                    }
                    KPC.kPlayer.EndFly();
                    _rollTime = KPC.rollTime;
                    KPC.isRolling = true;
                    KPC.kPlayer.isRooling = true;
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Roll);
                    KGameSource.Instance.PlaySound("roll");
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Starts a jump with the given negative (upward) speed unless movement is paused: from the
    /// ground the plain jump animation, in the air the jump on layer 1 with the double-jump effect.
    /// It cancels fast fall and any roll.
    /// </summary>
    public void Jump(float jumpStartSpeed)
    {
        if (KPC.pauseMove)
            return;
        if (KPC.isOnGround)
        {
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump);
        }
        else
        {
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump, false, 1);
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

    /// <summary>
    /// Each frame the body moves a fraction changeWaySpeed * deltaTime of the gap (10 and 0.02 give
    /// 20%) toward the helper shifted sideways by realPos, and turns toward the helper's forward at
    /// roatSpeed.
    /// </summary>
    public override void Update()
    {
        if (KPC.pauseMove)
        {
            // While movement is paused only the height follows: movePositionY is the body's
            // position with the simulated y.
            KPC._transform.position = Vector3.Lerp(KPC._transform.position, movePositionY, KPC.changeWaySpeed * Time.deltaTime);
        }
        else
        {
            KPC._transform.forward = Vector3.Lerp(KPC._transform.forward, KPC.transformHelper.forward, KPC.roatSpeed * Time.deltaTime);
            KPC._transform.position = Vector3.Lerp(KPC._transform.position, KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos, KPC.changeWaySpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// One physics step: ground check, forward move and distance, height from jump speed, hover or
    /// fast fall, landing, animations and effects, then the helper and ray origins for the next
    /// checks, and last the roll timer.
    /// </summary>
    public override void FixedUpdate()
    {
        // The flag passed to CheckGround is true while the player ignores holes, is bigger or is
        // sped up.
        KPC.CheckGround(KPC.kPlayer.isIgnoreHole || KPC.kPlayer.isBigger || KPC.kPlayer.isSpeedUp);
        if (!KPC.isOnGround)
        {
            KPC.gradient = 0;
        }
        if (KPC.pauseMove)
        {
        }
        else
        {
            KPC.Move();
            // The distance added is the squared length of this step's move.
            KIGameMode.Instance.AddDis(KPC._deltaMove.sqrMagnitude);
        }

        if (_fastGround)
        {
            // Fast fall closes fastGroundSpeed of the gap to yMin - 0.5 each step: from y 10 with
            // yMin 0 and 0.3, y becomes 10 - 3.15 = 6.85. Aiming half a unit under yMin lets the
            // height reach the landing test at yMin + 0.5 rather than only nearing it.
            KPC.movePosition.y += ((KPC.yMin - 0.5f) - KPC.movePosition.y) * KPC.fastGroundSpeed;
        }
        else
        {
            // While rising, ySpeed is zeroed once the player is above jumpHighMax - 4, which stops
            // the climb there.
            if (ySpeed < 0)
            {
                KPC.CheckTop();
                if (KPC.movePosition.y > KPC.jumpHighMax - 4)
                    ySpeed = 0;
            }
            // Hover at the top of a jump: once started, the height is left alone until airTime,
            // reset to jumpAirTime, has run out; then the jump goes on with the normal fall.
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
                    // Rising steps are scaled by upSpeedAddition and held to maxJumpSpeed, and
                    // falling steps are ySpeed itself: ySpeed -0.5 with upSpeedAddition 2 and
                    // maxJumpSpeed 0.8 gives max(-0.8, -1) = -0.8, a rise of 0.8. Gravity then
                    // adds to ySpeed, capped at maxFallSpeed.
                    KPC.movePosition.y -= ySpeed < 0 ? Mathf.Max(-KPC.maxJumpSpeed, ySpeed * KPC.upSpeedAddition) : ySpeed;
                    ySpeed += KPC.gravity * Time.deltaTime;
                    ySpeed = Mathf.Min(KPC.maxFallSpeed, ySpeed);
                    // lasyY still holds the previous step's height here, so the hover starts in
                    // the first step that comes down.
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

        // Landing counts within half a unit over yMin, and the height is then snapped to yMin.
        KPC.isOnGround = KPC.movePosition.y <= KPC.yMin + 0.5f;
        if (KPC.isOnGround)
        {
            // isFirstOnGround is set by every airborne step, so this runs once per landing: the
            // landing effect, the one-jump speed bonus cleared, and the camera taken back from its
            // Spring state.
            if (isFirstOnGround)
            {
                KPC.kPlayer.kPlayerModel.PlayFX("downBoom");
                KIGameMode.Instance.jumpSpeedAddOnce = 0;
                isFirstOnGround = false;
                if (KGameCamera.Instance.curCameraConfig.stateName == "Spring")
                {
                    KGameCamera.Instance.ChangeLastState("P_Normal", "Spring");
                }
            }

            KPC.kPlayer.EndFly();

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

                // At most once every 15 seconds of running on the ground: r from 0 to 999 above
                // 700 (299 in 1000) plays the greeting and a random voice line, unless the player
                // is bigger.
                if (Time.time > nextRandomTime)
                {
                    nextRandomTime = Time.time + 15;
                    int r = Random.Range(0, 1000);

                    if (!KPC.kPlayer.isBigger && r > 700)
                    {
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SayHello);
                        KGameSource.Instance.PlayVoice(KPlayer.Instance.playerName, "random");
                    }
                    else
                    {
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Walk);
                    }
                }
                else
                {
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Walk);
                }
            }
            ySpeed = 0;
        }
        else
        {
            isFirstOnGround = true;
                setRunFx(false);
                setRollFx(false);
            // In the air a roll keeps its animation; otherwise more than 2 over yMin shows the
            // fall and less the walk.
            if (!KPC.isRolling)
            {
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

        // The helper carries the simulated position and direction that Update eases the body
        // toward; rayStart is 2 above the lane point and sideRayStart 1 above the body moved by
        // realPos, for the ground and side checks.
        lasyY = KPC.movePosition.y;
        KPC.transformHelper.position = KPC.movePosition;
        KPC.transformHelper.forward = KPC.moveDir;
        v3 = KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos;
        v3.y += 2;
        KPC.rayStart = v3;
        v3 = KPC._transform.position + KPC.transformHelper.right * KIMove.realPos;
        v3.y += 1;
        KPC.sideRayStart = v3;

        this.lastUpdateTime = Time.time;
        this.lastUpdatePosition = KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos;

        // When the roll time runs out, the roll ends and the walk (restarted) or the fall
        // animation takes over.
        if (KPC.isRolling)
        {
            _rollTime -= Time.deltaTime;
            if (_rollTime < 0)
            {
                setRollFx(false);
                KPC.kPlayer.isRooling = false;
                KPC.isRolling = false;
                if (KPC.isOnGround)
                {
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Walk, true);
                }
                else
                {
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Fall);
                }
            }
        }
    }

    /// <summary>
    /// The body's position with y replaced by the simulated height; Update moves toward it while
    /// movement is paused.
    /// </summary>
    Vector3 movePositionY = new Vector3();

    /// <summary>
    /// Shows or hides the running dust; the hide flag makes repeated calls with the same value do
    /// nothing. Both flags start false, so a call that shows plays the effect only after a call
    /// that hid it.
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
    /// Same as setRunFx for the rolling effect, which FixedUpdate shows while rolling on the
    /// ground.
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

/// <summary>
/// Skidding: the same lanes, jumps, fast fall and hover as KMoveRun with skid animations and the
/// skid module shown, but a blocked or edge lane change does nothing, landing has no half-unit
/// margin, and there is no flying, spring shoe or random greeting.
/// </summary>
public class KMoveSkid : KIMove
{
    private float _rollTime;

    private bool _fastGround;

    private float lasyY;

    bool enable;

    private bool isAirTimeAble;
    private bool isAirTimeStart;

    private float airTime;


    private float lastUpdateTime;

    private Vector3 lastUpdatePosition;


    Vector3 v3 = new Vector3();

    bool isFirstOnGround = false;

    float nextRandomTime = 10;

    public KMoveSkid(KPlayerController kPlayerController)
    {
        KPC = kPlayerController;

    }

    /// <summary>
    /// Enabling hooks input as KMoveRun does and shows the skid module on the model; disabling
    /// unhooks it and hides the module.
    /// </summary>
    public override void SetEnable(bool enable)
    {
        this.enable = enable;
        if (enable)
        {
            KIMove.Instance = this;
            ySpeed = 0;

            CalculateWay();
            CalculateRealPos();

            KInputManager2.inputType = KInputManager2.InputType.swipe;

            KInputManager2.OnTouchEvent -= new System.Action<KInputManager2.SwipeDir>(OnInputEvent);
            KInputManager2.OnTouchEvent += new System.Action<KInputManager2.SwipeDir>(OnInputEvent);

            KTriggerChangeWay.ChangeWayEvent -= new System.Action<KTriggerChangeWay>(ChangeWayEvent);
            KTriggerChangeWay.ChangeWayEvent += new System.Action<KTriggerChangeWay>(ChangeWayEvent);

            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SkidMode, true);
            KPC.kPlayer.kPlayerModel.SetModule("skid", true);
        }
        else
        {
            KTriggerChangeWay.ChangeWayEvent -= new System.Action<KTriggerChangeWay>(ChangeWayEvent);
            KInputManager2.OnTouchEvent -= new System.Action<KInputManager2.SwipeDir>(OnInputEvent);
            KPC.kPlayer.kPlayerModel.SetModule("skid", false);
        }
    }

    void ChangeWayEvent(KTriggerChangeWay tcw)
    {
        ChangeWayTo(tcw.targetWay);
    }

    public override void SetChangeWayAble(bool value)
    {
        KIMove.changeWayAble = value;
        if (KIMove.changeWayAble)
        {
            switch (KPC.way)
            {
                case -1:
                    KIMove.realPos = -KIMove.offset;
                    break;
                case 0:
                    KIMove.realPos = 0;
                    break;
                case 1:
                    KIMove.realPos = KIMove.offset;
                    break;
            }
        }
        else
        {
            KIMove.realPos = 0;
        }
    }

    public override void ChangeWayTo(int way)
    {
        KPC.way = way;
        if (KIMove.changeWayAble)
        {
            switch (KPC.way)
            {
                case -1:
                    KIMove.realPos = -KIMove.offset;
                    break;
                case 0:
                    KIMove.realPos = 0;
                    break;
                case 1:
                    KIMove.realPos = KIMove.offset;
                    break;
            }
        }
        else
        {
            KIMove.realPos = 0;
        }
    }

    void OnInputEvent(KInputManager2.SwipeDir dir)
    {
        if (KIMove.pauseCtrl)
            return;
        if (KPC.pauseAll)
            return;

        Ctrl(dir);
    }

    public override void Ctrl(KInputManager2.SwipeDir dir)
    {
        if (KPC.active)
        {
            switch (dir)
            {
                case KInputManager2.SwipeDir.Left:
                    if (KIMove.changeWayAble && KPC.way > -1)
                    {
                        // A blocked lane stops the swipe with no animation.
                        if (KPC.CheckSide(-1))
                        {
                            return;
                        }
                        this.ChangeWayTo(KPC.way - 1);
                        if (KPC.isOnGround)
                        {
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SkidLeft);
                        }
                        KGameSource.Instance.PlaySound("jumpLR" + ((Random.Range(0, 100) > 50) ? 1 : 2));
                    }
                    else
                    {
                    }
                    break;
                case KInputManager2.SwipeDir.Right:
                    if (KIMove.changeWayAble && KPC.way < 1)
                    {
                        if (KPC.CheckSide(1))
                        {
                            return;
                        }
                        this.ChangeWayTo(KPC.way + 1);

                        if (KPC.isOnGround)
                        {
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SkidRight);
                        }
                        KGameSource.Instance.PlaySound("jumpLR" + ((Random.Range(0, 100) > 50) ? 1 : 2));
                    }
                    else
                    {

                    }
                    break;
                // Same jump limit and hover arming as running; a big jump speed replaces
                // jumpStartSpeed.
                case KInputManager2.SwipeDir.Up:
                    if (jumpCount >= KPC.kPlayer.playerPro.multipleJump)
                        return;

                    this.isAirTimeAble = true;
                    this.isAirTimeStart = false;

                    this.lasyY = KPC.movePosition.y;
                    if (KPC.bigJumpSpeed > 0)
                    {
                        Jump(-KPC.bigJumpSpeed);
                    }
                    else
                    {
                        Jump(-KPC.jumpStartSpeed);
                    }
                    jumpCount++;
                    break;
                // In the air it sets fast fall; a skid roll of KPC.rollTime starts either way.
                case KInputManager2.SwipeDir.Down:
                    if (!KPC.isOnGround)
                    {
                        _fastGround = true;
                    }
                    _rollTime = KPC.rollTime;
                    KPC.isRolling = true;
                    KPC.kPlayer.isRooling = true;
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SkidRoll);
                    KGameSource.Instance.PlaySound("roll");
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Unlike the run jump, it plays the jump sound itself and is not stopped by pauseMove.
    /// </summary>
    public void Jump(float jumpStartSpeed)
    {
        if (KPC.isOnGround)
        {
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump);
        }
        else
        {
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump, false, 1);
            KPC.kPlayer.kPlayerModel.PlayFX("doubleJump");
            
        }
        KGameSource.Instance.PlaySound("jump" + ((Random.Range(0, 100) > 50) ? 1 : 2));
        KPC.isRolling = false;
        _fastGround = false;
        ySpeed = jumpStartSpeed;
        KPC.kPlayer.isRooling = false;
        KPC.isRolling = false;
    }

    void Roll()
    {

    }

    public override void Update()
    {
        if (KPC.pauseMove)
        {
            KPC._transform.position = Vector3.Lerp(KPC._transform.position, movePositionY, KPC.changeWaySpeed * Time.deltaTime);
        }
        else
        {
            KPC._transform.forward = Vector3.Lerp(KPC._transform.forward, KPC.transformHelper.forward, KPC.roatSpeed * Time.deltaTime);
            KPC._transform.position = Vector3.Lerp(KPC._transform.position, KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos, KPC.changeWaySpeed * Time.deltaTime);
        }
    }

    public override void FixedUpdate()
    {
        KPC.CheckGround(KPC.kPlayer.isIgnoreHole||KPC.kPlayer.isBigger||KPC.kPlayer.isSpeedUp);
        if (!KPC.isOnGround)
        {
            KPC.gradient = 0;
        }
        if (KPC.pauseMove)
        {
        }
        else
        {
            KPC.Move();
            KIGameMode.Instance.AddDis(KPC._deltaMove.sqrMagnitude);
        }

        if (_fastGround)
        {
            // Fast fall aims at yMin - 0.5 as in running; here landing needs y at or under yMin,
            // which the approach reaches because its target lies below it.
            KPC.movePosition.y += ((KPC.yMin - 0.5f) - KPC.movePosition.y) * KPC.fastGroundSpeed;
        }
        else
        {
            if (ySpeed < 0)
            {
                KPC.CheckTop();
                if (KPC.movePosition.y > KPC.jumpHighMax - 4)
                    ySpeed = 0;
            }
            if (isAirTimeAble)
            {
                if (isAirTimeStart)
                {
                    airTime -= Time.fixedDeltaTime;
                    if (airTime <= 0)
                    {
                        isAirTimeStart = false;
                        isAirTimeAble = false;
                    }
                }
                else
                {
                    KPC.movePosition.y -= ySpeed < 0 ? Mathf.Max(-KPC.maxJumpSpeed, ySpeed * KPC.upSpeedAddition) : ySpeed;
                    ySpeed += KPC.gravity * Time.deltaTime;
                    ySpeed = Mathf.Min(KPC.maxFallSpeed, ySpeed);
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

        // Landing needs the height at or under yMin itself, and then snaps it there.
        KPC.isOnGround = KPC.movePosition.y <= KPC.yMin;
        if (KPC.isOnGround)
        {
            if (isFirstOnGround)
            {
                KPC.kPlayer.kPlayerModel.PlayFX("downBoom");
                KIGameMode.Instance.jumpSpeedAddOnce = 0;
                isFirstOnGround = false;
                if (KGameCamera.Instance.curCameraConfig.stateName == "Spring")
                {
                    KGameCamera.Instance.ChangeLastState("P_Normal", "Spring");
                }
            }

            jumpCount = 0;
            _fastGround = false;
            KPC.movePosition.y = KPC.yMin;
            // On the ground the skid run animation plays unless rolling, which keeps SkidRoll.
            if (KPC.isRolling)
            {
            }
            else
            {
                KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SkidRun);
            }
            ySpeed = 0;
        }
        else
        {
            isFirstOnGround = true;
            if (!KPC.isRolling)
            {
                if (KPC.movePosition.y > KPC.yMin + 2)
                {
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SkidJump);
                }
                else
                {
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SkidRun);
                }
            }
        }

        lasyY = KPC.movePosition.y;
        KPC.transformHelper.position = KPC.movePosition;
        KPC.transformHelper.forward = KPC.moveDir;
        v3 = KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos;
        v3.y += 2;
        KPC.rayStart = v3;
        v3 = KPC._transform.position + KPC.transformHelper.right * KIMove.realPos;
        v3.y += 1;
        KPC.sideRayStart = v3;

        this.lastUpdateTime = Time.time;
        this.lastUpdatePosition = KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos;

        // The roll ends as in running, with no effect to stop.
        if (KPC.isRolling)
        {
            _rollTime -= Time.deltaTime;
            if (_rollTime < 0)
            {
                KPC.kPlayer.isRooling = false;
                KPC.isRolling = false;
                if (KPC.isOnGround)
                {
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SkidRun, true);
                }
                else
                {
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SkidJump);
                }
            }
        }
    }

    Vector3 movePositionY = new Vector3();
}

/// <summary>
/// 滑板模式运动
/// </summary>
public class KMoveSlider : KIMove
{
    /// <summary>
    /// The last tilt read and the sideways move per step, which is held within plus or minus
    /// _changeWaySpeedMax.
    /// </summary>
    private float _flipX;
    private float _changeWaySpeed;
    private float _changeWaySpeedMax = 0.1f;

    private float lasyY;
    private Vector3 lastUpdatePosition;

    public KMoveSlider(KPlayerController kPlayerController)
    {
        KPC = kPlayerController;
    }

    /// <summary>
    /// Enabling makes the slider current and plays its animation; there is no swipe hook, since
    /// steering comes from the accelerometer in FixedUpdate, and disabling does nothing here.
    /// </summary>
    public override void SetEnable(bool enable)
    {
        if (enable)
        {
            KIMove.Instance = this;
            ySpeed = 0;
            CalculateWay();
            CalculateRealPos();
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SliderMode, false,0);
        }
    }

    Vector3 v3 = new Vector3();

    public override void Update()
    {
        if (KPC.pauseMove)
        {
            KPC._transform.position = Vector3.Lerp(KPC._transform.position, movePositionY, KPC.changeWaySpeed * Time.deltaTime);
        }
        else
        {
            // Turning uses roatSpeed as the Lerp fraction per frame, and the sideways ease uses
            // sliderHorizontalSpeed.
            KPC._transform.forward = Vector3.Lerp(KPC._transform.forward, KPC.transformHelper.forward, KPC.roatSpeed);
            KPC._transform.position = Vector3.Lerp(KPC._transform.position, KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos, KPC.sliderHorizontalSpeed * Time.deltaTime);
        }
    }

    public override void FixedUpdate()
    {
        // CheckGround is passed false in this mode.
        KPC.CheckGround(false);

        if (KPC.pauseMove)
        {
        }
        else
        {
            KPC.Move();
            // Distance goes to KGameManager here rather than to KIGameMode.
            KGameManager.Instance.AddDist(KPC._deltaMove.sqrMagnitude);
        }

        // No jumps here: the height falls by ySpeed, which grows by gravity until the board
        // reaches yMin and stops there.
        KPC.movePosition.y -= ySpeed;
        if (KPC.movePosition.y <= KPC.yMin)
        {
            KPC.movePosition.y = KPC.yMin;
            ySpeed = 0;
        }
        else
            ySpeed += KPC.gravity * Time.deltaTime;

        movePositionY.Set(KPC._transform.position.x, KPC._transform.position.y, KPC._transform.position.z);
        movePositionY.y = KPC.movePosition.y;

        KPC.isOnGround = KPC.movePosition.y <= KPC.yMin;
        lasyY = KPC.movePosition.y;
        KPC.transformHelper.position = KPC.movePosition;
        // The helper faces along the ground (CalculateGroundDir) instead of moveDir, so the board
        // follows slopes.
        KPC.CalculateGroundDir();
        KPC.transformHelper.forward = KPC.groundDir;
        v3 = KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos;
        v3.y += 1;
        KPC.rayStart = v3;
        v3 = KPC._transform.position;
        v3.y += 1;
        KPC.sideRayStart = v3;

        this.lastUpdatePosition = KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos;

        // Tilt steering with a 0.1 dead zone: each step beyond it adds ((x - 0.1) / 0.2) * 0.5 to
        // the speed, clamped to plus or minus 0.1, and realPos moves by it within plus or minus
        // offset. A tilt of 0.3 adds 0.5, clamped to 0.1, so realPos rises 0.1 a step. Inside the
        // dead zone the speed drops to 0.
        if (KIMove.changeWayAble)
        {
            _flipX = Input.acceleration.x;
            if (Mathf.Abs(_flipX) > 0.1f)
            {
                _changeWaySpeed += ((_flipX - 0.1f) / 0.2f) * 0.5f;
                _changeWaySpeed = Mathf.Min(_changeWaySpeed, _changeWaySpeedMax);
                _changeWaySpeed = Mathf.Max(_changeWaySpeed, -_changeWaySpeedMax);
                KIMove.realPos += _changeWaySpeed;

                KIMove.realPos = Mathf.Min(KIMove.realPos, KIMove.offset);
                KIMove.realPos = Mathf.Max(KIMove.realPos, -KIMove.offset);
            }
            else
            {
                _changeWaySpeed = 0;
            }
            // KIMove's CalculateWay runs again after realPos has moved.
            CalculateWay();
        }
        else
        {
            // With lane changes off, the board is held on the centre line.
            KIMove.realPos = 0;
        }
    }

    Vector3 movePositionY = new Vector3();
}

/// <summary>
/// 超人运动
/// </summary>
public class KMoveSuperMan : KIMove
{
    /// <summary>
    /// The point the camera follows; it has to be set before the mode is enabled, since SetEnable
    /// reads its position.
    /// </summary>
    public static Transform cameraTarget;

    Vector3 cameraTargetPos;
    Vector3 targetPos;

    /// <summary>
    /// Limits of the player's offset from the camera target: plus or minus offsetX sideways, baseY
    /// to offsetY upward.
    /// </summary>
    float offsetX = 6;
    float offsetY = 12;

    float realOffsetX;
    float realOffsetY;
    float baseY = 0.05f;

    /// <summary>
    /// isDragStart is true while the latest drag event is Start; startX and startY are the offsets
    /// when that event came.
    /// </summary>
    bool isDragStart;
    float startX;
    float startY;

    public KMoveSuperMan(KPlayerController kPlayerController)
    {
        KPC = kPlayerController;
    }

    /// <summary>
    /// Enabling starts centred on the camera target, switches input to dragging and hooks drag
    /// events; disabling unhooks them and plays the run animation.
    /// </summary>
    public override void SetEnable(bool enable)
    {
        if (enable)
        {
            isDragStart = false;
            realOffsetX= realOffsetY = 0;
            cameraTargetPos = cameraTarget.transform.position;
            targetPos = new Vector3();
            KInputManager2.inputType = KInputManager2.InputType.drag;
            KInputManager2.OnDragEvent += new System.Action<KInputManager2.Drag>(OnDragEvent);
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SuperManMode);
        }
        else
        {
            KInputManager2.OnDragEvent -= new System.Action<KInputManager2.Drag>(OnDragEvent);
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RunMode);
        }

    }

    /// <summary>
    /// Each drag event records the offsets reached so far, so a new drag carries on from where the
    /// last one left the player.
    /// </summary>
    void OnDragEvent(KInputManager2.Drag drag)
    {
        if (KIMove.pauseCtrl)
            return;

        startX = realOffsetX;
        startY = realOffsetY;
        isDragStart = drag == KInputManager2.Drag.Start;
    }

    public override void FixedUpdate()
    {
        if (KPC.pauseAll)
            return;

        if (isDragStart)
        {
            // Drag distance times 0.02 is added to the start offset and clamped: dragX 150 moves 3
            // units right, and 400 stops at offsetX 6.
            realOffsetX = Mathf.Max(-offsetX, Mathf.Min(offsetX, startX + KInputManager2.dragX * 0.02f));
            realOffsetY = Mathf.Max(baseY, Mathf.Min(offsetY, startY + KInputManager2.dragY * 0.02f));
        }

        // The camera target climbs at half the player's speed per second, and the player is placed
        // at it plus the offsets, keeping its z.
        cameraTargetPos.y += KPC.speed * 0.5f * Time.deltaTime;

        cameraTarget.transform.position = cameraTargetPos; 

        targetPos.Set(cameraTargetPos.x + realOffsetX, cameraTargetPos.y + realOffsetY, cameraTargetPos.z);

        KPC._transform.position = targetPos;
    }

}
