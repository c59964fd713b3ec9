/*
 * Moves the player along a rope as a timed prompt segment. The height is pinned to KPC.yPoint and
 * the visible body hangs offsetY below the helper transform. KTriggerChangeWay events open a
 * prompt (left, right, down or auto-center), and a matching swipe performs it and scores 500. When
 * an event arrives with the static eventType set, input closes, and if a prompt is still pending,
 * Ctrl2 applies that trigger's direction with the miss sound. SetEnable(true) chooses offsetY by
 * character, subscribes to touch and trigger events, starts the rope loop and moves the pet to the
 * hand; SetEnable(false) reverses these. Lane state is kept in the KIMove statics.
 */
using UnityEngine;

public class KMoveRope : KIMove
{

    private float _ySpeed;
    private float _rollTime;
    private bool _fastGround;
    private float lasyY;
    private bool enable;

    /// <summary>
    /// None means no prompt is pending. Auto asks for an immediate return to the centre lane.
    /// </summary>
    public enum CtrlType
    {
        None, Left, Right, Down, Up, Auto
    }

    /// <summary>
    /// Reset only by SetEnable(true). Up swipes are accepted while it is at most 2, so three jumps
    /// are allowed per rope section.
    /// </summary>
    private int jumpCount;
    private bool isAirTimeAble;
    private bool isAirTimeStart;
    private float airTime;
    /// <summary>
    /// Starts false, so every swipe is ignored until a prompt event opens input.
    /// </summary>
    private bool isCtrlAble;
    private CtrlType ctrlType;
    /// <summary>
    /// The last trigger received. A successful down swipe plays its effect.
    /// </summary>
    private KTriggerChangeWay kTriggerChangeWay;

    /// <summary>
    /// Vertical drop of the visible body below the helper. If SetEnable matches no case, the
    /// default of 6 or the last value chosen is kept.
    /// </summary>
    private float offsetY = 6;
    private Vector3 v3 = new Vector3();

    public KMoveRope(KPlayerController kPlayerController)
    {
        this.KPC = kPlayerController;
    }


