/*
 * Describes one mission built from a JSON table or a comma-separated line. Its progress, reward
 * flag and completion date live in KGameState under "ms_" plus its id. Progress only rises up to
 * maxValue and every change is saved at once. Setting rewarded hands out coins, stones, experience
 * and a shop item, then tells KMissionManager. FromJson or FromString must run before Load, Save
 * or Reset, because the storage key comes from the id.
 */
using System;
using System.Collections;
using System.Globalization;

public class KMission : UnityEngine.MonoBehaviour
{
    private bool _rewarded;

    private int _myID;
    private int _prevID;
    private int _maxValue;
    private int _currValue;
    private int _targetMile;
    private String _missionName;
    private String _category;
    private String _description;
    private String _bonusIconName;
    private String _bonusDescription;
    private Bonus _bonusItem;

    /// <summary>
    /// Reward amounts; a zero field means that kind is not given, and propID names a shop product.
    /// </summary>
    public struct Bonus
    {
        public int coin;
        public int stone;
        public int exp;
        public int propID;
        public int propCount;
    };

    Hashtable _userDataTable;

    /** 是否完成任务 */

    public bool done
    {
        get { return _currValue >= _maxValue; }
        // Fills progress to the maximum, which saves, and stamps the current time as the done
        // date. The assigned value is ignored, so even false marks the mission done.
        set
        {
            currValue = _maxValue;
            doneDate = string.Empty;
        }
    }

    /** 是否已领取奖励 */

    public bool rewarded
    {
        get { return _rewarded; }
        // Only a change from false to true acts: each non-zero reward is granted, the flag is set
        // and saved, then the manager is notified. Setting false, or true a second time, does
        // nothing. An unknown prop id is logged and the other rewards are still granted.
        set
        {
            if (value && !_rewarded)
            {
                if (_bonusItem.coin != 0)
                {
                    KGameState.Coin += _bonusItem.coin;
                }
                if (_bonusItem.stone != 0)
                {
                    KGameState.Stone += _bonusItem.stone;
                }
                if (_bonusItem.exp != 0)
                {
                    KUser.AddUserLevel(_bonusItem.exp);
                }
                if (_bonusItem.propID != 0)
                {
                    var prod = KShop.Instance.GetProductByID(_bonusItem.propID);
                    if(prod)
                        prod.Buy(_bonusItem.propCount);
                    else
                        KLog.LogError(String.Format("任务({0}):赠送道具ID({1})错误,检查任务奖励", _myID, _bonusItem.propID));
                }
                _rewarded = true;
                Save();
                KMissionManager.Instance.CompleteReward(this);
            }
        }
    }

    /** 获取任务ID */

    public int id
    {
        get { return _myID; }
    }

    /** 获取前置任务ID */

    public int prevID
    {
        get { return _prevID; }
    }

    /** 获取任务总进度 */

    public int maxValue
    {
        get { return _maxValue; }
    }

    /** 获取任务当前进度 */

    public int currValue
    {
        get { return _currValue; }
        set
        {
            // Writes are ignored once progress has reached the maximum, and clamped to it
            // otherwise. With a maximum of 10 and progress 7, setting 15 stores 10, and setting 3
            // stores 3. Each accepted write saves.
            if (_currValue < _maxValue)
            {
                _currValue = UnityEngine.Mathf.Min(value, _maxValue);
                Save();
            }
        }
    }

    /** 获取任务目标里程 */

    public int targetMile
    {
        get { return _targetMile; }
    }

    /** 获取任务类型名称 */

    public String category
    {
        get { return _category; }
    }

    /** 获取任务描述 */

    public String description
    {
        get { return _description; }
    }

    /** 获取奖励图标资源路径 */

    public String bonusIconName
    {
        get { return _bonusIconName; }
    }

    /** 获取奖励描述 */

    public String bonusDescription
    {
        get { return _bonusDescription; }
    }

    public String[] bonusIconNames
    {
        get
        {
            // Entries come in the fixed order coin, stone, experience, prop, as in
            // bonusDescriptions. Both drop the prop entry when the shop has no such product, so
            // indexes stay paired.
            ArrayList list = new ArrayList();
            if (_bonusItem.coin != 0)
            {
                list.Add("coinPack2");
            }
            if (_bonusItem.stone != 0)
            {
                list.Add("stonePack2");
            }
            if (_bonusItem.exp != 0)
            {
                list.Add("xp");
            }
            if (_bonusItem.propID != 0)
            {
                var prod = KShop.Instance.GetProductByID(_bonusItem.propID);
                if(prod)
                    list.Add(prod.iconName);
            }
            return (String[]) list.ToArray(typeof (string));
        }
    }

