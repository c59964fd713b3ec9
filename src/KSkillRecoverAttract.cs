using UnityEngine;

public class KSkillRecoverAttract : KSkillItem
{
    void OnEnable()
    {
		skillName = "RecoverAttractSkill";
		typeOfPlayerSkill = playerSkillType.MagenetWhenRecover;
    }
}
