/*
 * A level trigger that applies the scene changes set on it when a collider without KMovingForward
 * enters, once per enable. These changes cover skill effect cleanup or a super-mode magnet, a
 * camera blink, background music, a spawned effect, the game mode state, the sky, fog and
 * lighting, the time scale, player model parts, the camera state, sound and a flash. Each change
 * runs only when its field is set, and empty strings and the numeric sentinels mean the setting is
 * left as it is.
 */
using System;
using UnityEngine;


//触发游戏状态类
public class KTriggerGameStates : MonoBehaviour
{
    public bool fogChange = false;
    public Color fogColor = Color.red;
    public FogMode fogMode = FogMode.ExponentialSquared;
    public float fogStartDistance = 0f;
    public float fogDesity = 0.01f;
    public float fogEndDistance = 300f;
    public Color ambientLight = Color.white;
    public string skyTextureName = String.Empty;
    public float haloStrength = 1f;

    public string musicIndex = String.Empty;

    public bool cameraBlinkAble = false;
    public int blankType = 1;

    public bool gameUpdateAble = true;
    public float fiexdTimeScale = -9999f;
    public bool removeAllSkillEffect = false;

    public string modelName1 = String.Empty;
    public string modelName2 = String.Empty;
    public bool showHideModel1 = false;
    public bool showHideModel2 = false;

    public string changeCamera = String.Empty;
    public string soundEffect = String.Empty;
    public bool soundLoop = false;
    public int flashTime = 0; //闪光时间

    public KFx effectPrefab;

    public bool forceChange;
    public bool difficultyTip;

    void OnEnable()
    {
        this.collider.enabled = true;
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.GetComponent<KMovingForward>() != null) return;
        // Disabled so that later contacts are ignored until OnEnable turns it back on.
        this.collider.enabled = false;
        if (this.removeAllSkillEffect)
        {
            KIGameMode.Instance.RemoveAllSkillEffect();
            KIGameMode.Instance.RemoveAllParticle();
        }
        else
        {
            // The magnet runs only when no cleanup is requested and the game mode is in super
            // state.
            if (KIGameMode.Instance.isSuper)
            {
                KIGameMode.Instance.Magnet(9999f, 30f, true);
            }
        }
        if (this.cameraBlinkAble)
        {
            // Only blink types 1, 2 and 3 do anything.
            switch (this.blankType)
            {
                case 1:
                    KGameCamera.Instance.BlinkToBonusTime();
                    break;
                case 2:
                    KGameCamera.Instance.BlinkToMusicLevel();
                    break;
                case 3:
                    KGameCamera.Instance.BlinkToGold();
                    break;
            }
        }

        if (!KUtils.IsNullOrEmpty(musicIndex))
        {
            KBGMPlayManager.Instance.StopBGMusic();
            KBGMPlayManager.Instance.PlayBGMusic(musicIndex);
        }

        if (effectPrefab)
        {
            KSpawnPool.Spawn(effectPrefab, transform.position, transform.rotation);
        }

        // The game mode state is set to 1 or -1 on every trigger, whatever else is set.
        if (gameUpdateAble)
        {
            KIGameMode.Instance.state = 1;
        }
        else
        {
            KIGameMode.Instance.state = -1;
        }

        if (skyTextureName != String.Empty)
        {
            // The name "default" selects the manager's default sky texture instead of a texture
            // with that name.
            if (skyTextureName == "default")
            {
                KGameCamera.Instance.changeSkyMaterial(KGameManager.Instance.defaultSkyTexture);
            }
            else
            {
                KGameCamera.Instance.changeSkyMaterial(skyTextureName);
            }
        }
        // Ambient light and halo strength are applied only together with the fog settings.
        if (this.fogChange)
        {
            RenderSettings.fogColor = this.fogColor;
            RenderSettings.fogMode = this.fogMode;
            RenderSettings.fogStartDistance = this.fogStartDistance;
            RenderSettings.fogEndDistance = this.fogEndDistance;
            RenderSettings.fogDensity = this.fogDesity;
            RenderSettings.ambientLight = this.ambientLight;
            RenderSettings.haloStrength = this.haloStrength;
        }

        // Only non-negative values or exactly -1 are passed on, so the default -9999 leaves the
        // manager's time scale untouched.
        if (fiexdTimeScale >= 0 || fiexdTimeScale == -1)
        {
            KGameManager.Instance.fiexdTimeScale = fiexdTimeScale;
        }

        if (modelName1 != String.Empty)
        {
            KPlayer.Instance.kPlayerModel.SetModule(modelName1, showHideModel1);
        }

        if (modelName2 != String.Empty)
        {
            KPlayer.Instance.kPlayerModel.SetModule(modelName2, showHideModel2);
        }

        if (changeCamera != String.Empty)
        {
            KGameCamera.Instance.ChangeState(changeCamera, false, false, forceChange);
        }

        if (soundEffect != String.Empty)
        {
            // A leading "!" stops the looping sound instead of playing a clip, and soundLoop is
            // then unused.
            if (soundEffect.Substring(0, 1) == "!")
            {
                KGameSource.Instance.StopLoopSound();
            }
            else
            {
                KGameSource.Instance.PlaySound(soundEffect, soundLoop);
            }
        }

        // A zero or negative flashTime skips the flash.
        if (flashTime > 0)
        {
            KIGameMode.Instance.Flash(flashTime);
        }
    }
}
