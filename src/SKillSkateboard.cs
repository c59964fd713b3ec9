using UnityEngine;

public class SKillSkateboard : KSkillItem
{
    void OnEnable()
    {
        skillName = "SkateboardSkill";
		typeOfPlayerSkill = playerSkillType.Skateboard;
    }
}
