/*
 * Skill that takes the MagnetWhenCollect player type and its name when enabled.
 */
using UnityEngine;

public class KSkillGreatAttract : KSkillItem
{
    void OnEnable()
    {
		skillName = "GreatAttractSkill";
		typeOfPlayerSkill = playerSkillType.MagnetWhenCollect;
    }
}
