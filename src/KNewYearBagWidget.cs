/*
 * Exchange screen that trades red packets (shop product 507) for the rewards listed in
 * KNewYearBagCfg. Open reads the config's exchange array and fills the four slots with cost,
 * amount and icon. Each exchange button passes its slot's entry to GetExchange, which checks the
 * packet count, grants the reward and spends the packets. Ids -1, -2 and -3 stand for coins,
 * stones and lives, and any other id is a shop product. Update rewrites the owned-packet count
 * every frame.
 */
using UnityEngine;

public class KNewYearBagWidget : KNGUIWidget
{

    private UILabel _newYearBagLabel;
    private KNewYearBagCfg.Exchange[] _exchange;
    private GameObject[] _exchangeButtons = new GameObject[4];
    private UILabel[] _needCountLabels = new UILabel[4];
    private UISprite[] _icons = new UISprite[4];
    private UILabel[] _changeCountLabels = new UILabel[4];
    private KShopProduct _redPackets;

    #region 基类方法

    public override void Open()
    {
        base.Open();
        if (KNewYearBagCfg.Instance)
        {
            // If the config instance is missing, _exchange keeps its previous value.
            _exchange = KNewYearBagCfg.Instance.exchageArray;
        }
        _redPackets = KShop.Instance.GetProductByID(507);

        // Precondition: the config holds exactly four entries, since the slot arrays have four
        // elements and the four buttons read entries 0 to 3.
        for (int i = 0; i < _exchange.Length; i++)
        {
            _needCountLabels[i].text = _exchange[i].redPackets.ToString();
            _changeCountLabels[i].text = "x" + _exchange[i].count.ToString();
            KNGUIUtils.SetIcon(ref _icons[i], SetIcon(_exchange[i].id));
        }
    }
    #endregion

    /// <summary>
    /// Maps an exchange id to an icon name. -1, -2 and -3 map to fixed pack sprites, and any other
    /// id maps to that shop product's icon.
    /// </summary>
    private string SetIcon(int id)
    {
        string iconName = string.Empty;
        if (id == -1)
        {
            iconName = "coinPack3";
        }
        else if (id == -2)
        {
            iconName = "stonePack2";
        }
        else if (id == -3)
        {
            iconName = "lifePack2";
        }
        else
        {
            iconName = KShop.Instance.GetProductByID(id).iconName;
        }
        return iconName;
    }
    private void GetExchange(KNewYearBagCfg.Exchange exchange)
    {
        string str = string.Empty;
        // Example: an entry costing 5 packets with 3 owned is refused with the not-enough dialog;
        // with 5 owned it goes through and UseItem(5) spends them.
        if (exchange.redPackets <= _redPackets.currentCount)
        {
            if (exchange.id == -1)
            {
                // Coin, stone and life rewards add count directly to the player's totals.
                KGameState.Coin += exchange.count;
                str = "coinPack3";
                _redPackets.UseItem(exchange.redPackets);
                KNGUIController.Instance.OpenItemDialog(null, 1, str, "x" + exchange.count.ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
            }
            else if (exchange.id == -2)
            {
                KGameState.Stone += exchange.count;
                str = "stonePack2";
                _redPackets.UseItem(exchange.redPackets);
                KNGUIController.Instance.OpenItemDialog(null, 1, str, "x" + exchange.count.ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
            }
            else if (exchange.id == -3)
            {
                KLife.Life += exchange.count;
                str = "lifePack2";
                _redPackets.UseItem(exchange.redPackets);
                KNGUIController.Instance.OpenItemDialog(null, 1, str, "x" + exchange.count.ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
            }
            else
            {
                KShopProduct product = KShop.Instance.GetProductByID(exchange.id);
                // If no product has this id, nothing is granted and no packets are spent.
                if (product)
                {
                    str = product.iconName;
                    // Product 217 can be exchanged only while it is still locked, and it is bought
                    // once regardless of count. If it is already unlocked, a dialog is shown and
                    // no packets are spent.
                    if (product.id == 217)
                    {
                        if (product.itemLocked)
                        {
                            product.Buy();
                            _redPackets.UseItem(exchange.redPackets);
                            KNGUIController.Instance.OpenItemDialog(null, 1, str, "x" + exchange.count.ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
                        }
                        else
                        {
                            KNGUIController.Instance.OpenDialog("该宠物已解锁，无法重复兑换！", null, "知道了", false, 0f);
                        }
                    }
                    else
                    {
                        // Other products are bought count times in a single call.
                        product.Buy(exchange.count);
                        _redPackets.UseItem(exchange.redPackets);
                        KNGUIController.Instance.OpenItemDialog(null, 1, str, "x" + exchange.count.ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                }
            }
        }
        else
        {
            KNGUIController.Instance.OpenDialog("红包不足，无法兑换！", null, "知道了", false, 0);
        }
    }
    public override void OpenCompleted()
    {
        base.OpenCompleted();
        // Each of the four buttons maps to a fixed index in _exchange.
        UIEventListener.Get(_exchangeButtons[0]).onClick += ClickExchange1;
        UIEventListener.Get(_exchangeButtons[1]).onClick += ClickExchange2;
        UIEventListener.Get(_exchangeButtons[2]).onClick += ClickExchange3;
        UIEventListener.Get(_exchangeButtons[3]).onClick += ClickExchange4;
    }

    public override void Close()
    {
        base.Close();
        UIEventListener.Get(_exchangeButtons[0]).onClick -= ClickExchange1;
        UIEventListener.Get(_exchangeButtons[1]).onClick -= ClickExchange2;
        UIEventListener.Get(_exchangeButtons[2]).onClick -= ClickExchange3;
        UIEventListener.Get(_exchangeButtons[3]).onClick -= ClickExchange4;
    }

    #region 自定义方法

    private void ClickExchange1(GameObject button)
    {
        GetExchange(_exchange[0]);
    }

    private void ClickExchange2(GameObject button)
    {
        GetExchange(_exchange[1]);
    }

    private void ClickExchange3(GameObject button)
    {
        GetExchange(_exchange[2]);
    }

    private void ClickExchange4(GameObject button)
    {
        GetExchange(_exchange[3]);
    }


    #endregion
    #region OnEnable

    public override void OnEnable()
    {
        base.OnEnable();

        // Slot controls are found by ids numbered 1 to 4.
        for (int i = 0; i < _exchangeButtons.Length; i++)
        {
            _exchangeButtons[i] = GetGOById("exchangeButton" + (i + 1).ToString());
            _needCountLabels[i] = GetGOById("needCount" + (i + 1).ToString()).GetComponent<UILabel>();
            _icons[i] = transform.Find("bg/centerBg/icon" + (i + 1).ToString()).GetComponent<UISprite>();
            _changeCountLabels[i] = GetGOById("count" + (i + 1).ToString()).GetComponent<UILabel>();
        }
        _newYearBagLabel = GetGOById("bagNumberLabel").GetComponent<UILabel>();
    }


    #endregion

    private void Update()
    {
        // Skipped until Open has looked up the red-packet product.
        if (_redPackets)
        {
            _newYearBagLabel.text = "拥有：" + _redPackets.currentCount.ToString();
        }
    }
}
