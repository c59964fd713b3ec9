/*
 * Lives (体力). The count and the time the regain clock last started or moved on are kept
 * through KGameState, so lives come back with the clock, also while the game is closed. Below
 * MaxLife one life comes back every endlessLife seconds (an online parameter, 600 by default);
 * bought or won lives may go above MaxLife, and then none come back until the count falls below
 * it again. With endlessLife 0 runs cost no life. Instance.ToString() is the time left to the next
 * life, shown while the count is 0.
 */
using System;
using UnityEngine;

public class KLife
{
	public static KLife Instance = new KLife();

	public static int MaxLife = 5;

	// seconds for one life to come back
	public static int endlessLife = 600;

	private const string lifeKey = "lf_num";
	private const string lifeTimeKey = "lf_ts";

	public static int Life
	{
		get
		{
			Regain();
			return KGameState.GetInt(lifeKey, MaxLife);
		}
		set
		{
			int life = Life;
			// the clock starts when the count falls below MaxLife
			if (life >= MaxLife && value < MaxLife)
			{
				KGameState.SetDateTime(lifeTimeKey, DateTime.Now);
			}
			KGameState.SetInt(lifeKey, Mathf.Max(0, value));
			KGameState.Save();
		}
	}

	public static bool Use(int count)
	{
		if (endlessLife == 0)
		{
			return true;
		}
		int life = Life;
		if (life < count)
		{
			return false;
		}
		Life = life - count;
		return true;
	}

	private static void Regain()
	{
		int life = KGameState.GetInt(lifeKey, MaxLife);
		if (life >= MaxLife || endlessLife <= 0)
		{
			return;
		}
		DateTime lastTime = KGameState.GetDateTime(lifeTimeKey);
		double periods = Math.Floor((DateTime.Now - lastTime).TotalSeconds / endlessLife);
		if (periods >= 1)
		{
			int gained = (int)Math.Min(periods, MaxLife - life);
			KGameState.SetInt(lifeKey, life + gained);
			KGameState.SetDateTime(lifeTimeKey, lastTime.AddSeconds((double)gained * endlessLife));
			KGameState.Save();
		}
	}

	// time left to the next life, as 09:59
	public override string ToString()
	{
		Regain();
		int left = 0;
		if (endlessLife > 0 && KGameState.GetInt(lifeKey, MaxLife) < MaxLife)
		{
			double seconds = (DateTime.Now - KGameState.GetDateTime(lifeTimeKey)).TotalSeconds;
			left = Mathf.Max(0, (int)Math.Ceiling(endlessLife - seconds));
		}
		return string.Format("{0:D2}:{1:D2}", left / 60, left % 60);
	}
}
