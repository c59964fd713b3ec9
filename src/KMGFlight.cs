/*
 * Runs the flight mini-game's opening sequence. SetPlayer strips the player's special modules,
 * puts the player at this object's position in flight movement and pauses control. It then plays
 * an optional scripted camera fly-in around a look-at target that is a child of the player.
 * AbleControle ends the sequence: it unparents the camera, shows a one-time guide effect, switches
 * to the flight camera state and unpauses control. EndGame resets the pet and runs the game mode's
 * shared cleanup.
 */
using UnityEngine;
using Holoville.HOTween;

public class KMGFlight : KIMiniGame
{

    KPlayer kPlayer;

    public GameObject spawnerPrefab;
    Transform target;

    private void Awake()
    {
        // Each instance builds its own spawner from spawnerPrefab and parents it here, so Unity
        // destroys the spawner along with this object.
        GameObject spawner = (GameObject)GameObject.Instantiate(spawnerPrefab);
        spawner.transform.parent = this.transform;

    }

    public override void SetPlayer(KPlayer kPlayer)
    {
        kPlayer.kPlayerModel.hideSpecialModules();
        this.kPlayer = kPlayer;
        kPlayer._transform.rotation = Quaternion.identity;
        kPlayer._transform.position = this.transform.position;
        kPlayer.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Flight, true);

        KGameCamera.Instance.ChangeState("P_None", true,false);
        KIMove.pauseCtrl = true;

        // The look target is created only once and reused on later SetPlayer calls; as a child of
        // the player at local zero, it starts at the player's origin.
        if (target == null)
        {
            target = new GameObject("lookTarget").transform;
            target.parent = kPlayer._transform;
            target.transform.localPosition = Vector3.zero;
        }
        // With the camera parented to the player, the localPosition tweens below move it in the
        // player's space.
        KGameCamera.Instance.transform.parent = kPlayer.transform;

        PathCamera prefab = KGameSource.Instance.GetPathCameraByName("pathCameraPlane");
        if (prefab)
        {
            PathCamera pathc = GameObject.Instantiate(prefab) as PathCamera;
            Holoville.HOTween.Path.HOPath[] paths = pathc.GetComponentsInChildren<Holoville.HOTween.Path.HOPath>();
            Holoville.HOTween.Path.HOPath camerapath = null;
            Holoville.HOTween.Path.HOPath targetpath = null;
            // Only children named exactly camera or target are picked up; if several share a name,
            // the last one found is kept.
            foreach (Holoville.HOTween.Path.HOPath p in paths)
            {
                switch (p.name)
                {
                    case "camera":
                        camerapath = p;
                        break;
                    case "target":
                        targetpath = p;
                        break;
                }
            }
            if (pathc.beginCamera)
            {
                KGameCamera.Instance.transform.localPosition = camerapath.transform.position;
            }
            if (pathc.beginTarget)
            {
                target.transform.localPosition = targetpath.transform.position;
            }
            // Aims the camera at the target before the tween runs, so it already faces the target
            // from its starting position.
            onCameraUpdate();
            // The camera follows the camera path for the configured duration and re-aims on every
            // update; control comes back only in OnComplete, so input stays paused for the whole
            // fly-in.
            HOTween.To(KGameCamera.Instance.transform, pathc.camera.durationTime, HoTweenConfig.GetTweenParms(pathc.camera).Prop("localPosition", camerapath.MakePlugVector3Path()).OnUpdate(onCameraUpdate).OnComplete(AbleControle));
            if (pathc.animationTarget)
            {
                HOTween.To(target, pathc.target.durationTime, HoTweenConfig.GetTweenParms(pathc.target).Prop("localPosition", targetpath.MakePlugVector3Path()));
            }
            // The path instance is destroyed after both tweens have been built from its paths.
            GameObject.Destroy(pathc.gameObject);
        }
        else
        {
            // Without a path-camera prefab, the fly-in is skipped and control is returned at once.
            AbleControle();
        }
    }
    public void onCameraUpdate()
    {
        KGameCamera.Instance.transform.LookAt(target);
    }

    void AbleControle()
    {
        KGameCamera.Instance.transform.parent = null;
        // The guide effect plays only while the stored flightGuide count is below 1; raising the
        // count makes it a one-time showing.
        if (KGameState.GetInt("flightGuide")<1)
        {
            KGameState.SetInt("flightGuide",KGameState.GetInt("flightGuide")+1);
            ((KTestLevelUIController)KNGUIController.Instance).PlayCameraFx("accelerationWater");
        }
        KGameCamera.Instance.ChangeState("P_Flight", false, true, false);
        KIMove.pauseCtrl = false;
    }

    public override void EndGame()
    {
        if (kPlayer.kPet != null)
        {
            kPlayer.kPet.setPosType(KPet.PosType.Right);
        }
        KIGameMode.Instance.RemoveAllParticle();
        KIGameMode.Instance.RemoveAllSkillEffect();
        KIGameMode.Instance.IgnoreHole(10);
        KIGameMode.Instance.HpToSpeed(kPlayer, true);
    }
}
