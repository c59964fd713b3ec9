/*
 * Drives the player in the "cao" mode. Enabling it registers it as `KIMove.Instance`, subscribes
 * to swipe input, and switches the model module, camera and effects. Disabling it reverses those
 * steps. Swipes pass through `OnInputEvent`, which applies the pause checks and the left/right
 * swap, then reach `Ctrl`, which changes lane, jumps or rolls. `FixedUpdate` runs the logical
 * motion: ground check, forward `Move`, vertical integration with `ySpeed`, a hover while falling,
 * landing detection and ray origins. It writes `transformHelper`, which `Update` then eases the
 * visible transform toward, offset by `realPos`.
 */
using UnityEngine;
using System;

//操作移动
public class KMoveCao : KIMove
{
    /// <summary>
    /// Remaining roll time, loaded from `KPC.rollTime` on a down swipe and counted down in
    /// `FixedUpdate`.
    /// </summary>
    private float _rollTime;
    /// <summary>
    /// Set by a down swipe while airborne. It pulls `y` toward the ground and is cleared by a jump
    /// or a landing.
    /// </summary>
    private bool _fastGround;
    /// <summary>
    /// Vertical position from the previous physics step, also set at jump time. Comparing the
    /// current height with it tells when the jump has started to fall.
    /// </summary>
    private float lasyY;
    private bool enable;

    private bool isAirTimeAble; //是否开始起跳移动
    private bool isAirTimeStart;//是否开始进入滞空移动
    private float nextRandomTime = 10;
    /// <summary>
    /// Hover countdown, reloaded from `KPC.jumpAirTime` on every integrating step until the hover
    /// begins.
    /// </summary>
    private float airTime;
    /// <summary>
    /// Scratch vector reused to build the ray origins.
    /// </summary>
    Vector3 v3 = new Vector3();
    /// <summary>
    /// Visible x and z combined with the logical y; it is the target `Update` eases toward while
    /// movement is paused.
    /// </summary>
    Vector3 movePositionY = new Vector3();
    private string lastCameraName;
    Vector3 yOffset = new Vector3(0, 2.5f, 0);
    private float lastUpdateTime;
    private Vector3 lastUpdatePosition;
    private bool isFirstOnGround;
    /// <summary>
    /// Lets `setWaveFx` call `PlayFX` and `StopFX` only on a state change.
    /// </summary>
    private bool isWaveFxHide = false;
    public KMoveCao(KPlayerController kPlayerController)
    {
        KPC = kPlayerController;
    }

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
            // Removing before adding keeps repeated enables from registering the handler twice.
            KInputManager2.OnTouchEvent -= OnInputEvent;
            KInputManager2.OnTouchEvent += OnInputEvent;
            KPlayer.Instance.kPlayerModel.SetModule("cao", true);

