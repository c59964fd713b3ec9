/*
 * Skill subclass that adds an inspector-set effect distance, 50 by default.
 */
using UnityEngine;

public class KSkillChangeSnowBall : KSkillItem
{
	public float distanceToEffect = 50.0f;
}
