/*
 * Static account and progress store: most properties read and write keyed values through
 * KGameState, a few live only in memory, and the selection checks look items up in KShop.
 * AddUserLevel turns gained experience into a fractional level with ExpToLevelUp, clamps it to the
 * userProperty level count, and pays coins for each level crossed. Every network command reads
 * KConfig's solution, which is LocalA when no KConfig exists. In Online mode it builds a packet,
 * initialises it and queues it on KNetProcessor with the caller's callback. Local modes update
 * state directly and call back with code 0.
 */
using UnityEngine;
/// <summary>
/// 用户，用户按绑定、未绑定分开处理。
/// 用户和游戏区分开。用户的经验与游戏经验也要区分开。
/// </summary>
public class KUser : MonoBehaviour {
	/// <summary>
	/// 账号ID
	/// </summary>
	public static int accountID
	{
		// Persisted through KGameState under a short key; unlike d_key and the flag properties
		// below, this setter does not call KGameState.Save().
		get { return KGameState.GetInt("acc_id");}
		set { KGameState.SetInt("acc_id",value);}
	}
	/// <summary>
	/// 账户验证码
	/// </summary>
	public static string accountToken
	{
		get { return KGameState.GetString("acc_token");}
		set { KGameState.SetString("acc_token",value);}
	}
	
	/// <summary>
	/// 账号名字
	/// </summary>
	public static string accountName
	{
		get { return KGameState.GetString("acc_name");}
		set { KGameState.SetString("acc_name",value);}
	}
	
	/// <summary>
	/// Read by the parameterless Login together with accountName and sent in the login packet.
	/// </summary>
	public static string accountPswd
	{
		get { return KGameState.GetString("acc_pw");}
		set { KGameState.SetString("acc_pw",value);}
	}
	
    public static string accountDKey
    {
        get { return KGameState.GetString("d_key"); }
        set { 
            // Save() is called right after the write, so the new value is committed at once rather
            // than with a later save.
            KGameState.SetString("d_key",value);
            KGameState.Save();
        }
    }
	
	/// <summary>
	/// 账户是否绑定
	/// </summary>
	public static bool accountBind{ get; set;}
	/// <summary>
	/// 账户是否第一次游戏
	/// </summary>
	public static bool accountFirst { get; set;}
	/// <summary>
	/// 账户是否登录
	/// </summary>
	public static bool accountLogin { get; set;}
	
	/// <summary>
	/// 游戏ID，服务器使用。
	/// </summary>
	public static int gameID { get; set;}
	
	/// <summary>
	/// 游戏指导
	/// </summary>
	public static bool gameGuided
	{
		// Stored as int 1 or 0; a missing key reads as the default 0, i.e. false.
		get { return KGameState.GetInt("g_gd", 0) == 1;}
		set { 
            KGameState.SetInt("g_gd", value?1:0);
            KGameState.Save();
        }
	}
	
    /// <summary>
	/// 游戏是否进入过.
	/// </summary>
	public static bool gameEntered
	{
		get { return KGameState.GetInt("gameEntered_www", 0) == 1;}
		set { 
            KGameState.SetInt("gameEntered_www", value ? 1 : 0);
            KGameState.Save();
        }
	}
	
	public static bool hasFile
	{
		get { return KGameState.GetInt("hasFile_www", 0) == 1;}
		set { 
            KGameState.SetInt("hasFile_www", value ? 1 : 0);
            KGameState.Save();
        }
	}
	
    public static int firstCharge
    {
        // Plain int counter with default 0, saved on every set.
        get { return KGameState.GetInt("firstCharge_www", 0); }
        set
        {
            KGameState.SetInt("firstCharge_www", value);
            KGameState.Save();
        }
    }

    public static int firstBuy
    {
        get { return KGameState.GetInt("firstBuy_bin", 0); }
        set
        {
            KGameState.SetInt("firstBuy_bin", value);
            KGameState.Save();
        }
    }

