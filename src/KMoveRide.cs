/*
 * Moves the player while riding, with swipes for lane changes and jumps and a per-step vertical
 * simulation. SetEnable(true) must run first: it makes this the active mover, zeroes vertical
 * speed, sets the lane offset, subscribes to touch input, attaches the "pig" module and starts the
 * looping run sound. Ctrl and Jump set ySpeed, jumpCount and the air-time flags, and FixedUpdate
 * reads them to move the height and update the helper transform, ray origins and animations.
 * Update then smooths the visible transform toward that helper. Lane state is kept in
 * KIMove.changeWayAble, KIMove.realPos and KPC.way.
 */
using UnityEngine;

public class KMoveRide : KIMove
{
    /// <summary>
    /// Set by the constructor, so it refers to the most recently constructed instance.
    /// </summary>
    public static KMoveRide I;

    private float _rollTime;
    /// <summary>
    /// While true, FixedUpdate skips normal gravity and pulls the height toward yMin - 0.5. Both
    /// Jump and landing clear it.
    /// </summary>
    private bool _fastGround;
    private float nextRandomTime = 10f;
    private Vector3 v3 = new Vector3();
    /// <summary>
    /// Rendered position with its height replaced by the simulated height. Update lerps toward it
    /// while pauseMove is set, so only the vertical motion continues.
    /// </summary>
    private Vector3 movePositionY = new Vector3();


    public KMoveRide(KPlayerController kPlayerController)
    {
        this.KPC = kPlayerController;
        I = this;
    }


    /// <summary>
    /// Height from the previous fixed step, or from the moment of a jump. FixedUpdate compares it
    /// with the new height to detect the jump apex.
    /// </summary>
    private float lasyY;
    private bool enable;


