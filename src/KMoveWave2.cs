/*
 * Drives the player riding a ship on water across three lanes. Swiping Left or Right moves between
 * lanes -1, 0 and 1, Up jumps, and Down dives toward the surface and starts a roll. SetEnable
 * hooks swipe input and the ship visuals on or off. Ctrl and ChangeWayTo set KPC.way and the
 * sideways offset realPos, FixedUpdate integrates height from a signed ySpeed (negative means
 * rising) and writes KPC.transformHelper, and Update eases the visible transform toward that
 * helper, shifted by realPos. Ctrl and FixedUpdate share jumpCount, lasyY, _fastGround and the
 * air-time flags, and landing resets them.
 */
using UnityEngine;
public class KMoveWave2 : KIMove {

    public KMoveWave2(KPlayerController kPlayerController)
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
    float lastUpdateTime;
    Vector3 lastUpdatePosition;
    Vector3 v3 = new Vector3();

    #region 公共方法
    public override void SetEnable(bool enable)
    {
        this.enable = enable;
        if (enable)
        {
            Instance = this;
            ySpeed = 0f;

            CalculateWay();
            CalculateRealPos();

            KInputManager2.inputType = KInputManager2.InputType.swipe;
            // Removing before adding keeps a single registration, even if the mode is enabled
            // twice.
            KInputManager2.OnTouchEvent -= OnInputEvent;
            KInputManager2.OnTouchEvent += OnInputEvent;

            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.FloatMode, true);
            KPC.kPlayer.kPlayerModel.SetModule("ship", true);
            KPC.kPlayer.isOnWave = true;
            // Makes the next surface contact count as an entry, so the splash plays once.
            isFirstOnGround = true;
            if (KPC.kPlayer.kPet != null) KPC.kPlayer.kPet.setPosType(KPet.PosType.InWave);
        }
        else
        { 
            KPC.kPlayer.kPlayerModel.SetModule("ship", false);

            KInputManager2.OnTouchEvent -= OnInputEvent;
            KPC.kPlayer.isOnWave = false;
            setWaveFx(false);
            KPC.kPlayer.kPlayerModel.StopFX("boomWave");
            isFirstOnGround = true;
            if (KPC.kPlayer.kPet != null) KPC.kPlayer.kPet.setPosType(KPet.PosType.Right);
        }
    }

    /// <summary>
    /// With lane changing off, the player is held on the centre line whatever KPC.way says, and
    /// turning it back on restores the offset for the current lane. A way outside -1 to 1 leaves
    /// realPos unchanged.
    /// </summary>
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
    /// Records the lane even while lane changes are off, so a later SetChangeWayAble(true) moves to
    /// it. For example, way -1 gives realPos = -offset, which Update then eases toward.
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
        if (KPC.active){
            switch (dir)
            {
                case KInputManager2.SwipeDir.Left:
                    // At way -1, or with lane changes off, a Left swipe only plays the bump
                    // animation. CheckSide(-1) reporting a blocked side also bumps without moving.
                    if (changeWayAble && KPC.way>-1)
                    {
                        if(KPC.CheckSide(-1)){
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitLeft, false);
                            return;
                            }
                        ChangeWayTo(KPC.way-1);
                        if(KPC.isOnGround)KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Left, false);
                        // A lane change cancels a roll in progress.
                        if(KPC.isRolling){
                            KPC.kPlayer.isRooling=false;
                            KPC.isRolling=false;
                        }
                        // Random.Range with ints excludes 100, so values 51 to 99 pick jumpLR1 and
                        // values 0 to 50 pick jumpLR2.
                        KGameSource.Instance.PlaySound("jumpLR"+(Random.Range(0,100)>50?1:2));
                    }else{
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitLeft, false);
                    }
                    break;
                case KInputManager2.SwipeDir.Right:
                    if (changeWayAble && KPC.way<1)
                    {
                        if(KPC.CheckSide(1)){
                            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitRight, false);
                            return;
                            }
                        ChangeWayTo(KPC.way+1);
                        if(KPC.isOnGround)KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Right, false);
                        if(KPC.isRolling){
                            KPC.kPlayer.isRooling=false;
                            KPC.isRolling=false;
                        }
                        KGameSource.Instance.PlaySound("jumpLR"+(Random.Range(0,100)>50?1:2));
                    }else{
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.HitRight, false);
                    }
                    break;
                case KInputManager2.SwipeDir.Up:
                    // jumpCount returns to 0 only on landing, so multipleJump limits the jumps
                    // made between landings.
                    if (jumpCount >= KPC.kPlayer.playerPro.multipleJump) return;
                    // From the second jump between landings onward, a player above evolution level
                    // 1 also calls Fly.
                    if (jumpCount >= 1 && KPC.kPlayer.playerPro.current_evolution_level>1) KPC.kPlayer.Fly();
                    isAirTimeAble = true;
                    isAirTimeStart = false;

                    // Seeds the apex test in FixedUpdate, which starts air time once the height
                    // drops below this value.
                    lasyY = KPC.movePosition.y;

                    KGameSource.Instance.PlaySound("jump"+(Random.Range(0,100)>50?1:2));
                    // bigJumpSpeed overrides the spring-shoe bonus, which adds jumpStartSpeedAdd
                    // to the normal start speed. All three are negated because a negative ySpeed
                    // means rising.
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
                    // Down forces a fast descent only in the air. On the surface it only starts
                    // the roll, which lasts rollTime seconds as counted down in FixedUpdate.
                    if (!KPC.isOnGround)
                    {
                        _fastGround = true;
                    }
                    KPC.kPlayer.EndFly(false);
                    _rollTime = KPC.rollTime;
                    KPC.isRolling = true;
                    KPC.kPlayer.isRooling = true;
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.FloatDown, false);
                    KGameSource.Instance.PlaySound("roll");

                    break;
            }

        }
    }

    public void Jump(float jumpStartSpeed)
    {
        // While paused, the jump is dropped, although Ctrl has already counted it and played its
        // sound. Any jump that goes ahead cancels a roll and a fast descent.
        if (KPC.pauseMove) return;
        if (KPC.isOnGround)
        {
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump, false);
        }
        else
        {
            // A jump started in the air plays the jump animation with the extra argument 1f and
            // adds the double-jump effect.
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump, false, 1f);
            KPC.kPlayer.kPlayerModel.PlayFX("doubleJump");
        }
        _fastGround = false; 
        ySpeed = jumpStartSpeed;
        KPC.kPlayer.isRooling = false;
        KPC.isRolling = false;
    }
    void Roll(){
        
    }

    Vector3 movePositionY = new Vector3();
    Vector3 yOffset = new Vector3(0,-5,0);

    bool isFirstOnGround;
    #region 更新框架
    public override void Update()
    {
        
        if (KPC.pauseMove)
        {
            // While paused, the body slides toward a point 5 units below the last simulated
            // height, at the x and z recorded in movePositionY.
            KPC._transform.position = Vector3.Lerp(KPC._transform.position, movePositionY + yOffset, KPC.changeWaySpeed * Time.deltaTime);
        }
        else
        {
            KPC._transform.forward = Vector3.Lerp(KPC._transform.forward, KPC.transformHelper.forward, KPC.roatSpeed * Time.deltaTime);
            KPC._transform.position = Vector3.Lerp(KPC._transform.position, KPC.transformHelper.position + KPC.transformHelper.right * realPos, KPC.changeWaySpeed * Time.deltaTime); 
        }
    }
    #endregion
    #region 物理框架  
    public override void FixedUpdate()
    {
        // CheckGround receives true if any of isIgnoreHole, isBigger or isSpeedUp is set. While
        // airborne, the gradient is forced to 0.
        KPC.CheckGround(KPC.kPlayer.isIgnoreHole||KPC.kPlayer.isBigger||KPC.kPlayer.isSpeedUp);
        if (!KPC.isOnGround) KPC.gradient = 0;
        if (KPC.pauseMove)
        {

        }
        else
        {
            //计算移动
            KPC.Move();
            //计算距离
            KIGameMode.Instance.AddDis(KPC._deltaMove.sqrMagnitude);
        }
        //计算浮力
        if (_fastGround)
        {
            // Pulls the height a fraction fastGroundSpeed of the way toward half a unit below
            // yMin, so it soon meets the landing test below.
            KPC.movePosition.y += (KPC.yMin - 0.5f - KPC.movePosition.y) * KPC.fastGroundSpeed;
        }
        else
        {
            //没有落下
            if (ySpeed < 0) //上升中
            {
                KPC.CheckTop();
                // Once the height passes jumpHighMax minus 4 while rising, upward speed is zeroed
                // and the jump peaks there.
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
                    airTime -= Time.deltaTime;
                    if (airTime <= 0)
                    {
                        isAirTimeStart = false;
                        isAirTimeAble = false;
                    }
                }
                else
                {
                    // Upward steps are scaled by upSpeedAddition and capped at maxJumpSpeed. For
                    // example, ySpeed -3 with an addition of 2 gives -6, limited to -4 when
                    // maxJumpSpeed is 4, so the height rises by 4. Falling steps use ySpeed as it
                    // is, and gravity grows ySpeed up to maxFallSpeed.
                    KPC.movePosition.y -= ySpeed < 0 ? Mathf.Max(-KPC.maxJumpSpeed,ySpeed * KPC.upSpeedAddition) : ySpeed;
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
                KPC.movePosition.y -= ySpeed < 0 ? Mathf.Max(-KPC.maxJumpSpeed,ySpeed * KPC.upSpeedAddition) : ySpeed;
                ySpeed += KPC.gravity * Time.deltaTime;
                ySpeed = Mathf.Min(KPC.maxFallSpeed, ySpeed);
            }
        }

        movePositionY.Set(KPC._transform.position.x, KPC._transform.position.y, KPC._transform.position.z);
        movePositionY.y = KPC.movePosition.y;

        // Anything within half a unit above yMin counts as landed and is snapped down to yMin,
        // with ySpeed zeroed and jumpCount reset.
        KPC.isOnGround = KPC.movePosition.y <= KPC.yMin+0.5f;
        if (KPC.isOnGround)
        {
            if(isFirstOnGround){
                KGameSource.Instance.PlaySound("inToWater");
                KPC.kPlayer.kPlayerModel.PlayFX("boomWave");
                KIGameMode.Instance.jumpSpeedAddOnce = 0f;
                isFirstOnGround=false;
                // If the camera is in its Spring state, entering the water switches it back
                // through ChangeLastState.
                if(KGameCamera.Instance.curCameraConfig.stateName=="Spring")KGameCamera.Instance.ChangeLastState("P_Normal","Spring",false,false,false);
            }
            jumpCount = 0;
            _fastGround = false;
            KPC.movePosition.y = KPC.yMin;
            setWaveFx(true);
            ySpeed = 0f;
        }
        else{
            isFirstOnGround=true;
            setWaveFx(false);
            // Every airborne tick asks for the FloatSit pose again, unless a roll is playing.
            if(!KPC.isRolling)KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.FloatSit, false);
        }
        
        // Kept for the next tick's apex comparison.
        lasyY = KPC.movePosition.y;


        // Update reads these two helper values to place and turn the visible body.
        KPC.transformHelper.position = KPC.movePosition;

        KPC.transformHelper.forward = KPC.moveDir;


        v3 = KPC.transformHelper.position + KPC.transformHelper.right * realPos;
        v3.y += 2;
        // The ground ray starts 2 units above the lane-offset simulated position, while the side
        // ray starts 1 unit above the rendered body instead.
        KPC.rayStart = v3;

        v3 = KPC._transform.position + KPC.transformHelper.right * realPos;
        v3.y += 1;
        KPC.sideRayStart = v3;

        lastUpdateTime = Time.time;
        lastUpdatePosition = KPC.transformHelper.position + KPC.transformHelper.right * realPos;

        if (KPC.isRolling)
        {
            // Counts the roll down; once the time drops below zero, the roll ends and the FloatSit
            // pose returns.
            _rollTime -= Time.deltaTime;
            if (_rollTime < 0)
            {
                KPC.kPlayer.isRooling=false;
                KPC.isRolling = false;
                KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.FloatSit, false);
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
