/*
 * Lists ladder reward cups separately for iOS and Android, and reassigns Instance on every
 * OnEnable.
 */
using UnityEngine;

public class KLadderInfoCfg : MonoBehaviour
{
    [System.Serializable]
    public class Cup
    {
        public int awardID;
        public int awardCount;
        //阶梯赛总积分
        public int ladderCredits;
    }

    public static KLadderInfoCfg Instance;
    public Cup[] cupsForIOS;
    public Cup[] cupsForAndroid;

    void OnEnable()
    {
        Instance = this;
    }
}
