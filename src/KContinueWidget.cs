/*
 * Plays a three-second countdown before play resumes. Each time the "CountDown" animation
 * completes, the counter drops by one and the sound and animation replay for the next digit. At
 * zero the label is hidden and the "go" object is shown and animated. The following completion
 * closes the widget. OnEnable must have found the label and the "go" object before Open starts the
 * first run.
 */
using System;
using UnityEngine;

public class KContinueWidget : KNGUIWidget
{
	private UILabel _timeLabel;
	private GameObject _go;
	
	private int time = 3;
	private string animName = "CountDown";
	
	public override void Open ()
	{
		base.Open ();
		
		KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + time);
		KAnimationEffectConfig.Instance.StartAnimationByName(animName,_timeLabel.transform);
		// The completion event is static and shared by all animations, so Close must remove this
		// handler again.
		KAnimationEffect.OnAnimationCompleted += AnimCompleted;
	}
	
	public override void Close ()
	{
		KAnimationEffect.OnAnimationCompleted -= AnimCompleted;
		
		if (KGameManager.Instance.gamePaused) {
			KGameManager.Instance.PauseGame();
		}
		
		base.Close ();
	}
	
	public void AnimCompleted (string anim){
		if (anim.Equals(animName)){
			time -= 1;
			// Trace from 3: completions give 2, then 1, then 0, which shows "go", then -1, which
			// closes.
			if (time == 0){
				_timeLabel.gameObject.SetActive(false);
				_go.SetActive(true);
				
				KAnimationEffectConfig.Instance.StartAnimationByName(animName,_go.transform);
				KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "go");
				
			}else if (time == -1){
				Close ();
			}else{
				KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + time);
				_timeLabel.text = time.ToString();
				_timeLabel.transform.localScale = Vector3.one;
				KAnimationEffectConfig.Instance.StartAnimationByName(animName,_timeLabel.transform);
			}
		}
	}

	public override void OnEnable ()
	{
		base.OnEnable ();
		
		_timeLabel = GetGOById("timeLabel").GetComponent<UILabel>();
		
		_go = transform.Find("go").gameObject;
	}
	
}