    public static bool hasFirstBuy
    {
        get { return KGameState.GetInt("hasFirstBuy_bin", 0) == 1; }
        set
        {
            KGameState.SetInt("hasFirstBuy_bin", value ? 1 : 0);
            KGameState.Save();
        }
    }

	/// <summary>
	/// 游戏公告
	/// </summary>
	public static string gameNotice
	{
		get { string notice =  KGameState.GetString("g_nt"); return notice;}
		set { KGameState.SetString("g_nt", value);}
	}
	
	/// <summary>
	/// 选定的宠物
	/// </summary>
	public static string selectPet
	{
		get { return KGameState.GetString("st_pet"); }
		set { KGameState.SetString("st_pet", value);}
	}
	
	/// <summary>
	/// 选定的主人公
	/// </summary>
	public static string selectPlayer
	{
		get { return KGameState.GetString("st_ply"); }
		set { KGameState.SetString("st_ply",value);}
	}
	
	/// <summary>
	/// 选定的宠物
	/// </summary>
	public static bool selectPetIsUpgradeFull
	{
		get
		{ 
			// Resolves the saved pet name through KShop; returns false when no matching pet is
			// found.
			string petName = selectPet;
			KShopPet  _pet = KShop.Instance.GetPet(petName);
			if (_pet)
			{
				return _pet.isUpgradeFull;
			}
			return false;
		}
	}
	
	/// <summary>
	/// 选定的主人公
	/// </summary>
	public static bool selectPlayerIsFull
	{
		get
		{ 
			string playerName = selectPlayer;
			KShopPlayer  player = KShop.Instance.GetPlayer(playerName);
			if (player)
			{
				// Fixed level check: true from level 30 upward, separate from the shop's
				// isUpgradeFull flag used by selectPlayerIsUpgradeFull.
				return (player.currLevel >= 30);
			}
			return false;
		}
	}
	
	/// <summary>
	/// 选定的主人公
	/// </summary>
	public static bool selectPlayerIsUpgradeFull
	{
		get
		{ 
			string playerName = selectPlayer;
			KShopPlayer  player = KShop.Instance.GetPlayer(playerName);
			if (player)
			{
				return player.isUpgradeFull;
			}
			return false;
		}
	}
	
	/// <summary>
	/// 最高分记录
	/// </summary>
	public static int highScore
	{ 
		get { return KGameState.GetInt("h_sc"); }
		set { KGameState.SetInt("h_sc",value);}
	}
	
	/// <summary>
	/// 本月最高得分
	/// </summary>
	public static int monthScore
	{
		get { return KGameState.GetInt("w_sc"); }
		set { KGameState.SetInt("w_sc",value);}
	}
	
	/// <summary>
	/// 玩家的等级
	/// </summary>
	public static float userLevel
	{ 
		get { 
			// The cap is the number of levels defined for the userProperty purchasing item. A
			// stored value at or above it is written back clamped, so a read can modify saved
			// data. Example: with 20 defined levels, a stored 23.4 becomes 20.
			int _max = KPurchasingItemManager.Instance.GetPurchasingItemByName("userProperty").itemLevels.Length;
			if(KGameState.GetFloat("p_lv") >= _max)
			{
				KGameState.SetFloat("p_lv",_max);
			}
			return KGameState.GetFloat("p_lv"); }
		// The integer part is the level and the fraction is progress through it; AddUserLevel
		// writes values in this form.
		set { KGameState.SetFloat("p_lv",value);}
	}
	
	/// <summary>
	/// 玩家的经验
	/// </summary>
	public static int userExp
	{ 
		get { return KGameState.GetInt("u_exp"); }
		set { KGameState.SetInt("u_exp",value);}
	}
	
	/// <summary>
	/// 生命
	/// </summary>
	public static int gameLife
	{
		// Delegates to KLife rather than to KGameState.
		get { return KLife.Life; }
		set { KLife.Life = value;}
	}
		
