using UnityEngine;

public class KSkillPetBonusStar : KSkillItem
{
    void OnEnable()
    {
		skillName = "PetBonusStarSkill";
    }
}
