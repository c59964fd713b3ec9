/*
 * File helpers over System.IO for KFileManager, KProfiles and KLog. profilesFile is the save's
 * file name inside a documents folder, profilesFileEx the search pattern that finds save files in
 * a folder, and profilesCode the key KProfiles XORs the save with. WriteLog replaces the log file
 * in Application.persistentDataPath.
 */
using System;
using System.IO;
using UnityEngine;

public static class KFileUtils
{
	public const string profilesFile = "profiles.dat";

	public const string profilesFileEx = "*.dat";

	public const string profilesCode = "kR7#unQ2pL9x";

	private const string logFile = "game.log";

	public static string Combine(string path1, string path2)
	{
		return Path.Combine(path1, path2);
	}

	public static bool Exists(string path)
	{
		return File.Exists(path);
	}

	public static void Delete(string path)
	{
		File.Delete(path);
	}

	public static void Move(string sourcePath, string destPath)
	{
		File.Move(sourcePath, destPath);
	}

	// A folder that is not there has no files.
	public static string[] GetFiles(string path, string searchPattern)
	{
		if (!Directory.Exists(path))
		{
			return new string[0];
		}
		return Directory.GetFiles(path, searchPattern);
	}

	public static string GetFileName(string path)
	{
		return Path.GetFileName(path);
	}

	public static DateTime GetLastWriteTime(string path)
	{
		return File.GetLastWriteTime(path);
	}

	public static byte[] ReadAllBytes(string path)
	{
		return File.ReadAllBytes(path);
	}

	// Creates the folder first when it is missing, as the backup folder may be.
	public static void WriteAllBytes(string path, byte[] bytes)
	{
		string directory = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}
		File.WriteAllBytes(path, bytes);
	}

	public static void WriteLog(string text)
	{
		WriteAllBytes(Combine(Application.persistentDataPath, logFile), System.Text.Encoding.UTF8.GetBytes(text));
	}
}