	public static int ranking
	{
		get { return KGameState.GetInt("ranking"); }
		set { KGameState.SetInt("ranking",value);}
	}
	
	/// <summary>
	/// 复活次数
	/// </summary>
	public static int reliveCount
	{
		// Held only in memory, like the other auto-properties here, and never written to
		// KGameState.
		get; set;
	}
	
	/// <summary>
	/// 是否有新的成就
	/// </summary>
	public static bool hasNewAchivement
	{
		get; set;
	}
	
	public static bool hasNewDaily
	{
		get; set;
	}
	
	/// <summary>
	/// Adds exp to the fractional userLevel and returns the new value. The current level's cost is
	/// ExpToLevelUp(level), and the experience already spent on it is the fraction times that cost.
	/// Example: userLevel 1.5 with exp 100 gives cost 120.36, spent 60.18, left 60.18 and surplus
	/// 39.82. The loop enters level 2 (cost 241.215), the surplus goes negative and is restored to
	/// 39.82, giving 2 + 39.82/241.215 ≈ 2.165.
	/// </summary>
	public static float AddUserLevel(int exp)
	{
		float currentExp = userLevel;
		int currentLevel = (int)currentExp;
		int startLevel = currentLevel;
		float levelExp = KUser.ExpToLevelUp(currentLevel);
        //已经消耗了的当前等级的经验
        float consumedExp = (currentExp - currentLevel) * levelExp;
        //当前等级剩下的经验
        float leftExp = levelExp - consumedExp;
        //添加的经验
        float addExp = exp;
        //与当前等级剩下的经验的差值
        float dValue = addExp - leftExp;
        
        //不能升级
        if (dValue <= 0f)
        {
            currentExp = currentLevel + (consumedExp + addExp) / levelExp;
        }
        else
        {
            // Each pass enters the next level and pays its full cost from the surplus; the loop
            // stops once the surplus is used up.
            do
            {
                currentLevel += 1;
                dValue -= KUser.ExpToLevelUp(currentLevel);
            } while (dValue > 0f);

            // A negative remainder means the last level entered was not completed, so its cost is
            // added back to get the progress inside it. A remainder of exactly 0 leaves progress
            // at 0.
            if (dValue < 0f)
            {
                dValue += KUser.ExpToLevelUp(currentLevel);
            }

            currentExp = currentLevel + dValue / KUser.ExpToLevelUp(currentLevel);
        }
		
		int maxLevel = KPurchasingItemManager.Instance.GetPurchasingItemByName("userProperty").itemLevels.Length;
        // Same userProperty level-count limit that the userLevel getter applies.
        if (currentExp >= maxLevel)
        {
            currentExp = maxLevel;
        }
		
        KUser.userLevel = currentExp;
		
		// Counts the whole levels gained in this call. Each new level from startLevel+1 to the
		// final one pays its UserUpgradeRewardValue, truncated to int, and the total goes to coins
		// with a single dialog. In the example above only level 2 pays.
		int deltaLevel = (int)currentExp - startLevel;
		int rewardCoin = 0;
		for(int i = 0 ; i < deltaLevel ; i++)
		{
			int value = (int)KPurchasingItemManager.Instance.UserUpgradeRewardValue(startLevel + i + 1);
			rewardCoin += value;
		}
		if(rewardCoin > 0)
		{
			KGameState.Coin += rewardCoin;
			KNGUIController.Instance.OpenItemDialog(null,"升级啦！恭喜你获得了",1,"coinPack2","x"+rewardCoin,string.Empty,string.Empty, string.Empty, string.Empty);
		} 
		
        return currentExp;
	}
	
	/// <summary>
	/// Cost to go from level to level+1 is 0.045·(level+1)³ + 120·level. Example: level 1 costs
	/// 0.045·8 + 120 = 120.36, level 2 costs 1.215 + 240 = 241.215, and level 0 costs only 0.045.
	/// </summary>
	public static float ExpToLevelUp(int level)
	{
		float _coes = level + 1;
		return 0.045f * _coes * _coes * _coes + 120 * level;
	}
	
