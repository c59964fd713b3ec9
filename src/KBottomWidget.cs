/*
 * Bottom bar shared by other screens, which show and hide its groups: buy with price, a red action
 * button that is also reused for buy-full, share, the life counter and the rank award. OnEnable
 * resolves every child by id or path and sets the static Instance. OpenCompleted attaches the
 * share, invite and feedback handlers, and Close removes them. Update keeps the life counter in
 * step with KUser.gameLife. Which share button appears depends on platform and build variant, and
 * the reward hint depends on an online switch and the reward count.
 */
using System;
using UnityEngine;

public class KBottomWidget : KNGUIWidget
{
    public static KBottomWidget Instance;

    public GameObject returnButton;
	public GameObject startButton;
	public GameObject shareButton;
	public GameObject shareLabel;
	public GameObject inviteButton;
	public GameObject inviteLabel;
	public GameObject inviteTitle;
	public GameObject feedbackButton;
	public GameObject feedbackTitle;
	public GameObject aboutButton;
	public GameObject aboutTitle;
	public GameObject settingsButton;
	public GameObject parentCButton;

	public GameObject labelBg;
	public UILabel addLabel;
	public GameObject buyButton;
	public KNGUIPriceBg priceBg;
	public UILabel priceLabel;
	public GameObject redButton;
	public UILabel redButtonLabel;
	public GameObject lifeBg;
	public UILabel lifeLabel;
	public UILabel aboutBuyFullLabel;
	public UISprite buyFullSprite;
	public Transform life;
	
	public GameObject shareButtonAndroid;
	public UILabel shareLabelAndroid;
	
	public GameObject rankAwardButton;
	public GameObject rankAwardTitle;

	public GameObject shareRewardSprite;
	public UILabel shareRewardLabel;
	
	public GameObject shareRewardIOS;
	public UILabel shareRewardLabelIOS;
	
	public GameObject startBg;
	public GameObject parentBg;
	public GameObject returnBg;
	
	public UITexture kefu;
	
	public override void Open ()
    {
		base.Open();
    }
    
    public override void OpenCompleted()
    {
        base.OpenCompleted();
		// Close removes these same four handlers. The return, start and other buttons are left for
		// the owning screens to wire, as the achievement screen does with returnButton.
		UIEventListener.Get(shareButton).onClick += ClickShare;
		UIEventListener.Get(shareButtonAndroid).onClick += ClickShare;
		UIEventListener.Get(inviteButton).onClick += ClickInvite;
		UIEventListener.Get(feedbackButton).onClick += ClickFeedback;
    }
    
	public override void Close()
    {
        base.Close();
		UIEventListener.Get(shareButton).onClick -= ClickShare;
		UIEventListener.Get(shareButtonAndroid).onClick -= ClickShare;
		UIEventListener.Get(inviteButton).onClick -= ClickInvite;
		UIEventListener.Get(feedbackButton).onClick -= ClickFeedback;
    }
	
	/// <summary>
	/// The buy button, price background and price label are shown together, and HideBuy hides
	/// exactly these three. The money type picks the price background before the price text is set.
	/// </summary>
	public void ShowBuy(KShopProduct.MoneyType type, string price)
	{
		buyButton.SetActive(true);
		priceBg.gameObject.SetActive(true);
		priceLabel.gameObject.SetActive(true);
		
		priceBg.SetMoneyType(type);
		priceLabel.text = price;
	}
	
	public void HideBuy()
	{
		buyButton.SetActive(false);
		priceBg.gameObject.SetActive(false);
		priceLabel.gameObject.SetActive(false);
	}

	
	/// <summary>
	/// Reuses the red button with a fixed caption and shows the buy-full sprite. The title goes to
	/// a separate label, which HideBuyFullButton clears.
	/// </summary>
	public void ShowBuyFullButton(string title)
	{
		ShowRedButton("一键满级");
		buyFullSprite.gameObject.SetActive (true);
		aboutBuyFullLabel.text = title;
	}
	
