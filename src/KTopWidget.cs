/*
 * Drives the top bar. OnEnable finds the labels, slider and buttons and loads the add-effect
 * prefab. Open marks the gem or coin add button with an exclamation mark for a pending month pack,
 * shows the current values and hooks the buttons. Update then polls global state every frame and
 * compares it with cached copies, rewriting a label only when its value changed. _gem, _coin and
 * _life start at -1, so the first Update refreshes them. A rise in gems or coins also spawns the
 * add effect on that counter.
 */
using System;
using System.Linq;
using UnityEngine;

public class KTopWidget : KNGUIWidget
{
    public UISprite coinBg;
    public UISprite gemBg;

    //timer
    private UILabel _lifeLabel;
    //life
    private UISprite _lifeSprite;

    //lifebtn
    private GameObject _lifeButton;

    //等级进度
    private UISlider _expProgressBar;

    //等级数字
    private UILabel _levelLabel;

    //等级百分比的数字
    private UILabel _expLabel;

    //宝石
    private UILabel _gemLabel;

    //银币
    private UILabel _coinLabel;

    //宝石按钮
    private GameObject _addGemButton;

    //银币按钮
    private GameObject _addCoinButton;

    //宝石下面的框
    private GameObject _gemBg;

    private float _level;
    private int _gem = -1;
    private int _coin = -1;
    private int _life = -1;

	private KShopPack _coinMP;
	private KShopPack _gemMP;

	private GameObject _coinMPMark;
	private GameObject _gemMPMark;

    private GameObject _addFx;
    private GameObject _addCoinFx;
    private GameObject _addGemFx;

    #region Implement of KNGUIWidget

    public override void Open()
    {
        base.Open();

		// A pack is pending when its name contains MonthPack, its currentCount is positive and
		// monthRewarded is false. The pack is kept so Update can remove the mark once the pack is
		// rewarded.
		KShopPack[] stonePacks = KShop.Instance.GetStonePacks ();
		KShopPack[] coinPacks = KShop.Instance.GetCoinPacks ();
		foreach (KShopPack pack in stonePacks) {
			if( pack.itemName.Contains("MonthPack") && pack.currentCount > 0 && !pack.monthRewarded ){
				_gemMP = pack;
				_gemMPMark = KNGUIUtils.AddExclamationMark (_addGemButton,20,20,0 ,0);
			}
		}

		foreach (KShopPack pack in coinPacks) {
			if( pack.itemName.Contains("MonthPack") && pack.currentCount > 0 && !pack.monthRewarded ){
				_coinMP = pack;
				_coinMPMark = KNGUIUtils.AddExclamationMark (_addCoinButton,20,20,0 ,0); 
			}
		}
	
        Init();
        UIEventListener.Get(_addGemButton).onClick += this.ClickAddGem;
        UIEventListener.Get(_addCoinButton).onClick += this.ClickAddCoin;
        UIEventListener.Get(_lifeButton).onClick += ClickLife;

        // The gem label, its background and its add button are hidden after Init and the click
        // hooks, so only the coin counter stays visible.
        _gemLabel.gameObject.SetActive(false);
        _gemBg.SetActive(false);
        _addGemButton.SetActive(false); ;
    }
    #endregion

    //打开宝石界面
    private void ClickAddGem(GameObject button)
    {
        KNGUIController.OpenGem();
    }

    //打开银币界面
    private void ClickAddCoin(GameObject button)
    {
        KNGUIController.OpenCoin();
    }

	private GameObject PlayAddFx(Transform transform) 
	{
		GameObject fxObj = null;
		fxObj = TransformUtils.Instantiate(_addFx,transform);
		// Moves the effect's render queue in front of the counter's UIWidget so it draws over the
		// sprite.
		KNGUIUtils.RefreshRQByWidget(transform.GetComponent<UIWidget>(),RenderQueueModifier.RenderType.FRONT ,fxObj);
		return fxObj;
    }

