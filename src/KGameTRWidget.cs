/*
 * Runs the top-right in-game display: the pause button, score and distance labels, and the level
 * countdown clock. OnEnable caches child objects; Open sets the static Instance, hooks the pause
 * click and hides the score display on levels whose name has at least nine characters. TimeStart
 * loads the level's time limit and shows the clock, then Update counts it down on each unpaused
 * frame, speeding up warning beeps at or below about ten seconds and raising TimeOver once at
 * zero. AddTime extends the remaining time, capped at KGameManager's timeLeft.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class KGameTRWidget : KNGUIWidget 
{
	public static KGameTRWidget Instance;

	UILabel _scoreLabel;
	UILabel _distanceLabel;
	GameObject _pauseButton;
	UILabel _coinLabel;
	GameObject _scoreBg;
	UILabel _intTimeLabel;
	UILabel _floatTimeLabel;
	GameObject _timeLabel;
	GameObject _clock;
	GameObject _clockBg;
	
	bool _timeOver = false;

	private float _gameTime;
	/// <summary>
	/// Seconds left at or below which the clock pulses and beeps.
	/// </summary>
	private float _flashTime = 10.1f;
	/// <summary>
	/// Current gap between warning beeps; it shrinks as the countdown continues.
	/// </summary>
	private float _sourceTime = .6f;
	private float _soundStartTime = .6f;

	private bool _playAnimation = false;
	private float _nowTime = 0f;

	private bool _isPasue = false;

	public static event Action TimeOver;

	/* ------------------------------------------------------------ */

	public override void Open ()
	{
		base.Open ();
		Instance = this;
		UIEventListener.Get(_pauseButton).onClick += ClickPause;

		// On levels whose name has at least nine characters, the score and distance display is
		// hidden, and Update also skips refreshing it.
		if(KLevelManager.Instance.loadLevel.name.Length >= 9)
		{
			_scoreBg.SetActive(false);
			_scoreLabel.gameObject.SetActive(false);
			_distanceLabel.gameObject.SetActive(false);
		}
	}

	private void ShowTime (string time)
    {
        // "{0:00.00}" of 7.5 gives "07.50", split into "07" and "50"; the comma covers cultures
        // that use it as the decimal mark.
        string[] arrayTime = time.Split('.', ',');
        _intTimeLabel.text = arrayTime[0];
        _floatTimeLabel.text = arrayTime[1];
    }

    public void PauseTime (bool pasue = true)
    {
        _isPasue = pasue;
    }
	
	public void TimeStart()
	{
		// Requires the loaded level to be a KLevelChicken; for any other level the as-cast yields
		// null.
		_gameTime = (KLevelManager.Instance.loadLevel as KLevelChicken).time;
		_clock.SetActive(true);
        _timeLabel.SetActive(true);
		_clockBg.SetActive(true);
		_isPasue = false;
        _sourceTime = _soundStartTime;
		// Parents the clock under the time label, so the scale animation on the label also moves
		// the clock.
		_clock.transform.parent = _timeLabel.transform;

		_timeOver = false;

        ShowTime(string.Format("{0:00.00}", _gameTime));
	}
	
	public void AddTime(float time)
	{
		if (time < 0)
		{
			return;
		}
		_gameTime += time;
		if (_gameTime >= KGameManager.Instance.timeLeft)
		{
			_gameTime = KGameManager.Instance.timeLeft;
		}
		
		// Back above the threshold, the pulse stops with scale restored and beeps return to the
		// slow starting pace.
		if (_gameTime > _flashTime) {
			KillHOTween(_timeLabel.transform, true, false, false);
			
			_playAnimation = false;
			_sourceTime = _soundStartTime;
		}
	}

	void KillHOTween(Transform target, bool scale = false, bool position = false, bool rotition = false)
    {
        HOTween.Kill(target);
        if (scale)
        {
            target.localScale = new Vector3(1f, 1f, 1f);
        }
        if (position)
        {
            target.localPosition = new Vector3(0f, 0f, 0f);
        }
        if (rotition)
        {
            target.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
        }
    }

	void ClickPause(GameObject button)
	{	
		// Does nothing if the game is already paused.
		if(!KGameManager.Instance.gamePaused)
		{
			KGameManager.Instance.PauseGame();				
		}
	}
	
	/* ------------------------------------------------------------ */


	public override void OnEnable ()
	{
		base.OnEnable();

		_scoreLabel = GetGOById("scoreLabel").GetComponent<UILabel>();
		_pauseButton = GetGOById("pauseButton");
		_distanceLabel = GetGOById("distanceLabel").GetComponent<UILabel>();
		_scoreBg = transform.Find("distanceLabelBg").gameObject;

        _timeLabel = GetGOById("timeLabel");
        _intTimeLabel = GetGOById("intLabel").GetComponent<UILabel>();
        _floatTimeLabel = GetGOById("floatLabel").GetComponent<UILabel>();
        _clock = transform.Find("clock").gameObject;
		_clockBg = transform.Find("Sprite").gameObject;
	}

    void Update()
    {
        if (KGameManager.Instance != null && KLevelManager.Instance.loadLevel.name.Length < 9)
        {
            _scoreLabel.text = KGameManager.Instance.gameScore.ToString();
            _distanceLabel.text = KGameManager.Instance.gameDist.ToString();
        }
        if (!_isPasue)
        {
            // The countdown runs only after TimeStart has activated the time label.
            if (_timeLabel.activeSelf)
            {
                if (_gameTime > 0)
                {
                    _gameTime -= Time.deltaTime;
                    ShowTime(string.Format("{0:00.00}", _gameTime));

                    if (_gameTime <= _flashTime)
                    {
                        // The first frame at or below the threshold starts the clock animation and
                        // the first beep.
                        if (_playAnimation == false)
                        {
                            KAnimationEffectConfig.Instance.StartAnimationByName("clockScaleUp", _timeLabel.transform);
                            KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "clockDown");

                            _nowTime = Time.time;
                            _playAnimation = true;
                        }
                        // Beeps when more than _sourceTime has passed since the last beep; each
                        // beep trims the gap by that frame's delta until it falls below 0.1, e.g.
                        // 0.6 becomes about 0.583 at 60 fps.
                        if (Time.time - _nowTime > _sourceTime)
                        {
                            KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "clockDown");
                            if (_sourceTime >= .1f)
                            {
                                _sourceTime -= Time.deltaTime;
                            }
                            _nowTime = Time.time;
                        }
                    }
                }
                else if (!_timeOver)
                {
                    ShowTime("00.00");

                    // Stops the pulse and restores the label to unit scale.
                    KillHOTween(_timeLabel.transform, true, false, false);
                    if(TimeOver != null)
					{
						TimeOver();
					}
					_timeOver = true;
                }

            }


        }
    }
}
