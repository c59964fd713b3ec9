/*
 * Drives the in-game HUD. A checkpoint bar is filled each frame from the game manager's distance
 * ratio, or, when the level name has at least nine characters, the checkpoint items are hidden and
 * a boss life bar with star markers is used. A static difficulty event starts a chain of tweens:
 * the difficulty texture shrinks into the label, then the label pops up with an effect and settles
 * back. Start records the positions and scale these tweens return to. OnEnable publishes the
 * widget through the static Instance.
 */
using UnityEngine;
using Holoville.HOTween;

public class KGameBWidget : KNGUIWidget
{
    public static KGameBWidget Instance;
    private GameObject[] _stars = new GameObject[3];
    private Vector3[] _starsPositions = new Vector3[3];
    private UISlider _checkpointBar;
    private UISlider _bossLifeBar;
    private UISprite _bossSprite;
    private UITexture _bossBarFront;    
    private GameObject _diffT;    
    private GameObject _propFx;
    private GameObject _propFx1;
    private GameObject _bossFireFx;
    private GameObject _fx1;

    private GameObject _hand;

    private Transform _difficlutTexture;
    private UILabel _difficultLabel;
    private UILabel _hpLabel;

    /// <summary>
    /// Multiplied by each star's share of boss HP to get that star's x offset along the life bar.
    /// </summary>
    private int _initLength = 528;

    private Vector3 _difficultLabelPosition;
    private Vector3 _difficlutTexturePosition;
    private Vector3 _difficultTextureScale;

    private bool _isParent;

    public override void Open()
    {
        base.Open();
        // Resets the checkpoint bar on every open.
        _checkpointBar.value = 0f;
        if (KLevelManager.Instance.loadLevel.name.Length >= 9)
        {
            _isParent = true;
            _checkpointBar.gameObject.SetActive(false);
            _difficultLabel.gameObject.SetActive(false);
            _diffT.SetActive(false);
            InitBossLife();
        }
    }

    private void InitBossLife()
    {
        for (int i = 0; i < _stars.Length; i++)
        {
            Vector3 vector = _starsPositions[i];
            // Each star's offset is added to the position recorded in OnEnable, not to its current
            // one, so repeated opens do not push the stars further along.
            vector.x += (KLevelManager.Instance.loadLevel.completeStarNumber[i] / (KLevelManager.Instance.loadLevel as KLevelChicken).bossHP) * _initLength;
            _stars[i].transform.localPosition = vector;

        }
    }

    public void BossLife(float nowLife, float allLife)
    {
        if (!_bossLifeBar.gameObject.activeSelf)
        {
            _bossLifeBar.gameObject.SetActive(true);
        }
        // For example, 30 of 100 gives 0.3. That is at or below 0.5, so the fire sprite, the
        // boss_03 bar texture and the fire effect are shown. Exactly 0.5 also counts as the fire
        // state.
        float tempNowLife = nowLife / allLife;
        _bossLifeBar.value = tempNowLife;
        // Shows now/all, with the total tinted RGB 255,144,0 through rich text.
        _hpLabel.text = nowLife.ToString() + "/" + KNGUIUtils.RGB2RichText(allLife.ToString(), (int)255, (int)144, (int)0);
        string tempBossBarFront = _bossLifeBar.value <= 0.5f ? "boss_03" : "boss_2";
        string tempBossSprite = _bossLifeBar.value <= 0.5f ? "boss_chicken_fire" : "boss_chicken_normal";

        KNGUIUtils.SetIcon(ref _bossSprite, tempBossSprite, true);
        KNGUIUtils.SetTexture(ref _bossBarFront, tempBossBarFront, false);
        _bossFireFx.SetActive(_bossLifeBar.value <= 0.5f);

        // 赋值给红包使用
        KParentGameEndWidget.tempGameData = (int)nowLife;
    }

