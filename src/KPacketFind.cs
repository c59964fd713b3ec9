/*
 * Builds one request that asks the server for several kinds of saved player state, then applies
 * the reply to the client-side singletons. The caller picks sections with a FindType bit mask, and
 * GenerateData turns each set bit into a request key. HandlingData reads back only the sections
 * present in the reply and updates KShop items, KMissionManager missions, KUser fields and
 * KDailySign. Sections are independent, so a reply that lacks one leaves that state untouched, and
 * the success callback fires after every present section is applied.
 */
using UnityEngine;
using System.Collections;

public class KPacketFind : KNetPacket
{
	// query type
	public enum FindType: int {
		/// <summary>
		/// Each member is one bit, so values combine with |. For example, Pet | Prop is 0x000A and
		/// asks for pets and props, while FindAll is 0xFF, the OR of all eight bits.
		/// </summary>
		Account 	= 0x0001,
		Pet 		= 0x0002,
		Player 		= 0x0004,
		Prop 		= 0x0008,
		DaySign 	= 0x0010,
		Notice		= 0x0020,
		Ranking		= 0x0040,
		Achievement 	= 0x0080,
		FindAll		= 0x00FF
	}
	
	// packet key
	public const string actorsKey = "actors";
	/// <summary>
	/// Each section is requested and read back under the same key, so renaming a key changes both
	/// the request and the reply parsing.
	/// </summary>
	public const string petsKey = "pets";
	public const string tasksKey = "tasks";
	public const string goalsKey = "goals";
	public const string activitiesKey = "activities";
	public const string accountKey = "account";
	public const string noticeKey = "notice";
	public const string propsKey = "props";
	public const string rankingKey = "rank";
	public const string daySignKey = "sign";
	public const string finishKey = "finish";
	
	// query what
	private FindType _findType;
	
	// query what and call back
	public KPacketFind (FindType findType, System.Action<int, string> callback) 
		: base(callback)
	{
		_findType = findType;
	}
	
	// FIN
	public override int GetCode ()
	{
		// The request code is fixed and does not vary with the find type.
		return 71000;
	}
	
	// set packet data
	public override void GenerateData ()
	{
		// Lets the base class fill its common fields first, then adds one key per set bit. The
		// values ("all" or 0) are only markers; the presence of a key is what selects the section.
		base.GenerateData ();
		if((_findType & FindType.Account) != 0) {
			_dataTable[accountKey] = "all";
		}
		if((_findType & FindType.Pet) != 0) {
			_dataTable[petsKey] = 0;
		}
		if((_findType & FindType.Player) != 0) {
			_dataTable[actorsKey] = 0;
		}
		if((_findType & FindType.Prop) != 0) {
			_dataTable[propsKey] = 0;
		}
		if((_findType & FindType.Notice) != 0) {
			_dataTable[noticeKey] = 0;
		}
		if((_findType & FindType.Ranking) != 0) {
			_dataTable[rankingKey] = 0;
		}
		if((_findType & FindType.DaySign) != 0) {
			_dataTable[daySignKey] = 0;
		}
		// One Achievement bit asks for three sections at once: goals, tasks and activities.
		if((_findType & FindType.Achievement) != 0) {
			_dataTable[goalsKey] = 0;
			_dataTable[tasksKey] = 0;
			_dataTable[activitiesKey] = 0;
		}
	}
	
