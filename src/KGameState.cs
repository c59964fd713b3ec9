/*
 * Keeps persistent player values in one shared KProfiles object and exposes them through static
 * keyed accessors. OnEnable loads the profile once, either from KProfiles.Load or as a fresh
 * object, and OnDisable saves it only when it is marked modified. Before the profile exists, keyed
 * reads return 0, an empty string, DateTime.MinValue or the given default, and keyed writes are
 * dropped. Dates are kept as tick counts, and each flag set is kept as the bits of one long under
 * its group key.
 */
using System;
using System.IO;

using UnityEngine;


public class KGameState : MonoBehaviour
{
    /// <summary>
    /// Null until Load runs. Every static member reads and writes through this one instance.
    /// </summary>
    static KProfiles g_persistentProfiles;

	public KGameState()
	{
	}

	#region Properties
	/// <summary>
	/// Coin, Stone and UID use the profile fields with no null check, so Load must have run first.
	/// </summary>
	static public int Coin
	{
		get { return g_persistentProfiles.coin; }
		set { g_persistentProfiles.coin = value; }
	}

	static public int Stone
	{
		get { return g_persistentProfiles.stone; }
		set { g_persistentProfiles.stone = value; }
	}

	static public string UID
	{
		get { return g_persistentProfiles.profilesUdid; }
		set { g_persistentProfiles.profilesUdid = value; }
	}

	/// <summary>
	/// Each material tier is an int under its own key and reads 0 before the profile is loaded.
	/// </summary>
	static public int EvolutionMatLv1
	{
		get { return GetInt("EvolutionMaterialLv1"); }
		set { SetInt("EvolutionMaterialLv1", value); }
	}

	static public int EvolutionMatLv2
	{
		get { return GetInt("EvolutionMaterialLv2"); }
		set { SetInt("EvolutionMaterialLv2", value); }
	}

	static public int EvolutionMatLv3
	{
		get { return GetInt("EvolutionMaterialLv3"); }
		set { SetInt("EvolutionMaterialLv3", value); }
	}

	static public int EvolutionMatLv4
	{
		get { return GetInt("EvolutionMaterialLv4"); }
		set { SetInt("EvolutionMaterialLv4", value); }
	}
	#endregion Properties

	static public bool HasKey(string key)
	{
		return g_persistentProfiles != null ? g_persistentProfiles.HasKey(key) : false;
	}

	static public void DeleteKey(string key)
	{
		if (g_persistentProfiles != null)
			g_persistentProfiles.DeleteKey(key);
	}

	/// <summary>
	/// Any failure is logged and ends the loop, so the files after the failing one are left in
	/// place.
	/// </summary>
	static private void DeleteFiles(string path)
	{
		try
		{
			string[] files = Directory.GetFiles(path);
			foreach (string file in files)
				File.Delete(Path.Combine(path, file));
		}
		catch (Exception e)
		{
			KLog.LogError("Failed to delete all files: " + e.Message);
		}
	}

	static public int GetInt(string key)
	{
		return g_persistentProfiles != null ? g_persistentProfiles.GetInt(key) : 0;
	}

	static public int GetInt(string key, int defaultValue)
	{
		return g_persistentProfiles != null ? g_persistentProfiles.GetInt(key, defaultValue) : defaultValue;
	}

	static public void SetInt(string key, int value)
	{
		if (g_persistentProfiles != null)
			g_persistentProfiles.SetInt(key, value);
	}

	static public float GetFloat(string key)
	{
		return g_persistentProfiles != null ? g_persistentProfiles.GetFloat(key) : 0.0f;
	}

	static public float GetFloat(string key, float defalutValue)
	{
		return g_persistentProfiles != null ? g_persistentProfiles.GetFloat(key, defalutValue) : defalutValue;
	}

	static public void SetFloat(string key, float value)
	{
		if (g_persistentProfiles != null)
			g_persistentProfiles.SetFloat(key, value);
	}

	static public string GetString(string key)
	{
		return g_persistentProfiles != null ? g_persistentProfiles.GetString(key) : string.Empty;
	}

	static public string GetString(string key, string defaultValue)
	{
		return g_persistentProfiles != null ? g_persistentProfiles.GetString(key, defaultValue) : defaultValue;
	}

	/// <summary>
	/// Null and empty input are both stored as string.Empty.
	/// </summary>
	static public void SetString(string key, string value)
	{
		if (g_persistentProfiles != null)
			if (string.IsNullOrEmpty(value))
				g_persistentProfiles.SetString(key, string.Empty);
			else
				g_persistentProfiles.SetString(key, value);
	}

	static public DateTime GetDateTime(string key)
	{
		if (g_persistentProfiles != null)
		{
			long ticks = g_persistentProfiles.GetLong(key);
			return new DateTime(ticks);
		}
		return DateTime.MinValue;
	}

	static public void SetDateTime(string key, DateTime value)
	{
		if (g_persistentProfiles != null)
			g_persistentProfiles.SetLong(key, value.Ticks);
	}

	/// <summary>
	/// Example: index 3 gives mask 8, and a group value of 10 (binary 1010) has that bit set, so
	/// the result is true. Shift counts on a long use only their low six bits, so index 64 acts as
	/// index 0.
	/// </summary>
	static public bool GetBit(string group, int index)
	{
		long bitGroup = GetBitGroup(group);

		return (bitGroup & ((long)1 << index)) != 0;
	}

	/// <summary>
	/// Reads the whole group, changes one bit and writes the group back.
	/// </summary>
	static public void SetBit(string group, int index, bool value)
	{
		long bitGroup = GetBitGroup(group);

		if (value)
			bitGroup |= ((long)1 << index);
		else
			bitGroup &= ~((long)1 << index);

		SetBitGroup(group, bitGroup);
	}

	static public long GetBitGroup(string group)
	{
		return g_persistentProfiles != null ? g_persistentProfiles.GetLong(group) : 0;
	}

	static public void SetBitGroup(string group, long bitGroup)
	{
		if (g_persistentProfiles != null)
			g_persistentProfiles.SetLong(group, bitGroup);
	}

	/// <summary>
	/// If the profile is already loaded, Load does nothing and this call amounts to a save.
	/// Otherwise the first Save is skipped, Load creates the profile and the second Save writes it
	/// if it is marked modified.
	/// </summary>
	static public void Synchronise()
	{
		Save();

		Load();

		Save();
	}

	/// <summary>
	/// Loads only once; later calls keep the in-memory profile.
	/// </summary>
	static private void Load()
	{
		if (g_persistentProfiles == null)
		{
			g_persistentProfiles = KProfiles.Load();
			if (g_persistentProfiles == null)
				g_persistentProfiles = new KProfiles();
		}
	}

	static public void Save()
	{
		if (g_persistentProfiles != null && g_persistentProfiles.modified)
			g_persistentProfiles.Save();
	}

	void OnEnable()
	{
		Load();
	}

	void OnDisable()
	{
		Save();
	}
}
