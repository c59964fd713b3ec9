using UnityEngine;

public class KSkillSummonCar : KSkillItem
{
    void OnEnable()
    {
		skillName = "SummonCarSkill";
		typeOfPlayerSkill = playerSkillType.SummonCar;
    }
}
