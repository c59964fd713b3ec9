/*
 * Flies the plane from device tilt. Each Update turns accelerometer readings into bounded
 * accelerations and eases an x/y offset from the entry point toward them. It also advances the
 * plane along world z and banks it and a camera helper by how fast that offset changes.
 * SetEnable(true) records the base position and creates the helper that the camera follows.
 * SetEnable(false) restores the camera target and destroys the helper, so enable has to come
 * before disable. FixedUpdate does nothing in this mode.
 */
using UnityEngine;

public class KMoveFlight : KIMove
{
    float offsetX = 20;
    float offsetY = 20;

    Vector3 targetPos;

    float baseX;
    float baseY;

    public KMoveFlight(KPlayerController kPlayerController)
    {
        KPC = kPlayerController;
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
    /// <summary>
    /// accMax times 2.1 is about 1.0, so a fully built-up acceleration maps to the whole flyXLength
    /// or flyYLength.
    /// </summary>
    float accMax = 0.4761905f;

    public override void SetEnable(bool enable)
    {
        if (enable)
        {
            roatHelper = new GameObject("roatHelper").transform;

            roatHelper.parent = KPC._transform;
            roatHelper.localPosition = Vector3.zero;
            KGameCamera.Instance.target = roatHelper;

            targetPos = new Vector3();
            baseX = KPC._transform.position.x;
            baseY = KPC._transform.position.y;

            targetPos.y = KPC._transform.position.y;
            targetPos.z = KPC._transform.position.z;

			KPC.kPlayer.kPlayerModel.SetSkillType(10);
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.RunMode);
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Skill);

            KPC.kPlayer.kPlayerModel.SetModule("airPlane");
            KGameSource.Instance.PlaySound("plane", true);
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
            KGameSource.Instance.StopLoopSound();

            if (KPC.kPlayer.kPet != null)
            {
                KPC.kPlayer.kPet.setPosType(KPet.PosType.Right, false);
            }
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Jump, true);
            KGameCamera.Instance.target = KPC._transform;
            Object.Destroy(roatHelper.gameObject);
        }
    }

    /// <summary>
    /// Tilt beyond ±0.1 on x ramps accelerationX by flySpeedSide per frame within ±accMax. On y,
    /// readings above -0.2 lower accelerationY and readings below -0.4 raise it. Readings between
    /// those two values hold it unchanged.
    /// </summary>
    public void UpdateWay()
    {
        if (pauseCtrl)
        {
            return;
        }
        if (Input.acceleration.x > 0.1f)
        {
            accelerationX += KPC.flySpeedSide;
            accelerationX = Mathf.Min(accMax, accelerationX);
        }
        else if (Input.acceleration.x < -0.1f)
        {
            accelerationX -= KPC.flySpeedSide;
            accelerationX = Mathf.Max(-accMax, accelerationX);
        }

        if (Input.acceleration.y > -0.2f)
        {
            accelerationY -= KPC.flySpeedSide;
            accelerationY = Mathf.Max(-accMax, accelerationY);
        }
        else if (Input.acceleration.y < -0.4f)
        {
            accelerationY += KPC.flySpeedSide;
            accelerationY = Mathf.Min(accMax, accelerationY);
        }

        // The offset moves 1/16 of the way to its target each frame. For example, with flyXLength
        // 10 and full acceleration, the target is 10, and the first frame from 0 gives 0.625.
        realPosX += (KPC.flyXLength * Mathf.Max(-1, Mathf.Min(1, accelerationX * 2.1f)) - realPosX) / 16f;
        realPosY += (KPC.flyYLength * Mathf.Max(-1, Mathf.Min(1, accelerationY * 2.1f)) - realPosY) / 16f;

        // Roll and pitch come from the per-frame change in offset, so the plane levels out once
        // the offset stops moving.
        roatZ = (lastRealPosX - realPosX) * KPC.flyRoatX;
        lastRealPosX = realPosX;

        roatX = (lastRealPosY - realPosY) * KPC.flyRoatY;
        lastRealPosY = realPosY;
    }

    public override void FixedUpdate()
    {
    }



    /// <summary>
    /// Skipped while paused or while timeScale is 0, so tilt is not integrated during a pause.
    /// Position is set directly, and rotation is eased.
    /// </summary>
    public override void Update()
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

        targetPos.z += KPC.speed * KPC.flySpeedForward * Time.deltaTime;
        targetPos.x = baseX + realPosX;
        targetPos.y = baseY + realPosY;


        KPC._transform.position = targetPos;

        roat.z = Mathf.Lerp(roat.z, roatZ, KPC.changeWaySpeed * Time.deltaTime);
        roat.x = Mathf.Lerp(roat.x, roatX, KPC.changeWaySpeed * Time.deltaTime);


        KPC._transform.eulerAngles = roat;
        // The camera helper takes the same rotation scaled by flyRoatSky, so the view tilts by a
        // different amount than the plane.
        roatHelper.eulerAngles = roat * KPC.flyRoatSky;

    }
}