	public static float ExpToLevel(int level)
	{
		int _coes = level - 1;

		// The bracketed product is computed in int, so the division by 4 truncates before the
		// 0.045 factor. For level 3: _coes is 2, 2·2·3·3/4 = 9, giving 0.405 + 480 = 480.405.
		float result = 0.045f * (_coes * _coes * level * level / 4) + 120 * (_coes * _coes);
		
		return result;
	}
    
    #region Network Command
    
	/// <summary>
	/// 登入游戏
	/// </summary>
	public static void Login(System.Action<int,string> callback)
	{
		
		// LocalA is the fallback when no KConfig instance exists; every command method below opens
		// with this same selection.
		KConfig.Solution solution = KConfig.Solution.LocalA;
		if(KConfig.Instance)
		{
			solution = KConfig.Instance.solution;
		}
		
		if (solution == KConfig.Solution.Online)
		{
			if(KNetProcessor.Instance)
			{
				//accountFirst是否第一次登录
				accountFirst = string.IsNullOrEmpty(accountName);
				
				// The packet carries the callback. In Online mode without a KNetProcessor instance
				// nothing is queued and the callback is not called.
				KPacketLogin p = new KPacketLogin(KPacketLogin.LoginType.Login,callback);
				p.Init(accountName,accountPswd);
                
				KNetProcessor.Instance.AddCommand(p);
			}
		}
		else if(solution == KConfig.Solution.LocalB)
		{
			// LocalB queues a verification packet instead of a login packet.
			KPacketVerification p = new KPacketVerification(callback);
            KNetProcessor.Instance.AddCommand(p);
		}
		else
		{
			if(callback != null)
			{
                // Other modes report success immediately with code 0 and do not change
                // accountLogin.
                callback(0, localMessage);
			}
		}
	}
	
    /// <summary>
    /// Message passed to callbacks for every locally handled success.
    /// </summary>
    private const string localMessage = "localMessage";
    
	public static void Login(string accName,string accPw, System.Action<int,string> callback)
	{
		KConfig.Solution solution = KConfig.Solution.LocalA;
		if(KConfig.Instance)
		{
			solution = KConfig.Instance.solution;
		}
		
		if (solution == KConfig.Solution.Online)
		{
			if(KNetProcessor.Instance)
			{
				KPacketLogin p = new KPacketLogin(KPacketLogin.LoginType.Login,callback);
				p.Init(accName,accPw);
				KNetProcessor.Instance.AddCommand(p);
			}
		}
		else
		{
			// Offline, this overload marks the user as logged in directly, unlike the
			// parameterless Login.
			accountLogin = true;
			if(callback != null)
			{
				callback(0, localMessage);
			}
		}
	}
	/// <summary>
	/// 退出游戏
	/// </summary>
	public static void LogOut(System.Action<int,string> callback)
	{
		// Only clears the in-memory login flag; the callback is not called.
		accountLogin = false;
	}
	
	/// <summary>
	/// 注册
	/// </summary>
	public static void Register(string accName,string accPw, System.Action<int,string> callback)
	{
		KConfig.Solution solution = KConfig.Solution.LocalA;
		if(KConfig.Instance)
		{
			solution = KConfig.Instance.solution;
		}
		
		if (solution == KConfig.Solution.Online)
		{
			if(KNetProcessor.Instance)
			{
				// Same packet type as login, distinguished by LoginType.Register.
				KPacketLogin p = new KPacketLogin(KPacketLogin.LoginType.Register,callback);
				p.Init(accName,accPw);
				KNetProcessor.Instance.AddCommand(p);
			}
		}
		else
		{
			if(callback != null)
			{
				callback(0, localMessage);
			}
		}
	}
	
