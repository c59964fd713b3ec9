using UnityEngine;

public class KSkillStamina : KSkillItem
{
    void OnEnable(){
		skillName = "StaminaSkill";
    }
}
