/*
 * Keeps per-player flags, counters, strings and timestamps as static properties, each read from
 * and written to KGameState under its own string key. Boolean properties store 1 for true and 0
 * for false, and read back as true only when the stored int is exactly 1. Every setter calls
 * KGameState.Save straight after its write, so assigning several properties in a row saves once
 * per assignment. The first three fields are plain statics that never touch KGameState, so they
 * hold only their initial values until code elsewhere assigns them.
 */
using UnityEngine;
using System;

public class KNGUIConfigs : MonoBehaviour
{
    /// <summary>
    /// Plain static, not written to KGameState; it starts as an empty string and nothing in this
    /// class changes it.
    /// </summary>
    public static string missionShareName = "";
    /// <summary>
    /// Like MainQuestStep below, this counter lives only in memory and starts at 0; no getter or
    /// setter stores it.
    /// </summary>
    public static int PlayTime = 0;

    public static int MainQuestStep = 0;

    /// <summary>
    /// Each boolean property below follows this shape: GetInt with default 0, so a key that was
    /// never written reads as false.
    /// </summary>
    public static bool BuyItem1Guided
    {
        get
        {
            // Only a stored 1 counts as true; a stored 2 or -1 also reads as false.
            return KGameState.GetInt("buyItem1Guided_www", 0) == 1;
        }
        set
        {
            // The bool is mapped to 1 or 0 before storing, so the getter's equality test
            // round-trips both values.
            KGameState.SetInt("buyItem1Guided_www", value ? 1 : 0);
            // Saving inside the setter means an assignment is stored with no separate commit call.
            KGameState.Save();
        }
    }

