/*
 * Pickup that adds its score before the base collection runs.
 */
using UnityEngine;

public class KItemMusicItem : KItemCollectable 
{
	public float score = 10f;
	
	public override void Collected()
	{
		KGameManager.Instance.AddScore(score);
		
		base.Collected();
		
	}
}
