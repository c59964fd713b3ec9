/*
 * Drives the player while floating on water: vertical motion comes from a signed ySpeed, where
 * negative means rising, and sideways placement comes from device tilt instead of lanes. The only
 * swipe acted on is Up, which starts a jump. SetEnable hooks swipe input and the float visuals on,
 * or takes them off again. FixedUpdate writes the simulated position into KPC.movePosition and
 * KPC.transformHelper, and Update then eases the visible transform toward that helper, shifted
 * sideways by realPos. Ctrl and FixedUpdate share jumpCount, lasyY and the air-time flags, and
 * landing resets them.
 */
using UnityEngine;
public class KMoveWave : KIMove {

    public KMoveWave(KPlayerController kPlayerController)
    {
        KPC = kPlayerController;
    }

    float _rollTime;
    bool _fastGround;
    float nextRandomTime = 10;
    float lasyY;

    bool enable;

    bool isAirTimeAble;
    bool isAirTimeStart;
    float airTime;
    Vector3 v3 = new Vector3();

    /// <summary>
    /// Half-width of the tilt range: UpdateWay steers realPos toward a value between -16 and 16.
    /// </summary>
    float offset2 = 16f;
    #region 公共方法
    public override void SetEnable(bool enable)
    {
        this.enable = enable;
        if (enable)
        {
            Instance = this;
            ySpeed = 0f;

            realPos = 0;

            CalculateWay();
            CalculateRealPos();

            KInputManager2.inputType = KInputManager2.InputType.swipe;
            // Removing before adding keeps the handler registered once, even if SetEnable(true) is
            // called twice in a row.
            KInputManager2.OnTouchEvent -= OnInputEvent;
            KInputManager2.OnTouchEvent += OnInputEvent;

            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.FloatMode, true);
            KPC.kPlayer.kPlayerModel.SetModule("float", true);
            KPC.kPlayer.isOnWave = true;
            // Marks the next touch of the surface as an entry, so FixedUpdate plays the splash
            // sound and effect once.
            isFirstOnGround = true;
            if (KPC.kPlayer.kPet != null) KPC.kPlayer.kPet.setPosType(KPet.PosType.InWave);

            
        }
        else
        { 
            KPC.kPlayer.kPlayerModel.SetModule("float", false);

            KInputManager2.OnTouchEvent -= OnInputEvent;
            KPC.kPlayer.isOnWave = false;
            setWaveFx(false);
            KPC.kPlayer.kPlayerModel.StopFX("boomWave");
            isFirstOnGround = true;
            if (KPC.kPlayer.kPet != null) KPC.kPlayer.kPet.setPosType(KPet.PosType.Right);
        }
    }

    public void UpdateWay() {
        // Moves realPos a sixteenth of the way toward the tilt target on each call. For example,
        // acceleration.x 0.3 gives 0.63 and a target of 10.08, so from 0 realPos moves to 0.63.
        // Any acceleration.x beyond about ±0.476 clamps the target to ±16.
        realPos+=(offset2*Mathf.Max(-1,Mathf.Min(1,Input.acceleration.x*2.1f))-realPos)/16;
    }
    #endregion

    void OnInputEvent(KInputManager2.SwipeDir dir)
    {
        if (pauseCtrl) return;
        if (KPC.pauseAll) return;

        // Only Left and Right are mirrored; Up and Down pass through unchanged.
        if (exchangeCtrlLR)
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
    public override void Ctrl(KInputManager2.SwipeDir dir)
    {
        if (KPC.active)
        {
            switch (dir)
            {
                case KInputManager2.SwipeDir.Up:
                    // jumpCount returns to 0 only when FixedUpdate finds the player on the
                    // surface, so multipleJump limits the jumps made between landings.
                    if (jumpCount >= KPC.kPlayer.playerPro.multipleJump) return;
                    isAirTimeAble = true;
                    isAirTimeStart = false;

                    // Seeds the apex test in FixedUpdate: air time begins on the first tick whose
                    // height is lower than this value or the previous tick's.
                    lasyY = KPC.movePosition.y;

                    // Random.Range with ints excludes 100, so values 51 to 99 pick jump1 and
                    // values 0 to 50 pick jump2.
                    KGameSource.Instance.PlaySound("jump"+(Random.Range(0,100)>50?1:2));
                    if (KPC.bigJumpSpeed > 0)
                    {
                        // Speeds are negated because FixedUpdate subtracts ySpeed from the height,
                        // so a negative ySpeed lifts the player. bigJumpSpeed takes precedence
                        // when it is positive.
                        Jump(-KPC.bigJumpSpeed);
                    }
                    else
                    {
                        Jump(-KPC.jumpStartSpeed);
                    }
                    jumpCount++; 
                    break;
            }
        }
    }

    public void Jump(float jumpStartSpeed)
    {
        // While movement is paused, the jump is dropped, although Ctrl has already played the
        // sound and counted it.
        if (KPC.pauseMove) return;
        if (!KPC.isOnGround)
        {
            KPC.kPlayer.kPlayerModel.PlayFX("doubleJump");
        }

        KPC.isRolling = false;
        _fastGround = false; 
        ySpeed = jumpStartSpeed;
        KPC.kPlayer.isRooling = false;
        KPC.isRolling = false;
    }

    float lastUpdateTime;
    Vector3 lastUpdatePosition;
    Vector3 movePositionY = new Vector3();
    Vector3 yOffset = new Vector3(0,-5,0);
    float floatY;

    bool isFirstOnGround;
    #region 更新框架
    public override void Update()
    {
        
        if (KPC.pauseMove)
        {
            // While paused, the body slides toward a point 5 units below the last simulated
            // height, at the x and z recorded in movePositionY.
            KPC._transform.position = Vector3.Lerp(KPC._transform.position, movePositionY + yOffset, KPC.changeWaySpeed * Time.deltaTime);
            return;
        }

        KPC._transform.forward = Vector3.Lerp(KPC._transform.forward, KPC.transformHelper.forward, KPC.roatSpeed * Time.deltaTime);
        // Follows the helper written by FixedUpdate, offset along its right axis by realPos.
        KPC._transform.position = Vector3.Lerp(KPC._transform.position, KPC.transformHelper.position + KPC.transformHelper.right * realPos, KPC.changeWaySpeed * Time.deltaTime); 

    }
    #endregion
    #region 物理框架  
    public override void FixedUpdate()
    {
        // CheckGround receives true if any of isIgnoreHole, isBigger or isSpeedUp is set. While
        // airborne, the gradient is forced to 0.
        KPC.CheckGround(KPC.kPlayer.isIgnoreHole || KPC.kPlayer.isBigger || KPC.kPlayer.isSpeedUp);
        if (!KPC.isOnGround) KPC.gradient = 0;
        if (KPC.pauseMove)
        {

        }
        else
        {
            UpdateWay();
            //计算移动
            KPC.Move();
            //计算距离
            KIGameMode.Instance.AddDis(KPC._deltaMove.sqrMagnitude);
        }
        //计算浮力
        if (_fastGround)
        {
            // Pulls the height a fraction fastGroundSpeed of the way toward half a unit below
            // yMin, so it soon passes the yMin landing test below.
            KPC.movePosition.y += (KPC.yMin - 0.5f - KPC.movePosition.y) * KPC.fastGroundSpeed;
        }
        else
        {
            //没有落下
            if (ySpeed < 0) //上升中
            {
                KPC.CheckTop();
                // Once the height passes jumpHighMax minus 4 while rising, upward speed is zeroed,
                // so the jump peaks there and gravity builds again from zero.
                bool noGraity = (KPC.movePosition.y > KPC.jumpHighMax - 4);//不超过上升高度限制
                if (noGraity)
                {
                    ySpeed = 0f;
                }
            }

            if (isAirTimeAble)
            {
                // After the apex, height and ySpeed stay frozen for jumpAirTime seconds, and then
                // normal integration resumes.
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
                    // Rising steps are scaled by upSpeedAddition and falling steps are not; for
                    // example, ySpeed -2 with an addition of 1.5 lifts the height by 3. Gravity
                    // then makes ySpeed more positive, up to maxFallSpeed.
                    KPC.movePosition.y -= ySpeed < 0 ? ySpeed * KPC.upSpeedAddition : ySpeed;
                    ySpeed += KPC.gravity * Time.deltaTime;
                    ySpeed = Mathf.Min(KPC.maxFallSpeed, ySpeed);
                    // This becomes true on the first tick whose height is below the previous one,
                    // that is, just past the apex.
                    isAirTimeStart = lasyY > KPC.movePosition.y;
                    airTime = KPC.jumpAirTime;
                }
            }
            else
            {
                KPC.movePosition.y -= ySpeed < 0 ? ySpeed * KPC.upSpeedAddition : ySpeed;
                ySpeed += KPC.gravity * Time.deltaTime;
                ySpeed = Mathf.Min(KPC.maxFallSpeed, ySpeed);
            }
        }

        movePositionY.Set(KPC._transform.position.x, KPC._transform.position.y, KPC._transform.position.z);
        movePositionY.y = KPC.movePosition.y;

        // On landing, the height is clamped to yMin, ySpeed is zeroed and jumpCount is reset.
        KPC.isOnGround = KPC.movePosition.y <= KPC.yMin;
        if (KPC.isOnGround)
        {
            if(isFirstOnGround){
                KGameSource.Instance.PlaySound("inToWater");
                KPC.kPlayer.kPlayerModel.PlayFX("boomWave");
                KIGameMode.Instance.jumpSpeedAddOnce = 0f;
                isFirstOnGround=false;
                if(KGameCamera.Instance.curCameraConfig.stateName=="Spring")KGameCamera.Instance.ChangeLastState("P_Normal","Spring",false,false,false);
            }
            jumpCount = 0;
            _fastGround = false;
            KPC.movePosition.y = KPC.yMin;
            if(KPC.isRolling){
                
            }else{
                setWaveFx(true);
            }
            ySpeed = 0f;
        }
        else{
            // Re-arms the entry splash for the next landing and hides the wave effect while
            // airborne.
            isFirstOnGround=true;
            setWaveFx(false);
        }
        
        // Kept for the next tick's apex comparison.
        lasyY = KPC.movePosition.y;


        // Update reads these two helper values to place and turn the visible body.
        KPC.transformHelper.position = KPC.movePosition;

        KPC.transformHelper.forward = KPC.moveDir;


        v3 = KPC.transformHelper.position + KPC.transformHelper.right * realPos;
        v3.y += 2;
        // The ground ray starts 2 units above the lane-offset simulated position, while the side
        // ray below starts 1 unit above the rendered body instead.
        KPC.rayStart = v3;

        v3 = KPC._transform.position + KPC.transformHelper.right * realPos;
        v3.y += 1;
        KPC.sideRayStart = v3;

        lastUpdateTime = Time.time;
        lastUpdatePosition = KPC.transformHelper.position + KPC.transformHelper.right * realPos;

        if (KPC.isRolling)
        {
            // Counts the roll down; the roll ends once the remaining time drops below zero.
            _rollTime -= Time.deltaTime;
            if (_rollTime < 0)
            {
                KPC.kPlayer.isRooling=false;
                KPC.isRolling = false;
            }
        }
    }
    /// <summary>
    /// Records whether the wave effect was last stopped, so PlayFX and StopFX run only on a change.
    /// It starts false, so a show request made before any hide issues no PlayFX call.
    /// </summary>
    bool isWaveFxHide;
    public void setWaveFx(bool showHide){
        if(showHide){
            if(isWaveFxHide){
                isWaveFxHide=false;
                KPC.kPlayer.kPlayerModel.PlayFX("wave");
            }
        }else{
            if(!isWaveFxHide){
                isWaveFxHide=true;
                KPC.kPlayer.kPlayerModel.StopFX("wave");
            }
        }
    }

    #endregion
}
