/*
 * Drives the SuperMan mini-game. The player is reset to this object's position, and a helper
 * transform becomes the target of both the camera and the SuperMan move. Speed and cloud particles
 * are attached to that helper. Two background tiles, sized from width in Awake, are repositioned
 * in Update so they leapfrog upward as the camera climbs. An intro tween flies the camera in and
 * spins the player while control is paused, and AbleControle then unpauses it and shows a one-time
 * guide.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class KMGSuperMan : KIMiniGame
{
	public GameObject backA1;
	public GameObject backA2;
	
	public ParticleSystem cloudPrefab;
	public ParticleSystem playerPrefab;
	public ParticleSystem speedPrefab;
	
	ParticleSystem psCloud;
	ParticleSystem psSpeed;

	KPlayer kPlayer;
	
	float height;
	float halfHeight;
	float size;
	
	Vector3 posLaperA = new Vector3 (0, 0, 2);
	
	float bi = 0.5804989f;
	public float width = 20;
	int count;

    Transform ceneter;
    Vector3 centerPos;
    Vector3 posSpace;

    int state = 1;

	void Awake()
	{
		// With width 20, height is about 34.45 and halfHeight about 17.23, and the tiles are
		// scaled to 2 by about 3.45 on x and z.
		height = width / bi;
		float whs = width / 10;
		float hhs = height / 10;
		halfHeight = height * 0.5f;
		
		count = 0;
		
		backA2.transform.localScale = backA1.transform.localScale = new Vector3 (whs, 5, hhs);
		// The tiles start stacked: backA2 at half a tile height and backA1 one tile above it, the
		// same slots Update picks for counts 0 and 1.
		posLaperA.y = height + height * 0.5f;
		backA1.transform.localPosition = posLaperA;
		posLaperA.y = 0 * height + height * 0.5f;
		backA2.transform.localPosition = posLaperA;
	}
	
	public override void SetPlayer(KPlayer kPlayer)
	{
        kPlayer.kPlayerModel.hideSpecialModules();

		this.kPlayer = kPlayer;
        kPlayer._transform.rotation = Quaternion.identity;
        kPlayer._transform.position = this.transform.position;
		
		KGameSource.Instance.PlaySound("speedUp");


        // The helper is created at the scene root, not under this object, so OnDestroy has to
        // remove it explicitly.
        ceneter = new GameObject("helperMG").transform;
        ceneter.transform.position = this.transform.position;
        KMoveSuperMan.cameraTarget = ceneter;

        kPlayer.kPlayerModel.PlayFX("headAirFx");

        psSpeed = TransformUtils.Instantiate<ParticleSystem>(speedPrefab, ceneter.transform);
        psCloud = TransformUtils.Instantiate<ParticleSystem>(cloudPrefab, ceneter.transform);

		kPlayer.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.SuperMan, true);
		kPlayer.PlayAnimation(KPlayerModel.AnimatorState.SuperManRight, false, 0);



        KGameCamera.Instance.target = ceneter;
        KGameCamera.Instance.ChangeState("miniGameSuperManSetp", true, false);
        if (kPlayer.kPet != null)
        {
            kPlayer.kPet.setPosType(KPet.PosType.SuperMan);
        }

        KIMove.pauseCtrl = true;
        // From animates the camera from local (0, -5, 8) to its current local position over 1.5 s;
        // control is re-enabled only when this tween completes.
        HOTween.From(KGameCamera.Instance.CAMERA.transform, 1.5f, new TweenParms().Prop("localPosition", new Vector3(0, -5, 8)).Ease(EaseType.EaseInQuad).OnComplete(AbleControle));
        HOTween.From(kPlayer.transform, 2, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0,3000,0))).Ease(EaseType.EaseOutQuad));
	}

    void AbleControle()
    {
        

        KIMove.pauseCtrl = false;
        if (KGameState.GetInt("superManGuide") < 1)
        {
            KGameState.SetInt("superManGuide", KGameState.GetInt("superManGuide") + 1);
            ((KTestLevelUIController)KNGUIController.Instance).PlayCameraFx("swipeBonusTime");
        }
    }
	
	public override void EndGame()
	{
        kPlayer.kPlayerModel.StopFX("headAirFx");

        psSpeed.Stop();

        if (kPlayer.kPet != null)
        {
            kPlayer.kPet.setPosType(KPet.PosType.Right);
        }
        KIGameMode.Instance.RemoveAllParticle();
        KIGameMode.Instance.RemoveAllSkillEffect();
        KIGameMode.Instance.IgnoreHole(10);
        KIGameMode.Instance.HpToSpeed(kPlayer, true);
	}

    void OnDestroy()
    {
        if (ceneter != null) Destroy(ceneter.gameObject);
    }

    float addCound = 0;
    float cha = 20;

	void Update()
	{
        switch (state)
        {
            case 1:
                // count is the tile slot the camera is in, measured from half a tile below the
                // origin. For example, with height 34.45 and the camera 50 above the origin, (50 +
                // 17.23) / 34.45 floors to 1, so backA1 moves to y 51.68 and backA2 keeps the slot
                // below.
                count = Mathf.FloorToInt((KGameCamera.Instance.CAMERA.transform.position.y - this.transform.position.y + halfHeight) / height);
                posLaperA.y = count * height + height * 0.5f;
                if (count % 2 == 1)
                    backA1.transform.localPosition = posLaperA; else
                    backA2.transform.localPosition = posLaperA;
                break;
            case 2:
                // cha drops by 0.05 on every sixth frame, which shrinks backA2's offset above the
                // player over time.
                addCound++;
                if (addCound > 5)
                {
                    cha -= 0.05f;
                    addCound = 0;
                }

                posSpace.y = kPlayer.transform.localPosition.y + cha;
                backA2.transform.localPosition = posSpace;
                break;
            case 3:
                break;
        }

        centerPos.y = ceneter.transform.position.y - this.transform.position.y;
	}
}
