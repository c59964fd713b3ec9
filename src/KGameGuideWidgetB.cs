/*
 * Shows a guide popup with a text message. With triggerFlag, it dims the screen, pauses any
 * running game and waits for a tap on the trigger. The tap resumes play, notifies other game
 * widgets, runs and clears the registered click actions, and then either starts the game over the
 * network once character picking is over or simply closes. Without triggerFlag, the popup closes
 * itself six seconds later in Update.
 */
using System;
using UnityEngine;

public class KGameGuideWidgetB : KNGUIWidget
{

    private UILabel _contentLabel;
    private GameObject _tint;
    private GameObject _trigger;

    private float _closeTS;

    /// <summary>
    /// Shared by every instance; actions accumulate across Open calls until the first trigger tap
    /// runs them and clears the list.
    /// </summary>
    public static event System.Action<GameObject> ClickAction;

    public void Open(string content, bool triggerFlag = false, System.Action<GameObject> clickAction = null)
    {
        base.Open();
        _contentLabel.text = content;
        if (triggerFlag)
        {
            _tint.SetActive(true);
            _trigger.gameObject.SetActive(true);
            UIEventListener.Get(_trigger).onClick += ClickTrigger;
            if (KIGameMode.Instance != null)
            {
                KIGameMode.Instance.PauseGame(true, true);
            }
        }
        else
        {
            _closeTS = Time.time;
        }

        if (clickAction != null)
        {
            ClickAction += clickAction;
        }
    }

    /// <summary>
    /// After closing outside a game and outside the character picker, while the guide is
    /// unfinished, sets hasFile, seeds the end screen's starting level with the user level and
    /// starts a level.
    /// </summary>
    public override void CloseCompleted()
    {
        base.CloseCompleted();
        if (!KUser.gameGuided && KPickCharacherWidget.Instance == null && KIGameMode.Instance == null)
        {
            KUser.hasFile = true;
            KGameEndWidget.tempLevel = KUser.userLevel;
            KLevelManager.Instance.StartLevel();
        }
    }

    private void ClickTrigger(GameObject button)
    {
        if (KIGameMode.Instance != null)
        {
            KIGameMode.Instance.PlayGame();
        }

        if (KGameBWidget.Instance != null)
        {
            KGameBWidget.Instance.CheckHand();
        }
        if (KGameTLWidget.Instance != null)
        {
            KGameTLWidget.Instance.CheckHand();
        }
        if (KGameTWidget.Instance != null)
        {
            KGameTWidget.Instance.CheckEggHand();
        }

        // Each tap advances the picker's sound step: step 1 swaps pick1 for pick2, step 2 swaps
        // pick2 for pick3, step 3 swaps pick3 for pick4, and later steps play nothing.
        if (KPickCharacherWidget.Instance != null)
        {
            KPickCharacherWidget.Instance.soundIndex++;

            if (KPickCharacherWidget.Instance.soundIndex == 1)
            {
                KSoundManager.StopAudio(Resources.Load(KNGUIUtils.UISoundPath + "pick1") as AudioClip);
                KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "pick2") as AudioClip);

            }
            if (KPickCharacherWidget.Instance.soundIndex == 2)
            {
                KSoundManager.StopAudio(Resources.Load(KNGUIUtils.UISoundPath + "pick2") as AudioClip);
                KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "pick3") as AudioClip);

            }
            if (KPickCharacherWidget.Instance.soundIndex == 3)
            {
                KSoundManager.StopAudio(Resources.Load(KNGUIUtils.UISoundPath + "pick3") as AudioClip);
                KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "pick4") as AudioClip);

            }

        }

        if (ClickAction != null)
        {
            ClickAction(button);
            ClickAction = null;
        }

        // When picking is over, the picker closes and GameIn is sent; this popup then closes only
        // if StartCallback receives a successful result.
        if (KPickCharacherWidget.Instance != null && KPickCharacherWidget.Instance.pickOver)
        {
            KSoundManager.StopMusic();
            KPickCharacherWidget.Instance.Close();
            KUINetwork.Callback += StartCallback;
            KUINetwork.GameIn();
        }
        else
        {
            Close();
        }
    }
    private void StartCallback(bool result)
    {
        KUINetwork.Callback -= StartCallback;
        if (result)
        {
            Close();
        }
    }
    public override void OnEnable()
    {
        base.OnEnable();
        _contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();
        _tint = GetGOById("tint");
        _trigger = transform.Find("trigger").gameObject;
    }

    private void Update()
    {
        // Zero means no timer is running; resetting it after closing keeps Close from running
        // again.
        if (_closeTS > 0 && Time.time - _closeTS > 6f)
        {
            Close();
            _closeTS = 0;
        }
    }
}
