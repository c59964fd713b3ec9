/*
 * A share panel that holds a message chosen by a shareType and sends it through KPlatform to one
 * of three targets. Open(shareType) runs the plain Open, which shows the buttons and wires their
 * handlers, then fills _shareStr and _shareType. The click handlers read both fields. OnEnable
 * caches the buttons and sets the static Instance, and Close clears it.
 */
using System.Collections;
using UnityEngine;

public class KShareWidget : KNGUIWidget
{
	/// <summary>
	/// Selects the message prepared by Open(shareType); the score and mission texts depend on other
	/// state.
	/// </summary>
	public enum shareType
	{
		pet,
		rank,
		score,
		mission,
		parent_chicken,
		event_share
	}

	public static KShareWidget Instance;

	private GameObject _weiXinButton;

	private GameObject _pengYouquanButton;

	private GameObject _weiBoButton;

	private GameObject _closeButton;

	private UILabel _weiXinLabel;

	private UILabel _pengYouquanLabel;

	private UILabel _weiBoLabel;

	private GameObject _icons;

	private string _shareStr = string.Empty;

	private KShareWidget.shareType _shareType;

	private string screenshotName;

	private int _screenshotNum;

	private void Start()
	{
	}

	public override void Open()
	{
		base.Open();
		this.showShareButtons();
	}

	/// <summary>
	/// If type is score and no game-end widget exists, or mission with an empty title, the previous
	/// _shareStr is kept; for score without a game-end widget, _shareType is also left unchanged.
	/// </summary>
	public void Open(KShareWidget.shareType type)
	{
		this.Open();
		switch (type)
		{
			case KShareWidget.shareType.pet:
				this._shareStr = "哈哈，这只萌死人的不偿命的小东西就是我的宠物啦。他不仅非常可爱，还很厉害哦。想见识更多可爱的宠物吗？快来《爸爸去哪儿2》陪我一起游戏吧！#爸爸去哪儿2手游#";
				this._shareType = KShareWidget.shareType.pet;
				break;
			case KShareWidget.shareType.rank:
				this._shareStr = "哈哈，我的排名又上升了。《爸爸去哪儿2》真是太棒了，不仅有星爸萌娃，还能跟全国的玩家一起比赛，快来陪我一起玩吧！#爸爸去哪儿2手游#";
				this._shareType = KShareWidget.shareType.rank;
				break;
			case KShareWidget.shareType.score:
				if (KGameEndWidget.Instance != null)
				{
					this._shareStr = "哈哈，破纪录啦！我刚刚得到了" + KGameEndWidget.Instance.gameScore + "的高分哦。在手机游戏爸爸去哪儿2里，这简直帅到爆！求点赞，求超越！#爸爸去哪儿2手游#";
					this._shareType = KShareWidget.shareType.score;
				}
				break;
			case KShareWidget.shareType.mission:
				if (!KNGUIConfigs.missionShareName.Equals(string.Empty))
				{
					this._shareStr = "哈哈，我刚刚在《爸爸去哪儿2》里获得了" + KNGUIConfigs.missionShareName + "的称号！简直酷到没朋友！小伙伴们还在等什么？快来跟我一起出任CEO，迎娶白富美，走向人生的巅峰吧！";
				}
				this._shareType = KShareWidget.shareType.mission;
				break;
			case KShareWidget.shareType.parent_chicken:
				this._shareStr = "快来吧！《爸爸去哪儿2》推出亲子模式啦！星爸萌娃齐上阵，让你体验超炫酷的游戏体验！";
				this._shareType = KShareWidget.shareType.parent_chicken;
				break;
			case KShareWidget.shareType.event_share:
				this._shareStr = "我在《爸爸去哪儿2》手机游戏里，领到了一只新年宠物呦~小伙伴们赶快来玩吧。";
				this._shareType = KShareWidget.shareType.event_share;
				break;
		}
	}

