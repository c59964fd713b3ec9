/*
 * Loads game assets from Unity Resources by name, each kind under its own fixed folder prefix, and
 * reaches everything through the shared Instance. PlaySound serves audio clips from a dictionary
 * cache, loading them from "Sounds/Game/" on first use. It sends looping clips to KSoundEffect and
 * one-shots to KSoundManager. PlayVoice builds on PlaySound, trying a player-specific clip first
 * and then a gender-prefixed clip from getGenderByName, with optional time throttling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KGameSource {

    private static KGameSource _Instance;	// 使用单例模式

    /// <summary>
    /// The constructor registers itself as _Instance, so constructing one directly replaces the
    /// object Instance returns.
    /// </summary>
    public KGameSource() {
        audioClips   = new Dictionary<string, AudioClip>();
        KGameSource._Instance = this;
    }

    public static KGameSource Instance {
		get {
			if (_Instance == null) {
                _Instance = new KGameSource();
			}
			return _Instance;
		}
	}

    private Dictionary<string, AudioClip> audioClips;
    /// <summary>
    /// Holds the clip resolved by the latest PlaySound call and is overwritten on every call.
    /// </summary>
    private AudioClip audioClip;

    public bool PlaySound(string name, bool loop = false)
    {
        if (audioClips.ContainsKey(name))
        {
            audioClip = audioClips[name];
        }
        else
        {
            audioClip = Resources.Load<AudioClip>("Sounds/Game/" + name);
            // Failed loads are not cached, so a missing name repeats Resources.Load on each call.
            if (audioClip != null)
            {
                audioClips[name] = audioClip;
            }
        }

        // Returns true only when a clip was found; PlayVoice relies on false to try its fallback
        // name.
        if (audioClip != null)
        {
            // Looping clips go to KSoundEffect.Instance, the same object StopLoopSound stops.
            if (loop)
            {
                KSoundEffect.Instance.playSound(audioClip);
            }
            else
            {
                KSoundManager.PlayAudio(audioClip);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starting at 10 means throttled voices are dropped until Time.time passes 10 seconds.
    /// </summary>
    private float nextVoiceTime = 10f;
    public void StopLoopSound()
    {
        KSoundEffect.Instance.stopSound();
    }

    private string voiceName;

    public void PlayVoice(string playerName, string name, bool useDelay = true)
    {
        if (useDelay)
        {
            // A call at 12.0 plays and sets the next allowed time to 15.0, so a call at 14.0 is
            // skipped. The timer advances even if both lookups find nothing.
            if (Time.time > nextVoiceTime)
            {
                nextVoiceTime = Time.time + 3.0f;
                if (!PlaySound(playerName + "_" + name, false))
                {
                    // For example, "Player_02" with "Win" tries "Player_02_Win", then "Girl_Win".
                    PlaySound(getGenderByName(playerName) + name, false);
                }
            }
        }
        else
        {
            // Unthrottled calls leave nextVoiceTime untouched.
            if (!PlaySound(playerName + "_" + name, false))
            {
                PlaySound(getGenderByName(playerName) + name, false);
            }
        }
    }

    public String getGenderByName(string name)
    {
        switch (name)
        {
            case "Player_01":
            case "Player_03":
            case "Player_05":
            case "Player_07":
            case "Player_09":
            case "Player_10":
            case "Player_11":
                return "Man_";
            case "Player_02":
            case "Player_04":
            case "Player_12":
                return "Girl_";
            case "Player_08":
            case "Player_06":
            case "Player_13":
                return "Boy_";
        }

        // Any unlisted name, including null, falls through to "Girl_".
        return "Girl_";
    }

    private static Dictionary<string, int> dp;

    /// <summary>
    /// These loaders do no caching and return whatever Resources.Load returns, which is null when
    /// nothing exists at the path.
    /// </summary>
    public PathCamera GetPathCameraByName(string name)
    {
        return Resources.Load<PathCamera>("Prefabs/Cameras/" + name);
    }

    public GameObject GetPetModuleByName(string name)
    {
        return Resources.Load<GameObject>("Prefabs/PetModels/Modules/" + name);
    }

    public GameObject GetPlayerModuleByName(string name)
    {
        return Resources.Load<GameObject>("Prefabs/PlayerModels/Modules/" + name);
    }

    public GameObject GetGameModuleByName(string name)
    {
        return Resources.Load<GameObject>("Prefabs/Game/" + name);
    }

    public Material GetMaterialName(string name)
    {
        return Resources.Load<Material>("Materials/Game/" + name);
    }

    public Material GetAdvance1MaterialByName(string name)
    {
        return Resources.Load<Material>("Prefabs/PlayerModels/Advance/01/" + name);
    }

    public GameObject GetAdvance2ModelByName(string name)
    {
        return Resources.Load<GameObject>("Prefabs/PlayerModels/Advance/02/" + name);
    }

    public GameObject GetAdvance3ModelByName(string name)
    {
        return Resources.Load<GameObject>("Prefabs/PlayerModels/Advance/03/" + name);
    }

    public GameObject GetAdvance4ModelByName(string name)
    {
        return Resources.Load<GameObject>("Prefabs/PlayerModels/Advance/04/" + name);
    }
}