	public void HideBuyFullButton()
	{
		HideRedButton ();
		
		if (buyFullSprite.gameObject.activeSelf) 
		{
			buyFullSprite.gameObject.SetActive (false);
		}
		aboutBuyFullLabel.text = string.Empty;
	}
	
	public void ShowRedButton(string title)
	{
		redButton.SetActive(true);
		redButtonLabel.gameObject.SetActive(true);
		redButtonLabel.text = title;
	}
	
	public void HideRedButton()
	{
		redButton.SetActive(false);
		redButtonLabel.gameObject.SetActive(false);
	}
	
	public void ShowButtonFX(Transform t)
	{
		KNGUIUtils.ShowFX (t, "startButtonFX", t.GetComponentInChildren<UIWidget>(), false);
	}	
	
	
	
	public void RefreshShare()
	{
		// The online value is compared with the exact string "true", so any other value, including
		// "True", hides the reward hint. The hint also requires that no share reward has been
		// counted yet.
		string shareSwitch = KConfig.Instance.GetOnlineConfig("shareSwitch").ToString();
		if (shareSwitch.Equals("true") && KNGUIConfigs.getShareRewardCount == 0)
		{
			shareRewardSprite.SetActive(true);
			// With the label parented under the sprite, it moves with the sprite's shareLoop
			// animation.
			shareRewardLabel.transform.parent = shareRewardSprite.transform;
			KAnimationEffectConfig.Instance.StartAnimationByName("shareLoop", shareRewardSprite.transform);
			if (KNGUIConfigs.getShareRewardCount == 0)
			{
				shareRewardLabel.text = "分享 即得9000银币";
			}
		}
		else
		{
			shareRewardSprite.SetActive(false);
			shareRewardLabel.text = string.Empty;
		}
	}

	/// <summary>
	/// Remembers the type from the last ShowShare call that revealed a button; ClickShare passes it
	/// to the share widget.
	/// </summary>
	private KShareWidget.shareType _shareType;
	
	public void ShowShare(KShareWidget.shareType type)
	{
		// On Android, only builds other than the four listed versions get the Android share
		// button. Every other platform uses the general share button. When no button is shown,
		// _shareType keeps its previous value.
		if (KConfig.Instance.platform == KConfig.GamePlatform.android)
		{
			if (KConfig.Instance.version != KConfig.versionEnum.androidDianxin 
			    && KConfig.Instance.version != KConfig.versionEnum.androidLiantong
			    && KConfig.Instance.version != KConfig.versionEnum.androidYidong
			    && KConfig.Instance.version !=KConfig.versionEnum.android_mobileMM)
			{
				
				shareButtonAndroid.gameObject.SetActive(true);
				shareLabelAndroid.gameObject.SetActive(true);
				RefreshShare();
				_shareType = type;
			}
		}
		else
		{
			shareButton.SetActive(true);
			shareLabel.SetActive(true);
			RefreshShare();
			_shareType = type;
		}
	}
	/// <summary>
	/// Hides both share variants on any platform. The reward hint sprite is left as it is.
	/// </summary>
	public void HideShare()
	{
		shareButton.SetActive(false);
		shareLabel.SetActive(false);
		shareButtonAndroid.gameObject.SetActive(false);
		shareLabelAndroid.gameObject.SetActive(false);
	}
	
	public void ShowLife()
	{
		lifeBg.SetActive(true);
		lifeLabel.gameObject.SetActive(true);
	}
	
	public void ShowRankAward()
	{
		rankAwardButton.SetActive(true);
		rankAwardTitle.SetActive(true);
	}
	
	public void ClickShare(GameObject button)
	{
		// The created widget is checked for null before Open is called with the remembered share
		// type, so a null result makes the click do nothing.
		KShareWidget shareWidget = KNGUIController.Instance.CreateWidget("KShareWidget", false,false) as KShareWidget;
		if (shareWidget!=null) {
			shareWidget.Open (_shareType);
		}
		
	}
	
