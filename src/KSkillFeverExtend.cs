/*
 * Skill that sets only its lookup name, FeverExtendSkill, whenever it is enabled.
 */
using UnityEngine;

public class KSkillFeverExtend : KSkillItem
{
    void OnEnable()
    {
		skillName = "FeverExtendSkill";
    }
}
