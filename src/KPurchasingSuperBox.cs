/*
 * Mystery-box shop item that buys its first level whenever it loads at level zero. It also holds
 * the current effect, which the manager clamps, stores and reads back as a one-based index into
 * the level's prop entries.
 */
using UnityEngine;

public class KPurchasingSuperBox : KPurchasingItem
{
    public enum superBoxEffectType
    {
        None,
        CoinIncrease,
        CoinIncrease_Small,
        HitLossDecrease,
        HitLossDecrease_Small,
        ScoreIncrease,
        ScoreIncrease_Small,
        HpLossDecrease,
        HpLossDecrease_Small,
        ExpIncrease,
        ExpIncrease_Small,
    }


    private superBoxEffectType _currentEffect;
    public superBoxEffectType currentEffect
    {
        get { return _currentEffect; }
        set { _currentEffect = value; }
    }

	void Enable() {
		itemName = "SuperBox";
        currentEffect = superBoxEffectType.None;
	}
	
	public override void Load()
	{
		base.Load ();
		if(currentItemLevel == 0)
		{
			BuyLevel();
        }
    }
}
