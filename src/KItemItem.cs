/*
 * Holds the child widgets of one item row and looks them up each time the object is enabled.
 * KItemWidget creates these rows and then writes the name, description, price, icon and count into
 * these fields.
 */
using UnityEngine;

public class KItemItem : KNGUIWidget
{
    public UILabel numLabel;
    public UILabel nameLabel;
    public UILabel contentLabel;
    public UILabel priceLabel;
    public KNGUIPriceBg priceBg;
    public GameObject buyButton;
    public GameObject buyTitle;
    public UISprite icon;
    public GameObject numBg;

    public override void OnEnable()
    {
        base.OnEnable();
        numLabel = GetGOById("numLabel").GetComponent<UILabel>();
        nameLabel = GetGOById("nameLabel").GetComponent<UILabel>();
        contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();
        priceLabel = GetGOById("priceLabel").GetComponent<UILabel>();
        priceBg = GetGOById("priceLabelBg").GetComponent<KNGUIPriceBg>();
        buyButton = GetGOById("buyButton");
        buyTitle = GetGOById("buyTitle");
        // The icon and the count background are found by fixed child paths under bg/border, not by
        // id.
        icon = transform.Find("bg/border/icon").GetComponent<UISprite>();
        numBg = transform.Find("bg/border/numBg").gameObject;
    }
}
