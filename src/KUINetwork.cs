/*
 * Static wrappers that show the loading indicator, send a request through KUser or a shop object,
 * and route the reply. Every reply first goes through CustomCallback, which hides the indicator
 * and reacts to the code with a dialog, a purchase or a scene reload. The specific callback then
 * reports to the shared Callback: true on 0, false on codes other than -1, and nothing on -1,
 * which leaves the retry dialog to the user. With LoadFlag set, successes start the next request
 * instead of reporting, so Callback fires once at the end. Callback and LoadFlag are static, so a
 * second sequence overwrites the state of one in flight.
 */
using UnityEngine;

public class KUINetwork:MonoBehaviour
{
	public static System.Action<bool> Callback; //回调方法(开启一系列网络请求时，只需最后传入一次回调方法即可)
	public static bool LoadFlag;				//开启一系列网络请求的标记,一系列中最后一个请求最后置此标记为false
	public static int currBuyId = 0;			//点击就购买时记录的id,购买失败时置为0，购买成功时在支付管理类c#中置为0
	//购买失败报什么错，就说明忘了在哪里置0

	#region user
	/// <summary>
	/// 默认帐号密码登录
	/// </summary>
	public static void Login()
	{
		// Set so that LoginCallback continues into FindAll instead of stopping.
		LoadFlag = true;

		KNGUIController.Instance.OpenIndicator();
		KUser.Login(LoginCallback);
	}

	/// <summary>
	/// 传入帐号密码登录
	/// </summary>
	/// <param name="username"></param>
	/// <param name="password"></param>
	public static void Login(string username,string password)
	{
		LoadFlag = true;

		KNGUIController.Instance.OpenIndicator();
		KUser.Login(username,password, LoginCallback);
	}

	/// <summary>
	/// A success with LoadFlag set continues into FindAll. A success without it reports nothing,
	/// and any code other than -1 or 0 reports false.
	/// </summary>
	private static void LoginCallback(int code,string info)
	{	
		CustomCallback(code,info);

		switch(code)
		{
		case -1:
			break;
		case 0:
			if(LoadFlag)
			{
				FindAll();
			}
			break;
		default:
			if(Callback != null)
				Callback(false);
			break;
		}
	}
	
	/// <summary>
	/// 账号密码注册
	/// </summary>
	/// <param name="username"></param>
	/// <param name="password"></param>
	public static void Register(string username,string password)
	{
		// Register leaves LoadFlag alone and reports true on success.
		KNGUIController.Instance.OpenIndicator();
		KUser.Register(username,password,RegisterCallback);
	}

	private static void RegisterCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(Callback!=null)
				Callback(true);
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	/// <summary>
	/// 账号登出
	/// </summary>
	public static void Logout()
	{
		// Opens the login screen first, then sends the logout with no reply handling.
		KNGUIController.Instance.CreateWidget("KLoginWidget",true,true);
		
		KUser.LogOut(null);
	}
	#endregion

	#region findAll
	/// <summary>
	/// 根据LoadFlag决定是否拉取所有数据
	/// </summary>
	public static void FindAll()
	{
		KNGUIController.Instance.OpenIndicator();
		KUser.Find(KPacketFind.FindType.FindAll,FindAllCallback);
	}
	
	/// <summary>
	/// A success with LoadFlag set clears it and reports true once, ending the login sequence.
	/// </summary>
	private static void FindAllCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(LoadFlag)
			{
				LoadFlag = false;
				if(Callback!=null)
					Callback(true);
			}
			else
			{
				if(Callback!=null) //此段落应该不会执行
					Callback(true);
			}
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	/// <summary>
	/// First step of a longer chain. With LoadFlag set, each success moves on through players,
	/// pets, notice, ranking, own user, daily sign and achievements, and only FindRewardCallback
	/// clears LoadFlag and reports. With LoadFlag clear, each step reports on its own.
	/// </summary>
	public static void FindItems()
	{
		KLog.Log("FindItems");

		KNGUIController.Instance.OpenIndicator();
		KUser.FindProps(FindItemCallback);
	}

	private static void FindItemCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(LoadFlag)
			{
				FindPlayers();
			}
			else
			{
				if(Callback!=null)
					Callback(true);
			}
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	public static void FindPlayers()
	{
		KLog.Log("FindPlayers");

		KNGUIController.Instance.OpenIndicator();
		KUser.FindPlayers(FindPlayerCallback);
	}
	
