/*
 * Flies the plane along the controller's path. FixedUpdate reads tilt, moves the controller at
 * flySpeed and banks the plane on top of the path heading. Update eases the visible transform to
 * the path point, shifted sideways by the tilt offset and raised by flyHeight. The camera helper
 * is created once in the constructor, then reparented and shown on enable and hidden on disable.
 */
using UnityEngine;

public class KMoveFlight2 : KIMove
{

    /// <summary>
    /// Last tilt direction. The looping "flySide" sound restarts only when the tilt changes sign,
    /// and a reading of exactly 0 keeps the current side.
    /// </summary>
    bool flySide = true;

    public KMoveFlight2(KPlayerController kPlayerController)
    {

        KPC = kPlayerController;
        roatHelper = new GameObject("roatHelper").transform;
    }


    float roatZ;
    float roatX;

    float realPosX;
    float realPosY;
    float lastRealPosX;
    float lastRealPosY;

    Vector3 roat = new Vector3();


    Transform roatHelper;

    float accelerationX;
    float accelerationY;
    float accMax = 0.4761905f;


    Vector3 startPos = Vector3.zero;

    public override void SetEnable(bool enable)
    {
        if (enable)
        {
            roatHelper.parent = KPC._transform;
            roatHelper.localPosition = Vector3.zero;

            roatHelper.gameObject.SetActive(true);

            KGameCamera.Instance.target = roatHelper;


            KPC.kPlayer.kPlayerModel.SetSkillType(10);
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RunMode);
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Skill);

            KPC.kPlayer.kPlayerModel.SetModule("airPlane");

            // Offsets and banking are reset each time the mode starts. The -0.45 start value for
            // accelerationY is overwritten by the first UpdateWay.
            realPosX = lastRealPosX = realPosY = lastRealPosY = 0;
            roatZ = roatX = 0;
            accelerationX = 0;
            accelerationY = -0.45f;
            (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("airLineFx");

            if (KPC.kPlayer.kPet != null)
            {
                KPC.kPlayer.kPet.setPosType(KPet.PosType.InPlane, false);
            }
            KPC.kPlayer.isFlight = true;
        }
        else
        {
            KPC.kPlayer.isFlight = false;
            KPC.kPlayer.kPlayerModel.SetModule("airPlane", false);
            KPC.kPlayer.kPlayerModel.StopFX("blower");
            (KNGUIController.Instance as KTestLevelUIController).StopCameraFx("airLineFx");
            if (KPC.kPlayer.kPet != null)
            {
                KPC.kPlayer.kPet.setPosType(KPet.PosType.Right, false);
            }
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump, true);
            KGameCamera.Instance.target = KPC._transform;
            roatHelper.gameObject.SetActive(false);
        }
    }

    public void UpdateWay()
    {
        if (pauseCtrl)
        {
            return;
        }

        // Raw tilt drives the offset directly. Each step adds flySpeedSide times the tilt clipped
        // to ±0.5, then clamps to ±flyXLength. For example, flySpeedSide 0.4 with tilt 0.8 adds
        // 0.2.
        accelerationX = Input.acceleration.x;
        accelerationY = Input.acceleration.y;


        realPosX += KPC.flySpeedSide * Mathf.Min(0.5f, Mathf.Max(-0.5f, accelerationX));

        realPosX = Mathf.Min(KPC.flyXLength, Mathf.Max(-KPC.flyXLength, realPosX));

        if (accelerationX > 0 && flySide == false)
        {
            flySide = true;
            KGameSource.Instance.StopLoopSound();
            KGameSource.Instance.PlaySound("flySide", true);
        }
        else if (accelerationX < 0 && flySide == true)
        {
            flySide = false;
            KGameSource.Instance.StopLoopSound();
            KGameSource.Instance.PlaySound("flySide", true);
        }

        roatZ = (lastRealPosX - realPosX) * KPC.flyRoatX;
        lastRealPosX = realPosX;
    }

    public override void FixedUpdate()
    {
        if (KPC.pauseAll)
        {
            return;
        }

        if (Time.timeScale == 0)
        {
            return;
        }


        UpdateWay();


        // Speed is forced to flySpeed every step before the controller moves.
        KPC.speed = KPC.flySpeed;

        KPC.Move();
        KPC.transformHelper.position = KPC.movePosition;
        KPC.transformHelper.forward = KPC.moveDir;

        roat.z = Mathf.Lerp(roat.z, roatZ, KPC.changeWaySpeed * Time.deltaTime);
        roat.x = Mathf.Lerp(roat.x, roatX, KPC.changeWaySpeed * Time.deltaTime);

        // Banking is added to the helper's path rotation, so the plane follows curves while it
        // leans.
        KPC._transform.rotation = Quaternion.Euler(KPC.transformHelper.eulerAngles + roat);
        roatHelper.rotation = Quaternion.Euler(KPC.transformHelper.eulerAngles + roat * KPC.flyRoatSky);

    }

    public override void Update()
    {
        // The sideways offset and flyHeight are applied only here, as the lerp target for the
        // visible transform.
        KPC._transform.position = Vector3.Lerp(KPC._transform.position, KPC.transformHelper.position + KPC.transformHelper.right * realPosX + KPC.transformHelper.up * KPC.flyHeight, KPC.changeWaySpeed * Time.deltaTime);
    }


}