	// handing data
	public override bool HandlingData (Hashtable data)
	{
		// Sections are applied only when the base class accepts the reply; otherwise no state
		// changes and false is returned.
		if (base.HandlingData (data)) {
			
			// ============================================ loading data !!!!
			
			// *) load player's data
			if(data.ContainsKey(actorsKey)) {
				Hashtable t = data[actorsKey] as Hashtable;
				if(t!= null) {
					// Reply keys are ids sent as strings and converted with KUtils.ToInt. An id
					// with no matching shop entry is skipped.
					foreach(DictionaryEntry kv in t) {
						int id = KUtils.ToInt( (string)kv.Key );
						Hashtable obj = (Hashtable)kv.Value;
						
						// loading
						KShopPlayer pshop = KShop.Instance.GetPlayer(id);
						if(pshop != null){
							// A player listed in the reply counts as owned, so it is unlocked
							// before its level is applied.
							pshop.itemLocked = false;
							// The cast unboxes, so the level must arrive as a boxed int; otherwise
							// an InvalidCastException stops the rest of the handling, including
							// the callback.
							int lv = (int)obj[levelKey];
							pshop.LoadLevel(lv);
						}
					}
				}
			}
			
			// *) load pet's data
			if(data.ContainsKey(petsKey)) {
				Hashtable t = data[petsKey] as Hashtable;
				if(t!= null) {
					foreach(DictionaryEntry kv in t) {
						int id = KUtils.ToInt( (string)kv.Key );
						Hashtable obj = (Hashtable)kv.Value;
						
						// loading
						KShopPet pshop = KShop.Instance.GetPet(id);
						if(pshop != null){
							pshop.itemLocked = false;
							int lv = (int)obj[levelKey];
							pshop.LoadLevel(lv);
						}
					}
				}
			}
			
			// *) load prop's data
			if(data.ContainsKey(propsKey)) {
				Hashtable t = data[propsKey] as Hashtable;
				if(t!= null) {
					foreach(DictionaryEntry kv in t) {
						int id = KUtils.ToInt( (string)kv.Key );
						
						// loading
						KShopProp pshop = KShop.Instance.GetProp(id);
						if(pshop != null){
							Hashtable obj = (Hashtable)kv.Value;
							// Each field is optional and type-dependent: the count applies to
							// every prop, the level only to a KShopUpgradeProduct, and the effect
							// index only to a KShopSuperBox. Other props ignore the last two.
							if(obj.ContainsKey(numberKey)) {
								pshop.LoadCount((int)obj[numberKey]);
							}
							if(obj.ContainsKey(levelKey)) {
								KShopUpgradeProduct upgrade = pshop as KShopUpgradeProduct;
								if(upgrade != null) {
									upgrade.LoadLevel((int)obj[levelKey]);
								}
							}
							// load effect
							if(obj.ContainsKey(effectKey)) {
								KShopSuperBox superBox = pshop as KShopSuperBox;
								if(superBox != null) {
									superBox.currIndex = (int)obj[effectKey];
								}
							}
						}
					}
				}
			}
			
			// *) load goal's data, achievement
			if(data.ContainsKey(goalsKey)) {
				Hashtable t = data[goalsKey] as Hashtable;
				if(t!= null) {
					foreach(DictionaryEntry kv in t) {
						// Entries that are not tables, and ids the mission manager does not
						// return, are skipped instead of failing the reply.
						Hashtable obj = kv.Value as Hashtable;
						if(obj==null) continue;
						int id = KUtils.ToInt( (string)kv.Key );
						
						// loading
						KMission mi = KMissionManager.Instance.GetAchievementByID(id);
						if(mi == null) continue;
						if(obj.ContainsKey("award")) {
							mi.rewarded = (bool)obj["award"];
						}
						if(obj.ContainsKey(numberKey)) {
							mi.currValue = (int)obj[numberKey];
						}
					}
				}
			}
			
			// *) load task's data
			if(data.ContainsKey(tasksKey)) {
				Hashtable t = data[tasksKey] as Hashtable;
				if(t!= null) {
					foreach(DictionaryEntry kv in t) {
						Hashtable obj = kv.Value as Hashtable;
						if(obj==null) continue;
						int id = KUtils.ToInt( (string)kv.Key );
						
						// loading
						KMission mi = KMissionManager.Instance.GetDailyByID(id);
						if(mi == null) continue;
						if(obj.ContainsKey("award")) {
							mi.rewarded = (bool)obj["award"];
						}
						if(obj.ContainsKey(numberKey)) {
							mi.currValue = (int)obj[numberKey];
						}
					}
				}
			}
			
			// *) load account data
			if(data.ContainsKey(accountKey)) {
				Hashtable t = data[accountKey] as Hashtable;
				if(t!= null) {
					int lvExp = (int)t[expKey];
					int lvBase = (int)t[levelKey];
					// Level and exp are packed into one float, with exp read as hundredths: level
					// 5 and exp 37 give 5.37.
					KUser.userLevel = (float)lvBase + ((float)lvExp * 0.01f);	
					KUser.gameLife = (int)t[lifeKey];
					KUser.highScore = (int)t[hiScoreKey];
					KUser.monthScore = (int)t[scoreKey];
				} 
			}
			
			// *) load notice
			if(data.ContainsKey(noticeKey)) {
				KUser.gameNotice = (string)data[noticeKey];
			}
			
			// *) load day sign data
			if(data.ContainsKey(daySignKey)) {
				Hashtable t = data[daySignKey] as Hashtable;
				// Unlike the other sections, this table is not null-checked, so a day-sign section
				// must be a table holding int day and status values.
				int nDay = (int)t[dayKey];
				int nStat = (int)t[statusKey];
				ArrayList aList = t[awardsKey] as ArrayList;
				// When KDailySign.Instance tests false, the section is parsed but nothing is
				// stored.
				if(KDailySign.Instance) {
					KDailySign.Instance.currDay = nDay;
					KDailySign.Instance.currStatus = nStat;
					// Awards are rebuilt from scratch, but the array is replaced only when the
					// reply carries an award list, so a missing list keeps the old awards.
					ArrayList newList = new ArrayList();
					if(aList != null) {
						foreach(Hashtable h in aList) {
							KDailySign.Award aw = new KDailySign.Award();
							
							// load normal
							if(h.ContainsKey(coinKey)) {
								aw.coin = (int)h[coinKey];
							}
							if(h.ContainsKey(gemKey)) {
								aw.stone = (int)h[gemKey];
							}
							if(h.ContainsKey(propIDKey)) {
								int id = (int)h[propIDKey];
							  	// Resolves the award's prop id to the shop's prop entry, so the
							  	// award holds the shop object rather than the number.
							  	aw.shopProp = KShop.Instance.GetProp(id);
							}
							newList.Add(aw);
						}
						KDailySign.Instance.awards = (KDailySign.Award[])newList.ToArray(typeof(KDailySign.Award));
					}
				}
			}
			
			// ============================================ callback
			SuccessCallBack();
			return true;
		}
		return false;
	}
}
