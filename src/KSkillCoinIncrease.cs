/*
 * Skill that sets only its lookup name, CoinIncreaseSkill, whenever it is enabled.
 */
using UnityEngine;

public class KSkillCoinIncrease : KSkillItem
{
	void OnEnable(){
		skillName = "CoinIncreaseSkill";
    }
}
