/*
 * Pickup that marks itself as a Fly item each time it is enabled.
 */
using UnityEngine;

public class KItemFly : KItemCollectable 
{
	
	public  override void OnEnable()
	{
		base.OnEnable();
		collectItemType = CollectType.Fly;
	}
	
	public override void Collected()
	{
		base.Collected();

	}
	
}
