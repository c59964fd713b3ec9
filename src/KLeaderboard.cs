/*
 * Builds a monthly local leaderboard from a bundled text list of other players and the player's
 * own month score. The score picks one of five levels, each owning a block of 50 rows from the
 * list, and ranking merges the player into that block and sorts it by score. LoadLocal runs in
 * Awake, parses the list and clears the month's score and cups when the calendar month has
 * changed. The score, its timestamp and the name are all saved through KGameState under one key.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;


public class KLeaderboard : MonoBehaviour
{
    public class UserData
    {
        public string userName;
        public int avatarID;
        public int highScore;
    }

    public enum Level
    {
        Lv0,
        Lv1,
        Lv2,
        Lv3,
        Lv4,
    }

    public static KLeaderboard Instance;

    public TextAsset userDataText;

    /// <summary>
    /// Starting at -1 makes the first assignment of any score, even 0, run the setter.
    /// </summary>
    int		_myScore	= -1;
    int		_myLevel	= -1;
    string  _myName     ;

    List<UserData> _allUserDataList = new List<UserData>(250);
    List<UserData> _currUserDataList = new List<UserData>(51);

    /// <summary>
    /// Level n takes rows n*50 to n*50+49, so level 4 needs at least 250 rows; for example, level 2
    /// uses rows 100 to 149. The blank entry added last becomes the player's slot in ranking.
    /// </summary>
    public int myLevel
    {
        get { return _myLevel; }
        set
        {
            if (_myLevel != value)
            {
                _myLevel = value;

                _currUserDataList.Clear();
                _currUserDataList.AddRange(_allUserDataList.GetRange(value * 50, 50));
                _currUserDataList.Add(new UserData());
            }
        }
    }

    public int myScore
    {
        get { return _myScore; }
        set
        {
            if (_myScore != value)
            {
                _myScore = value;

                // Example: 250 gives level 1, and 800 gives level 3.
                if (value < 100)        myLevel = 0;
                else if (value < 300)   myLevel = 1;
                else if (value < 800)   myLevel = 2;
                else if (value < 1500)  myLevel = 3;
                else                    myLevel = 4;

                KGameState.SetInt(saveKey, value);
                KGameState.SetDateTime(saveKey, DateTime.Now);
            }
        }
    }

    public string myName
    {
        get { return _myName; }
        set
        {
            if (value != null)
            {
                _myName = value;
                KGameState.SetString(saveKey, value);
                KGameState.Save();
            }
        }
    }

    public List<UserData> ranking
    {
        get 
        {
            // The player's entry is the one with an empty name, and it is refilled with avatar 3
            // and KUser.monthScore on every call.
            UserData data = _currUserDataList.Find((UserData s) => { return string.IsNullOrEmpty(s.userName); });
            if (data == null)
            {
                data = new UserData();
                data.avatarID = 3;
                data.userName = string.Empty;
                data.highScore = KUser.monthScore;
                _currUserDataList.Add(data);
            }
            else
            {
                data.avatarID = 3;
                data.userName = string.Empty;
                data.highScore = KUser.monthScore;
            }

            // The parameters are swapped so the sort runs from the highest score to the lowest.
            _currUserDataList.Sort((UserData y, UserData x) => { return x.highScore.CompareTo(y.highScore); });

            return _currUserDataList;
        }
    }

    private string saveKey
    {
        get { return "lb_my"; }
    }

    /// <summary>
    /// Reads ranking so the list is sorted, then returns the player's position, or 49 if no
    /// empty-name entry is found.
    /// </summary>
    public int GetMyIndex()
    {
        List<UserData> list = ranking;
        for (int i = 0; i < _currUserDataList.Count; ++i)
        {
            if (KUtils.IsNullOrEmpty(_currUserDataList[i].userName))
                return i;
        }
        return 50-1;
    }

    public void LoadLocal()
    {
        string txt = userDataText.text;
        string[] lines = txt.Split('\n');
        foreach (var line in lines)
        {
            // Each line needs a name, an avatar ID and a score separated by commas; a line with
            // fewer fields makes v[1] or v[2] throw.
            string[] v = line.Split(',');
            UserData data = new UserData();
            data.userName = v[0];
            data.avatarID = KUtils.ToInt(v[1]);
            data.highScore = KUtils.ToInt(v[2]);
            _allUserDataList.Add(data);
        }

        DateTime now = DateTime.Now;
        DateTime last = KGameState.GetDateTime(saveKey);
        int month = now.Month;
        int lastMonth = last.Month;
        // The year is compared as well, so the same month in another year counts as changed.
        if (month != lastMonth || now.Year != last.Year)
        {
            // Setting 0 also stores the current time, so this reset runs once per new month.
            myScore = 0;
            KUser.monthScore = 0;

            KNGUIConfigs.Cup1Got = false;
            KNGUIConfigs.Cup2Got = false;
            KNGUIConfigs.Cup3Got = false;
            KNGUIConfigs.Cup4Got = false;
            KNGUIConfigs.CupsGot = false;
        }
        else myScore = KGameState.GetInt(saveKey);
        _myName = KGameState.GetString(saveKey);
    }

    /// <summary>
    /// Levels outside 0 to 3 fall through to the last value. The same holds for GetTitleIcon and
    /// GetLevelDescription.
    /// </summary>
    public static string GetLevelIcon(int level)
    {
        if (level == 0)
            return "152";
        if (level == 1)
            return "153";
        if (level == 2)
            return "154";
        if (level == 3)
            return "155";
        return "156";
    }

    public static string GetTitleIcon(int level)
    {
        if (level == 0)
            return "157";
        if (level == 1)
            return "158";
        if (level == 2)
            return "160";
        if (level == 3)
            return "159";
        return "161";
    }

    public static string GetLevelDescription(Level level)
    {
        if (level == Level.Lv0)       return "小白";
        if (level == Level.Lv1)       return "新手";
        if (level == Level.Lv2)       return "高手";
        if (level == Level.Lv3)       return "达人";
        return                               "大师";
    }

    void Awake()
    {
        Instance = this;
        LoadLocal();
    }
}
