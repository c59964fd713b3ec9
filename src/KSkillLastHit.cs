using UnityEngine;

public class KSkillLastHit : KSkillItem
{
	void OnEnable(){
		skillName = "LastHitSkill";
    }
}
