/*
 * Adds the configured score, life and coins after the base collection. Zero or negative amounts
 * are skipped.
 */
using UnityEngine;

public class KItemMiniGameCollection : KItemCollectable 
{
	public float hpAdd=0;
	public int scoreAdd=0;
	public int CoinAdd=0;
	public bool isGold = true;
	public override void Collected()
	{
		base.Collected();
		
		if(scoreAdd>0)
		{
			KGameManager.Instance.AddScore (scoreAdd);
		}
		if(hpAdd>0)
		{
			KIGameMode.Instance.AddLife(hpAdd);
		}
		KFuncBonusStar f = KFuncBonusStar.Instance;
		if(CoinAdd>0)
		{
			// Example: 3 coins at a combo of 1.5 give 4, plus extraCoin when gold. This needs a
			// KFuncBonusStar instance.
			KGameManager.Instance.AddCoin((int)((float)CoinAdd*f.comboValue_Coin) + (isGold ? KGameManager.Instance.extraCoin : 0));
		}
	}
}
