/*
 * Shows the one currency icon that matches a shop money type and hides the other two; Stone maps
 * to the gem sprite.
 */
using UnityEngine;

[ExecuteInEditMode]
public class KNGUIPriceBg : KNGUIPrefab
{
    public UISprite gem;//宝石
    public UISprite coin;//金币s
    public UISprite rmb;//人民币
    public void SetMoneyType(KShopProduct.MoneyType type)
    {
        // A MoneyType with no case here leaves all three icons as they were; all three sprites
        // must be assigned.
        switch (type)
        {
            case KShopProduct.MoneyType.Coin:
                coin.gameObject.SetActive(true);
                gem.gameObject.SetActive(false);
                rmb.gameObject.SetActive(false);
                break;
            case KShopProduct.MoneyType.Stone:
                coin.gameObject.SetActive(false);
                gem.gameObject.SetActive(true);
                rmb.gameObject.SetActive(false);
                break;
            case KShopProduct.MoneyType.Rmb:
                coin.gameObject.SetActive(false);
                gem.gameObject.SetActive(false);
                rmb.gameObject.SetActive(true);
                break;
        }
    }
}