    private void DifficultyLevelChanged(int level)
    {
        if (level != -1)
        {
            // Levels are zero-based, so level 0 shows 1; -1 is shown as 7.
            _difficultLabel.text = (level + 1).ToString();
        }
        else
        {
            _difficultLabel.text = "7";
        }


        // Turning an already active effect off before turning it on makes sure it is re-enabled on
        // each change.
        if (_propFx.gameObject.activeSelf)
        {
            _propFx.gameObject.SetActive(false);
        }
        _propFx.gameObject.SetActive(true);

        // 初始化目标位置和尺寸
        _difficlutTexture.transform.localScale = _difficultTextureScale;
        _difficlutTexture.transform.localPosition = _difficlutTexturePosition;

        (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("difficulty_IncreaseFx");
        _difficlutTexture.gameObject.SetActive(true);
        // Stops any running texture tween first, so back-to-back difficulty changes restart the
        // animation instead of stacking tweens.
        HOTween.Kill(_difficlutTexture.transform);
        // After a 1 s delay, the texture shrinks to zero over 1.5 s while moving onto the label,
        // then DifficultNumChange runs.
        HOTween.To(_difficlutTexture.transform, 1.5f, new TweenParms().Prop("localScale", new Vector3(0, 0, 0)).Prop("localPosition", _difficultLabelPosition).Delay(1).Ease(EaseType.EaseInOutCirc).OnComplete(DifficultNumChange));
    }


    private void DifficultNumChange()
    {
        _difficlutTexture.gameObject.SetActive(false);
        HOTween.Kill(_difficultLabel.transform);
        // Destroys the previous effect so only one copy sits on the label.
        if (_propFx1 != null)
        {
            Destroy(_propFx1);
            _propFx1 = null;
        }
        _propFx1 = TransformUtils.Instantiate(_fx1, _difficultLabel.transform);
        KNGUIUtils.RefreshRQByWidget(_difficultLabel.gameObject.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, _propFx1);
        // The label grows to 3x and rises 50 units over 0.3 s. HotweenReturn then waits 0.5 s and
        // brings it back to scale 1 and its recorded position.
        HOTween.To(_difficultLabel.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(3, 3, 3)).Prop("localPosition", new Vector3(_difficultLabelPosition.x, _difficultLabelPosition.y + 50, _difficultLabelPosition.z)).Ease(EaseType.EaseInOutCirc).OnComplete(HotweenReturn));
    }

    private void HotweenReturn()
    {
        HOTween.To(_difficultLabel.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Prop("localPosition", _difficultLabelPosition).Delay(0.5f).Ease(EaseType.EaseInOutCirc));
    }

    public void PlayDifficultFx()
    {
    }

    public void AddHand()
    {
        // Places a hand marker on the checkpoint bar; CheckHand destroys it.
        _hand = KNGUIUtils.AddHand(_checkpointBar.gameObject, 200, -35,90,113,45);
    }

    public void CheckHand()
    {
        if (_hand != null)
        {
            Destroy(_hand);
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        Instance = this;
        _checkpointBar = GetGOById("checkpointBar").GetComponent<UISlider>();
        _difficultLabel = GetGOById("difficultLabel").GetComponent<UILabel>();
        _difficlutTexture = transform.Find("difficultTexture");
        _diffT = transform.Find("difficultT").gameObject;
        _bossLifeBar = transform.Find("bossLifeBar").GetComponent<UISlider>();
        _bossSprite = transform.Find("bossLifeBar/bossSprite").GetComponent<UISprite>();
        _bossBarFront = transform.Find("bossLifeBar/Foreground").GetComponent<UITexture>();
        _hpLabel = GetGOById("hpLabel").GetComponent<UILabel>();
        for (int i = 0; i < _stars.Length; i++)
        {
            // Star children are named star1 to star3; their start positions are stored for
            // InitBossLife.
            _stars[i] = transform.Find("bossLifeBar/star" + (i+1)).gameObject;
            _starsPositions[i] = _stars[i].transform.localPosition;
        }
        // OnDisable repeats this same length check, so the subscription and the removal pair up.
        if (KLevelManager.Instance.loadLevel.levelName.Length != 9)
        {
            KGameManager.DifficultyLevelChangedEvent += DifficultyLevelChanged;
        }
    }

    private void Start()
    {
        // Effects are created once under this widget and kept inactive until difficulty or boss
        // life changes show them.
        GameObject fx = Resources.Load(KNGUIUtils.FXPath + "getHPTimeSHowFx") as GameObject;
        _fx1 = Resources.Load(KNGUIUtils.FXPath + "difficult_button") as GameObject;
        _propFx = TransformUtils.Instantiate(fx, transform);
        _propFx.SetActive(false);

        GameObject fx2 = Resources.Load(KNGUIUtils.FXPath + "bossFire") as GameObject;
        _bossFireFx = TransformUtils.Instantiate(fx2, _bossSprite.transform);
        _bossFireFx.SetActive(false);

        // 记录难度标志和难度条的位置信息
        _difficultLabelPosition = _difficultLabel.transform.localPosition;
        _difficlutTexturePosition = _difficlutTexture.transform.localPosition;
        _difficultTextureScale = _difficlutTexture.transform.localScale;
    }
    
    public override void OnDisable()
    {
        base.OnDisable();
        if (KLevelManager.Instance.loadLevel.levelName.Length != 9)
        {
            KGameManager.DifficultyLevelChangedEvent -= DifficultyLevelChanged;
        }
    }

    private void Update()
    {
        // Boss mode leaves the hidden checkpoint bar untouched.
        if (KGameManager.Instance != null && !_isParent)
        {
            _checkpointBar.value = KGameManager.Instance.difficultyDistanceRatio;
        }
    }
}
