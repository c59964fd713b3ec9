/*
 * Controls the in-game UI layer. On enable it makes itself the current KNGUIController, counts a
 * play and stores the player's leaderboard index in KGameEndWidget.tempRanking. It also subscribes
 * to game-state and HP events, which OnDisable removes again. Start builds the fixed set of HUD
 * widgets. Only in play mode does it instantiate every prefab under Prefabs/Fx/Fx_CameraEffect
 * under anchorC, keyed by prefab name, and then start "sceneFx". Camera effects are switched by
 * name through that table, and a negative HP value replays the injured animation on each overlay
 * texture.
 */
using Holoville.HOTween;
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class KTestLevelUIController : KNGUIController
{
    public Vector3[] itemDurationBarPosArr;
    public Vector3[] skillDurationBarPosArr;
    public GameObject bg;

    public UITexture[] injuredEffectArr;

    private Hashtable _cameraFxObjs;

    public void PlayCameraFx(string fxName)
    {
        // The table only exists after Start has run in play mode. An unknown name gives null from
        // the Hashtable, so the call does nothing.
        GameObject fxObj = _cameraFxObjs[fxName] as GameObject;
        if (fxObj)
        {
            // Turning the effect off and then on restarts it even if it is already playing.
            fxObj.SetActive(false);
            fxObj.SetActive(true);
        }
    }

    public void StopCameraFx(string fxName)
    {
        GameObject fxObj = _cameraFxObjs[fxName] as GameObject;
        if (fxObj)
        {
            fxObj.SetActive(false);
        }
    }

    public void StopAllCameraFx() {
        foreach (DictionaryEntry fxEntry in _cameraFxObjs) {
            GameObject fx = fxEntry.Value as GameObject;
            fx.SetActive(false);
        }
    }

    public void InjuredEffect()
    {
        foreach (UITexture injuredEffect in injuredEffectArr)
        {
            // Each texture is reset to invisible and its tweens are killed, so repeated hits
            // restart the animation instead of stacking.
            injuredEffect.alpha = 0;
            HOTween.Kill(injuredEffect);
            KAnimationEffectConfig.Instance.StartAnimationByName("InjuredEffect", injuredEffect);
        }
    }

    public void HPChangeEvent(float hp)
    {
        if (hp < 0)
        {
            InjuredEffect();
        }
    }

    void StateChangeEvent(int state)
    {
        if (state == 4)
        {
            KNGUIController.Instance.CreateWidget("KPauseWidget");
        }
    }

    #region override function

    public override void OnEnable()
    {
        base.OnEnable();
        KNGUIController.Instance = this;
        KMainWidget.playTime += 1;
        KGameManager.StateChangedEvent += StateChangeEvent;

        KGameEndWidget.tempRanking = KLeaderboard.Instance.GetMyIndex();

        KUser.gameEntered = true;

        KIGameMode.HPChangeEvent += this.HPChangeEvent;
    }

    // Use this for initialization
    void Start()
    {
        CreateWidget("KGameTLWidget");
        CreateWidget("KGameTRWidget");
        CreateWidget("KGameLWidget");
        CreateWidget("KGameRWidget");
        CreateWidget("KGameBWidget");
        CreateWidget("KBeyondWidget");
        CreateWidget("KDistanceWidget");
        CreateWidget("KGameTWidget");
        if (Application.isPlaying)
        {
            GameObject[] cameraFxArr = Resources.LoadAll<GameObject>("Prefabs/Fx/Fx_CameraEffect");
            _cameraFxObjs = new Hashtable(cameraFxArr.Length);
 
            for (int i = 0; i < cameraFxArr.Length; i++) {
                _cameraFxObjs.Add(cameraFxArr[i].name, TransformUtils.Instantiate(cameraFxArr[i], anchorC));
            }

            PlayCameraFx("sceneFx");
        }
    }

    void OnDisable()
    {
        KGameManager.StateChangedEvent -= StateChangeEvent;
        KIGameMode.HPChangeEvent -= this.HPChangeEvent;
    }
    #endregion
}
