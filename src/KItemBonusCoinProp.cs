/*
 * Runs the base collection, then starts the coin bonus if a KFuncBonusStar instance exists.
 */
using UnityEngine;

public class KItemBonusCoinProp : KItemCollectable
{
	public override void Collected()
	{
		base.Collected();
		
		if(KFuncBonusStar.Instance)
		{
			KFuncBonusStar.Instance.startCoinBonus();
		}
	}
}
