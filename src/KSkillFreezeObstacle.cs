/*
 * Skill with a 200 default effect distance, named and typed when enabled.
 */
using UnityEngine;

public class KSkillFreezeObstacle : KSkillItem
{
	public float distanceToEffect = 200.0f;
	void OnEnable() {
		skillName = "FreezeObstacleSkill";
		typeOfPlayerSkill = playerSkillType.FreezeObstacle;
	}
}