    public String[] bonusDescriptions
    {
        get
        {
            // Amounts show as "x" and the number, such as "x50".
            ArrayList list = new ArrayList();
            if (_bonusItem.coin != 0)
            {
                list.Add("x" + _bonusItem.coin);
            }
            if (_bonusItem.stone != 0)
            {
                list.Add("x" + _bonusItem.stone);
            }
            if (_bonusItem.exp != 0)
            {
                list.Add("x" + _bonusItem.exp);
            }
            if (_bonusItem.propID != 0)
            {
                var prod = KShop.Instance.GetProductByID(_bonusItem.propID);
                if (prod)
                    list.Add(prod.itemDisplayName + "x" + _bonusItem.propCount);
            }
            return (String[]) list.ToArray(typeof (string));
        }
    }

    /** 获取任务进度描述 */

    public String progressDescription
    {
        // Reads like "3/10" followed by the done or not-done word.
        get { return String.Format("{0}/{1} {2}", _currValue, _maxValue, (done ? "完成" : "未完成")); }
    }

    /** 任务完成日期 */

    public String doneDate
    {
        // The getter formats the stored time with the zh-cn long-date pattern. The setter ignores
        // the value given and stores the current time.
        get { return KGameState.GetDateTime(missionKey).ToString("D", new CultureInfo("zh-cn")); }
        set { KGameState.SetDateTime(missionKey, System.DateTime.Now); }
    }

    /** 任务名称 */

    public String missionName
    {
        get { return _missionName; }
    }

    /** 任务ID的Key */

    String missionKey
    {
        // For id 12 this is "ms_12"; progress, reward flag and date all use it, each through a
        // different KGameState call.
        get { return "ms_" + _myID; }
    }

    public object GetUserData(String key)
    {
        // Returns null when there is no userData table or the key is absent.
        if (_userDataTable != null && _userDataTable.ContainsKey(key))
        {
            return _userDataTable[key];
        }
        return null;
    }

    public void Reset()
    {
        // Clears progress and reward both in memory and in storage; the done date is left as it
        // was.
        _currValue = 0;
        _rewarded = false;
        KGameState.SetInt(missionKey, 0);
        KGameState.SetString(missionKey, bool.FalseString);
    }

    public void Load()
    {
        _currValue = KGameState.GetInt(missionKey);
        // A missing flag defaults to the false string, so it loads as not rewarded.
        _rewarded = KGameState.GetString(missionKey, bool.FalseString) == bool.TrueString;
    }

    public void Save()
    {
        int temp = _currValue;
        KUtils.SetBit(temp, 32 - 1, _rewarded, out temp);
        KGameState.SetInt(missionKey, _currValue);
        // bool.ToString gives the same text as bool.TrueString and bool.FalseString, which Load
        // compares against.
        KGameState.SetString(missionKey, _rewarded.ToString());
    }

    public void FromJson(Hashtable table)
    {
        // Each (int) cast unboxes, so the value must be a boxed int: a missing key throws, and so
        // does a number boxed as another type. userData is optional. The GameObject is renamed
        // "mission" plus the id.
        _myID = (int) table["id"];
        _prevID = (int) table["prevID"];
        _maxValue = (int) table["maxValue"];
        _category = (string) table["category"];
        _description = (string) table["description"];
        _bonusIconName = (string) table["bonusIcon"];
        _bonusDescription = (string) table["bonusDescription"];
        _missionName = (string) table["name"];
        _targetMile = (int) table["mile"];
        _bonusItem.coin = (int) table["bonusCoin"];
        _bonusItem.stone = (int) table["bonusStone"];
        _bonusItem.exp = (int) table["bonusExp"];
        _bonusItem.propID = (int) table["bonusProp"];
        _bonusItem.propCount = (int) table["bonusProp1"];
        _userDataTable = table["userData"] as Hashtable;
        name = "mission" + _myID;
    }

    public void FromString(String value)
    {
        // Expects at least ten comma-separated fields in this order: id, maximum, category,
        // description, icon, bonus text, coin, stone, experience, prop id. Fewer fields throw, and
        // a comma inside a text field shifts the rest. prevID, targetMile, missionName and
        // propCount are not set here, and the GameObject takes the raw id text as its name.
        String[] datas = value.Split(',');

        _myID = KUtils.ToInt(datas[0]);
        _maxValue = KUtils.ToInt(datas[1]);
        _category = datas[2];
        _description = datas[3];
        _bonusIconName = datas[4];
        _bonusDescription = datas[5];
        _bonusItem.coin = KUtils.ToInt(datas[6]);
        _bonusItem.stone = KUtils.ToInt(datas[7]);
        _bonusItem.exp = KUtils.ToInt(datas[8]);
        _bonusItem.propID = KUtils.ToInt(datas[9]);
        name = datas[0];
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
