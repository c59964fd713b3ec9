/*
 * Shows one of five gift packs and buys it. Open(int) activates that pack's item group, sets its
 * description and stores the index in _productNum. buyGift later uses _productNum to pick the same
 * position in KShop.Instance.GetGiftPacks(). Case 4 shows the VIP group, plus the cunzhang child
 * while shop player 10 is still locked. Purchase results come back through KUINetwork.Callback,
 * and BuyCallback unsubscribes and closes the widget only on success.
 */
using UnityEngine;

//这是购买礼包套餐的窗口

public class KgiftBagWidget:KNGUIWidget
{
    public Transform transform1;

    //描述文本区
    private UILabel _giftInfoLabel;

    //获取按钮
    private GameObject _getGiftButton;

    //物品列表
    private GameObject _miaosha;//秒杀套餐

    private GameObject _chaozhi;//超值
    private GameObject _changwan;//娱乐

    private GameObject _xinshou;//新手

    private GameObject _VIP;
    private GameObject _cunchang;
    //关闭按钮
    private GameObject _closeButton;

    //产品编号
    private int _productNum;
    private KShopPlayer _lirui;
    public override void Open()
    {
        base.Open();
        UIEventListener.Get(_getGiftButton).onClick += this.buyGift;//购买按钮
        UIEventListener.Get(_closeButton).onClick += this.ClickClose;//关闭按钮
    }

    /// <summary>
    /// An index outside 0 to 4 activates nothing and leaves _productNum unchanged, so a later buy
    /// uses the previous value, or 0 on a new instance.
    /// </summary>
    public void Open(int index)//礼包类型：超值、新手礼包等等
    {
        // Only the chosen group is activated here; no group is deactivated.
        Open();
        _lirui = KShop.Instance.GetPlayer(10);
        switch (index)
        {
            case 0://秒杀
                _miaosha.SetActive(true);
                _giftInfoLabel.text = "仅需0.1元，即可获得内含丰厚的银币、道具及其体力奖励，让您可以更加畅快的体验游戏乐趣";
                _productNum = 0;
                break;
            case 1://新手
                _xinshou.SetActive(true);
                _giftInfoLabel.text = "仅需2元，即可获得超值的银币、道具奖励，让您可以更加畅快的体验游戏乐趣";
                _productNum = 1;
                break;
            case 2://超值
                _chaozhi.SetActive(true);
                _giftInfoLabel.text = "仅需6元，即可获得一个未解锁的随机人物，还有超多银币，超多体力的超值奖励";
                _productNum = 2;
                break;
            case 3://娱乐
                _changwan.SetActive(true);
                _giftInfoLabel.text = "仅需48元，即可获得一个S级超萌宠物，还有超多银币、体力和道具，让您更畅快的体验游戏的乐趣";
                _productNum = 3;
                break;
            case 4:
                _VIP.SetActive(true);
                if (_lirui.itemLocked)
                {
                    _cunchang.SetActive(true);
                }
                _productNum = 4;
                break;
        }
    }

    //购买套餐事件
    void buyGift(GameObject button)
    {
        // Subscribing before Buy lets a reply raised during Buy still reach BuyCallback.
        // GetGiftPacks must hold at least _productNum + 1 entries.
        KUINetwork.Callback += this.BuyCallback;
        KShopProduct[] tempPacks = KShop.Instance.GetGiftPacks();
        switch (_productNum)
        {
            case 0:
                KUINetwork.Buy(KPacketBuy.BuyType.Prop, tempPacks[0]);
                break;
            case 1:
                KUINetwork.Buy(KPacketBuy.BuyType.Prop, tempPacks[1]);
                break;
            case 2:
                KUINetwork.Buy(KPacketBuy.BuyType.Prop, tempPacks[2]);
                break;
            case 3:
                KUINetwork.Buy(KPacketBuy.BuyType.Prop, tempPacks[3]);
                break;
            case 4:
                KUINetwork.Buy(KPacketBuy.BuyType.Prop, tempPacks[4]);
                break;
        }


    
    }

    private void BuyCallback(bool result) {
        KUINetwork.Callback -= this.BuyCallback;

        if (result) {
            // On failure the widget stays open, so the player can buy again or close it.
            Close();
        }
    }

    //关闭窗口事件
    void ClickClose(GameObject button)
    {
        Close();
    }

    public override void OnEnable()
    {
          base.OnEnable();
        _giftInfoLabel = GetGOById("giftInfoLabel").GetComponent<UILabel>();
        _getGiftButton = transform.Find("Button").gameObject;
        _miaosha = transform.Find("MiaoShaItems").gameObject;
        _chaozhi = transform.Find("ChaoZhiItems").gameObject;
        _changwan = transform.Find("ChangWantems").gameObject;
        _VIP = transform.Find("VIPItems").gameObject;
        _cunchang = transform.Find("VIPItems/cunzhang").gameObject;
        _closeButton = transform.Find("closeButton").gameObject;
        _xinshou = transform.Find("xinshouItems").gameObject;
        // transform1 is public but reassigned on every enable, so any value set in the Inspector
        // is replaced.
        transform1 = transform.Find("ChaoZhiItems/transform1");
    }
}