	private void ClickInvite (GameObject button)
	{
		
	}
	
	private void ClickFeedback (GameObject button)
	{
		KPlatform.Instance.Feedback();
	}
	
	
	public override void OnEnable ()
    {
        base.OnEnable();
        // Each public field is looked up here by id or child path and overwrites any earlier
        // value, so the fields are filled only once OnEnable has run.
        returnButton = GetGOById("returnButton");
        startButton = GetGOById("startButton");
        shareButton = GetGOById("shareButton");
		shareLabel = GetGOById("shareLabel");
		inviteButton = GetGOById("inviteButton");
		inviteLabel = GetGOById("inviteLabel");
		inviteTitle = GetGOById("inviteTitle");
		feedbackButton = GetGOById("feedbackButton");
		feedbackTitle = GetGOById("feedbackTitle");
		aboutButton = GetGOById("aboutButton");
		aboutTitle = GetGOById("aboutTitle");
		settingsButton = GetGOById("settingsButton");
		parentCButton = GetGOById("parentCButton");
        labelBg = transform.Find("labelBg").gameObject;
        addLabel = GetGOById("addLabel").GetComponent<UILabel>();
        buyButton = GetGOById("buyButton");
        priceBg = GetGOById("priceLabelBg").GetComponent<KNGUIPriceBg>();
        priceLabel = GetGOById("priceLabel").GetComponent<UILabel>();
        redButton = GetGOById("redButton");
        redButtonLabel = GetGOById("redButtonLabel").GetComponent<UILabel>();
        lifeBg = transform.Find("lifeBg").gameObject;
        lifeLabel = GetGOById("lifeLabel").GetComponent<UILabel>();
        life = transform.Find("lifeBg/life");
		kefu = transform.Find("kefu").GetComponent<UITexture>();
		shareButtonAndroid = GetGOById("shareButtonAndroid");
		shareLabelAndroid = GetGOById("shareLabelAndroid").GetComponent<UILabel>();
		aboutBuyFullLabel = GetGOById("aboutBuyFullLabel").GetComponent<UILabel>();
		buyFullSprite = transform.Find("BuyFullSprite").GetComponent<UISprite>();
		rankAwardButton = GetGOById("rankAwardButton");
		rankAwardTitle = GetGOById("rankAwardTitle");
		shareRewardSprite = transform.Find("shareRewardSprite").gameObject;
		shareRewardLabel = GetGOById("shareRewardTitle").GetComponent<UILabel>();
		shareRewardIOS = transform.Find("shareRewardSpriteIOS").gameObject;
		shareRewardLabelIOS = GetGOById("shareRewardIOS").GetComponent<UILabel>();
		
		startBg = transform.Find("startBg").gameObject;
		parentBg = transform.Find("parentBg").gameObject;
		returnBg = transform.Find("returnBg").gameObject;
        // Instance points to the most recently enabled bottom bar.
        Instance = this;
    }

	/// <summary>
	/// _life holds the last positive life count written to the label, so the text is rebuilt only
	/// when KUser.gameLife changes.
	/// </summary>
	private int _life = 0;
    void Update()
    {

        // If gameLife goes from 0 to 3, the label becomes +3 and the icon sprite switches. Later
        // frames that still read 3 change nothing.
        if (_life != KUser.gameLife && KUser.gameLife > 0)
        {
            _life = KUser.gameLife;
            lifeLabel.text = "+" + _life;
            life.GetComponent<UISprite>().spriteName = "65";
        }
        // With zero lives the label shows KLife.Instance's text every frame, and resetting _life
        // to 0 makes the next positive count be written again.
        if (KUser.gameLife == 0 && KLife.Instance != null)
        {
            life.GetComponent<UISprite>().spriteName = "117";
            lifeLabel.text = KLife.Instance.ToString();
            _life = 0;
        }
    }



}
