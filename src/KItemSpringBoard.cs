/*
 * Spring board that stays active after use. It loops its animation and plays bounce when touched.
 */
using UnityEngine;

public class KItemSpringBoard : KItemCollectable 
{
	public bool needPullUp = false;
	
	
	public float jumpStartSpeed;
	
	public float movieSpeedAdd;
	
	public float availableTime;
	
	public override void OnEnable()
	{
		base.OnEnable();
		
		//反正是一次性的 因为这个不需要吸附...
		onCollectBehaviour = handleBehaviour.None;
	
		collectItemType = CollectType.SuperJump;
		Animation _animation = this.GetComponentInChildren<Animation>();
		if(_animation != null){
			_animation.Play("loop");
		}
	}
	
	public override void Collected()
	{
		
		base.Collected();
		
		// needPullUp selects SuperJump, limited by availableTime. Otherwise it makes a plain
		// spring jump, with 50 extra score and an effect when itemName is addScore50.
		if(needPullUp)
		{
			KIGameMode.Instance.SuperJump(availableTime, jumpStartSpeed, movieSpeedAdd);
		}
		else
		{
			KIGameMode.Instance.SpringJump(jumpStartSpeed, movieSpeedAdd);
			if(itemName == "addScore50"){
				(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getSmallColorStarFx_50");
				KGameManager.Instance.AddScore(50);
			}
		}
		
		// The animation is looked up in the children each time; if none is found, there is no
		// bounce.
		Animation _animation = this.GetComponentInChildren<Animation>();
		if(_animation != null){
			_animation.Play("bounce");
		}
	}
	
}
