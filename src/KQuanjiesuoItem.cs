/*
 * Offers a gift pack. The get button reports a platform gift pack event and sends a buy request
 * for shop product 502. BuyCallback removes itself as soon as it runs; on success it closes the
 * popup, sets childrenPackage and shows a reward message. The close button just closes.
 */
using UnityEngine;

public class KQuanjiesuoItem : KNGUIWidget
{
    private GameObject _gotButton;
    private GameObject _closeButton;

    public override void Open()
    {
        base.Open();
    }

    #region UI
    public override void OpenCompleted()
    {
        base.OpenCompleted();
        UIEventListener.Get(this._gotButton).onClick += this.buyGift;
        // Close(GameObject) adapts Close to the click handler signature.
        UIEventListener.Get(this._closeButton).onClick += this.Close;
    }
    #endregion

    #region Event
    private void buyGift(GameObject button)
    {
        KPlatform.Instance.OpenGiftPackEvent("childrenPackDialog");
        KUINetwork.Callback += this.BuyCallback;
        KUINetwork.Buy(KPacketBuy.BuyType.Prop,KShop.Instance.GetProductByID(502));
    }

    // 购买完成返回
    private void BuyCallback(bool result)
    {
        KUINetwork.Callback -= this.BuyCallback;

        // On failure the popup stays open.
        if (result)
        {
            this.Close();
            KNGUIConfigs.childrenPackage = true;
            KNGUIController.Instance.OpenDialog("恭喜你获得了54000银币，并获得了炫酷角色贝儿、多多、萌羊羊、小费曼、姐姐、啾儿");
        }
    }
    private void Close(GameObject button)
    {
        this.Close();
    }
    #endregion

    public override void OnEnable()
    {
        base.OnEnable();
        this._gotButton = this.GetGOById("gotButton");
        this._closeButton = transform.Find("closeButton").gameObject;
    }
}
