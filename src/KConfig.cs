/*
 * Holds game-wide configuration: a table of online parameters, the server URL lookup, and
 * per-channel payment and version settings. Awake records the build's channel; Start asks
 * KPlatform for every online parameter with its default, then resolves the channel settings from
 * allAndroidChannels and sets isShowActivityCode from the resulting version. Values arrive through
 * ConfigOnlineParameters and are read with GetOnlineConfig or GetValue, while GetAlipayChannel and
 * GetTeleChannel turn the resolved channel into identifiers.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class KConfig : MonoBehaviour {
	public static KConfig Instance;
    /// <summary>
    /// Set through SetConnectUrl; null or empty means no server was obtained.
    /// </summary>
    public string connectUrl;
	private string configUrl = "http://";
	[HideInInspector]
	public Solution _solution = Solution.LocalA;
    public Solution solution
    { 
        get
        {
			return Solution.LocalA;
        }
    }
	/// <summary>
	/// These payment switches start enabled; setParametersByChannel overwrites them from the
	/// matching channel entry or sets them back to true when none matches.
	/// </summary>
	bool _bUseCmccPay = true;
	bool _bUseUnicomPay = true;
	bool _bUseTelePay = true;
    public bool isMobileBase = false;
    /// <summary>
    /// Online parameters keyed by name; ConfigOnlineParameters stores every value as a string,
    /// which is why GetOnlineConfig can cast straight back to string.
    /// </summary>
    private System.Collections.Hashtable _valueTable = new System.Collections.Hashtable();
    public object GetValue(object key)
    { 
        // Hashtable indexing returns null for a missing key rather than throwing.
        return this._valueTable[key];
    }
    

    /// <summary>
    /// 测试网络
    /// </summary>
    private Action<int, string> _callback;

    public void SetConnectUrl(string url)
    {
        connectUrl = url;
        if (_callback != null)
        {
            // The callback always gets code 0; only the message tells success (empty) from failure
            // (a text saying no server could be reached).
            _callback(0, string.IsNullOrEmpty(url) ? "获取服务器失败,请检查网络设置" : string.Empty);
        }
    }
    public void GetConnectUrl(Action<int, string> callback)
    {
        // Only the latest callback is kept and it is never cleared, so overlapping lookups report
        // to the last caller and any later SetConnectUrl call notifies it again.
        _callback = callback;
        KPlatform.Instance.GetAvailableUrl();
    }

    /// <summary>
    /// 获取在线参数
    /// </summary>
    public string GetOnlineConfig(string key)
    {
        // Returns null for a key that was never configured.
        return (string)_valueTable[key];
    }

    public string GetOnlineConfig(string key,string defaultValue)
    {
        // The default is used only when the key is absent; a key stored with a null value still
        // returns null.
        if (this._valueTable.ContainsKey(key))
        {
            return (string)this._valueTable[key];
        }
        return defaultValue;
    }

    /// <summary>
    /// 设置在线参数
    /// </summary>
    public void ConfigOnlineParameters(string key, string value)
    {
        // Repeated reports for one key replace the value, so only the last one is kept.
        if (this._valueTable.ContainsKey(key))
        {
            this._valueTable[key] = value;
        }
        else
        {
            this._valueTable.Add(key, value);
        }

        // endlessLife is also pushed to KLife, e.g. 900 sets KLife.endlessLife to 900, while 600
        // leaves KLife untouched.
        if (key == "endlessLife")
        {
            int tempValue = KUtils.ToInt(value);
            if (tempValue != 600)
            {
                KLife.endlessLife = tempValue;           
            }        
        }
    }
    /// <summary>
    /// 检查app更新状态
    /// </summary>
    /// <returns></returns>
    public bool CheckAppState()
    {
        // Returns true when at least one enabled app entry names a reward that KNGUIConfigs marks
        // as not yet collected; BM, BD and YNJ are the only names checked, and others are ignored.
        bool hasTip = false;
        string[] tempApp = SpliteConfigOnlineParameters(KConfig.Instance.GetOnlineConfig("app_list").ToString());
        // With app_list at its default of false, no entry has three fields, so the split returns
        // an empty array and this returns false.
        if (tempApp == null || tempApp.Length==0)
        {
            return false;
        }
        for (int i = 0; i < tempApp.Length; i++)
        {
            // Entries here are already reshaped to name,extra, so tempInfo[0] is the app name.
            string[] tempInfo = tempApp[i].Split(',');
            if (tempInfo[0].Equals("BM") && !KNGUIConfigs.hasGotDadMovieReward)
            {
                hasTip = true;
            }
            else if (tempInfo[0].Equals("BD") && !KNGUIConfigs.hasGotBuDingGongYuanReward)
            {
                hasTip = true;
            }
            else if (tempInfo[0].Equals("YNJ") && !KNGUIConfigs.hasGotGradeReward)
            {
                hasTip = true;
            }
        }
        return hasTip;
    }
    public string[] SpliteConfigOnlineParameters(string parameters)
    { 
        List<string> tempList=new List<string>();
        // Example: BM,1,x;BD,0,y;YNJ gives just BM,x, because BD's flag is 0 and YNJ has fewer
        // than three fields.
        string[] tempStrings = parameters.Split(';');
        // Split always yields at least one element, so input with no valid entries returns an
        // empty array rather than null.
        if (tempStrings == null ||tempStrings.Length==0)
        {
            return null;
        }
        for (int i = 0; i < tempStrings.Length; i++)
        {
            string[] temp = tempStrings[i].Split(',');
            if (temp.Length < 3)
            {
                continue;
            }
            // Only a flag of exactly 1 enables an entry; the third field is kept and any fields
            // after it are dropped.
            if (temp[1].Equals("1"))
            {
                tempList.Add(temp[0]+","+temp[2]);
            }
        }
        return tempList.ToArray();
    }
    /// <summary>
    /// Filled in Start from KPlatform.GetAppVersion.
    /// </summary>
    [HideInInspector]
    public string versionName;
    void Awake () {
		Instance = this;
        // The channel is fixed here, before Start resolves the channel settings from it.
        androidChannelSelected = AndroidBuildingConfig.channelID;
	}
	void Start () {
        Instance.versionName = KPlatform.Instance.GetAppVersion();
        // platform is set to android before setParametersByChannel reads it later in this method.
        Instance.platform = GamePlatform.android;
        // Each call asks KPlatform for one online parameter, with its default as the second
        // argument; the third argument is null for every key except isOpenMidAutumn.
        KPlatform.Instance.GetOnlineParameters("use_net_data", "false",null);
        KPlatform.Instance.GetOnlineParameters("youmi_plaque_rate", "0", null);
        KPlatform.Instance.GetOnlineParameters("show_exchange_code", "false", null);
        KPlatform.Instance.GetOnlineParameters("miaosha", "5", null);
        KPlatform.Instance.GetOnlineParameters("game_difficulty", "1,1.0,50,1.0,100,1.0,200,1.05,300,1.1,1500,1.3,3000,1.3,3400,1.3,3800,1.3,4400,1.3,5000,1.5,6000,1.5,7000,1.5,999999,1.5", null);
        KPlatform.Instance.GetOnlineParameters("worldCupTS", "1405267199", null);
        KPlatform.Instance.GetOnlineParameters("probabilityForActivityEvent", "0.1", null);
        KPlatform.Instance.GetOnlineParameters("zalronia1", "false", null);
        KPlatform.Instance.GetOnlineParameters("zalronia2", "false", null);
        KPlatform.Instance.GetOnlineParameters("egg1Interval", "21600", null);
        KPlatform.Instance.GetOnlineParameters("zalronia2Random", "0", null);
		//泛滥成灾
		KPlatform.Instance.GetOnlineParameters("endlessLife", "600", null);
        KPlatform.Instance.GetOnlineParameters("level_difficulty", string.Empty, null);
        //活动倍率
        KPlatform.Instance.GetOnlineParameters("Activity_MultipleExp", "0", null);
        KPlatform.Instance.GetOnlineParameters("Activity_MultipleCoin", "0", null);
        //乐园礼包出现概率
        KPlatform.Instance.GetOnlineParameters("playerPackageRate", "0", null);
        KPlatform.Instance.GetOnlineParameters("childPackageRate", "0", null);
        //乐园礼包出现概率Ios
        KPlatform.Instance.GetOnlineParameters("playerPackageRateIOS", "0", null);
		//中秋月饼开关
		KPlatform.Instance.GetOnlineParameters ("isOpenMidAutumn", "false", "true");
		//豪礼大乐透礼包出现概率
		KPlatform.Instance.GetOnlineParameters("monthPackageRate", "0", null);
		//微信红包
		KPlatform.Instance.GetOnlineParameters("weixinEgg", "false", null);
		//免费礼包开关
		KPlatform.Instance.GetOnlineParameters("mmFreeGiftPackage", "false", null);
		//限时首购
		KPlatform.Instance.GetOnlineParameters("openFirstBuy", "false", null);
		//论坛和微信公众平台
		KPlatform.Instance.GetOnlineParameters("newPetLeaf", "0", null);
		//Ios复活视频
		KPlatform.Instance.GetOnlineParameters ("reviveShowVideoIOS", "false", null);
		//Ios钻石礼包
		KPlatform.Instance.GetOnlineParameters ("freeStonePackIOS", "false", null);
		//Ios金币礼包
		KPlatform.Instance.GetOnlineParameters ("freeCoinPackIOS", "false", null);
		//Ios体力礼包
		KPlatform.Instance.GetOnlineParameters ("freeLifePackIOS", "false", null);
		//复活礼包
		KPlatform.Instance.GetOnlineParameters ("reviveSaleAndroid", "false", null);
        //分享开关
        KPlatform.Instance.GetOnlineParameters("shareSwitch", "false", null);
        //应用列表
        KPlatform.Instance.GetOnlineParameters("app_list", "false", null);
        //红宝石兑换
        KPlatform.Instance.GetOnlineParameters("redConvertible", "0", null);
        //佐罗蛋开关
        KPlatform.Instance.GetOnlineParameters("monsterNianExchange", "0", null);
        //宠物解锁礼包
        KPlatform.Instance.GetOnlineParameters("petsUnlock", "0", null);
        KPlatform.Instance.GetOnlineParameters("vipBag", "0", null);

		// Runs after the parameter requests; it uses the platform set above and the channel chosen
		// in Awake, and the version it resolves drives isShowActivityCode below.
		setParametersByChannel ();
        // Only androidYidong hides the activity code; every other version, including the fallback
        // android_channel, shows it.
        if (Instance.version == versionEnum.androidYidong)
        {
            isShowActivityCode = false; 
        }
        else
        {
            isShowActivityCode = true;
        }
		if (KPlatform.Instance) {
			KPlatform.Instance.SetSmsEnabled();
		}
            
	}
	void Update () {
	}
    #region 粘贴的那些要用到的东西
    /// <summary>
    /// Static, so the value set in Start is shared by every reader of KConfig.isShowActivityCode;
    /// it stays false until Start runs.
    /// </summary>
    public static bool isShowActivityCode = false;
	[HideInInspector]
	public GamePlatform platform = GamePlatform.android;
	/// <summary>
	/// Static and set in Awake; getChannelNameBySelectedEnum turns it into the name matched against
	/// allAndroidChannels.
	/// </summary>
	public static ChannelName androidChannelSelected;
	/// <summary>
	/// Channel entries set in the inspector; each channelName must equal the text produced by
	/// getChannelNameBySelectedEnum, e.g. channel_TV.
	/// </summary>
	public Channels[] allAndroidChannels;
	bool _bUseAlipayChannel = false;
	bool _bUseMobileMM = false;
	ChannelAlipayEnum _alipayChannel = ChannelAlipayEnum.alipay_none;
	ChannelTeleEnum _teleChannel = ChannelTeleEnum.tele_none;
	/// <summary>
	/// Assigned only in setParametersByChannel, so version reads android91, the enum's first value,
	/// until Start has run.
	/// </summary>
	versionEnum _version;
	public bool m_bUseAlipayChannel {get {return _bUseAlipayChannel;}}
	public bool m_bUseMobileMM {get {return _bUseMobileMM;}}
	
	public bool m_bUseCmccPay {get {return _bUseCmccPay;}}
	public bool m_bUseUnicomPay {get {return _bUseUnicomPay;}}
	public bool m_bUseTelePay {get {return _bUseTelePay;}}
	public ChannelAlipayEnum m_alipayChannel {get {return _alipayChannel;}}
	public ChannelTeleEnum m_teleChannel {get {return _teleChannel;}}
	public versionEnum version {get {return _version;}}
	
	/// <summary>
	/// Copies the payment switches and version from the entry whose channelName matches the
	/// selected channel; the loop does not stop at a match, so with duplicate names the last entry
	/// wins.
	/// </summary>
	void setParametersByChannel () {
		string channel = getChannelNameBySelectedEnum ();

		bool bChannelFound = false;
		for (int i=0; i<allAndroidChannels.Length; i++) {
			Channels itemChannel = allAndroidChannels[i];
			// string.Equals here is ordinal, so the match is case-sensitive.
			if (itemChannel.channelName.Equals (channel)) {
				bChannelFound = true;
				_bUseAlipayChannel = itemChannel.useAlipayChannel;
				_bUseMobileMM = itemChannel.useMobileMM;
				_bUseCmccPay = itemChannel.useCmccPay;
				_bUseUnicomPay = itemChannel.useUnicomPay;
				_bUseTelePay = itemChannel.useTelePay;
				_alipayChannel = itemChannel.alipayChannel;
				_teleChannel = itemChannel.teleChannel;
				_version = itemChannel.theVersion;
			}
		}
		// With no match, the three carrier switches turn on, the other payment options turn off,
		// and the version falls back to android_channel.
		if (bChannelFound == false) {
			_bUseAlipayChannel = false;
			_bUseMobileMM = false;
			_bUseCmccPay = true;
			_bUseUnicomPay = true;
			_bUseTelePay = true;
			_alipayChannel = ChannelAlipayEnum.alipay_none;
			_teleChannel = ChannelTeleEnum.tele_none;
			_version = versionEnum.android_channel;
		}
		
		// Non-android platforms override whatever version the channel entry gave; e.g. platform
		// ios yields version ios even if the matching entry set androidYidong, while android keeps
		// the entry's version.
		switch (platform) {
		case GamePlatform.ios:
			_version = versionEnum.ios;
			break;
			
		case GamePlatform.ios91:
			_version = versionEnum.ios91;
			break;
			
		case GamePlatform.wp8:
			_version = versionEnum.wp8;
			break;
		}
	}
	
	/// <summary>
	/// Each listed enum value maps to its own member name as text, e.g. channel_JuLe gives
	/// "channel_JuLe".
	/// </summary>
	string getChannelNameBySelectedEnum () {
		string channel = string.Empty;
		switch (androidChannelSelected) {
		case ChannelName.channel_360:
			channel = "channel_360";
			break;
			
		case ChannelName.channel_91:
			channel = "channel_91";
			break;
			
		case ChannelName.channel_duoku:
			channel = "channel_duoku";
			break;
			
		case ChannelName.channel_Tele:
			channel = "channel_Tele";
			break;
			
		case ChannelName.channel_Unicom:
			channel = "channel_Unicom";
			break;
			
		case ChannelName.channel_Cmcc:
			channel = "channel_Cmcc";
			break;
			
		case ChannelName.channel_MobileMM:
			channel = "channel_MobileMM";
			break;

		case ChannelName.channel_WanDouJia:
			channel = "channel_WanDouJia";
			break;

		case ChannelName.channel_UC:
			channel = "channel_UC";
			break;

		case ChannelName.channel_SougouGame:
			channel = "channel_SougouGame";
			break;

		case ChannelName.channel_SougouInput:
			channel = "channel_SougouInput";
			break;

		case ChannelName.channel_Xiaomi:
			channel = "channel_Xiaomi";
			break;

		case ChannelName.channel_JinShan:
			channel = "channel_JinShan";
			break;

		case ChannelName.channel_Oppo:
			channel = "channel_Oppo";
			break;

		case ChannelName.channel_DangLe:
			channel = "channel_DangLe";
			break;

		case ChannelName.channel_AnZhi:
			channel = "channel_AnZhi";
			break;

		case ChannelName.channel_YingYongHui:
			channel = "channel_YingYongHui";
			break;

		case ChannelName.channel_BuBuGao:
			channel = "channel_BuBuGao";
			break;

		case ChannelName.channel_KuPai:
			channel = "channel_KuPai";
			break;

		case ChannelName.channel_LianXiang:
			channel = "channel_LianXiang";
			break;

		case ChannelName.channel_JinLi:
			channel = "channel_JinLi";
			break;

		case ChannelName.channel_DiXinTong:
			channel = "channel_DiXinTong";
			break;

		case ChannelName.channel_SuZhouRuiYi:
			channel = "channel_SuZhouRuiYi";
			break;

		case ChannelName.channel_Samsung:
			channel = "channel_Samsung";
			break;

		case ChannelName.channel_TV:
			channel = "channel_TV";
			break;

		case ChannelName.channel_HuaWei:
			channel = "channel_HuaWei";
			break;

		case ChannelName.channel_YouYouCun:
			channel = "channel_YouYouCun";
			break;
			
		case ChannelName.channel_YingYongBao:
			channel = "channel_YingYongBao";
			break;

		case ChannelName.channel_4399:
			channel = "channel_4399";
			break;

		case ChannelName.channel_YouKuTuDou:
			channel = "channel_YouKuTuDou";
			break;

		case ChannelName.channel_PPS:
			channel = "channel_PPS";
			break;

		case ChannelName.channel_ZalroNia:
			channel = "channel_ZalroNia";
			break;

		case ChannelName.channel_BaiDuShouJiZhuShou:
			channel = "channel_BaiDuShouJiZhuShou";
			break;

		case ChannelName.channel_MengChengHuDong:
			channel = "channel_MengChengHuDong";
			break;
		case ChannelName.channel_JuLe:
			channel = "channel_JuLe";
			break;
		case ChannelName.channel_Opera:
			channel = "channel_Opera";
			break;
		case ChannelName.channel_P7k7k:
			channel = "channel_P7k7k";
			break;
		case ChannelName.channel_YouXiBao:
			channel = "channel_YouXiBao";
			break;
		// Every declared ChannelName has a case above, so this is reached only for a value cast
		// from an integer outside the enum's range.
		default:
			channel = "channel_91";
			break;
		}
		return channel;
	}
	
	
	/// <summary>
	/// Returns a hyphen-prefixed suffix for the payment channel resolved by setParametersByChannel,
	/// or an empty string for alipay_none and any unlisted value; alipay_sougouGame and
	/// alipay_sougouInput share one suffix.
	/// </summary>
	public string GetAlipayChannel () {
		string csAlipayChannel = string.Empty;
		switch (m_alipayChannel) {
		case ChannelAlipayEnum.alipay_none:
			csAlipayChannel = string.Empty;
			break;
			
		case ChannelAlipayEnum.alipay_91:
			csAlipayChannel = "-91";
			break;
			
		case ChannelAlipayEnum.alipay_duoku:
			csAlipayChannel = "-百度多酷";
			break;
			
		case ChannelAlipayEnum.alipay_360:
			csAlipayChannel = "-360";
			break;
			
		case ChannelAlipayEnum.alipay_samsung:
			csAlipayChannel = "-三星";
			break;
			
		case ChannelAlipayEnum.alipay_wandoujia:
			csAlipayChannel = "-豌豆荚";
			break;
			
		case ChannelAlipayEnum.alipay_uc:
			csAlipayChannel = "-UC";
			break;
			
		case ChannelAlipayEnum.alipay_sougouGame:
			csAlipayChannel = "-搜狗";
			break;
			
		case ChannelAlipayEnum.alipay_sougouInput:
			csAlipayChannel = "-搜狗";
			break;
			
		case ChannelAlipayEnum.alipay_xiaomi:
			csAlipayChannel = "-小米";
			break;
			
		case ChannelAlipayEnum.alipay_jinshan:
			csAlipayChannel = "-金山";
			break;
			
		case ChannelAlipayEnum.alipay_oppo:
			csAlipayChannel = "-OPPO";
			break;
			
		case ChannelAlipayEnum.alipay_dangle:
			csAlipayChannel = "-当乐";
			break;
			
		case ChannelAlipayEnum.alipay_anzhi:
			csAlipayChannel = "-安智";
			break;
			
		case ChannelAlipayEnum.alipay_yingyonghui:
			csAlipayChannel = "-应用汇";
			break;
			
		case ChannelAlipayEnum.alipay_lianxiang:
			csAlipayChannel = "-联想";
			break;
			
		case ChannelAlipayEnum.alipay_bubugao:
			csAlipayChannel = "-步步高";
			break;
			
		case ChannelAlipayEnum.alipay_kupai:
			csAlipayChannel = "-酷派";
			break;
			
		case ChannelAlipayEnum.alipay_jinli:
			csAlipayChannel = "-金立";
			break;
			
		case ChannelAlipayEnum.alipay_dixintong:
			csAlipayChannel = "-迪信通";
			break;
			
		case ChannelAlipayEnum.alipay_suzhouruiyi:
			csAlipayChannel = "-苏州瑞翼";
			break;

		case ChannelAlipayEnum.alipay_TV:
			csAlipayChannel = "-电视";
			break;
			
		case ChannelAlipayEnum.alipay_HuaWei:
			csAlipayChannel = "-华为";
			break;

		case ChannelAlipayEnum.alipay_YouYouCun:
			csAlipayChannel = "-悠悠村";
			break;
			
		case ChannelAlipayEnum.alipay_YingYongBao:
			csAlipayChannel = "-应用宝";
			break;

		case ChannelAlipayEnum.alipay_4399:
			csAlipayChannel = "-4399";
			break;
		case ChannelAlipayEnum.alipay_YouKuTuDou:
			csAlipayChannel = "-优酷土豆";
			break;

		case ChannelAlipayEnum.alipay_PPS:
			csAlipayChannel = "-PPS";
			break;

		case ChannelAlipayEnum.alipay_ZalroNia:
			csAlipayChannel = "-苏宁";
			break;
			
		default:
			csAlipayChannel = string.Empty;
			break;
		}
		return csAlipayChannel;
	}
	
	
	/// <summary>
	/// Maps the resolved carrier channel to a fixed numeric code string. Many channels return
	/// empty, and so does tele_none, which has no case of its own and goes through default;
	/// tele_sougouGame and tele_sougouInput share one code.
	/// </summary>
	public string GetTeleChannel () {
		string teleChannel = string.Empty;
		switch (m_teleChannel) {
		case ChannelTeleEnum.tele_kupai:
			teleChannel = "80001017";
			break;
		
		case ChannelTeleEnum.tele_91:
			teleChannel = "80001001";
			break;
			
		case ChannelTeleEnum.tele_360:
			teleChannel = "80011046";
			break;
			
		case ChannelTeleEnum.tele_duoku:
			teleChannel = "80001006";
			break;
			
		case ChannelTeleEnum.tele_samsung:
			teleChannel = "80011042";
			break;
			
		case ChannelTeleEnum.tele_wandoujia:
			teleChannel = "80001013";
			break;
			
		case ChannelTeleEnum.tele_uc:
			teleChannel = "80011044";
			break;

		case ChannelTeleEnum.tele_sougouGame:
			teleChannel = "80011045";
			break;

		case ChannelTeleEnum.tele_sougouInput:
			teleChannel = "80011045";
			break;

		case ChannelTeleEnum.tele_xiaomi:
			teleChannel = "80001021";
			break;

		case ChannelTeleEnum.tele_jinshan:
			teleChannel = "80001025";
			break;

		case ChannelTeleEnum.tele_oppo:
			teleChannel = string.Empty;
			break;

		case ChannelTeleEnum.tele_dangle:
			teleChannel = "80011065";
			break;

		case ChannelTeleEnum.tele_anzhi:
			teleChannel = "80001005";
			break;

		case ChannelTeleEnum.tele_yingyonghui:
			teleChannel = "80001020";
			break;

		case ChannelTeleEnum.tele_lianxiang:
			teleChannel = "80001024";
			break;

		case ChannelTeleEnum.tele_bubugao:
			teleChannel = string.Empty;
			break;

		case ChannelTeleEnum.tele_jinli:
			teleChannel = string.Empty;
			break;

		case ChannelTeleEnum.tele_dixintong:
			teleChannel = string.Empty;
			break;

		case ChannelTeleEnum.tele_suzhouruiyi:
			teleChannel = "80011060";
			break;

		case ChannelTeleEnum.tele_TV:
			teleChannel = string.Empty;
			break;

		case ChannelTeleEnum.tele_HuaWei:
			teleChannel = "80001002";
			break;

		case ChannelTeleEnum.tele_YouYouCun:
			teleChannel = "80001018";
			break;
			
		case ChannelTeleEnum.tele_YingYongBao:
			teleChannel = string.Empty;
			break;

		case ChannelTeleEnum.tele_4399:
			teleChannel = string.Empty;
			break;
			
		case ChannelTeleEnum.tele_YouKuTuDou:
			teleChannel = string.Empty;
			break;
		
		case ChannelTeleEnum.tele_PPS:
			teleChannel = string.Empty;
			break;

		case ChannelTeleEnum.tele_ZalroNia:
			teleChannel = string.Empty;
			break;
		
		default:
			teleChannel = string.Empty;
			break;
		}
		return teleChannel;
	}


	/********************** serializable model ***********************/
	[Serializable]
	public class Channels {
		/// <summary>
		/// Compared with the text from getChannelNameBySelectedEnum; an entry whose name matches
		/// none of those strings is never used.
		/// </summary>
		public string channelName;
		public bool useAlipayChannel;
		public bool useMobileMM;
		public bool useCmccPay;
		public bool useUnicomPay;
		public bool useTelePay;
		public ChannelAlipayEnum alipayChannel;
		public ChannelTeleEnum teleChannel;
		/// <summary>
		/// Kept only when the platform is android; setParametersByChannel replaces it for the other
		/// platforms.
		/// </summary>
		public versionEnum theVersion;
	}
	
	/// <summary>
	/// Unity serializes enum fields as their underlying integers, so the declaration order of this
	/// and the other enums used by Channels fixes what existing inspector data means; inserting a
	/// member mid-list would shift it.
	/// </summary>
	public enum ChannelAlipayEnum {
		alipay_none,
		alipay_91,
		alipay_duoku,
		alipay_360,
		alipay_samsung,
		alipay_wandoujia,
		alipay_uc,
		alipay_sougouGame,
		alipay_sougouInput,
		alipay_xiaomi,
		alipay_jinshan,
		alipay_oppo,
		alipay_dangle,
		alipay_anzhi,
		alipay_yingyonghui,
		alipay_lianxiang,
		alipay_bubugao,
		alipay_kupai,
		alipay_jinli,
		alipay_dixintong,
		alipay_suzhouruiyi,
		alipay_TV,
		alipay_HuaWei,
		alipay_YouYouCun,
		alipay_YingYongBao,
		alipay_4399,
		alipay_YouKuTuDou,
		alipay_PPS,
		alipay_ZalroNia,
	}
	
	public enum ChannelTeleEnum {
		tele_none,
		tele_360,
		tele_duoku,
		tele_91,
		tele_kupai,
		tele_samsung,
		tele_wandoujia,
		tele_uc,
		tele_sougouGame,
		tele_sougouInput,
		tele_xiaomi,
		tele_jinshan,
		tele_oppo,
		tele_dangle,
		tele_anzhi,
		tele_yingyonghui,
		tele_lianxiang,
		tele_bubugao,
		tele_jinli,
		tele_dixintong,
		tele_suzhouruiyi,
		tele_TV,
		tele_HuaWei,
		tele_YouYouCun,
		tele_YingYongBao,
		tele_4399,
		tele_YouKuTuDou,
		tele_PPS,
		tele_ZalroNia,
	}
	
	public enum ChannelName {
		channel_91,
		channel_360,
		channel_duoku,
		channel_Tele,
		channel_Unicom,
		channel_Cmcc,
		channel_MobileMM,
		channel_WanDouJia,
		channel_UC,
		channel_SougouGame,
		channel_SougouInput,
		channel_Xiaomi,
		channel_JinShan,
		channel_Oppo,
		channel_DangLe,
		channel_AnZhi,
		channel_YingYongHui,
		channel_BuBuGao,
		channel_KuPai,
		channel_LianXiang,
		channel_JinLi,
		channel_DiXinTong,
		channel_SuZhouRuiYi,
		channel_Samsung,
		channel_TV,
		channel_HuaWei,
		channel_YouYouCun,
		channel_YingYongBao,
		channel_4399,
		channel_YouKuTuDou,
		channel_PPS,
		channel_ZalroNia,
		channel_BaiDuShouJiZhuShou,
		channel_MengChengHuDong,
		channel_JuLe,
		channel_Opera,
		channel_P7k7k,
		channel_YouXiBao,
	}
	
	/// <summary>
	/// This class only assigns android; setParametersByChannel gives each of the other platforms
	/// its own version.
	/// </summary>
	public enum GamePlatform {
		android,
		ios91,
		ios,
		wp8
	}
	
	public enum versionEnum {
		android91,
		androidLiantong,
		androidYidong,
		androidDianxin,
		android360,
		android_channel,
		android_mobileMM,
		android_YingYongBao,
		ios91,
		ios,
		wp8,
		android_wandoujia,
	}
	
	public enum Solution {
		LocalA,
		LocalB,
		Online
	}
    #endregion
}