	private static void FindPlayerCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(LoadFlag)
			{
				FindPets();
			}
			else
			{
				if(Callback!=null)
					Callback(true);
			}
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	public static void FindPets()
	{
		KLog.Log("FindPets");

		KNGUIController.Instance.OpenIndicator();
		KUser.FindPets(FindPetCallback);
	}
	
	private static void FindPetCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(LoadFlag)
			{
				FindNotice();
			}
			else
			{
				if(Callback!=null)
					Callback(true);
			}
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	public static void FindNotice()
	{
		KLog.Log("FindNotice");
		
		KNGUIController.Instance.OpenIndicator();
		KUser.FindNotice(FindNoticeCallback);
	}

	private static void FindNoticeCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(LoadFlag)
			{
				FindRanking();
			}
			else
			{
				if(Callback!=null)
					Callback(true);
			}
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	public static void FindRanking()
	{
		KLog.Log("FindRanking");

		KNGUIController.Instance.OpenIndicator();
		KUser.FindRanking(FindRankingCallback);
	}

	private static void FindRankingCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(LoadFlag)
			{
				FindMyself();
			}
			else
			{
				if(Callback!=null)
					Callback(true);
			}
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	public static void FindMyself()
	{
		KLog.Log("FindMyself");

		KNGUIController.Instance.OpenIndicator();
		KUser.FindUser(FindMyselfCallback);
	}

	private static void FindMyselfCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(LoadFlag)
			{
				FindDailyBonus();
			}
			else
			{
				if(Callback!=null)
					Callback(true);
			}
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	public static void FindDailyBonus()
	{
		KLog.Log("FindDailyBonus");

		KNGUIController.Instance.OpenIndicator();
		KUser.FindDailySign(FindDailyBonusCallback);
	}

	private static void FindDailyBonusCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(LoadFlag)
			{
				FindReward();
			}
			else
			{
				if(Callback!=null)
					Callback(true);
			}
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	public static void FindReward()
	{
		KLog.Log("FindReward");

		KNGUIController.Instance.OpenIndicator();
		KUser.FindAchievement(FindRewardCallback);
	}

