/*
 * Weighted prize wheel kept as a scene singleton. Awake totals the item weights. Rotate either
 * uses the daily free spin or charges price coins, then Selection picks an index, and GiveItem
 * grants that item afterwards. The free spin depends on the "Roulette" date in KGameState.
 * Callbacks get code 0 for a spin made and 3 when coins are short.
 */
using System;
using UnityEngine;

public class KRoulette : MonoBehaviour
{
    public int price;
    public Item[] items;

    // 是否免费机会
    // 第一次抽奖免费

    private int _currIndex = 0;
    private int _lastIndex;
    private int _maxIndex = 0;
    private int _maxWeight = 0;

    private static KRoulette _Instance;

    public int currIndex
    {
        get
        {
            return this._currIndex;
        }
    }

    public int lastIndex
    {
        get
        {
            return this._lastIndex;
        }
    }

    /// <summary>
    /// On a later day than the stored date, this resets _lastIndex to -1, so later reads also
    /// report a free spin until Selection overwrites it.
    /// </summary>
    public bool isFirst
    {
        get
        {
            if (_lastIndex == -1)
            {
                return true;
            }
            else
            {
                DateTime now = DateTime.Now.Date;
                DateTime last = KGameState.GetDateTime("Roulette");
                if ((now - last).Days > 0)
                {
                    _lastIndex= -1;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    public float currPoint
    {
        get
        {
            // Slots are evenly spaced: item 3 of 8 sits at 135 degrees.
            return _currIndex * 360f / _maxIndex;
        }
    }

    public Item currItem
    {
        get
        {
            return items[_currIndex];
        }
    }

    public void Rotate(System.Action<int, string> callback)
    {
        if (isFirst)
        {
            KPlatform.Instance.CustomEvent("roulette", "first");
            Selection();
            if (callback != null)
            {
                callback(0, string.Empty);
            }
        }
        else
        {
            if (KGameState.Coin >= price)
            {
                KPlatform.Instance.CustomEvent("roulette", "nofirst");
                KGameState.Coin -= price;
                Selection();
                if (callback != null)
                {
                    callback(0, string.Empty);
                }
            }
            else
            {
                KShop.Instance.SetRecommandItem(null); // 取消道具商城推荐
                if (callback != null)
                {
                    callback(3, "银币不足，请去道具商城购买");
                }
            }
        }
    }

    private void Selection()
    {
        // 权重抽选方式
        int seed = UnityEngine.Random.Range(0, _maxWeight);
        // Random.Range excludes _maxWeight, and each item claims a run of seeds as long as its
        // weight. Example: weights 5, 3, 2 and seed 7 pass item 0 (seed becomes 2) and pick item
        // 1.
        for (int i = 0; i < items.Length; i++)
        {
            int weight = items[i].shopItemWeight;
            if (seed < weight)
            {
                _lastIndex = _currIndex;
                _currIndex = i; // 获取的道具
                // Saving today's date uses up the free spin for the day.
                KGameState.SetDateTime("Roulette", System.DateTime.Now.Date);
                return;
            }
            else
            {
                seed -= weight;
            }
        }
    }

    public void GiveItem()
    {
        Item item = items[_currIndex];


        // IDs above 0 are bought as shop products, -1 adds coins and -3 adds lives; other IDs
        // grant nothing.
        if (item.shopItemID > 0) // CoinShop
        {
            int count = item.shopItemCount;
            KShopProduct product = KShop.Instance.GetProductByID(item.shopItemID);
            product.Buy(count);
        }
        else if (item.shopItemID == -1) // GameCoin
        {
            KGameState.Coin += item.shopItemCount;
        }
        else if (item.shopItemID == -3) // GameLive
        {
            KLife.Life += item.shopItemCount;
        }
    }

    public static KRoulette Instance
    {
        get
        {
            return _Instance;
        }
    }

    void Awake()
    {
        _Instance = this;
        // The weight total is fixed here; weights changed later do not alter the draw range.
        _maxIndex = items.Length;
        for (int i = 0; i < _maxIndex; i++)
        {
            _maxWeight = _maxWeight + items[i].shopItemWeight;
        }
    }

    [Serializable]
    public class Item
    {
        public int shopItemID; // 道具ID
        public int shopItemCount; // 道具个数
        public int shopItemWeight; // 道具权重
    }
}