	/// <summary>
	/// 道具购买
	/// </summary>
	public static void Buy(KPacketBuy.BuyType buyType, int id, int count, System.Action<int,string> callback)
	{
		KConfig.Solution solution = KConfig.Solution.LocalA;
		if(KConfig.Instance)
		{
			solution = KConfig.Instance.solution;
		}
		
		if (solution == KConfig.Solution.Online)
		{
			if(KNetProcessor.Instance)
			{
				KPacketBuy p = new KPacketBuy(buyType,callback);
				p.Init(id,count);
				KNetProcessor.Instance.AddCommand(p);
			}
		}
		else
		{
			if(KShop.Instance)
			{
				// Local purchase resolves the product by id and hands it, with the callback, to
				// KShop.BuyProduct.
				KShopProduct p = KShop.Instance.GetProductByID(id);
				KShop.Instance.BuyProduct(p,callback);
			}
		}
	}
	
	/// <summary>
	/// 查找
	/// </summary>
	public static void Find(KPacketFind.FindType findType, System.Action<int,string> callback)
	{
		KConfig.Solution solution = KConfig.Solution.LocalA;
		if(KConfig.Instance)
		{
			solution = KConfig.Instance.solution;
		}
		
		if (solution == KConfig.Solution.Online)
		{
			if(KNetProcessor.Instance)
			{
				KNetProcessor.Instance.AddCommand(new KPacketFind(findType,callback));
			}
		}
		else
		{
			// FindType is tested as a bit flag, so any request that includes Notice triggers the
			// notice text fetch. The callback then reports success whatever was asked.
			if((findType & KPacketFind.FindType.Notice) != 0)
			{
				KPlatform.Instance.GetOnlineNoticeText();
			}
			if(callback != null)
			{
				callback(0, localMessage);
			}
		}
	}
	
	/// <summary>
	/// 查找宠物
	/// </summary>
	public static void FindPets(System.Action<int,string> callback)
	{
		// Unlike Find, these lookups ignore the solution setting. They queue a packet whenever
		// KNetProcessor exists and otherwise call back with code 0 and an empty message.
		if(KNetProcessor.Instance)
		{
			KNetProcessor.Instance.AddCommand(new KPacketFind(KPacketFind.FindType.Pet,callback));
		}
		else
		{ 
			if(callback != null)
			{
				callback(0, string.Empty);
			}
		}
	}
	
	/// <summary>
	/// 查找玩家
	/// </summary>
	public static void FindPlayers(System.Action<int,string> callback)
	{
		if(KNetProcessor.Instance)
		{
			KNetProcessor.Instance.AddCommand(new KPacketFind(KPacketFind.FindType.Player,callback));
		}
		else
		{ 
			if(callback != null)
			{
				callback(0, string.Empty);
			}
		}
	}
	
	/// <summary>
	/// 查找道具
	/// </summary>
	public static void FindProps(System.Action<int,string> callback)
	{
		if(KNetProcessor.Instance)
		{
			KNetProcessor.Instance.AddCommand(new KPacketFind(KPacketFind.FindType.Prop,callback));
		}
		else
		{ 
			if(callback != null)
			{
				callback(0, string.Empty);
			}
		}
	}
	
	/// <summary>
	/// 查找用户
	/// </summary>
	public static void FindUser(System.Action<int,string> callback)
	{
		if(KNetProcessor.Instance)
		{
			KNetProcessor.Instance.AddCommand(new KPacketFind(KPacketFind.FindType.Account,callback));
		}
		else
		{ 
			if(callback != null)
			{
				callback(0, string.Empty);
			}
		}
	}
	
	/// <summary>
	/// 查找成就
	/// </summary>
	public static void FindAchievement(System.Action<int,string> callback)
	{
		if(KNetProcessor.Instance)
		{
			KNetProcessor.Instance.AddCommand(new KPacketFind(KPacketFind.FindType.Achievement,callback));
		}
		else
		{ 
			if(callback != null)
			{
				callback(0, string.Empty);
			}
		}
	}
	
