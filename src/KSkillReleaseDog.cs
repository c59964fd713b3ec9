using UnityEngine;

public class KSkillReleaseDog : KSkillItem
{
    void OnEnable()
    {
		skillName = "ReleaseDogSkill";
		typeOfPlayerSkill = playerSkillType.ReleaseBlackDog;
    }
}