            KPlayer.Instance.PlayAnimation (KPlayerModel.AnimatorState.CaoMode);
            KPlayer.Instance.isCao = true;
            isFirstOnGround = true;
            // Saved before the camera switch so that disabling can restore it.
            lastCameraName = KGameCamera.Instance.curCameraConfig.stateName;
            KGameCamera.Instance.ChangeState("RunUp_UPHIGH", false, true, false);
            (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("airLineFx");
            
            if(KPC.kPlayer.kPet != null){
                KPC.kPlayer.kPet.setPosType(KPet.PosType.InWave, false);
            }
        }
        else
        {
            KGameCamera.Instance.ChangeState(lastCameraName, false, true, false);
            KPlayer.Instance.isCao = false;
            KPlayer.Instance.kPlayerModel.SetModule("cao", false);
            KInputManager2.OnTouchEvent -= OnInputEvent;
            KPC.kPlayer.isOnWave = false;
            setWaveFx(false);
            KPC.kPlayer.kPlayerModel.StopFX("boomCao");
            isFirstOnGround = true;
            (KNGUIController.Instance as KTestLevelUIController).StopCameraFx("airLineFx");

            if(KPC.kPlayer.kPet != null){
                KPC.kPlayer.kPet.setPosType(KPet.PosType.Right, false);
            }
        }
    }

    public override void SetChangeWayAble(bool value)
    {
        changeWayAble = value;
        if (changeWayAble)
        {
            switch (KPC.way)
            {
                case -1:
                    realPos = -offset;
                    break;
                case 0:
                    realPos = 0;
                    break;
                case 1:
                    realPos = offset;
                    break;
            }
        }
        else
        {
            realPos = 0;
        }
    }

    /// <summary>
    /// The lane is stored even when lane changes are disabled, but `realPos` is then held at 0.
    /// </summary>
    public override void ChangeWayTo(int way)
    {
        KPC.way = way;
        if (changeWayAble)
        {
            switch (KPC.way)
            {
                case -1:
                    realPos = -offset;
                    break;
                case 0:
                    realPos = 0;
                    break;
                case 1:
                    realPos = offset;
                    break;
            }
        }
        else
        {
            realPos = 0;
        }
    }

    private void OnInputEvent(KInputManager2.SwipeDir dir)
    {
        if (pauseCtrl == true)
            return;
        if (KPC.pauseAll)
            return;
        // Only left and right are swapped; up and down pass through unchanged.
        if (exchangeCtrlLR)
        {
            switch (dir)
            {
                case KInputManager2.SwipeDir.Left:
                    {
                        dir = KInputManager2.SwipeDir.Right;
                    }
                    break;
                case KInputManager2.SwipeDir.Right:
                    {
                        dir = KInputManager2.SwipeDir.Left;
                    }
                    break;
            }
        }
        Ctrl(dir);
    }

    public override void Ctrl(KInputManager2.SwipeDir dir)
    {
        if (KPC.active == true)
        {
            switch (dir)
            {
                case KInputManager2.SwipeDir.Left:
                    // At the edge lane, or with lane changes off, the player plays a hit animation
                    // instead of moving.
                    if (changeWayAble && KPC.way > -1)
                    {
                        // A side blocked according to `CheckSide` returns early, so no lane change
                        // and no sound happen.
                        if (KPC.CheckSide(-1))
                        {
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitLeft);
                            return;
                        }
                        ChangeWayTo(KPC.way - 1);
                        if (KPC.isOnGround)
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Left);
                        if (KPC.isRolling)
                        {
                            KPC.kPlayer.isRooling = false;
                            KPC.isRolling = false;
                        }

                        // `Random.Range(0, 100)` returns 0..99, so values 51..99 (49%) pick
                        // "jumpLR1" and the rest pick "jumpLR2".
                        KGameSource.Instance.PlaySound("jumpLR" + (UnityEngine.Random.Range(0, 100) > 50 ? 1 : 2));
                    }
                    else
                    {
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitLeft);
                    }
                    break;
                case KInputManager2.SwipeDir.Right:
                    if (changeWayAble && KPC.way < 1)
                    {
                        if (KPC.CheckSide(1))
                        {
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitRight);
                            return;
                        }
                        ChangeWayTo(KPC.way + 1);
                        if (KPC.isOnGround)
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Right);
                        if (KPC.isRolling)
                        {
                            KPC.kPlayer.isRooling = false;
                            KPC.isRolling = false;
                        }

                        KGameSource.Instance.PlaySound("jumpLR" + (UnityEngine.Random.Range(0, 100) > 50 ? 1 : 2));
                    }
                    else
                    {
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitRight);
                    }
                    break;
                case KInputManager2.SwipeDir.Up:
                    // Jumps are counted until landing resets the count. With `multipleJump` at 2,
                    // one ground jump and one air jump are allowed.
                    if (jumpCount >= KPC.kPlayer.playerPro.multipleJump)
                        return;

                    isAirTimeAble = true;
                    isAirTimeStart = false;
                    lasyY = KPC.movePosition.y;
                    KGameSource.Instance.PlaySound("jump" + (UnityEngine.Random.Range(0, 100) > 50 ? 1 : 2));
                    // A positive `bigJumpSpeed` takes priority over the spring shoes bonus. The
                    // speed is negated because a negative `ySpeed` raises the player.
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
                case KInputManager2.SwipeDir.Down:
                    // Airborne, this triggers the quick descent in `FixedUpdate`; on the ground it
                    // only starts the roll.
                    if (!KPC.isOnGround)
                    {
                        _fastGround = true;
                    }
                    KPC.kPlayer.EndFly(false);
                    _rollTime = KPC.rollTime;
                    KPC.isRolling = true;
                    KPC.kPlayer.isRooling = true;
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.FloatDown);
                    KGameSource.Instance.PlaySound("roll");
                    break;
            }
        }
    }

    /// <summary>
    /// Sets the upward speed and cancels any quick descent or roll. Jumps that start in the air
    /// also play the "doubleJump" effect.
    /// </summary>
    public void Jump(float jumpStartSpeed)
    {
        if (KPC.pauseMove)
            return;
        if (KPC.isOnGround)
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump, false, 0f);
        else
        {
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump, false, 1f);
            KPC.kPlayer.kPlayerModel.PlayFX("doubleJump");
        }
        _fastGround = false;
        ySpeed = jumpStartSpeed;

        KPC.kPlayer.isRooling = false;
        KPC.isRolling = false;
    }

    private void Roll()
    {

    }

    /// <summary>
    /// Each frame `Lerp` covers `speed * deltaTime` of the remaining gap. For example, a speed of
    /// 10 at 0.02 s closes 20% per frame, and `Lerp` clamps the factor, so values of 1 or more
    /// snap.
    /// </summary>
    public override void Update()
    {
        if (KPC.pauseMove)
        {
            // While paused, only the position eases, toward the logical height plus a 2.5 lift;
            // rotation is left alone.
            KPC._transform.position = Vector3.Lerp(KPC._transform.position, movePositionY + yOffset, KPC.changeWaySpeed * Time.deltaTime);
            return;
        }
        KPC._transform.forward = Vector3.Lerp(KPC._transform.forward, KPC.transformHelper.forward, KPC.roatSpeed * Time.deltaTime);
        KPC._transform.position = Vector3.Lerp(KPC._transform.position, KPC.transformHelper.position + KPC.transformHelper.right * realPos, KPC.changeWaySpeed * Time.deltaTime);
    }

    public override void FixedUpdate()
    {
        // The flag passed in is true when any of the player's `isIgnoreHole`, `isBigger` or
        // `isSpeedUp` flags is set.
        KPC.CheckGround(KPC.kPlayer.isIgnoreHole || KPC.kPlayer.isBigger || KPC.kPlayer.isSpeedUp);
        if (!KPC.isOnGround) KPC.gradient = 0;
        if (!KPC.pauseMove)
        {
            KPC.Move();
            // Distance is added as the squared length of this step's move.
            KIGameMode.Instance.AddDis(KPC._deltaMove.sqrMagnitude);
        }
        if (_fastGround)
        {
            // Moves `y` by `fastGroundSpeed` of the gap to `yMin` - 0.5 each step. For example, at
            // y 10, `yMin` 0 and speed 0.2, y becomes 7.9. The target lies below the landing
            // threshold, so the player does land.
            KPC.movePosition.y += (KPC.yMin - 0.5f - KPC.movePosition.y) * KPC.fastGroundSpeed;
        }
        else
        {
            // While rising, any height above `jumpHighMax` - 4 zeroes the speed, which stops the
            // ascent.
            if (ySpeed < 0)
            {
                KPC.CheckTop();
                if (KPC.movePosition.y > KPC.jumpHighMax - 4)
                {
                    ySpeed = 0;
                }
            }
            // After a jump, the height integrates normally until it first drops below the previous
            // step's height. It then freezes for `jumpAirTime` seconds, after which both flags
            // clear and falling resumes.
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
                    // Upward steps are scaled by `upSpeedAddition` and capped at `maxJumpSpeed`.
                    // For example, `ySpeed` -2 with a scale of 1.5 and a cap of 2.5 raises y by
                    // 2.5. Fall speed is capped by `maxFallSpeed`.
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

        // Takes x and z from the visible transform and y from the logical position.
        movePositionY.Set(KPC._transform.position.x, KPC._transform.position.y, KPC._transform.position.z);
        movePositionY.y = KPC.movePosition.y;

        // Anything within 0.5 above `yMin` counts as grounded and is snapped down to `yMin`.
        KPC.isOnGround = KPC.movePosition.y <= KPC.yMin + 0.5f;
        if (KPC.isOnGround)
        {
            // These landing effects run once per touchdown. The flag is re-armed whenever the
            // player is airborne and on every `SetEnable`.
            if (isFirstOnGround)
            {
                KGameSource.Instance.PlaySound("downCao");
                KPC.kPlayer.kPlayerModel.PlayFX("boomCao");
                KIGameMode.Instance.jumpSpeedAddOnce = 0;
                isFirstOnGround = false;
                if (KGameCamera.Instance.curCameraConfig.stateName == "Spring")
                {

                    KGameCamera.Instance.ChangeLastState("P_Normal", "Spring", false, false, false);
                }
            }
            jumpCount = 0;
            _fastGround = false;
            KPC.movePosition.y = KPC.yMin;
            setWaveFx(true);
            ySpeed = 0;
        }
        else
        {
            isFirstOnGround = true;
            setWaveFx(false);
            if (!KPC.isRolling)
                KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.FloatSit);
        }
        lasyY = KPC.movePosition.y;
        KPC.transformHelper.position = KPC.movePosition;
        KPC.transformHelper.forward = KPC.moveDir;

        // The downward ray origin sits 2 above the logical lane position.
        v3 = KPC.transformHelper.position + KPC.transformHelper.right * realPos;
        v3.y += 2;
        KPC.rayStart = v3;

        // The side ray origin starts from the visible transform, 1 above it, shifted by `realPos`.
        v3 = KPC._transform.position + KPC.transformHelper.right * realPos;
        v3.y++;
        KPC.sideRayStart = v3;

        lastUpdateTime = Time.time;
        lastUpdatePosition = KPC.transformHelper.position + KPC.transformHelper.right * realPos;
        // A roll ends once the timer drops below zero, returning the player to the floating sit
        // animation.
        if (KPC.isRolling)
        {
            _rollTime -= Time.deltaTime;
            if (_rollTime < 0)
            {
                KPC.kPlayer.isRooling = false;
                KPC.isRolling = false;
                KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.FloatSit);
            }
        }
    }

    /// <summary>
    /// `isWaveFxHide` starts false, so a show request plays nothing until a hide request has run.
    /// </summary>
    public void setWaveFx(bool showHide){
        if (showHide)
        {
            if(isWaveFxHide)
            {
                isWaveFxHide = false;
                KPC.kPlayer.kPlayerModel.PlayFX("cao");
            }
        }else
        {
            if(!isWaveFxHide)
            {
                isWaveFxHide = true;
                KPC.kPlayer.kPlayerModel.StopFX("cao");
            }
        }
    }
}
