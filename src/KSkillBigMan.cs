/*
 * Skill that takes the BigManWhenRecover player type and its name when enabled.
 */
using UnityEngine;

public class KSkillBigMan : KSkillItem
{
    void OnEnable()
    {
		skillName = "BigManSkill";
		typeOfPlayerSkill = playerSkillType.BigManWhenRecover;
    }
}
