using UnityEngine;

public class KSkillPetObjectTransform : KSkillItem
{
    void OnEnable()
    {
		skillName = "PetObjectTransformSkill";
    }
}
