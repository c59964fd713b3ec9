/*
 * Skill that names itself and takes the GuardianBasketBall type when enabled.
 */
using UnityEngine;

public class KSkillBasketBall : KSkillItem
{
    void OnEnable()
    {
		skillName = "BasketBallSkill";
		typeOfPlayerSkill = playerSkillType.GuardianBasketBall;
    }
}
