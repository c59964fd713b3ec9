/*
 * Skill that sets only its lookup name, ExpIncreaseSkill, whenever it is enabled.
 */
using UnityEngine;

public class KSkillExpIncrease : KSkillItem
{
	void OnEnable(){
		skillName = "ExpIncreaseSkill";
    }
}
