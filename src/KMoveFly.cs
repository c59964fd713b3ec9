/*
 * Keeps the player hovering 3 units above the ground level while moving along the path.
 * FixedUpdate lets the height fall under gravity and clamps it at that level. When lane changes
 * are allowed, device tilt eases the sideways offset, and Update eases the visible transform
 * toward the offset point.
 */
using UnityEngine;

public class KMoveFly : KIMove
{

    float _ySpeed;
    float _flipX;

    float _flyHeight = 3f;

    Vector3 v3 = new Vector3();


    public KMoveFly(KPlayerController kPlayerController)
    {
        KPC = kPlayerController;
    }

    public override void SetEnable(bool enable)
    {
        if (enable)
        {
            CalculateWay();
            CalculateRealPos();
            KPC.kPlayer.PlayAnimation(KPlayerModel.AnimatorState.Fall);
        }
    }


    public override void FixedUpdate()
    {

        KPC.CheckGround(false);

        KPC.Move();

        KPC.movePosition.y -= _ySpeed;
        // Reaching the hover height clamps it there and stops the fall, so gravity does not
        // accumulate.
        if (KPC.movePosition.y <= KPC.yMin + _flyHeight)
        {
            KPC.movePosition.y = KPC.yMin + _flyHeight;

            _ySpeed = 0;
        }
        else
        {
            _ySpeed += KPC.gravity * Time.deltaTime;
        }

        KPC.transformHelper.position = KPC.movePosition;
        KPC.transformHelper.forward = KPC.moveDir;
        if (changeWayAble)
        {
            _flipX = Input.acceleration.x;
            _flipX = Mathf.Max(-0.3f, _flipX);
            _flipX = Mathf.Min(0.3f, _flipX);
            // Tilt is clamped to ±0.3, and full tilt maps to ±offset. realPos closes 8% of the gap
            // per step. For example, tilt 0.15 with offset 2 targets 1.
            realPos += ((_flipX / 0.3f * offset) - realPos) * 0.08f;

            CalculateWay();
        }
        else
        {
            realPos = 0;
        }

    }


    public override void Update()
    {
        KPC._transform.forward = Vector3.Lerp(KPC._transform.forward, KPC.transformHelper.forward, 0.8f);
        KPC._transform.position = Vector3.Lerp(KPC._transform.position, KPC.transformHelper.position + KPC.transformHelper.right * realPos, KPC.sliderHorizontalSpeed * Time.deltaTime);
    }

}