    public override void SetEnable(bool enable)
    {
        this.enable = enable;
        if (enable)
        {
            KIMove.Instance = this;
            jumpCount = 0;

            // "Player_09" uses 6.5. Otherwise the gender prefix decides: "Man_" uses 5 and "Girl_"
            // or "Boy_" use 4.
            switch (KPC.kPlayer.playerName)
            {
                case "Player_09":
                    offsetY = 6.5f;
                    break;

                default:
                    switch (KGameSource.Instance.getGenderByName(KPC.kPlayer.playerName))
                    {
                        case "Man_":
                            offsetY = 5f;
                            break;
                        case "Girl_":
                        case "Boy_":
                            offsetY = 4f;
                            break;
                    }
                    break;


            }
            // Sets the hanging target immediately, so Update has a valid point before the first
            // FixedUpdate.
            posssss.Set(KPC.transformHelper.position.x, KPC.transformHelper.position.y - offsetY, KPC.transformHelper.position.z);
            this.CalculateWay();
            this.CalculateRealPos();
            KInputManager2.inputType = KInputManager2.InputType.swipe;


            KInputManager2.OnTouchEvent += OnInputEvent;
            KTriggerChangeWay.ChangeWayEvent += ChangeWayEvent;
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RopeMode, false, 0);

            KPC.kPlayer.isOnRope = true;




            KGameSource.Instance.PlaySound("rope", true);

            if (KPC.kPlayer.kPet != null)
            {
                KPC.kPlayer.kPet.setPosType(KPet.PosType.Hand);
            }

        }
        else
        {
            KInputManager2.OnTouchEvent -= OnInputEvent;
            KTriggerChangeWay.ChangeWayEvent -= ChangeWayEvent;
            KPC.kPlayer.isOnRope = false;
            KGameSource.Instance.StopLoopSound();

            KIGameMode.Instance.CheckSkillLose();

            if (KPC.kPlayer.kPet != null)
            {
                KPC.kPlayer.kPet.setPosType(KPet.PosType.Right);
            }
            ySpeed = -0.2f;
        }

    }

    /// <summary>
    /// With eventType set, input closes and ctrlType is left as it is. Without it, the trigger's
    /// type becomes the pending prompt and input opens.
    /// </summary>
    public void ChangeWayEvent(KTriggerChangeWay kTriggerChangeWay)
    {
        this.kTriggerChangeWay = kTriggerChangeWay;
        if (KTriggerChangeWay.eventType)
        {
            isCtrlAble = false;
            if (ctrlType != CtrlType.None)
            {
                Ctrl2(kTriggerChangeWay.ctrlType);
            }


        }
        else
        {
            // Left, right and down show a swipe hint through the camera effects. Auto recentres
            // right away with no input needed.
            ctrlType = kTriggerChangeWay.ctrlType;
            switch (ctrlType)
            {
                case CtrlType.Left:
                    (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("swipeLeft");
                    break;
                case CtrlType.Right:
                    (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("swipeRight");
                    break;
                case CtrlType.Down:
                    (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("swipeDown");
                    break;
                case CtrlType.Auto:
                    this.ChangeWayTo(0);
                    break;
            }
            isCtrlAble = true;
        }
    }




    /// <summary>
    /// The forced outcome of an unanswered prompt: it plays the miss sound, still changes lane
    /// within -1..1, and for down only plays Kick, with no roll or score.
    /// </summary>
    public void Ctrl2(CtrlType ctrlType)
    {
        KGameSource.Instance.PlaySound("musicBeatMiss", false);

        switch (ctrlType)
        {
            case CtrlType.Left:
                if (KPC.way > -1)
                {
                    ChangeWayTo(KPC.way - 1);
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RopeLeft);
                }
                break;
            case CtrlType.Right:
                if (KPC.way < 1)
                {
                    ChangeWayTo(KPC.way + 1);
                    KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RopeRight);
                }
                break;
            case CtrlType.Down:
                KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Kick);
                break;
        }
    }


    /// <summary>
    /// Maps lane -1, 0 or 1 to -offset, 0 or +offset, or to 0 when lane changes are disabled.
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
    /// KPC.way is stored even when lane changes are disabled, so the offset can be restored later.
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


    /// <summary>
    /// A sideways swipe counts only if it matches the pending prompt and the lane has room.
    /// Clearing ctrlType then lets each prompt score once. A mismatched swipe does nothing and
    /// leaves the prompt pending.
    /// </summary>
    void OnInputEvent(KInputManager2.SwipeDir dir)
    {
        if (isCtrlAble == false)
        {
            return;
        }
        if (KPC.active)
        {
            switch (dir)
            {
                case KInputManager2.SwipeDir.Left:
                    if (KIMove.changeWayAble && KPC.way > -1 && ctrlType == CtrlType.Left)
                    {
                        ctrlType = CtrlType.None;
                        ChangeWayTo(KPC.way - 1);
                        (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getColorStarFx");
                        KGameManager.Instance.AddScore(500, 1);
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RopeLeft);
                        KGameSource.Instance.PlaySound("musicBeatCatch", false);
                        KPC.kPlayer.kPlayerModel.PlayFX("musicRight");
                    }
                    else
                    {
                    }
                    break;
                case KInputManager2.SwipeDir.Right:
                    if (KIMove.changeWayAble && KPC.way < 1 && ctrlType == CtrlType.Right)
                    {
                        ctrlType = CtrlType.None;
                        ChangeWayTo(KPC.way + 1);
                        (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getColorStarFx");
                        KGameManager.Instance.AddScore(500, 1);
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RopeRight);
                        KGameSource.Instance.PlaySound("musicBeatCatch", false);
                        KPC.kPlayer.kPlayerModel.PlayFX("musicRight");
                    }
                    else
                    {
                    }
                    break;
                case KInputManager2.SwipeDir.Up:
                    if (jumpCount > 2) return;
                    isAirTimeAble = true;
                    isAirTimeStart = false;
                    lasyY = KPC.movePosition.y;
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
                // A matched down swipe starts the kick: isRolling stays set for rollTime, and
                // FixedUpdate counts it down.
                case KInputManager2.SwipeDir.Down:
                    if (ctrlType == CtrlType.Down)
                    {
                        ctrlType = CtrlType.None;
                        _rollTime = KPC.rollTime;
                        KPC.isRolling = true;
                        (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getColorStarFx");
                        KGameManager.Instance.AddScore(500, 1);
                        KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Kick);
                        KGameSource.Instance.PlaySound("musicBeatPass", false);
                        kTriggerChangeWay.playFx();
                    }
                    else
                    {

                    }
                    break;
            }
        }

    }

    public void Jump(float jumpStartSpeed)
    {
        if (KPC.isOnGround)
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump);
        else
        {
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump, false, 1);
            KPC.kPlayer.kPlayerModel.PlayFX("doubleJump");
        }

        // Range(0, 100) returns an integer from 0 to 99. Values 51 to 99 choose "jump1" and 0 to
        // 50 choose "jump2".
        KGameSource.Instance.PlaySound("jump" + (Random.Range(0, 100) > 50 ? 1 : 2), false);

        KPC.isRolling = false;
        _fastGround = false;
        _ySpeed = jumpStartSpeed;
        KPC.isRolling = false;
    }

    void Roll()
    {
    }

    private Vector3 posssss = new Vector3();
    private Vector3 movePositionY = new Vector3();
    /// <summary>
    /// While moving, the body lerps toward posssss shifted by the lane offset, so it hangs below
    /// the helper. While paused, it lerps toward movePositionY.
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
            KPC._transform.position = Vector3.Lerp(KPC._transform.position, posssss + KPC.transformHelper.right * KIMove.realPos, KPC.changeWaySpeed * Time.deltaTime);
        }



    }

    /// <summary>
    /// Moves forward and adds distance, then forces the height to yPoint instead of simulating
    /// gravity.
    /// </summary>
    public override void FixedUpdate()
    {
        if (!KPC.pauseMove)
        {
            KPC.Move();
            KIGameMode.Instance.AddDis(KPC._deltaMove.sqrMagnitude);
        }

        KPC.movePosition.y = KPC.yPoint;
        // Reads the helper position before it is updated below, so the hanging target trails the
        // simulated position by one fixed step.
        posssss.Set(KPC.transformHelper.position.x, KPC.transformHelper.position.y - offsetY, KPC.transformHelper.position.z);
        movePositionY.Set(KPC._transform.position.x, KPC._transform.position.y, KPC._transform.position.z);
        movePositionY.y = KPC.movePosition.y;

        KPC.transformHelper.position = KPC.movePosition;
        KPC.transformHelper.forward = KPC.moveDir;


        // For example, with rollTime 0.5 and a 0.02 s step, the kick lasts about 25 steps before
        // the Rope animation returns.
        if (KPC.isRolling)
        {
            _rollTime -= Time.fixedDeltaTime;
            if (_rollTime < 0)
            {
                KPC.isRolling = false;
                KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Rope);
            }
        }

    }
}
