/*
 * Offers a bundle purchase. OnEnable finds the description label and both buttons, Open sets the
 * description text, and OpenCompleted hooks buy and close. Buying reports a gift-pack event to
 * KPlatform, subscribes BuyCallback and buys product 503 through KUINetwork. On success the widget
 * closes, sets KNGUIConfigs.playerPackage and opens a confirmation dialog.
 */
using UnityEngine;

public class KZuiyouhuiItem : KNGUIWidget
{
    private UILabel _describeLabel;
    //描述文本

    private GameObject _gotButton;
    //获取

    private GameObject _closeButton;
    //关闭按钮

    public override void Open()
    {
        base.Open();
        _describeLabel.text = "现在在商城中购买90000银币包，即可马上解锁村长及全部五组家庭";
        
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();
        UIEventListener.Get(_gotButton).onClick += this.buyGift;
        UIEventListener.Get(_closeButton).onClick += this.Close;
    }

    void buyGift(GameObject button)//购买按钮事件
    {
        KPlatform.Instance.OpenGiftPackEvent("playersPackDialog");
        KUINetwork.Callback += this.BuyCallback;
        KUINetwork.Buy(KPacketBuy.BuyType.Prop, KShop.Instance.GetProductByID(503));
    }

    private void BuyCallback(bool result) {
        // The handler removes itself first, so each purchase answer is handled only once.
        KUINetwork.Callback -= this.BuyCallback;

        if (result) {
            Close();
            KNGUIConfigs.playerPackage = true;
            KNGUIController.Instance.OpenDialog("恭喜你获得了90000银币，并获得了炫酷角色村长、毅哥、黄小磊、威哥、镇宇哥、贝儿、多多、萌羊羊、小费曼、曹格格、姐姐、啾儿"
                , null, "知道了", false, 0);
        }
    }

    //关闭窗口
    void Close(GameObject button)
    {
        Close();
    }

    public override void OnEnable()
    {
          base.OnEnable();
        _describeLabel = GetGOById("describeLabel").GetComponent<UILabel>();
        _gotButton = GetGOById("gotButton");
        _closeButton = transform.Find("closeButton").gameObject;
    }
}
