using UnityEngine;

public class KSkillRunFaster : KSkillItem
{
    void OnEnable()
    {
		skillName = "RunFasterSkill";
    }
}
