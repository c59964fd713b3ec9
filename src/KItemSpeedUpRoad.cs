/*
 * Speed-up strip that stays in place when touched and sets the player's speed to speedValue for
 * durationOfSpeedUp.
 */
using UnityEngine;

public class KItemSpeedUpRoad : KItemCollectable 
{
	public float durationOfSpeedUp;
	public float speedValue = 60f;
	
	public override void OnEnable()
	{
		base.OnEnable();
		
		onCollectBehaviour = handleBehaviour.None;
		
		collectItemType = CollectType.SpeedUp;
		
		durationOfParticle = durationOfSpeedUp;
	}
	
	public override void Collected()
	{
		base.Collected();
		
		KIGameMode.Instance.SpeedTo(durationOfSpeedUp, speedValue);
		{
			// After the speed change, a downward swipe is fed to the move controller.
			KIMove.Instance.Ctrl(KInputManager2.SwipeDir.Down);
		}
	}
	
	void OnDrawGizmos()
	{
		UnityEngine.Gizmos.color = UnityEngine.Color.cyan;
		UnityEngine.Gizmos.DrawWireSphere(transform.position, radius);
	}
}
