using UnityEngine;

public class KSkillSprint : KSkillItem
{
	void OnEnable(){
		skillName = "SprintSkill";
		typeOfPlayerSkill = playerSkillType.SprintWhenDie;
    }
}
