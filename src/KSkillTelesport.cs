using UnityEngine;

public class KSkillTelesport : KSkillItem {
    void OnEnable()
    {
        skillName = "TelesportSkill";
        typeOfPlayerSkill = playerSkillType.Telesport;
    }
}
