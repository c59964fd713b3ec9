/*
 * Base skill definition: per-level SkillInfo entries hold a description and two values, and two
 * enums record the player or pet skill type. Subclasses set skillName, and usually the player
 * type, in OnEnable; KSkillManger finds skills by that name.
 */
using UnityEngine;

public class KSkillItem : KItem
{
    [System.Serializable]
    public class SkillInfo
    {
		public string skillDescription;
		public float skillValue;
		public float skillValue2;
    }

    [System.Serializable]
    public class SkillLevelInfo
    {
        public string levelName;
        public SkillInfo levelSkillInfo;
    }

    // 玩家使用的技能列表
    public enum playerSkillType
    {
        None,
		SecondLife,
		SprintWhenDie,
		MagnetWhenCollect,
		MagenetWhenRecover,
		BigManWhenRecover,
        SuperManWhenMiniGameFinish,
        ReleaseBlackDog,
		Skateboard,
		SummonCar,
		AddCoin,
		GuardianBasketBall,
		SpeedupPackage,
		SpeedupAndSpring,
        DevilRocket,
        FreezeObstacle,
        Telesport,
        CrazyShoot
    }

    // 宠物使用的技能列表
    public enum petSkillType
    {
        None,
        TransformObject,
        DecreaseHarmness,
        IncreaseCoinAcquire,
        IncreaseBonusTime,
        IncreaseScore,
        IncreaseSpeedUpDuration,
        BonusCharacterFiller_Random,
        BonusCharacterFiller_Effective,
        TransformStarToCoin,
        BonusStar,
        MagnetEffect,
        RevivePlayer,
        BiggerAndSpeedUp,
        SpeedUp,
        ClearObstacle,
        BonusCoin,
        IncreaseNearMissDistance,
        IncreaseMaxHp,
        IncreaseExtraExp,
        RandomSkill,
        AddHP,
        CoinRain,
        IncreaseMagnetDuration,
		ChangeToSnowBall,
        AddMoveCount,
        addMagnet,
        addLife,
        addDouble,
        Obs2Coin,
        IncreaseScoreByPersent,
        IncreaseCoinByPersent,
    }

    /// <summary>
    /// Hidden from the inspector because subclasses assign it in OnEnable, and
    /// KSkillManger.GetSkillByName matches on it exactly.
    /// </summary>
    [HideInInspector]
    public string skillName;
	public string skillShowingName;
    public SkillLevelInfo[] itemLevels;
    public playerSkillType typeOfPlayerSkill;
    public petSkillType typeOfPetSkill;
    public KFx particleFxForPlayer;
    public string iconName;

    /// <summary>
    /// Levels are one-based, so level 1 reads itemLevels[0]. Zero, negative or past-the-end levels
    /// print an error and return null, so callers must check the result.
    /// </summary>
    public SkillInfo GetSkillInfoByLevel(int levelNum)
    {
        if (levelNum <= 0 || levelNum > itemLevels.Length)
        {
            print("Error - KSkillItem - GetSkillLevelInfoByLevel - levelNum exceed range:(" + levelNum + ")");
            return null;
        }
        return itemLevels[levelNum - 1].levelSkillInfo;
    }
}