	/// <summary>
	/// 查找每日签到
	/// </summary>
	public static void FindDailySign(System.Action<int,string> callback)
	{
		if(KNetProcessor.Instance)
		{
			KNetProcessor.Instance.AddCommand(new KPacketFind(KPacketFind.FindType.DaySign,callback));
		}
		else
		{ 
			if(callback != null)
			{
				callback(0, string.Empty);
			}
		}
	}
	
	/// <summary>
	/// 查找游戏公告
	/// </summary>
	public static void FindNotice(System.Action<int,string> callback)
	{
		if(KNetProcessor.Instance)
		{
			KNetProcessor.Instance.AddCommand(new KPacketFind(KPacketFind.FindType.Notice,callback));
		}
		else
		{ 
			if(callback != null)
			{
				callback(0, string.Empty);
			}
		}
	}
	
	/// <summary>
	/// 查找排行榜
	/// </summary>
	public static void FindRanking(System.Action<int,string> callback)
	{
		// Goes through Find, so ranking lookups follow the solution setting.
		Find(KPacketFind.FindType.Ranking, callback);
	}
	
	/// <summary>
	/// 通过使用道具来游戏
	/// </summary>
	public static void GameIn(System.Action<int,string> callback)
	{
		KConfig.Solution solution = KConfig.Solution.LocalA;
		if(KConfig.Instance)
		{
			solution = KConfig.Instance.solution;
		}
		
		if (solution == KConfig.Solution.Online)
		{
			if(KNetProcessor.Instance)
			{
				KNetProcessor.Instance.AddCommand(new KPacketGame(KPacketGame.GameType.In,callback));
			}
		}
		else
		{
			// Costs come from the level about to load, KLevelManager.loadLevel.
			int rLife = KLevelManager.Instance.loadLevel.requiredLife;
			int rCoin = KLevelManager.Instance.loadLevel.requiredMoney;
			
			// The coin check is evaluated first, and KLife.Use runs only after it succeeds. Coins
			// are deducted only when both pass; otherwise code 14 is reported.
			if (KGameState.Coin >= rCoin && KLife.Use(rLife))
			{
				KGameState.Coin -= rCoin;
				if (callback != null)
	            {
	                callback(0, localMessage);
	            }
			}
			else
			{
				if (callback != null)
				{
					callback(14, "体力不足，请去道具商城购买");
				}
			}
		}
		
	}
	
	/// <summary>
	/// 游戏结束报告分数
	/// </summary>
	public static void GameOut(System.Action<int,string> callback)
	{
		
		KConfig.Solution solution = KConfig.Solution.LocalA;
		if(KConfig.Instance)
		{
			solution = KConfig.Instance.solution;
		}
		
		if (solution == KConfig.Solution.Online)
		{
			if(KNetProcessor.Instance)
			{
				KNetProcessor.Instance.AddCommand(new KPacketGame(KPacketGame.GameType.Out,callback));
			}
		}
		else
		{
			// Best totals only rise: a highScore of 800 with a gameScore of 500 keeps 800.
			highScore = Mathf.Max(highScore, KGameManager.Instance.gameScore);

			monthScore = Mathf.Max(monthScore, KGameManager.Instance.gameScore);

			KGameState.Coin += KGameManager.Instance.gameCoin;
			// Leaderboard gain is score/10000 plus 5, truncated. A score of 52,000 adds (int)10.2
			// = 10, and any score below 10,000 still adds 5.
			KLeaderboard.Instance.myScore += (int)(KGameManager.Instance.gameScore * 0.0001f + 5f);

			// Mission processing runs after score and coins are updated and before the callback.
			KMissionManager.Instance.ProcessGameOutEvent();
			if (callback != null)
			{
                callback(0, localMessage);
			}
		}
	}
	