    //初始化
    private void Init()
    {
        _gem = KGameState.Stone;
        _coin = KGameState.Coin;
        _gemLabel.text = _gem.ToString();
        _coinLabel.text = _coin.ToString();
    }

    private void ClickLife(GameObject button)
    {
        KNGUIController.OpenLife();
    }

    #region 实现KNGUIWidget中的接口
    public override void OnEnable()
    {
        base.OnEnable();
        _expProgressBar = GetGOById("expProgressBar").GetComponent<UISlider>();
        _levelLabel = GetGOById("levelLabel").GetComponent<UILabel>();
        _expLabel = GetGOById("expLabel").GetComponent<UILabel>();
        _gemLabel = GetGOById("gemLabel").GetComponent<UILabel>();
        _coinLabel = GetGOById("coinLabel").GetComponent<UILabel>();
        _addGemButton = GetGOById("addGemButton");
        _addCoinButton = GetGOById("addCoinButton");
        _gemBg = transform.Find("gemBg").gameObject;
        coinBg = transform.Find("coinBg").GetComponent<UISprite>();
        gemBg = transform.Find("gemBg").GetComponent<UISprite>();

        _lifeLabel = GetGOById("lifeLabel").GetComponent<UILabel>();
        _lifeSprite = transform.Find("lifeBg/life").GetComponent<UISprite>();
        _lifeButton = GetGOById("lifeButton");

        _addFx = Resources.Load(KNGUIUtils.FXPath + "daojv_levelUpFX") as GameObject;
    }

    void Update()
    {
		// When the kept pack reports monthRewarded, its mark is destroyed. Once it is destroyed,
		// Unity's null comparison on the mark turns true, so this stops firing.
		if (_coinMP != null && _coinMPMark != null && _coinMP.currentCount > 0 && _coinMP.monthRewarded) {
			Destroy(_coinMPMark);
		}

		if (_gemMP != null && _gemMPMark != null && _gemMP.currentCount > 0 && _gemMP.monthRewarded) {
			Destroy(_gemMPMark);
		}

        if (_level != KUser.userLevel)
        {
            _level = KUser.userLevel;
            // userLevel holds the level and its progress in one float. For 7.5 the label shows 7,
            // the slider 0.5 and the text "50%".
            int LevelInt =Mathf.FloorToInt(_level);
            _levelLabel.text = LevelInt.ToString();
            float exp = _level - LevelInt;
			_expProgressBar.value = exp;
			_expLabel.text = (int)(exp * 100) + "%";

        }
        if (_gem != KGameState.Stone)
        {
            // Only an increase plays the effect; a decrease just rewrites the label. For 100 to
            // 150, the effect spawns on gemBg and the label reads 150.
            if (_gem < KGameState.Stone)
            {
                if (_addGemFx != null)
                {
                    _addGemFx = null;
                }
                _addGemFx = PlayAddFx(gemBg.transform);
            }
            _gem = KGameState.Stone;
            _gemLabel.text = _gem.ToString();
        }
        if (_coin != KGameState.Coin)
        {
            if (_coin < KGameState.Coin)
            {
                if (_addCoinFx != null)
                {
                    _addCoinFx = null;
                }
                _addCoinFx = PlayAddFx(coinBg.transform);
            }
            _coin = KGameState.Coin;
            _coinLabel.text = _coin.ToString();
        }
        // Positive lives show their count with sprite "65"; the cache is set to zero while lives
        // are zero.
        if (_life != KUser.gameLife && KUser.gameLife > 0)
        {
            _life = KUser.gameLife;
            _lifeLabel.text = _life.ToString();
            _lifeSprite.GetComponent<UISprite>().spriteName = "65";
        }
        // At zero lives the sprite switches to "117" and the label shows KLife.Instance as a
        // string, rewritten every frame.
        if (KUser.gameLife == 0)
        {
            _life = 0;
            _lifeSprite.spriteName = "117";
            _lifeLabel.text = KLife.Instance.ToString();
        }
    }
    #endregion
}
