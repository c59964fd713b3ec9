/*
 * Pops up the current distance when the game distance exactly equals one of the configured
 * thresholds. Update polls every frame. On a match, Show sets the label, stops any tween on the
 * widget, plays one of five random sounds and starts the show animation. About 2.2 real seconds
 * later the widget hides, or closes once the distance is past the last threshold. Levels whose
 * name has nine characters disable all of this.
 */
using System;
using UnityEngine;

public class KDistanceWidget : KNGUIWidget
{
    private int _currDis;
    private bool _isChange;
    private float _changeTS;
	
	private UILabel _distanceLabel;
	
	private bool _isParent;
	
	public static KDistanceWidget Instance = null;
	
	public override void Open ()
	{
		base.Open ();

        Instance = this;
        
		// _isParent only gates Update. The widget still opens, but it never reacts to distance.
		if (KLevelManager.Instance.loadLevel.levelName.Length ==9){
			_isParent = true;
		}
	}

    private void Show(int distance)
    {
        _distanceLabel.text = distance.ToString();
        Holoville.HOTween.HOTween.Kill(transform);
        // The integer Random.Range excludes its upper bound, so id is 1 to 5.
        int id = UnityEngine.Random.Range(1, 6);
        string resName = "cyvenix_cool" + id.ToString();
        KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + resName) as AudioClip);

        KAnimationEffectConfig.Instance.StartAnimationByName("distanceWidgetShow",transform);
    }

    private void Hide()
    {
        int length = KDistanceWidgetCfg.Instance.distance.Length;
        // The last configured entry is treated as the largest threshold.
        int maxDistance = KDistanceWidgetCfg.Instance.distance[length-1];

        if (KGameManager.Instance.gameDist > maxDistance)
        {
            Close();
            return;
        }

        _isChange = false;
        KAnimationEffectConfig.Instance.StartAnimationByName("distanceWidgetHide", transform);
    }

	public override void OnEnable ()
	{
		base.OnEnable ();
		
		_distanceLabel = GetGOById("distanceLabel").GetComponent<UILabel>();
	}
	
	void Update(){
		if (!_isParent){
			if (!_isChange){  
				if (KGameManager.Instance){
					for (int i=0;i<KDistanceWidgetCfg.Instance.distance.Length;i++){
						// Only an exact match triggers the popup. At most one threshold fires per
						// check, because the loop breaks on the first match.
						if (KGameManager.Instance.gameDist == KDistanceWidgetCfg.Instance.distance[i]){
							_currDis = KDistanceWidgetCfg.Instance.distance[i];
							
                            Show(_currDis);
							// realtimeSinceStartup is not scaled by Time.timeScale, so the
							// 2.2-second delay runs the same when the game is slowed.
							_changeTS = Time.realtimeSinceStartup;
							// While _isChange is true, threshold checks stop. Hide clears it
							// again.
							_isChange = true;
							break;
						}
					}
				}
			}else{
                if (Time.realtimeSinceStartup - _changeTS >= 2.2F)
                {
                    int maxDis = KDistanceWidgetCfg.Instance.distance[KDistanceWidgetCfg.Instance.distance.Length - 1];
                    if (KGameManager.Instance.gameDist > maxDis)
                    {
                        Close();
                    }
                    else
                    {
                        Hide();
                    }
                }
			}
		}
	}

	public override void OnDisable ()
	{
		base.OnDisable ();
	}
	
}