	/// <summary>
	/// 领取奖励
	/// </summary>
	public static void Reward(KPacketReward.RewardType rewardType, int id, System.Action<int,string> callback)
	{
		KConfig.Solution solution = KConfig.Solution.LocalA;
		if(KConfig.Instance)
		{
			solution = KConfig.Instance.solution;
		}
		
		if (solution == KConfig.Solution.Online)
		{
			if(KNetProcessor.Instance)
			{
				KPacketReward p = new KPacketReward(rewardType,callback);
				p.Init(id);
				KNetProcessor.Instance.AddCommand(p);
			}
		}
		else
		{
            // Each reward type is checked separately. Mission rewards set the rewarded flag only
            // when the id is found, yet the callback reports success either way.
            if (rewardType == KPacketReward.RewardType.DaySign)
            {
                if (KDailySign.Instance)
                {
                    KDailySign.Instance.Sign();
                }
            }

            if (rewardType == KPacketReward.RewardType.Achievement)
            {
                KMission m = KMissionManager.Instance.GetAchievementByID(id);
                if (m != null)
                {
                    m.rewarded = true;
                }
            }

            if (rewardType == KPacketReward.RewardType.Daily)
            {
                KMission m = KMissionManager.Instance.GetDailyByID(id);
                if (m != null)
                {
                    m.rewarded = true;
                }
            }

            if (rewardType == KPacketReward.RewardType.Mile)
            {
                KMission m = KMissionManager.Instance.GetMileByID(id);
                if (m != null)
                {
                    m.rewarded = true;
                }
            }

			if (callback != null)
			{
                callback(0, localMessage);
			}
		}
	}
    
    /// <summary>
    /// 选择宠物或者玩家
    /// </summary>
	public static void Select(KPacketSelect.SelectType selectType, int id, System.Action<int,string> callback)
	{
		KConfig.Solution solution = KConfig.Solution.LocalA;
		if(KConfig.Instance)
		{
			solution = KConfig.Instance.solution;
		}
		
		if (solution == KConfig.Solution.Online)
		{
			if(KNetProcessor.Instance)
			{
				KPacketSelect p = new KPacketSelect(selectType,callback);
				p.Init(id);
				KNetProcessor.Instance.AddCommand(p);
			}
		}
		else
		{
			// Offline selection only reports success and leaves selectPet and selectPlayer
			// unchanged; those are set by KPacketSelect when an online response is handled.
			if(callback != null)
			{
                callback(0, localMessage);
			}
		}
	}

	/// <summary>
	/// 升级宠物或者玩家属性
	/// </summary>
	public static void Upgrade(KPacketUpgrade.UpgradeType upgradeType, int id, System.Action<int,string> callback)
	{
		KConfig.Solution solution = KConfig.Solution.LocalA;
		if(KConfig.Instance)
		{
			solution = KConfig.Instance.solution;
		}
		
		if (solution == KConfig.Solution.Online)
		{
			if(KNetProcessor.Instance)
			{
				KPacketUpgrade p = new KPacketUpgrade(upgradeType,callback);
				p.Init(id);
				KNetProcessor.Instance.AddCommand(p);
			}
		}
		else
		{
            // The three Full types route to UpgradeFullProduct and all others to UpgradeProduct.
            // If the id does not resolve to a KShopUpgradeProduct, nothing happens and the
            // callback is not called.
            if (upgradeType == KPacketUpgrade.UpgradeType.PropFull
                || upgradeType == KPacketUpgrade.UpgradeType.PetFull
                || upgradeType == KPacketUpgrade.UpgradeType.PlayerFull
                )
            {
                if (KShop.Instance)
                {
                    KShopUpgradeProduct p0 = KShop.Instance.GetProductByID(id) as KShopUpgradeProduct;
                    if (p0 != null)
                    {
                        KShop.Instance.UpgradeFullProduct(p0, callback);
                    }
                }
            }
            else
            {
                if (KShop.Instance)
                {
                    KShopUpgradeProduct p = KShop.Instance.GetProductByID(id) as KShopUpgradeProduct;
                    if (p != null)
                    {
                        KShop.Instance.UpgradeProduct(p, callback);
                    }
                }
            }
		}
	}
    
    #endregion
}
