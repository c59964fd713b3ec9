/*
 * Holds the child widgets of one upgrade row and finds them on enable. On Open it routes the row's
 * buy button clicks to the shared economy widget's ClickBuy.
 */
using UnityEngine;

public class KItemUpgradeItem : KNGUIWidget
{
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel maxLevelLabel;
    public UILabel contentLabel;
    public GameObject buyButton;
    public KNGUIPriceBg priceBg;
    public UILabel priceLabel;
    public UILabel buyLabel;
    public UISprite icon;

    public override void Open()
    {
        base.Open();
        // Relies on buyButton having been set by OnEnable before Open runs.
        UIEventListener.Get(buyButton).onClick += KEconomyWidget.Instance.ClickBuy;
        // Lets a drag that starts on the button still scroll the enclosing scroll view.
        buyButton.AddComponent<UIDragScrollView>();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        nameLabel = GetGOById("nameLabel").GetComponent<UILabel>();
        levelLabel = GetGOById("levelLabel").GetComponent<UILabel>();
        maxLevelLabel = GetGOById("maxLevelLabel").GetComponent<UILabel>();
        contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();
        buyButton = GetGOById("buyButton");
        priceBg = GetGOById("priceBg").GetComponent<KNGUIPriceBg>();
        priceLabel = GetGOById("priceLabel").GetComponent<UILabel>();
        // buyLabel is the label on the object whose id is buyTitle.
        buyLabel = GetGOById("buyTitle").GetComponent<UILabel>();
        icon = transform.Find("bg/border/icon").GetComponent<UISprite>();
    }
}
