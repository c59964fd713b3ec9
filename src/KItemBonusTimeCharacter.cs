/*
 * A letter pickup. On collection it sets its letter's bit in the bonus-time mask. When enabled, it
 * plays "wave" at animationSpeed from a random point so neighbouring letters do not move in step.
 */
using UnityEngine;

public class KItemBonusTimeCharacter : KItemCollectable
{
	public KFuncBonusTime.BonusCharacter character;
	private float _delayTime = 0.0f;
	public float animationSpeed = 1.0f;
	
	public override void Collected()
	{
		base.Collected ();
		if(KFuncBonusTime.Instance) {
			KFuncBonusTime.Instance.CollectedCharacter(character);
		}
	}
	
	public override void OnEnable()
	{
		base.OnEnable ();
		// play animation
		Animation anim = this.GetComponentInChildren<Animation>();
		if((anim != null) && (anim.GetClip("wave") != null))
		{
			foreach (AnimationState state in anim)
			{
				state.speed = animationSpeed;
			}
			anim.Play("wave");
			AnimationState animState = anim["wave"];
			// Example: a 2-second clip with a random factor of 0.5 starts playing at 1 second.
			animState.time = animState.length * Random.Range(0.1f, 1.0f);
		}
	}
}
