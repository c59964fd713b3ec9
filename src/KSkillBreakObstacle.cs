/*
 * Skill that sets only its lookup name on enable, keeping the inspector type.
 */
using UnityEngine;

public class KSkillBreakObstacle : KSkillItem
{
	void OnEnable(){
		skillName = "BreakObstacleSkill";
    }
}