    public static bool mission3Guided
    {
        get
        {
            return KGameState.GetInt("mission3Guided_www", 0) == 1;
        }
        set
        {
            KGameState.SetInt("mission3Guided_www", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static DateTime NoticeDate 
    {
        get
        {
            // GetDateTime is called with no default, so what an unwritten key returns is decided
            // by KGameState, not here.
            return KGameState.GetDateTime("noticeDate_www");
        }
        set
        {
            KGameState.SetDateTime("noticeDate_www", value);
            KGameState.Save();
        }
    }

	/// <summary>
	/// 上次金蛋出现时间
	/// </summary>
    public static DateTime eggTime 
    {
        get
        {
            // This key ends in "_bin" rather than "_www"; the full string is the stored identity,
            // so changing a suffix stops old values from being read.
            return KGameState.GetDateTime("eggTime_bin");
        }
        set
        {
            KGameState.SetDateTime("eggTime_bin", value);
            KGameState.Save();
        }
    }

	/// <summary>
	/// 上次金蛋出现时已过去的时间
	/// </summary>
    public static int eggIntervalTime
    {
        get
        {
            // Unlike the boolean properties, GetInt is called here without an explicit default, so
            // the value for a missing key comes from that overload.
            return KGameState.GetInt("eggIntervalTime_bin");
        }
        set
        {
            KGameState.SetInt("eggIntervalTime_bin", value);
            KGameState.Save();
        }
    }

    public static bool Gift2Shown
    {
        get
        {
            return KGameState.GetInt("gift2Shown_www", 0) == 1;
        }
        set
        {
            KGameState.SetInt("gift2Shown_www", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool Socker1Got
    {
        get
        {
            // Socker1Got to Socker4Got each keep a separate key, so setting one leaves the other
            // three unchanged.
            return KGameState.GetInt("Socker1Got_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("Socker1Got_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool Socker2Got
    {
        get
        {
            return KGameState.GetInt("Socker2Got_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("Socker2Got_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool Socker3Got
    {
        get
        {
            return KGameState.GetInt("Socker3Got_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("Socker3Got_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool Socker4Got
    {
        get
        {
            return KGameState.GetInt("Socker4Got_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("Socker4Got_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool SockersGot
    {
        get
        {
            // Reads true if the stored flag is 1 OR the date check fails: worldCupTS from online
            // config is turned into a time, passed to CheckDate with 0 and true, and any result
            // other than true makes this property true. Because || short-circuits, when the stored
            // flag is 1 the online config and date check are not evaluated.
            return KGameState.GetInt("SockersGot_yb", 0) == 1 || KNGUIUtils.CheckDate(KNGUIUtils.GetTimeByUTCTS(KConfig.Instance.GetOnlineConfig("worldCupTS")), 0, true) != true;
        }
        set
        {
            // The setter writes only the stored flag, so setting false can still read back true
            // while the date check does not return true.
            KGameState.SetInt("SockersGot_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool Cup1Got
    {
        get
        {
            return KGameState.GetInt("Cup1Got_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("Cup1Got_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool Cup2Got
    {
        get
        {
            return KGameState.GetInt("Cup2Got_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("Cup2Got_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool Cup3Got
    {
        get
        {
            return KGameState.GetInt("Cup3Got_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("Cup3Got_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool Cup4Got
    {
        get
        {
            return KGameState.GetInt("Cup4Got_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("Cup4Got_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool CupsGot
    {
        get
        {
            // Unlike SockersGot, this reads the stored flag alone with no date condition.
            return KGameState.GetInt("CupsGot_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("CupsGot_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool canGetCups
    {
        get
        {
            return KGameState.GetInt("canGetCups_bin", 0) == 1;
        }
        set
        {
            KGameState.SetInt("canGetCups_bin", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool isDisCardAd
    {
        get
        {
            // The key is spelled "isDiscardAd_yb" with a lower-case c, unlike the property name;
            // code reading the key directly must use this exact spelling.
            return KGameState.GetInt("isDiscardAd_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("isDiscardAd_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool zalroniaGuide
    {
        get
        {
            // The zalronia properties below each have their own key, so guide, daily and the three
            // coupon flags change independently.
            return KGameState.GetInt("zalroniaGuide_www", 0) == 1;
        }
        set
        {
            KGameState.SetInt("zalroniaGuide_www", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool zalroniaDaily
    {
        get
        {
            return KGameState.GetInt("zalroniaDaily_www", 0) == 1;
        }
        set
        {
            KGameState.SetInt("zalroniaDaily_www", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool zalroniaCoupon1
    {
        get
        {
            return KGameState.GetInt("zalroniaCoupon1_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("zalroniaCoupon1_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool zalroniaCoupon2
    {
        get
        {
            return KGameState.GetInt("zalroniaCoupon2_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("zalroniaCoupon2_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool zalroniaCoupon3
    {
        get
        {
            return KGameState.GetInt("zalroniaCoupon3_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("zalroniaCoupon3_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool ladderRewardReset
    {
        get
        {
            // Stored under a "_bin" key like canGetCups, but otherwise the same 1/0 mapping as the
            // other flags.
            return KGameState.GetInt("ladderRewardReset_bin", 0) == 1;
        }
        set
        {
            KGameState.SetInt("ladderRewardReset_bin", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool playerPackage
    {
        get
        {
            return KGameState.GetInt("playerPackage_www", 0) == 1;
        }
        set
        {
            KGameState.SetInt("playerPackage_www", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool childrenPackage
    {
        get
        {
            return KGameState.GetInt("childrenPackage_www", 0) == 1;
        }
        set
        {
            KGameState.SetInt("childrenPackage_www", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool hasNewNoticeText
    {
        get
        {
            return KGameState.GetInt("hasNewNoticeText_lxj", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasNewNoticeText_lxj", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static int skillGuide
    {
        get
        {
            // An int, not a bool, so any stored value is returned as is with default 0; it can
            // hold steps beyond 0 and 1.
            return KGameState.GetInt("skillGuide_www", 0);
        }
        set
        {
            KGameState.SetInt("skillGuide_www", value);
            KGameState.Save();
        }
    }

    public static bool hasShowMMFreePackage
    {
        get
        {
            return KGameState.GetInt("hasShowMMFreePackage_lxj", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasShowMMFreePackage_lxj", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool hasUnlockOldUserLevel
    {
        get
        {
            return KGameState.GetInt("hasUnlockOldUserLevel_lxj", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasUnlockOldUserLevel_lxj", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static int getShareRewardCount
    {
        get
        {
            // A counter: writing getShareRewardCount++ runs the getter then the setter, so each
            // increment costs one Save.
            return KGameState.GetInt("getShareRewardCount_lxj", 0);
        }
        set
        {
            KGameState.SetInt("getShareRewardCount_lxj", value);
            KGameState.Save();
        }
    }

    public static bool hasGetPet15ForIOS
    {
        get
        {
            // Same 1/0 flag pattern; nothing here checks the platform, so the flag reads the same
            // on every platform.
            return KGameState.GetInt("hasGetPet15ForIOS_lxj", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasGetPet15ForIOS_lxj", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool hasWatchVDCoin
    {
        get
        {
            // hasWatchVDCoin, hasWatchVDGem and hasVDs are separate keys; setting hasVDs does not
            // change the other two.
            return KGameState.GetInt("hasWatchVDCoin_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasWatchVDCoin_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool hasWatchVDGem
    {
        get
        {
            return KGameState.GetInt("hasWatchVDGem_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasWatchVDGem_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool hasVDs
    {
        get
        {
            return KGameState.GetInt("hasVDs_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasVDs_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool hasGotGradeReward
    {
        get
        {
            return KGameState.GetInt("hasGotGradeReward_yb", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasGotGradeReward_yb", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool hasGotDadMovieReward
    {
        get
        {
            return KGameState.GetInt("hasGotDadMovieReward_lxj", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasGotDadMovieReward_lxj", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool hasGotBuDingGongYuanReward
    {
        get
        {
            // Same flag pattern under a "_lxj" key; the value only changes when code assigns the
            // property.
            return KGameState.GetInt("hasGotBuDingGongYuanReward_lxj", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasGotBuDingGongYuanReward_lxj", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool hasShowParentMapGuide
    {
        get
        {
            return KGameState.GetInt("hasShowParentMapGuide_lxj", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasShowParentMapGuide_lxj", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool hasEndParent
    {
        get
        {
            return KGameState.GetInt("hasEndParent_lxj", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasEndParent_lxj", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool hasGotFreeStone
    {
        get
        {
            return KGameState.GetInt("hasGotFreeStone_lxj", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasGotFreeStone_lxj", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static string hasChange_1
    {
        get
        {
            // Despite the "has" prefix these four properties are strings: the assigned string is
            // stored and returned unchanged, with no bool mapping, and an unwritten key returns
            // the empty-string default passed here.
            return KGameState.GetString("hasChange_1_lxj", "");
        }
        set
        {
            KGameState.SetString("hasChange_1_lxj", value);
            KGameState.Save();
        }
    }

    public static string hasChange_2
    {
        get
        {
            return KGameState.GetString("hasChange_2_lxj", "");
        }
        set
        {
            KGameState.SetString("hasChange_2_lxj", value);
            KGameState.Save();
        }
    }

    public static string hasChange_3
    {
        get
        {
            return KGameState.GetString("hasChange_3_lxj", "");
        }
        set
        {
            KGameState.SetString("hasChange_3_lxj", value);
            KGameState.Save();
        }
    }

    public static string hasChange_4
    {
        get
        {
            return KGameState.GetString("hasChange_4_lxj", "");
        }
        set
        {
            KGameState.SetString("hasChange_4_lxj", value);
            KGameState.Save();
        }
    }

    public static bool hasShareNewPet
    {
        get
        {
            // Same flag pattern; it reads false until code assigns true.
            return KGameState.GetInt("hasShareNewPet_lxj", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasShareNewPet_lxj", value ? 1 : 0);
            KGameState.Save();
        }
    }

    public static bool hasBuyAllPets
    {
        get
        {
            // The last flag; like every setter in this class it saves straight after writing.
            return KGameState.GetInt("hasBuyAllPets_lxj", 0) == 1;
        }
        set
        {
            KGameState.SetInt("hasBuyAllPets_lxj", value ? 1 : 0);
            KGameState.Save();
        }
    }
}
