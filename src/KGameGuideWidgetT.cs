/*
 * Shows a guide popup during play, with the same timed and tap-to-continue behaviour as
 * KGameGuideWidgetB. Here, however, a tap always closes it after resuming the game, notifying the
 * hand widgets and running the collected click actions.
 */
using System;
using UnityEngine;

public class KGameGuideWidgetT : KNGUIWidget
{

    private UILabel _contentLabel;
    private GameObject _tint;
    private GameObject _trigger;

    private float _closeTS;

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
            KIGameMode.Instance.PauseGame(true, true);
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

        // Actions collected across Open calls run once and are then cleared.
        if (ClickAction != null)
        {
            ClickAction(button);
            ClickAction = null;
        }
        Close();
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
        // Auto-closes six seconds after an Open without a trigger; zeroing _closeTS stops repeated
        // closes.
        if (_closeTS > 0 && Time.time - _closeTS > 6f)
        {
            Close();
            _closeTS = 0;
        }
    }
}
