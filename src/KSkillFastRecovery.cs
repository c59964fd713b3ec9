/*
 * Skill that sets only its lookup name, FastRecoverySkill, whenever it is enabled.
 */
using UnityEngine;

public class KSkillFastRecovery : KSkillItem
{
	void OnEnable(){
		skillName = "FastRecoverySkill";
    }
}