	private static void FindRewardCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			// End of the step-by-step chain; clearing LoadFlag makes later single requests report
			// directly.
			if(LoadFlag)
			{
				LoadFlag = false;
				if(Callback!=null)
					Callback(true);
			}
			else
			{
				if(Callback!=null) //此段落应该不会执行
					Callback(true);
			}
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}
	#endregion findAll

	#region buy
	/// <summary>
	/// Records the product id before sending. Rmb-priced products go through KShop, and others are
	/// a quantity-1 KUser purchase; both replies land in BuyCallback.
	/// </summary>
	public static void Buy(KPacketBuy.BuyType type,KShopProduct product)
	{
		KNGUIController.Instance.OpenIndicator();
		currBuyId = product.id;

		if(product.currMoneyType == KShopProduct.MoneyType.Rmb)
		{
			KShop.Instance.BuyRmbProduct(product,BuyCallback);
		}
		else
		{
			KUser.Buy(type,product.id,1,BuyCallback);
		}
	}
	
	private static void BuyCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(Callback!=null)
				Callback(true);
			break;
		default:
			if(Callback!=null)
			{
				// On failure currBuyId is reset only when a Callback is registered.
				currBuyId = 0;
				Callback(false);
			}
			break;
		}
	}
	#endregion buy

	public static void Upgrade(KPacketUpgrade.UpgradeType type,int id)
	{
		KNGUIController.Instance.OpenIndicator();
		KUser.Upgrade(type,id,UpgradeCallback);
	}

	private static void UpgradeCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(Callback!=null)
				Callback(true);
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	private static void UnlockCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(Callback!=null)
				Callback(true);
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	public static void GameIn()
	{
		KNGUIController.Instance.OpenIndicator();
		KUser.GameIn(GameInCallback);
	}

	private static void GameInCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(Callback!=null)
				Callback(true);
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	public static void GameOut()
	{
		KNGUIController.Instance.OpenIndicator();
		KUser.GameOut(GameOutCallback);

		// The flag is cleared right after sending, without waiting for the reply.
		if(KGameTempData.Instance!=null)
			KGameTempData.Instance.directlySwitchLevel = false;
	}

	private static void GameOutCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(Callback!=null)
				Callback(true);
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	//补给
	public static void Reward(KPacketReward.RewardType type,int id)
	{
		KNGUIController.Instance.OpenIndicator();
		KUser.Reward(type,id,RewardCallback);
	}
	
	private static void RewardCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(Callback!=null)
				Callback(true);
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	//宠物或成长装备选择
	public static void Select(KPacketSelect.SelectType type,int id)
	{
		// Sent without indicator or callback, so neither CustomCallback nor Callback runs for it.
		KUser.Select(type,id,null);
	}
	
	private static void SelectCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(Callback!=null)
				Callback(true);
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	public static void CDK(string cdk)
	{
		KNGUIController.Instance.OpenIndicator();
		KCDKey.Instance.SetCdKey(cdk,CDKCallback);
	}

	private static void CDKCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(Callback!=null)
				Callback(true);
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	public static void Roulette()
	{
		// Unlike most requests here, no indicator is opened before sending.
		KRoulette.Instance.Rotate(RouletteCallback);
	}

	private static void RouletteCallback(int code,string info)
	{	
		CustomCallback(code,info);
		
		switch(code)
		{
		case -1:
			break;
		case 0:
			if(Callback!=null)
				Callback(true);
			break;
		default:
			if(Callback!=null)
				Callback(false);
			break;
		}
	}

	private static void BuyCoinByStone()
	{
		Buy(KPacketBuy.BuyType.Prop,KShop.Instance.GetRecommandItem());
	}

	/// <summary>
	/// 整个项目统一回调处理
	/// </summary>
	/// <param name="code">客户端随便定义code代表code-1</param>
	/// <param name="info">code对应的描述</param>
	private static void CustomCallback(int code,string info)
	{
		// Runs for every routed reply before the request's own switch, so indicator and dialog
		// handling happen even when no Callback is set.
		KNGUIController.Instance.CheckIndicator();
		
		if(code == -1) //根据code决定返回内容
		{
			// The request-specific callbacks do nothing further on -1, so this dialog is the only
			// reaction.
			KNGUIController.Instance.OpenDialog(info, null, "重试",true);
		}
		else if(code == 0)
		{
			KNGUIController.Instance.CheckDialog();
		}
		else if(code == 3) //处理两种情况(游戏中(包括游戏外返回按键)、pr失败)
		{
	   		// In game, the recommended item is bought. Out of game, the KMonthPackageItem screen
	   		// opens when the online monthPackageRate converts to a nonzero value and product 552
	   		// has a currentCount of 0 or less; otherwise the recommended item is bought as well.
	   		if(KIGameMode.Instance != null && KIGameMode.Instance.isInGame)
			{
				// This purchase starts before the failing request's callback reports false, and
				// its own reply later calls the shared Callback a second time.
				Buy(KPacketBuy.BuyType.Prop,KShop.Instance.GetRecommandItem());
			}
			else
			{
				int _packageRate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig("monthPackageRate"));
				KShopProduct _p = KShop.Instance.GetProductByID(552);
				if(_packageRate!=0 && _p.currentCount<=0)
				{
					KNGUIController.Instance.CreateWidget("KMonthPackageItem",false,true);
				}
				else
				{
					Buy(KPacketBuy.BuyType.Prop,KShop.Instance.GetRecommandItem());
				}
			}
		}
		else if(code == 4)
		{
			//钻石不足
			Buy(KPacketBuy.BuyType.Prop,KShop.Instance.GetRecommandItem());
		}
		else if(code == 6)
		{
			//重连到主场景
			KLaunch.LoadLevel("mainScene");
		}
		else if(code == 14) //野外生命不足，即game out(code==2)，自动购买一瓶生命类道具
		{
			KShopProduct _p = KShop.Instance.GetProduct("lifePack");
			Buy(KPacketBuy.BuyType.Prop,_p);
		}
		else if(code==5 || code == 26 || code == 27 || code == 28 || code == 29)
		{
			KNGUIController.Instance.OpenDialog(info, null, "知道了",false);
		}
		else //统一处理其他情况
		{
			KNGUIController.Instance.OpenDialog(info, null, "知道了",false);
		}
	}
}
