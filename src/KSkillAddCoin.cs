/*
 * Skill that sets its lookup name and AddCoin player type whenever enabled.
 */
using UnityEngine;

public class KSkillAddCoin : KSkillItem
{
	void OnEnable() {
		skillName = "AddCoinSkill";
		typeOfPlayerSkill = playerSkillType.AddCoin;
	}
}
