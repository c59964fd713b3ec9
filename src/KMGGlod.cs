/*
 * Sets up and tears down the gold mini-game. SetPlayer puts the player in run mode at this
 * object's position, swaps the sky material, enables the groundMusic module and switches to
 * mini-game music. EndGame reverses those changes and then runs the game mode's shared cleanup.
 */
using UnityEngine;
using Holoville.HOTween;

public class KMGGlod : KIMiniGame
{
    KPlayer kPlayer;

    private void Awake()
    {
    }

    public override void SetPlayer(KPlayer kPlayer)
    {
        // addDisAble stays false for the whole game and is set back to true only in EndGame.
        KGameManager.Instance.addDisAble = false;
        kPlayer.kPlayerModel.hideSpecialModules();
        this.kPlayer = kPlayer;
        kPlayer._transform.rotation = Quaternion.identity;
        // The visible transform, movePosition and transformHelper are all set to this object's
        // position, so the controller starts from the same point.
        kPlayer._transform.position = kPlayer.kPlayerController.movePosition = kPlayer.kPlayerController.transformHelper.position = this.transform.position;
        kPlayer.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Run, true);
        KGameCamera.Instance.changeSkyMaterial("m_sky_04");
        KPlayer.Instance.kPlayerModel.SetModule("groundMusic", true);
        KBGMPlayManager.Instance.StopBGMusic();
        KBGMPlayManager.Instance.PlayBGMusic("miniGame");
    }
    public override void EndGame()
    {
        KGameCamera.Instance.changeSkyMaterial("m_sky_01");
        KPlayer.Instance.kPlayerModel.SetModule("groundMusic", false);
        KBGMPlayManager.Instance.StopBGMusic();
        KBGMPlayManager.Instance.PlayBGMusic("BGM01");
        KGameManager.Instance.addDisAble = true;
        KIGameMode.Instance.RemoveAllParticle();
        KIGameMode.Instance.RemoveAllSkillEffect();
        KIGameMode.Instance.IgnoreHole(10);
        KIGameMode.Instance.HpToSpeed(kPlayer, true);
    }
}