    public override void SetEnable(bool enable)
    {
        this.enable = enable;
        if (enable)
        {
            KIMove.Instance = this;
            // Zeroed so speed left over from the previous mode does not launch or drop the player
            // on entry.
            ySpeed = 0;
            this.CalculateWay();
            this.CalculateRealPos();
            KInputManager2.inputType = KInputManager2.InputType.swipe;
            // Removing the handler before adding it keeps a single subscription even if
            // SetEnable(true) runs twice in a row.
            KInputManager2.OnTouchEvent -= OnInputEvent;
            KInputManager2.OnTouchEvent += OnInputEvent;



            KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.RideMode, true, 0);

            // The Animation found under the attached module drives the "jump" and "run" clips.
            // Every later use checks it for null.
            animation = KPC.kPlayer.kPlayerModel.SetModule("pig").GetComponentInChildren<Animation>();
            runSound(true);
        }
        else
        {
            KInputManager2.OnTouchEvent -= OnInputEvent;
            KPC.kPlayer.kPlayerModel.SetModule("pig", false);
            runSound(false);
        }

    }

    /// <summary>
    /// isPlaySound guards both directions: a repeated start does not restart the loop, and a stop
    /// only calls StopLoopSound when this class started the loop.
    /// </summary>
    private void runSound(bool b)
    {
        if (b)
        {
            if (isPlaySound)
            {
                return;
            }
            isPlaySound = true;


            KGameSource.Instance.PlaySound("pigRun",true);
        }
        else
        {
            if (isPlaySound)
            {
                KGameSource.Instance.StopLoopSound();
                isPlaySound = false;

            }
        }
       
    }


    public void SetRide(GameObject go)
    {

    }


    /// <summary>
    /// Maps lane -1, 0 or 1 to a lateral offset of -offset, 0 or +offset. For example, with offset
    /// 3 and way 1, realPos becomes 3. Any other way value leaves realPos as it was. When disabled,
    /// realPos is set to 0 but KPC.way is kept.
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
    /// The lane is stored even when lane changes are disabled, so a later SetChangeWayAble(true)
    /// can restore its offset.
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
        {
            return;
        }

        // Swipes are dropped while either control pause or a global pause is set.
        if (KPC.pauseAll)
        {
            return;
        }

        Ctrl(dir);
    }


    private bool isAirTimeAble;
    private bool isAirTimeStart;
    private float airTime;


    Animation animation;
    private bool isPlaySound;


    /// <summary>
    /// Input is ignored unless KPC.active is set. Left and right clamp the lane to the range -1..1.
    /// </summary>
    public override void Ctrl(KInputManager2.SwipeDir dir)
    {
        if (KPC.active)
        {
            switch (dir)
            {

                case KInputManager2.SwipeDir.Left:
                    if (KIMove.changeWayAble && KPC.way > -1)
                    {
                        //左右方向快速移动错开时候取消
                        if (KPC.CheckSide(-1))
                            return;
                        ChangeWayTo(KPC.way - 1);
                    }
                    else
                    {
                    }
                    break;
                case KInputManager2.SwipeDir.Right:
                    if (KIMove.changeWayAble && KPC.way < 1)
                    {
                        if (KPC.CheckSide(1))
                            return;
                        ChangeWayTo(KPC.way + 1);
                    }
                    else
                    {
                    }
                    break;

                case KInputManager2.SwipeDir.Up:
                    // jumpCount is reset only on landing. With multipleJump set to 2, two swipes
                    // are accepted in the air and the third is ignored.
                    if (jumpCount >= KPC.kPlayer.playerPro.multipleJump) return;
                    isAirTimeAble = true;
                    isAirTimeStart = false;
                    // Arms the hover: the current height becomes the reference that FixedUpdate
                    // uses to spot when the jump starts falling.
                    lasyY = KPC.movePosition.y;
                    // bigJumpSpeed overrides the normal jump when positive. The value is negated
                    // because FixedUpdate subtracts ySpeed from the height, so a negative ySpeed
                    // means rising.
                    if(KPC.bigJumpSpeed>0)
                    {
                        Jump(-KPC.bigJumpSpeed);
                    }else
                    {
                        Jump(-KPC.jumpStartSpeed);

                    }
                    jumpCount++;
               
                    break;

            }
        }

    }

    /// <summary>
    /// The double-jump effect plays only when starting from the air. The run sound is stopped here
    /// and restarted on the first grounded step.
    /// </summary>
    public void Jump(float jumpStartSpeed)
    {
        if (KPC.isOnGround)
        {
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RideJump, false, 0);
        }
        else
        {
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RideJump, false, 0);
            KPC.kPlayer.kPlayerModel.PlayFX("doubleJump");
        }
        if (animation != null)
        {
            animation.Play("jump");
        }
        runSound(false);
        KGameSource.Instance.PlaySound("pigJump",false);
      
            KPC.isRolling = false;
     
        _fastGround = false;
        ySpeed = jumpStartSpeed;
        KPC.kPlayer.isRooling = false;
        KPC.isRolling = false;



    }

    void Roll()
    {
    }

    /// <summary>
    /// Runs every rendered frame. Each Lerp closes a fraction of the gap equal to speed *
    /// deltaTime; for example, changeWaySpeed 10 at 0.016 s closes 16% of the remaining distance.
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
            KPC._transform.position = Vector3.Lerp(KPC._transform.position, KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos, KPC.changeWaySpeed * Time.deltaTime);
        }

    }

    /// <summary>
    /// The order matters: ground check, forward move, vertical step, ground clamp, then the helper
    /// transform and ray origins that the next step's checks use.
    /// </summary>
    public override void FixedUpdate()
    {
        KPC.CheckGround((KPC.kPlayer.isIgnoreHole || KPC.kPlayer.isBigger || KPC.kPlayer.isSpeedUp));
        if (!KPC.isOnGround)
        {
            KPC.gradient = 0;
        }
        if (!KPC.pauseMove)
        {
            KPC.Move();
            // AddDis receives the squared length of this step's movement.
            KIGameMode.Instance.AddDis(KPC._deltaMove.sqrMagnitude);
        }



        if (_fastGround)
        {
            // Eases toward a point below yMin so the ground test trips. For example, with yMin 0,
            // height 4 and fastGroundSpeed 0.5, the height becomes 4 + (-4.5 * 0.5) = 1.75.
            KPC.movePosition.y += (KPC.yMin - 0.5f - KPC.movePosition.y) * KPC.fastGroundSpeed;
        }
        else
        {
            if (ySpeed < 0)
            {
                KPC.CheckTop();
                // While rising, reaching jumpHighMax - 4 zeroes ySpeed, which caps the jump
                // height.
                if (KPC.movePosition.y > KPC.jumpHighMax - 4)
                    ySpeed = 0;
            }


            if (isAirTimeAble)
            {

                // Once the height falls below lasyY (past the apex), integration stops and the
                // height holds for jumpAirTime seconds. Both flags are then cleared and normal
                // falling resumes.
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
                    // Upward steps are scaled by upSpeedAddition and capped at maxJumpSpeed. For
                    // example, ySpeed -1 with addition 1.5 gives -1.5, limited to -1.2 if
                    // maxJumpSpeed is 1.2. Falling steps use ySpeed unchanged.
                    KPC.movePosition.y -= ySpeed < 0 ? Mathf.Max(-KPC.maxJumpSpeed, ySpeed * KPC.upSpeedAddition) : ySpeed;
                    // Inside FixedUpdate, Time.deltaTime returns the fixed step. A positive
                    // gravity moves ySpeed toward falling, and the next line caps it at
                    // maxFallSpeed.
                    ySpeed += KPC.gravity * Time.deltaTime;
                    //限制下落速度
                    ySpeed = Mathf.Min(KPC.maxFallSpeed, ySpeed);


                    isAirTimeStart = lasyY > KPC.movePosition.y;
                    airTime = KPC.jumpAirTime;
                }

            }
            else
            {
                KPC.movePosition.y -= ySpeed < 0 ? Mathf.Max(-KPC.maxJumpSpeed, ySpeed * KPC.upSpeedAddition) : ySpeed;
                ySpeed += KPC.gravity * Time.deltaTime;
                //限制下落速度
                ySpeed = Mathf.Min(KPC.maxFallSpeed, ySpeed);

            }
        }


        movePositionY.Set(KPC._transform.position.x, KPC._transform.position.y, KPC._transform.position.z);
        movePositionY.y = KPC.movePosition.y;


        // Grounded simply means the height is at or below yMin. The branch below clamps to yMin.
        KPC.isOnGround = KPC.movePosition.y <= KPC.yMin;


        if (KPC.isOnGround)
        {
            // isFirstOnGround is set on every airborne step, so this block runs once per landing:
            // it restarts the run sound, resets jumpSpeedAddOnce and leaves the "Spring" camera
            // state for "P_Normal".
            if (isFirstOnGround)
            {
                runSound(true);

                KIGameMode.Instance.jumpSpeedAddOnce = 0;
                isFirstOnGround = false;

                if(KGameCamera.Instance.curCameraConfig.stateName == "Spring")
                {
                    KGameCamera.Instance.ChangeLastState("P_Normal", "Spring", false, false, false);
                }

            }
            jumpCount = 0;

            _fastGround = false;
            KPC.movePosition.y = KPC.yMin;
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RideRun, false, 0);
            if (animation != null)
            {
                animation.Play("run");
            }
            ySpeed = 0;
        }
        else
        {
            isFirstOnGround = true;
            // Within 2 units above yMin the run animation keeps playing, so small drops do not
            // switch to the jump pose.
            if (KPC.movePosition.y > KPC.yMin + 2)
            {
                KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RideJump, false, 0);

                if (animation != null)
                {
                    animation.Play("jump");
                }
            }
            else
            {
                KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RideRun, false, 0);
                if (animation != null)
                {
                    animation.Play("run");
                }
            }

        }
        lasyY = KPC.movePosition.y;
        KPC.transformHelper.position = KPC.movePosition;
        KPC.transformHelper.forward = KPC.moveDir;


        // The ground ray starts 2 units above the lane-shifted helper. The side ray starts 1 unit
        // above the rendered body, using the same lane shift.
        v3 = KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos;
        v3.y += 2f;
        KPC.rayStart = v3;

        v3 = KPC._transform.position + KPC.transformHelper.right * KIMove.realPos;
        v3.y += 1f;
        KPC.sideRayStart = v3;

        lastUpdateTime = Time.time;
        lastUpdatePosition = KPC.transformHelper.position + KPC.transformHelper.right * KIMove.realPos;
    }


    private float lastUpdateTime;
    private Vector3 lastUpdatePosition;
    private bool isFirstOnGround;

}
