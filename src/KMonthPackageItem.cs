/*
 * Popup offering a coin month card. The buy button fires the gift-pack event and buys shop product
 * 552 over the network. On success the popup closes, refreshes the economy widget, clears
 * currBuyId, adds 300000 coins and shows a confirmation dialog.
 */
using UnityEngine;

public class KMonthPackageItem : KNGUIWidget
{
    //隐藏物件
    private GameObject _closeButton;
    private GameObject _buyButton;
    private UILabel _buyTitle;
    public override void Open()
    {
        base.Open();
        // The androidDianxin version shows one button title, and every other version shows the
        // other.
        if (KConfig.Instance.version == KConfig.versionEnum.androidDianxin)
        {
            _buyTitle.text = "获取";
        }
        else
        {
            _buyTitle.text = "领取";
        }
    }



    // 基类方法2
    public override void OpenCompleted()
    {
        base.OpenCompleted();
        UIEventListener.Get(_closeButton).onClick += Close;
        UIEventListener.Get(_buyButton).onClick += buyGift;
    }



    private void buyGift(GameObject button)
    {
        KPlatform.Instance.OpenGiftPackEvent("coinMonthPackDialog");
        // The handler is added before the purchase and removed first thing in BuyCallback.
        KUINetwork.Callback += BuyCallback;
        KUINetwork.Buy(KPacketBuy.BuyType.Prop, KShop.Instance.GetProductByID(552));
    }

    private void BuyCallback(bool result)
    {
        KUINetwork.Callback -= BuyCallback;
        if (result)
        {
            Close();
            if (KEconomyWidget.Instance)
            {
                KEconomyWidget.Instance.Refresh();
            }
            KUINetwork.currBuyId = 0;
            KGameState.Coin += 300000;
            KNGUIController.Instance.OpenDialog("恭喜你获得了银币月卡，并额外获得300000银币", null, "知道了", false, 0f);
        }
    }

    /// <summary>
    /// Close-button handler. It removes both button handlers, so the next OpenCompleted adds them
    /// again.
    /// </summary>
    private void Close(GameObject button)
    {
        Close();
        UIEventListener.Get(_closeButton).onClick -= Close;
        UIEventListener.Get(_buyButton).onClick -= buyGift;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        _closeButton = transform.Find("bg/bg/bg/titleBg/title/CloseButton").gameObject;
        _buyButton = GetGOById("buyButton");
        _buyTitle = GetGOById("buyTitle").GetComponent<UILabel>();
    }

}
