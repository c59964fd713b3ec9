/*
 * A parent-mode level: the level data plus the boss fight that KBossBigChicken, KGameModeQinZi
 * and the in-run widgets read. time is the run's countdown in seconds; the boss starts with bossHP
 * and loses hitLossBoss per egg that hits it; a black chicken takes hitLossPlayer HP from the
 * player. The boss takes at most maxTapCount taps in a row and gets one back every
 * tapIncreaseIntever seconds. chickenArr lists what it lays, each entry picked by its weight.
 */
using System;
using UnityEngine;

public class KLevelChicken : KLevel
{
	[Serializable]
	public class chickenData
	{
		public int weight;
		public GameObject[] chicken;
	}

	public float time;
	public float bossHP;
	public float hitLossBoss;
	public float hitLossPlayer;
	public float maxTapCount;
	public float tapIncreaseIntever;
	public chickenData[] chickenArr;
}
