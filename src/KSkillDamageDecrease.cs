/*
 * Skill that sets only its lookup name on enable, leaving both types unchanged.
 */
using UnityEngine;

public class KSkillDamageDecrease : KSkillItem
{
	void OnEnable(){
		skillName = "DamageDecreaseSkill";
    }
}
