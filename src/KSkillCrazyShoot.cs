/*
 * Skill that sets its name and the CrazyShoot player type when enabled.
 */
using UnityEngine;

public class KSkillCrazyShoot : KSkillItem
{
    void OnEnable()
    {
		skillName = "CrazyShootSkill";
		typeOfPlayerSkill = playerSkillType.CrazyShoot;
    }
}
