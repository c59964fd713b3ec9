/*
 * During a run, shows the next leaderboard player whose high score the current game score has not
 * yet passed, with that player's name, icon and the remaining gap. Open takes the leaderboard's
 * ranking list, removes the local player's entry and may pick the entry just above it. Each frame,
 * Update shows the gap. When the score reaches the target, it plays an effect, a voice and a hide
 * animation, waits 0.7 seconds and then either picks a new target through Refresh or closes.
 * Update does nothing when the loaded level's name is nine characters long.
 */
using Holoville.HOTween;
using System.Collections.Generic;
using UnityEngine;

public class KBeyondWidget : KNGUIWidget
{

    public static KBeyondWidget Instance;

    public static float BeyondScore;

    private UILabel _nameLabel;

    private UILabel _scoreLabel;

    private UISprite _icon;

    public static string iconName = string.Empty;

    private List<KLeaderboard.UserData> _scores;

    private int _currObjScore;

    private bool _changing;

    private float _beyondScore;

    private float _changeTS;

    private bool _isParent;

    public override void Open()
    {
        base.Open();

        Instance = this;

        if (KLevelManager.Instance.loadLevel.levelName.Length == 9)
        {
            _isParent = true;
        }

        // _scores is the same list object as the leaderboard's ranking, so the RemoveAt below also
        // shortens that list.
        _scores = KLeaderboard.Instance.ranking;
        int index = KLeaderboard.Instance.GetMyIndex();
        if (index != 250)
        {
            if (index>0)
            {
                Set(index-1);
            }

            _scores.RemoveAt(index);
        }

    }

    void Refresh()
    {
        // When the top ranking entry has no user name, the widget closes instead of choosing a
        // target.
        if (KUtils.IsNullOrEmpty(KLeaderboard.Instance.ranking[0].userName))
        {
            Close();
            return;
        }

        if (KGameManager.Instance != null)
        {
            int gameScore = KGameManager.Instance.gameScore;
            // Finds the first i where entry i is above the game score and entry i+1 is below it.
            // With scores 900, 500 and 200 and a game score of 600, i = 0 matches and 900 becomes
            // the candidate. If no pair matches, the last entry is offered.
            for (int i = 0; i < _scores.Count - 1; i++)
            {

                if (_scores[i].highScore > gameScore && _scores[i + 1].highScore < gameScore)
                {

                    Set(i);

                    return;
                }
            }
            Set(_scores.Count - 1);
        }
    }

    void Set(int index)
    {
        // A candidate is accepted only if it is higher than the current target and less than 5000
        // above the game score. With a game score of 10000 and a target of 12000, 14000 is taken
        // but 16000 is ignored, so _currObjScore only grows.
        if (_currObjScore < _scores[index].highScore && _scores[index].highScore < KGameManager.Instance.gameScore + 5000)
        {
            // Clearing _changing sends Update back to its countdown branch.
            _changing = false;
            _nameLabel.text = _scores[index].userName;
            _currObjScore = _scores[index].highScore;
            KNGUIUtils.SetIcon(ref _icon, KNGUIUtils.GetIconByPlayerId(_scores[index].avatarID), true);
            // iconName and BeyondScore are static copies that expose the current target to other
            // classes.
            iconName = KNGUIUtils.GetIconByPlayerId(_scores[index].avatarID);
            // Killing this transform's tweens stops any running hide animation before the show
            // animation starts.
            HOTween.Kill(transform);
            KAnimationEffectConfig.Instance.StartAnimationByName("beyondWidgetShow", transform);

        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        _nameLabel = GetGOById("nameLabel").GetComponent<UILabel>();
        _scoreLabel = GetGOById("scoreLabel").GetComponent<UILabel>();
        _icon = transform.Find("playerBg/border/icon").GetComponent<UISprite>();
    }

    void Update()
    {
        if (!_isParent)
        {
            if (!_changing)
            {
                if (KGameManager.Instance != null)
                {
                    // A target of 0 means none has been accepted yet, so Refresh runs every frame
                    // until Set accepts one.
                    if (_currObjScore == 0)
                    {
                        Refresh();
                    }
                    else
                    {
                        // With a target of 12000 and a game score of 11500, the label shows 500.
                        // The gap reaches zero or goes negative once the score catches up, which
                        // triggers the switch below.
                        _beyondScore = _currObjScore - KGameManager.Instance.gameScore;
                        _scoreLabel.text = _beyondScore.ToString();
                        BeyondScore = _beyondScore;
                        if (KGameManager.Instance.gameScore >= _currObjScore)
                        {
                            _changing = true;
                            _changeTS = Time.realtimeSinceStartup;
                            KNGUIUtils.ShowFX(KNGUIController.Instance.anchorTR, "beyondFX", _icon, false);
                            KGameSource.Instance.PlayVoice(KUser.selectPlayer, "surpass", false);
                            KAnimationEffectConfig.Instance.StartAnimationByName("beyondWidgetHide", transform);
                        }
                    }
                }
            }
            else
            {
                // The wait uses realtimeSinceStartup, so it is measured in real time rather than
                // scaled game time.
                if (Time.realtimeSinceStartup - _changeTS >= 0.7f)
                {
                    // The target is compared with _scores[0], the first entry; once it is not
                    // below that entry, the widget closes instead.
                    if (_currObjScore < _scores[0].highScore)
                    {
                        // If Set rejects every candidate, _changing stays true and this branch
                        // runs Refresh again on each later frame.
                        Refresh();
                    }
                    else
                    {
                        Close();
                    }
                }
            }
        }
    }
    
    public override void OnDisable()
    {
        base.OnDisable();
    }
}
