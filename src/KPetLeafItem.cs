/*
 * Shows a promo panel for pet 218 that either offers a share step or lets the player claim the
 * pet. OpenCompleted picks the button's label and handler from the platform, build version, lock
 * state and share flag, while Refresh and clickGot give the pet with Buy(1) while it is still
 * locked. instance holds the panel last opened.
 */
using UnityEngine;

public class KPetLeafItem : KNGUIWidget
{
	
	public static KPetLeafItem instance;
	public UISprite 	blueBg;
	public UILabel  	infoTop;
	public UILabel  	item1;
	public UITexture 	rightTexture;
	public GameObject 	gotButton;
	public UILabel  	gotButtonLabel;
	public UILabel 		shareLabel;
	public GameObject 	closeButton;
	public int 			openPet;
    public GameObject shield;
	private KShopPet _newYearPet;

	public override void Open()
	{			
		base.Open();
		instance = this;
		// Each call moves these four elements up by 55 units from where they are, so opening the
		// same panel again moves them further.
		blueBg.transform.localPosition += new Vector3( 0f, 55f,0f);
		infoTop.transform.localPosition += new Vector3( 0f, 55f,0f);
		item1.transform.localPosition += new Vector3( 0f, 55f,0f);
		rightTexture.transform.localPosition += new Vector3( 0f, 55f,0f);
	
	}


	public override void OpenCompleted()
	{
		base.OpenCompleted();
        // The pet is looked up once here, and every click handler uses it afterwards.
        _newYearPet = KShop.Instance.GetPet(218);
        


//		如果是Android版
		if((int)KConfig.Instance.platform == 0)
		{
            // For these four Android builds the share step is skipped: the button always claims
            // the pet and the bottom text is replaced.
            if (KConfig.Instance.version != KConfig.versionEnum.androidDianxin && KConfig.Instance.version != KConfig.versionEnum.androidLiantong &&
                KConfig.Instance.version != KConfig.versionEnum.androidYidong && KConfig.Instance.version != KConfig.versionEnum.android_mobileMM)
            {
				
				// Sharing is offered only while the pet is still locked and hasn't been shared;
				// otherwise the button claims the pet.
				if(_newYearPet.itemLocked && !KNGUIConfigs.hasShareNewPet)
				{
					gotButtonLabel.text  = "分享";
					UIEventListener.Get(gotButton).onClick += ClickShare;
				}
				else
				{
					gotButtonLabel.text  = "立即获取";
					UIEventListener.Get(gotButton).onClick += clickGot;
				}
				
			}
			else
			{
				gotButtonLabel.text  = "立即获取";
				UIEventListener.Get(gotButton).onClick += clickGot;
				shareLabel.text = "点击“立即领取”按钮，即可获得新年宠物三羊之一的“羊萌萌”，每人只可领取一次哦~";
			}
		}
		///如果是IOS版本，判断已领取或分享过就可以领取
		else
		{
			
			if(_newYearPet.itemLocked && !KNGUIConfigs.hasShareNewPet)
			{
				gotButtonLabel.text  = "分享";
				UIEventListener.Get(gotButton).onClick += ClickShare;
			}
			else
			{
				gotButtonLabel.text  = "立即获取";
				UIEventListener.Get(gotButton).onClick += clickGot;
			}

			
		}
	}	

	/// <summary>
	/// Shows the close button and makes it close the panel.
	/// </summary>
	public void dialogOpen()
	{
		closeButton.SetActive(true);
		UIEventListener.Get(closeButton).onClick += clickClose;
	}


	/// <summary>
	/// Switches the button to claiming: clearing onClick removes the share handler, the pet is
	/// given if still locked, and clickGot becomes the only handler.
	/// </summary>
	public void Refresh()
	{
		gotButtonLabel.text  = "立即获取";
		UIEventListener.Get(gotButton).onClick = null;
        if (_newYearPet.itemLocked) {
            _newYearPet.Buy(1);
			KNGUIController.Instance.OpenItemDialog (null, 1, _newYearPet.iconName, "x1");
        }
		UIEventListener.Get(gotButton).onClick += clickGot;
	}

	void clickClose(GameObject button)
	{	
		Close();
	}
	

	void ClickShare(GameObject button)
	{	

		KShareWidget widget = KNGUIController.Instance.CreateWidget("KShareWidget",false,false)as KShareWidget;
		
		if(widget != null){
			widget.Open(KShareWidget.shareType.event_share);
		}

	}




	/// <summary>
	/// Gives the pet only while it is locked; an owned pet just shows a message, so repeated taps
	/// give nothing more.
	/// </summary>
	void clickGot(GameObject button)
	{	
        if (_newYearPet.itemLocked) {
            _newYearPet.Buy(1);
			KNGUIController.Instance.OpenItemDialog(null,1,_newYearPet.iconName,"x1");
        }
        else
        {
            KNGUIController.Instance.OpenDialog("你已拥有该宠物，无法重复获取。", null, "知道了");
        }
	}

	public override void OnEnable()
	{
		base.OnEnable();
		blueBg = transform.Find("bg/Sprite").GetComponent<UISprite>();
		infoTop = GetGOById("infoTop").GetComponent<UILabel>();
		item1 = GetGOById("item1").GetComponent<UILabel>();
		rightTexture = transform.Find("rightTexture").GetComponent<UITexture>();
		gotButton = GetGOById("gotButton");
		gotButtonLabel = GetGOById("gotButtonLabel").GetComponent<UILabel>();
		shareLabel = GetGOById("bottominfo1").GetComponent<UILabel>();
		closeButton = transform.Find("closeButton").gameObject;
        shield = transform.Find("shield").gameObject;
	}
}
