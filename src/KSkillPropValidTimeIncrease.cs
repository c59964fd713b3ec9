using UnityEngine;

public class KSkillPropValidTimeIncrease : KSkillItem
{
    void OnEnable()
    {
		skillName = "PropTimeIncreaseSkill";
    }
}
