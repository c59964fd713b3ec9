/*
 * Drives the right side of the game screen: one skill dial and one player-switch dial, each of
 * which becomes clickable once its time reaches zero. Skill keeps at most one entry in barArr and
 * reuses the shared template dial for it, while PlayerChange creates the player entry through
 * AddPlayerBar when none exists. Update only reads the skill duration but counts the player
 * duration down itself. For each dial, a small state machine moves from idle to enable when time
 * is up. ClickIcon and ClickPalyer fire the effect, call into KIGameMode and set disable, which
 * Update turns back to idle once a positive duration returns.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Controller ui game widgets on right of screen
/// </summary>
public class KGameRWidget : KNGUIWidget
{
    public static KGameRWidget Instance;
    /// <summary>
    /// Here duration is the remaining time and totalDuration is the divisor for the fill, unlike
    /// the left widget, which keeps the full length in duration.
    /// </summary>
    public class SkillDurationBar
    {
        public KSkillItem.playerSkillType type;
        public float duration;
        public KNGUISlider360 slider;
        public float totalDuration;
        public UILabel label;
    }

    private GameObject _button;
    private GameObject _light;
    private GameObject _playerLight;
    private GameObject _playerAbout;
    /// <summary>
    /// Null both when no player is shown and when the player is locked; Update and ClickPalyer skip
    /// the player dial while it is null.
    /// </summary>
    private SkillDurationBar _playerBar = null;
    private KNGUISlider360 _itemDurationBar;
    private KNGUISlider360 _playerDurationBar;
    private UISprite _playerIcon;
    private GameObject _playerLock;
    private GameObject _playerButton;
    private UILabel _playerDurLabel;
    private UILabel _label;
    private GameObject _hand;
    /// <summary>
    /// Skill replaces or reuses index 0, so this never holds more than one entry.
    /// </summary>
    private List<SkillDurationBar> barArr = new List<SkillDurationBar>();

    /// <summary>
    /// Captured in Open so AddPlayerBar can restore the dial's size after the scaleUpLoop animation
    /// has enlarged it.
    /// </summary>
    private Vector3 _playerBarScale;
    /// <summary>
    /// idle means counting down, enable means ready and waiting for a click, and disable means just
    /// used and waiting for a positive duration before returning to idle.
    /// </summary>
    enum _state
    {
        idle,
        enable,
        disable
    }
    _state _currState = _state.idle;
    _state _currPlayerState = _state.idle;

    public override void Open()
    {
        base.Open();
        Instance = this;
        // _playerDurationBar is assigned in OnEnable, so OnEnable must have run before Open.
        _playerBarScale = _playerDurationBar.transform.localScale;

    }

    public void PlayerChange(string playerName, bool isLock = false)
    {
        // Only creates a dial when none is active, so the name and lock flag are ignored while a
        // player dial is running; starting at 20 over a total of 30, the dial opens two thirds
        // full.
        if(_playerBar == null)
            AddPlayerBar(20f, isLock, playerName);        
    }

    /// <summary>
    /// display skills on widget
    /// </summary>
    /// <param name="type">skill type</param>
    /// <param name="duration">skill effect duration</param>
    /// <param name="totalDuration">skill total duration</param>
    public void Skill(KSkillItem.playerSkillType type, float duration, float totalDuration)
    {
        if(barArr.Count == 0)
            AddBar(type, duration);
        else
        {
            // The same skill arriving again only updates its numbers; a different skill destroys
            // the old countdown label and starts a fresh list with a single new entry.
            if(type == barArr[0].type)
            {
                barArr[0].duration = duration;
                barArr[0].totalDuration = totalDuration;
            }
            else
            {
                Destroy(barArr[0].label.gameObject);
                barArr = new List<SkillDurationBar>();
                AddBar(type, duration);
            }
        }
        // AddBar does not set totalDuration, so this line supplies the divisor Update uses for
        // both new and reused entries.
        barArr[0].totalDuration = totalDuration;
    }

    private void AddPlayerBar(float duration, bool isLock, string player)
    {
        // Stops any running tween on the dial before its scale is reset, so the animation cannot
        // overwrite the restored scale.
        HOTween.Kill(this._playerDurationBar.transform);
        this._playerDurationBar.transform.localScale = this._playerBarScale;
        this._playerDurationBar.gameObject.SetActive(true);
        KNGUIUtils.SetIcon(ref this._playerIcon, player, true);
        this._playerLight.SetActive(false);
        this._playerAbout.SetActive(false);
        // A locked player gets a full dial with the lock shown but no _playerBar, so Update leaves
        // it alone and a later PlayerChange can still build a real entry.
        if(isLock)
        {
            this._playerDurationBar.value = 1;
            this._playerLock.SetActive(true);
        }
        else
        {
            this._playerLock.SetActive(false);
            this._playerBar = new SkillDurationBar();
            this._playerBar.duration = duration;
            this._playerBar.totalDuration = 30f;
            // Removing the handler before adding it keeps repeated calls from registering
            // ClickPalyer more than once.
            UIEventListener.Get(this._playerDurationBar.gameObject).onClick -= ClickPalyer;
            UIEventListener.Get(this._playerDurationBar.gameObject).onClick += ClickPalyer;
            GameObject duration_label = TransformUtils.Instantiate(this._playerDurLabel.gameObject, this.transform);

            // Reparenting makes the light follow the player dial, including its scale animation.
            _playerLight.transform.parent = _playerDurationBar.transform;
            this._playerBar.label = duration_label.GetComponent<UILabel>();
            this._playerBar.slider = this._playerDurationBar;

        }
    }

    private void ChangePlayer(string player, float duration)
    {
        KNGUIUtils.SetIcon(ref this._playerIcon, player, true);
        this._playerBar.duration = duration;
        this._playerBar.totalDuration = 30f;
    }

    /// <summary>
    /// add skill Icons to right widgets
    /// </summary>
    private void AddBar(KSkillItem.playerSkillType type, float duration)
    {
        // Unlike the left widget, the template dial itself is shown and reused rather than cloned;
        // only the countdown label is instantiated.
        SkillDurationBar bar = new SkillDurationBar();
        bar.type = type;
        bar.duration = duration;
        UIEventListener.Get(this._itemDurationBar.gameObject).onClick -= ClickIcon;
        UIEventListener.Get(this._itemDurationBar.gameObject).onClick += ClickIcon;

        this._itemDurationBar.gameObject.SetActive(true);
        GameObject label = TransformUtils.Instantiate(this._label.gameObject, this.transform);
        bar.label = label.GetComponent<UILabel>();
        bar.slider = _itemDurationBar;
        switch(type)
        {
            case KSkillItem.playerSkillType.ReleaseBlackDog:
                KNGUIUtils.SetIcon(ref bar.slider.background, "releaseDog", true);
                break;
            case KSkillItem.playerSkillType.Skateboard:
                KNGUIUtils.SetIcon(ref bar.slider.background, "skateboard", true);
                break;
            case KSkillItem.playerSkillType.SummonCar:
                KNGUIUtils.SetIcon(ref bar.slider.background, "summonCar", true);
                break;
            case KSkillItem.playerSkillType.AddCoin:
                KNGUIUtils.SetIcon(ref bar.slider.background, "addCoin", true);
                break;
            case KSkillItem.playerSkillType.GuardianBasketBall:
                KNGUIUtils.SetIcon(ref bar.slider.background, "basketBall", true);
                break;
            case KSkillItem.playerSkillType.MagenetWhenRecover:
                KNGUIUtils.SetIcon(ref bar.slider.background, "magnet", true);
                break;
            case KSkillItem.playerSkillType.DevilRocket:
                KNGUIUtils.SetIcon(ref bar.slider.background, "devilRocket", true);
                break;
            case KSkillItem.playerSkillType.SpeedupAndSpring:
                KNGUIUtils.SetIcon(ref bar.slider.background, "speedupAndSpring", true);
                break;
            case KSkillItem.playerSkillType.SpeedupPackage:
                KNGUIUtils.SetIcon(ref bar.slider.background, "DoubleJump", true);
                break;
            case KSkillItem.playerSkillType.CrazyShoot:
                KNGUIUtils.SetIcon(ref bar.slider.background, "CrazyShoot", true);
                break;
            case KSkillItem.playerSkillType.FreezeObstacle:
                KNGUIUtils.SetIcon(ref bar.slider.background, "FreezeObstacle", true);
                break;
            case KSkillItem.playerSkillType.Telesport:
                KNGUIUtils.SetIcon(ref bar.slider.background, "Telesport", true);
                break;
		}
        barArr.Add(bar);
    }

    /// <summary>
    /// position icons and labels
    /// </summary>
    private void RefreshBar()
    {
        for(int i = 0; i < barArr.Count; i++)
        {
            barArr[i].slider.transform.localPosition = (KNGUIController.Instance as KTestLevelUIController).skillDurationBarPosArr[i];
        }
    }

    /// <summary>
    /// Acts only when the player dial is ready: time used up and state enable. Setting _playerBar
    /// to null hides the dial from Update and lets the next PlayerChange build a new one; the next
    /// bar starts at 20, so the first Update after that turns disable back to idle.
    /// </summary>
    void ClickPalyer(GameObject button)
    {
        if(_playerBar != null && _playerBar.duration <= 0f && _currPlayerState == _state.enable)
        {
            KNGUIUtils.ShowFX(_playerBar.slider.transform, "playerSkillFX", null, true);
            _playerBar.slider.value = 0;
            _currPlayerState = _state.disable;
            this._playerDurationBar.gameObject.SetActive(false);
            _playerLight.SetActive(false);
            _playerAbout.SetActive(false);
            Destroy(_playerBar.label.gameObject);
            _playerBar = null;
            if(KIGameMode.Instance != null)
                KIGameMode.Instance.ChangePlayer();
        }
    }

    public void ClickIcon(GameObject button)
    {
        // Ready check: the skill time is used up and the state is still enable, so repeated clicks
        // before a new positive duration arrives do nothing.
        if(barArr[0].duration <= 0f && _currState == _state.enable)
        {
            KNGUIUtils.ShowFX(barArr[0].slider.transform, "playerSkillFX", null, true);
            barArr[0].slider.value = 0f;
            _currState = _state.disable;
            if(KIGameMode.Instance != null)
                KIGameMode.Instance.ReleasePlayerSkill(barArr[0].type);
            // A hand that is present and gets used counts as one viewing of the guide; Update
            // shows the hand only while skillGuide is below 5.
            if(_hand != null)
            {
                Destroy(_hand);
                KNGUIConfigs.skillGuide = KNGUIConfigs.skillGuide + 1;
            }
        }
    }

    public void IconsDisplay(bool flag)
    {
        if(barArr.Count > 0)
        {
            foreach(SkillDurationBar d in barArr)
            {
                d.slider.gameObject.SetActive(flag);
            }
            // Hiding also removes the button, the light and the hand; showing brings back the
            // light and the hand only while the skill is ready to click.
            if(!flag)
            {
                _button.SetActive(false);
                _light.SetActive(false);

                if(_hand != null)
                    Destroy(_hand);
            }
            else if(_currState == _state.enable)
            {
                _light.SetActive(true);
                if(_hand == null)
                    _hand = KNGUIUtils.AddHand(barArr[0].slider.gameObject, 30f, -35f, 90, 113, 0f);
            }
        }
    }

    /// <summary>
    /// Looks up the hidden templates and the player-dial parts by id or child path; every other
    /// method reads these fields, so the named children must exist under this widget.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        this._itemDurationBar = base.transform.Find("itemDurationBar").GetComponent<KNGUISlider360>();
        this._itemDurationBar.gameObject.SetActive(false);
        this._label = this.GetGOById("itemCountLabel").GetComponent<UILabel>();
        this._button = this.GetGOById("button");
        this._light = this.GetGOById("light");

        this._playerDurationBar = base.transform.Find("playerDurationBar").GetComponent<KNGUISlider360>();
        this._playerDurationBar.gameObject.SetActive(false);
        this._playerDurLabel = this.GetGOById("playerDurLabel").GetComponent<UILabel>();
        this._playerButton = this.GetGOById("playerButton");
        this._playerIcon = base.transform.Find("playerDurationBar/bg").GetComponent<UISprite>();
        this._playerLock = base.transform.Find("playerDurationBar/lock").gameObject;
        this._playerLight = this.GetGOById("playerLight");
        this._playerAbout = base.transform.Find("playerDurationBar/about").gameObject;
    }

	/// <summary>
	/// bar and icon display duration
	/// </summary>
	void Update()
    {
        // The player dial counts its own time down, unlike the skill dial.
        if(_playerBar != null)
        {
            this._playerBar.slider.value = this._playerBar.duration / this._playerBar.totalDuration;
            this._playerBar.slider.Refresh();
            // Same countdown text as the skill dial: duration 2.4 shows 3, and 0.5 shows 1.
            if(this._playerBar.duration <= 3f && this._playerBar.duration > 0f)
            {
                if(!this._playerBar.label.gameObject.activeSelf)
                    this._playerBar.label.gameObject.SetActive(true);
                if(this._playerBar.label.transform.position != this._playerBar.slider.transform.position)
                    this._playerBar.label.transform.position = this._playerBar.slider.transform.position;
                this._playerBar.label.text = ((int)this._playerBar.duration + 1).ToString();
            }
            else if(this._playerBar.duration > 3f && this._playerBar.label.gameObject.activeSelf)
                this._playerBar.label.gameObject.SetActive(false);
            if(this._playerBar.duration <= 0)
            {
                if(this._playerBar.label.gameObject.activeSelf)
                    this._playerBar.label.gameObject.SetActive(false);
                // The ready effect, light, about panel and pulse animation start once per
                // countdown, on the transition from idle to enable.
                if(this._currPlayerState == _state.idle)
                {
                    KNGUIUtils.ShowFX(this._playerButton.transform, "playerSkillFX", null, false);
                    this._currPlayerState = _state.enable;
                    this._playerLight.SetActive(true);
                    this._playerAbout.SetActive(true);
                    KAnimationEffectConfig.Instance.StartAnimationByName("scaleUpLoop", this._playerDurationBar.transform);
                }
                // Spins the ready light by one degree each frame, so its speed depends on the
                // frame rate.
                _playerLight.transform.Rotate(Vector3.back, 1f);
            }
            else
            {
                // After a click, time has to become positive again before the state can return to
                // idle and later re-arm.
                if(_currPlayerState == _state.disable)
                    _currPlayerState = _state.idle;
                this._playerBar.duration -= Time.deltaTime;
            }
        }
        if(this.barArr.Count > 0)
        {
            for(int i = 0; i < this.barArr.Count; i++)
            {
                // Fill is remaining over total: a duration of 6 with a total of 20 gives 0.3.
                // Update never decrements this duration, so the dial advances only when Skill is
                // called again with new values.
                this.barArr[i].slider.value = this.barArr[i].duration / this.barArr[i].totalDuration;
                this.barArr[i].slider.Refresh();
                if(this.barArr[i].duration <= 3f && this.barArr[i].duration > 0f)
                {
                    if(!this.barArr[i].label.gameObject.activeSelf)
                        this.barArr[i].label.gameObject.SetActive(true);
                    if(this.barArr[i].label.gameObject.transform.position != this.barArr[i].slider.gameObject.transform.position)
                        this.barArr[i].label.gameObject.transform.position = this.barArr[i].slider.gameObject.transform.position;
                    this.barArr[i].label.text = ((int)this.barArr[i].duration + 1).ToString();
                }
                else if(this.barArr[i].duration > 3f && this.barArr[i].label.gameObject.activeSelf)
                    this.barArr[i].label.gameObject.SetActive(false);
                if(this.barArr[i].duration <= 0)
                {
                    if(this.barArr[i].label.gameObject.activeSelf)
                        this.barArr[i].label.gameObject.SetActive(false);
                    if(_currState == _state.idle)
                    {
                        KNGUIUtils.ShowFX(_button.transform, "playerSkillFX", null, false);
                        _light.SetActive(true);
                        _currState = _state.enable;

                        // The guiding hand appears only while fewer than five guided uses have
                        // been counted.
                        if(KNGUIConfigs.skillGuide < 5)
                        {
                            if(_hand == null)
                            {
                                _hand = KNGUIUtils.AddHand(this.barArr[i].slider.gameObject, 30f, -35f, 90, 113, 0f);
                            }
                        }
                    }
                    _light.transform.Rotate(Vector3.back, 1f);
                }
                else
                {
                    // Once Skill supplies a positive duration after a use, the state returns to
                    // idle so the next zero can enable the click again.
                    if(_currState == _state.disable)
                        _currState = _state.idle;
                }
            }
        }
    }
}
