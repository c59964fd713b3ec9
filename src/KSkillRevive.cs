using UnityEngine;

public class KSkillRevive : KSkillItem
{
    void OnEnable()
    {
		skillName = "ReviveSkill";
        typeOfPlayerSkill = playerSkillType.SecondLife;
    }
}