	private IEnumerator ScreenShot()
	{
		Application.CaptureScreenshot("Screenshot.png");
		yield return new WaitForEndOfFrame();
		this.showShareButtons();
	}

	/// <summary>
	/// The first two targets are shown and wired only when KConfig reports isMobileBase as false;
	/// the third target, the icons and the close button are shown in every case.
	/// </summary>
	private void showShareButtons()
	{
        if (!KConfig.Instance.isMobileBase)
		{
			this._weiXinButton.SetActive(true);
			this._pengYouquanButton.SetActive(true);
			this._weiXinLabel.gameObject.SetActive(true);
			this._pengYouquanLabel.gameObject.SetActive(true);
			UIEventListener.Get(this._weiXinButton).onClick += new UIEventListener.VoidDelegate(this.ClickWeiXin);
			UIEventListener.Get(this._pengYouquanButton).onClick += new UIEventListener.VoidDelegate(this.ClickPengYouQuan);
		}
		this._weiBoButton.SetActive(true);
		this._weiBoLabel.gameObject.SetActive(true);
		this._icons.gameObject.SetActive(true);
		this._closeButton.SetActive(true);
		UIEventListener.Get(this._weiBoButton).onClick += new UIEventListener.VoidDelegate(this.ClickWeiBo);
		UIEventListener.Get(this._closeButton).onClick += new UIEventListener.VoidDelegate(this.ClickClose);
	}

	/// <summary>
	/// For a score share, this button rebuilds the message from the current game-end score before
	/// sending. The rebuilt text stays in _shareStr, so a later click on the second target sends it
	/// instead of the text from Open.
	/// </summary>
	private void ClickWeiXin(GameObject button)
	{
		if (this._shareType == KShareWidget.shareType.score)
		{
			this._shareStr = "#爸爸去哪儿2手游#我跑出了" + KGameEndWidget.Instance.gameScore + "分！超过上万人！根本停不下来！搜索关注“示例游戏公众号”，晒高分，赢大奖！";
		}
		KPlatform.Instance.Share(KPlatform.shareType.timeline, this._shareStr);
	}

	private void ClickPengYouQuan(GameObject button)
	{
		KPlatform.Instance.Share(KPlatform.shareType.weixin, this._shareStr);
	}

	/// <summary>
	/// Applies the same score rewrite as the first target, with its own wording, then sends using
	/// the sina share type.
	/// </summary>
	private void ClickWeiBo(GameObject button)
	{
		if (this._shareType == KShareWidget.shareType.score)
		{
			this._shareStr = "#爸爸去哪儿2手游#我跑出了" + KGameEndWidget.Instance.gameScore + "分！超越上万人！你能行吗？@示例官方账号 晒高分，赢大奖！";
		}
		KPlatform.Instance.Share(KPlatform.shareType.sina, this._shareStr);
	}

	private void ClickClose(GameObject button)
	{
		this.Close();
	}

	/// <summary>
	/// Instance is cleared after the base close, so code checking KShareWidget.Instance sees null
	/// until the next OnEnable.
	/// </summary>
	public override void Close()
	{
		base.Close();
		KShareWidget.Instance = null;
	}

	public override void OnEnable()
	{
		base.OnEnable();
		KShareWidget.Instance = this;
		this._weiXinButton = base.GetGOById("shareWeiXinButton");
		this._pengYouquanButton = base.GetGOById("sharePengYouQuanButton");
		this._weiBoButton = base.GetGOById("shareWeiBoButton");
		this._weiXinLabel = base.GetGOById("shareLabel3").GetComponent<UILabel>();
		this._pengYouquanLabel = base.GetGOById("shareLabel4").GetComponent<UILabel>();
		this._weiBoLabel = base.GetGOById("shareLabel5").GetComponent<UILabel>();
		this._closeButton = base.transform.Find("off").gameObject;
		this._icons = base.transform.Find("Icons").gameObject;
	}
}
