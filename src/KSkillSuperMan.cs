using UnityEngine;

public class KSkillSuperMan : KSkillItem
{
	void OnEnable () {
		skillName = "SuperManSkill";
		typeOfPlayerSkill = playerSkillType.SuperManWhenMiniGameFinish;	
	}
}
