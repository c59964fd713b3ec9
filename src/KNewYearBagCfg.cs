/*
 * Holds per-platform exchange tables and publishes them through Instance in Awake.
 */
using UnityEngine;
using System;

public class KNewYearBagCfg : MonoBehaviour
{
    [Serializable]
    public class Exchange
    {
        public int id;
        public int count;
        public int redPackets;
    }

    public static KNewYearBagCfg Instance;

    public Exchange[] AndExchange;
    public Exchange[] IOSExchange;
    /// <summary>
    /// Returns AndExchange; IOSExchange is not read here.
    /// </summary>
    public Exchange[] exchageArray
    {
        get { return AndExchange; }
    }

    void Awake()
    {
        Instance = this;
    }
}
