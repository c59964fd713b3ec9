/*
 * The game's bridge to the phone's SDK (the Platform classes): payment, carrier billing, video
 * ads, analytics, online parameters, the notice text, share, web view, phone, app store, feedback
 * and review. Each answer of the SDK is handed to the member that waits for it: a payment to
 * KShop.OnPurchaseSucceeded/Failed/Cancelled, a video to ShowVideoEvent, a video check to
 * CheckVideoEvent, online parameters to KConfig.ConfigOnlineParameters, the server address to
 * KConfig.SetConnectUrl and a new notice text to KUser.gameNotice. The purchase type follows the
 * SIM's operator and the carrier payments the channel allows; backupPath is a folder on the
 * phone's shared storage, where KFileManager keeps a copy of the save.
 */
using UnityEngine;
using System;

public class KPlatform : MonoBehaviour
{
	public enum PurchaseType
	{
		Other,
		Cmcc,
		Unicom,
		Tele
	}

	public enum shareType
	{
		weixin,
		timeline,
		sina
	}

	public static KPlatform Instance;

	// a video ad was watched (true) or not
	public static event Action<bool> ShowVideoEvent;

	// a video ad is available (true) or not
	public static event Action<bool> CheckVideoEvent;

	private const string backupFolder = "backup";

	public static string backupPath
	{
		get
		{
			string storage = Platform.Device.ExternalStoragePath;
			if (string.IsNullOrEmpty(storage))
			{
				return string.Empty;
			}
			return KFileUtils.Combine(storage, backupFolder);
		}
	}

	void Awake()
	{
		Instance = this;
	}

	#region 应用
	public string GetAppVersion()
	{
		return Platform.Device.AppVersion;
	}

	// CMCC builds take the sound switch from the carrier's SDK
	public bool IsMusicEnabled()
	{
		return Platform.Billing.IsMusicEnabled();
	}
	#endregion

	#region 支付
	public PurchaseType GetPurchaseType()
	{
		string simOperator = Platform.Device.SimOperator;
		bool useCmcc = !KConfig.Instance || KConfig.Instance.m_bUseCmccPay;
		bool useUnicom = !KConfig.Instance || KConfig.Instance.m_bUseUnicomPay;
		bool useTele = !KConfig.Instance || KConfig.Instance.m_bUseTelePay;
		switch (simOperator)
		{
		case "46000":
		case "46002":
		case "46007":
			return useCmcc ? PurchaseType.Cmcc : PurchaseType.Other;
		case "46001":
		case "46006":
			return useUnicom ? PurchaseType.Unicom : PurchaseType.Other;
		case "46003":
		case "46005":
		case "46011":
			return useTele ? PurchaseType.Tele : PurchaseType.Other;
		default:
			return PurchaseType.Other;
		}
	}

	// carrier SMS billing as the channel allows it
	public void SetSmsEnabled()
	{
		if (KConfig.Instance)
		{
			Platform.Billing.SetSmsEnabled(KConfig.Instance.m_bUseCmccPay, KConfig.Instance.m_bUseUnicomPay, KConfig.Instance.m_bUseTelePay);
		}
	}

	// productID is a KShop product id, or upgradeID (id + 10000) for a full upgrade
	public void MakePay(string productID, string accountID, string token)
	{
		Platform.PayResult result = Platform.Billing.Pay(productID, accountID, token);
		if (!KShop.Instance)
		{
			return;
		}
		int id = KUtils.ToInt(productID);
		switch (result)
		{
		case Platform.PayResult.Paid:
			KShop.Instance.OnPurchaseSucceeded(id);
			break;
		case Platform.PayResult.Cancelled:
			KShop.Instance.OnPurchaseCancelled(id);
			break;
		default:
			KShop.Instance.OnPurchaseFailed(id);
			break;
		}
	}
	#endregion

	#region 广告
	// kind: 0 stone, 1 coin, 2 life, 3 revive
	public void VideoAD(int kind)
	{
		bool watched = Platform.Ads.ShowVideo(kind);
		if (ShowVideoEvent != null)
		{
			ShowVideoEvent(watched);
		}
	}

	public void CheckVideoAvailable()
	{
		bool available = Platform.Ads.IsVideoAvailable();
		if (CheckVideoEvent != null)
		{
			CheckVideoEvent(available);
		}
	}

	public void MainPlaqueAD()
	{
		Platform.Ads.ShowInterstitial();
	}
	#endregion

	#region 在线参数
	// the answer, or defaultValue, goes to KConfig.ConfigOnlineParameters
	public void GetOnlineParameters(string key, string defaultValue, string extra)
	{
		string value = Platform.OnlineConfig.GetParameter(key, defaultValue);
		if (KConfig.Instance)
		{
			KConfig.Instance.ConfigOnlineParameters(key, value);
		}
	}

	public void GetAvailableUrl()
	{
		string url = Platform.OnlineConfig.GetServerUrl();
		if (KConfig.Instance)
		{
			KConfig.Instance.SetConnectUrl(url);
		}
	}

	// a notice text that differs from the one kept becomes the game's notice, marked new
	public void GetOnlineNoticeText()
	{
		string text = Platform.OnlineConfig.GetNoticeText();
		if (!string.IsNullOrEmpty(text) && text != KUser.gameNotice)
		{
			KUser.gameNotice = text;
			KNGUIConfigs.hasNewNoticeText = true;
		}
	}
	#endregion

	#region 统计
	public void BuyEvent(string itemName)
	{
		Platform.Analytics.Event("buy", itemName);
	}

	public void BuySuccessEvent(string itemName)
	{
		Platform.Analytics.Event("buySuccess", itemName);
	}

	public void OpenUiEvent(string uiName)
	{
		Platform.Analytics.Event("openUi", uiName);
	}

	public void ClickEvent(string buttonName)
	{
		Platform.Analytics.Event("click", buttonName);
	}

	public void SuccessClickEvent(string buttonName)
	{
		Platform.Analytics.Event("successClick", buttonName);
	}

	public void OpenGiftPackEvent(string packName)
	{
		Platform.Analytics.Event("openGiftPack", packName);
	}

	public void CustomEvent(string eventName, string label)
	{
		Platform.Analytics.Event(eventName, label);
	}
	#endregion

	#region 分享和外部
	public void Share(shareType type, string text)
	{
		Platform.Social.Share(type.ToString(), text);
	}

	public void OpenWebView(string url)
	{
		Platform.Social.OpenWebView(url);
	}

	public void CallPhone(string number)
	{
		Platform.Social.CallPhone(number);
	}

	public void Feedback()
	{
		Platform.Social.Feedback();
	}

	public void Review()
	{
		Platform.Social.Review();
	}

	public bool CheckAppInstall(string packageName)
	{
		return Platform.Social.IsAppInstalled(packageName);
	}

	public void OpenAppstore(string appID)
	{
		Platform.Social.OpenAppStore(appID);
	}
	#endregion
}
