/*
 * Lets the player pick a family by sliding the main camera sideways along a row of models. Entries
 * 2k and 2k+1 of GetFamilyPlayers belong to family k. Left and Right move _currIndex and start a
 * camera tween; its completion, ChangeCompleted, reloads the list, sets p and p1 and shows or
 * hides the arrows. Confirming buys both players, stores the selected player, closes the widget
 * and calls GameIn, whose callback starts the level. The static Instance is set in OnEnable and
 * cleared in Close.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using System;

public class KPickCharacherWidget : KNGUIWidget
{
    public static KPickCharacherWidget Instance;
    private GameObject _leftButton;
    private GameObject _rightButton;

    private KShopPlayer[] _playerArr;

    private Camera camera;

    private Transform[] _playerTrans;
    private Transform _playerAnchor;
    /// <summary>
    /// Family index, from 0 to Length/2 - 1.
    /// </summary>
    private int _currIndex;
    public int soundIndex;
    public bool pickOver;
    private GameObject players;

    /// <summary>
    /// True while a camera tween runs, so further moves are ignored until ChangeCompleted.
    /// </summary>
    private bool _changing;

    // 名字label
    private UILabel _nameLabel;

    private UILabel _info1Skill;

    // 按钮
    private GameObject _button;

    private UILabel _buttonLabel;

    private bool _guideOver;

    // 弹出的提示内容
    private string _buttonContent;

    /// <summary>
    /// Odd-slot player of the current family; it is shown in the name label and stored as the
    /// selected player.
    /// </summary>
    private KShopPlayer p;

    /// <summary>
    /// Even-slot partner, bought together with p.
    /// </summary>
    private KShopPlayer p1;

    public override void Open()
    {
        base.Open();

        UIEventListener.Get(_leftButton).onClick += this.ClickLeft;
        UIEventListener.Get(_rightButton).onClick += this.ClickRight;


        camera = Camera.main;
        // Starts on family 1 and calls ChangeCompleted directly, so p, p1 and the arrows are set
        // without a tween.
        this._currIndex = 1;

        this.ChangeCompleted();

        // 一进来也进行引导步骤
        this._guideOver = true;
        KNGUIController.Instance.OpenGameGuide("选择自己喜欢的家庭进入游戏吧。", true);
        KNGUIController.Instance.OpenGameGuide("在游戏里大家要努力奔跑，跑得越远就说明越厉害哦", true);

        KNGUIController.Instance.OpenGameGuide("大家好！欢迎来到在爸爸去哪儿2，在这里大家可以跟明星家庭一起快乐游戏。", true);

        KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "pick1") as AudioClip);

        UIEventListener.Get(this._button).onClick += this.cilckSelect;
    }

    public override void Close()
    {
        base.Close();
        Instance = null;
    }
    // 选择角色按钮事件
    private void cilckSelect(GameObject button)
    {
        // Uses p as set by the last ChangeCompleted.
        _buttonContent = "确定选择" + p.itemDisplayName + "进行游戏？";
        KNGUIController.Instance.OpenSelectDialog(_buttonContent, this.selectPlayer);
    }

    /// <summary>
    /// 确定购买.
    /// </summary>
    private void selectPlayer()
    {
        this.pickOver = true;
        // 购买角色
        KShop.Instance.BuyProductByID(this.p.id, 1);
        // 购买另一个角色
        KShop.Instance.BuyProductByID(this.p1.id, 1);
        // Choosing the player named Player_11 also buys product 13.
        if (this.p.itemName.Equals("Player_11"))
        {
            KShop.Instance.BuyProductByID(13, 1);
        }

        // 角色选上
        KUser.selectPlayer = this.p.itemName;
        // 停止声音
        KSoundManager.StopAudio(Resources.Load(KNGUIUtils.UISoundPath + "pick5") as AudioClip);
        KSoundManager.StopMusic();

        // Close clears Instance before GameIn, and StartCallback relies on that null check.
        this.Close();


        KUINetwork.Callback += StartCallback;
        KUINetwork.GameIn();
    }

    private void StartCallback(bool result)
    {
        // Unsubscribing first makes this run once per GameIn.
        KUINetwork.Callback -= StartCallback;

        if (result && !KUser.gameGuided) 
        {
            // The level starts only on success, when the guide has not been done and no picker or
            // game mode instance exists.
            if ((Instance == null) && (KIGameMode.Instance == null))
            {
                KUser.hasFile = true;

                KGameEndWidget.tempLevel = KUser.userLevel;

                KLevelManager.Instance.StartLevel();
            }
        }
    }

    private void ClickLeft(GameObject button)
    {
        // The left arrow steps toward family 0 through Right, and the right arrow steps toward the
        // last family through Left. This matches the arrows hidden at each end in ChangeCompleted.
        this.Right();
    }
    private void ClickRight(GameObject button)
    {
        this.Left();
    }

    private void OnSwipe(SwipeGesture gesture)
    {
        // Example: 6 players make 3 families, so a left swipe works while _currIndex is below 2
        // and a right swipe while it is above 0.
        if (gesture.Direction == FingerGestures.SwipeDirection.Left && _currIndex < (this._playerArr.Length / 2) - 1)
        {
            Left();
        }
        else if (gesture.Direction == FingerGestures.SwipeDirection.Right && _currIndex > 0)
        {
            Right();
        }
    }

    private void Left()
    {
        if (!_changing && _currIndex < (this._playerArr.Length / 2) - 1)
        {
            // The select button and its label stay hidden until the tween completes.
            this._button.SetActive(false);
            this._buttonLabel.gameObject.SetActive(false);
            _currIndex++;
            _changing = true;


            TweenParms parms = new TweenParms();
            // The target is taken from the camera's position when the tween starts, shifted by
            // playerOffset along x.
            parms.Prop("localPosition", camera.transform.localPosition + new Vector3(KPickCharacterCfg.Instance.playerOffset, 0, 0)); // Property to tween

            parms.OnComplete(this.ChangeCompleted); // Delegate to call when the tween completes
            HOTween.To(camera.transform, KPickCharacterCfg.Instance.changeDuration, parms);
        }

    }

    private void Right()
    {
        if (!_changing && _currIndex > 0)
        {
            this._button.SetActive(false);
            this._buttonLabel.gameObject.SetActive(false);
            _currIndex--;
            _changing = true;

            TweenParms parms = new TweenParms();
            parms.Prop("localPosition", camera.transform.localPosition - new Vector3(KPickCharacterCfg.Instance.playerOffset, 0, 0)); // Property to tween

            parms.OnComplete(this.ChangeCompleted); // Delegate to call when the tween completes
            HOTween.To(camera.transform, KPickCharacterCfg.Instance.changeDuration, parms);
        }
    }

    private void ChangeCompleted()
    {
        this._playerArr = KShop.Instance.GetFamilyPlayers();
        _changing = false;
        this._button.SetActive(true);
        this._buttonLabel.gameObject.SetActive(true);

        // Example: _currIndex 1 gives p = entry 3 and p1 = entry 2.
        p = this._playerArr[this._currIndex * 2 + 1];
        p1 = _playerArr[_currIndex * 2];

        // alright, 每个家庭应该是有两个名字的
        _nameLabel.text = p.itemDisplayName + "家";

        // 添加左右滑动，两边的暗示
        if (this._playerArr != null && this._playerArr.Length > 0)
        {
            this._leftButton.SetActive(true);
            this._rightButton.SetActive(true);
            // The first family hides the left arrow and the last family hides the right one.
            if (this._currIndex == 0)
            {
                this._leftButton.SetActive(false);
            }
            else if (_currIndex == (this._playerArr.Length / 2) - 1)
            {
                this._rightButton.SetActive(false);
            }

            if (this._playerArr.Length == 1)
            {
                this._leftButton.SetActive(false);
                this._rightButton.SetActive(false);
            }
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        Instance = this;

        _leftButton = this.GetGOById("leftButton");
        _rightButton = this.GetGOById("rightButton");

        _nameLabel = this.GetGOById("nameLabel").GetComponent<UILabel>();

        _info1Skill = this.GetGOById("info1Skill").GetComponent<UILabel>();

        _button = this.GetGOById("button");

        _buttonLabel = this.GetGOById("buttonLabel").GetComponent<UILabel>();
    }
}
