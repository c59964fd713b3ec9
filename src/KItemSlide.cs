/*
 * Slide pickup that, on each enable, opts out of magnet pulling and stays in place after
 * collection.
 */
using UnityEngine;

public class KItemSlide : KItemCollectable 
{
	
	
	public override void OnEnable()
	{
		base.OnEnable();
		
		//熊孩子啊...你知不知道如果有滑铲 磁铁会吸到头上啊????
		canBeAbsorbedWithMagnet = false;
		onCollectBehaviour = handleBehaviour.None;
		
		collectItemType = CollectType.Slide;
	}
	
	public override void Collected()
	{
		print ("asldjfoiawefoiaeorifaweo;ifjoiaewjfoiawejo;fiejwf");
		base.Collected();
	}
	
	/// <summary>
	/// The gizmo uses a fixed radius of 5, not the radius field.
	/// </summary>
	void OnDrawGizmos()
	{
		UnityEngine.Gizmos.color = UnityEngine.Color.blue;
		UnityEngine.Gizmos.DrawWireSphere(transform.position, 5);
	}
}
