/*
 * Tracks a Monday-to-Sunday sign-in week as a seven-bit mask. It pays the daily award for today's
 * slot, and a bonus when the count of signed days reaches 3, 5 or 7. Start loads the mask from
 * KGameState or clears it when a new week begins. Sign repeats that week check, pays the awards
 * and persists the mask.
 */
using System;
using UnityEngine;

public class KDailySign : MonoBehaviour
{
	[System.Serializable]
	public class Award
	{
		public int coin;

		public int stone;

		public KShopProp shopProp;

		public KShopProp shopProp1;
	}

	public static KDailySign Instance;

	public KDailySign.Award[] andAwards;

	public KDailySign.Award[] iosAwards;

	public KDailySign.Award[] andAddAwards;

	public KDailySign.Award[] iosAddAwards;

	private int _currDay = 1;

	private int _currStatus = 1;

	/// <summary>
	/// Both award properties read and write only the and* arrays.
	/// </summary>
	public KDailySign.Award[] awards
	{
		get
		{
			return this.andAwards;
		}
		set
		{
			this.andAwards = value;
		}
	}

	public KDailySign.Award[] addAwards
	{
		get
		{
			return this.andAddAwards;
		}
		set
		{
			this.andAddAwards = value;
		}
	}

	public int currDay
	{
		get
		{
			// Maps DayOfWeek so Monday is 0 and Sunday is 6; for Sunday, (0-1+7)%7 = 6. The setter
			// discards values.
			this._currDay = ((int)(DateTime.Now.DayOfWeek - 1 + 7)) % 7;
			return this._currDay;
		}
		set
		{
		}
	}

	public int currStatus
	{
		get
		{
			return this._currStatus;
		}
		set
		{
		}
	}

	public bool[] weekStatus
	{
		get
		{
			bool[] array = new bool[7];
			for (int i = 0; i < 7; i++)
			{
				// Bit i set means day i is signed; a status of -1 sets all seven bits.
				array[i] = ((this._currStatus & 1 << i) != 0);
			}
			return array;
		}
	}

	private string signKey
	{
		get
		{
			return "day_sign";
		}
	}

	public void Sign()
	{
		DateTime date = DateTime.Now.Date;
		DateTime lastSignDate = KGameState.GetDateTime(this.signKey);
		int today = ((int)(date.DayOfWeek - 1 + 7)) % 7;
		int lastSignDay = ((int)(lastSignDate.DayOfWeek - 1 + 7)) % 7;
		// The stored date is written only when a week resets, so this counts days since that
		// reset.
		int daysSinceSign = (date - lastSignDate).Days;
		// Example: stored Wednesday (2), today Friday (4), two days later gives 4-2 > 0, so it is
		// the same week; today Monday (0) gives 0-2 <= 0, so it is a new week.
		bool newWeek = daysSinceSign > 7 || today - lastSignDay <= 0;
		// A negative gap means the clock is behind the stored date, and nothing is paid.
		if (daysSinceSign < 0)
		{
			return;
		}
		this._currDay = today;
		if (daysSinceSign > 0 && newWeek)
		{
			this._currStatus = 0;
			KGameState.SetInt(this.signKey, this._currStatus);
			KGameState.SetDateTime(this.signKey, DateTime.Now.Date);
		}
		KNGUIConfigs.getShareRewardCount = 0;
		KNGUIConfigs.hasWatchVDCoin = false;
		KNGUIConfigs.hasWatchVDGem = false;
		// Indexed by weekday, so the array needs seven entries; only shopProp is granted here.
		KDailySign.Award award = this.awards[this._currDay];
		if (award.coin != 0)
		{
			KGameState.Coin += award.coin;
		}
		if (award.stone != 0)
		{
			KGameState.Stone += award.stone;
		}
		if (award.shopProp != null)
		{
			award.shopProp.Buy(1);
		}
		this._currStatus |= 1 << this._currDay;
		// The mask is stored shifted left 16 bits, and Start shifts it back.
		KGameState.SetInt(this.signKey, this._currStatus << 16);
		this.Check();
		KGameState.Save();
	}

	/// <summary>
	/// Marks a day as signed and runs the bonus check, without paying the daily award or saving.
	/// </summary>
	public void Sign(int day)
	{
		this._currStatus |= 1 << day;
		KGameState.SetInt(this.signKey, this._currStatus << 16);
		this.Check();
	}

	private void Check()
	{
		int signedDays = 0;
		for (int i = 0; i < 7; i++)
		{
			if ((this._currStatus & 1 << i) != 0)
			{
				signedDays++;
			}
		}
		// Pays only when the count equals 3, 5 or 7 exactly, using addAwards entries 0, 1 or 2.
		int addAward = -1;
		if (signedDays == 3)
		{
			addAward = 0;
		}
		else if (signedDays == 5)
		{
			addAward = 1;
		}
		else if (signedDays == 7)
		{
			addAward = 2;
		}
		if (addAward != -1)
		{
			KDailySign.Award award = this.addAwards[addAward];
			if (award.coin != 0)
			{
				KGameState.Coin += award.coin;
			}
			if (award.stone != 0)
			{
				KGameState.Stone += award.stone;
			}
			if (award.shopProp != null)
			{
				award.shopProp.Buy(1);
			}
			if (award.shopProp1 != null)
			{
				award.shopProp1.Buy(1);
			}
		}
	}

	private void Awake()
	{
		KDailySign.Instance = this;
	}

	private void Start()
	{
		DateTime date = DateTime.Now.Date;
		DateTime lastSignDate = KGameState.GetDateTime(this.signKey);
		int today = ((int)(date.DayOfWeek - 1 + 7)) % 7;
		int lastSignDay = ((int)(lastSignDate.DayOfWeek - 1 + 7)) % 7;
		int daysSinceSign = (date - lastSignDate).Days;
		bool newWeek = daysSinceSign > 7 || today - lastSignDay <= 0;
		if (daysSinceSign >= 0)
		{
			this._currDay = today;
			if (daysSinceSign > 0 && newWeek)
			{
				this._currStatus = 0;
				KGameState.SetInt(this.signKey, this._currStatus);
				KGameState.SetDateTime(this.signKey, DateTime.Now.Date);
				KGameState.Save();
			}
			else
			{
				// Same week: restore the mask saved by Sign.
				this._currStatus = KGameState.GetInt(this.signKey) >> 16;
			}
		}
		else
		{
			// Clock behind the stored date: -1 makes weekStatus report every day as signed.
			this._currStatus = -1;
		}
	}
}
