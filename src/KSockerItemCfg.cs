/*
 * Lists goal rewards, each keyed by a football count, and publishes them through Instance on
 * OnEnable.
 */
using UnityEngine;

public class KSockerItemCfg : MonoBehaviour
{
    [System.Serializable]
    public class Goal
    {
        public int awardID;
        public int awardCount;
        public int footballNum;
    }

    public static KSockerItemCfg Instance;
    public Goal[] goals;

    void OnEnable()
    {
        Instance = this;
    }
}
