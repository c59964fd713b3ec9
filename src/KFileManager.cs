/*
 * Reads, writes and deletes files by name across up to three directories: the local persistent
 * data path, a platform backup path, and a server path that starts empty. The static constructor
 * sets these paths once, before any member is used, and copies newer profile files from backup
 * into local. Writes go to every configured location, while reads use local then backup, or only
 * the server, depending on the caller's flag. Errors are logged and swallowed rather than thrown.
 */
using System;
using System.IO;
using UnityEngine;

public class KFileManager
{
	/// <summary>
	/// Combinable bit flags: Merge folds existing destination profiles into the source, Priority
	/// lets a newer source overwrite an older destination, and Replace renames the source after
	/// copying.
	/// </summary>
	private enum MigrateFlags
	{
		Merge = 0x1,
		Priority = 0x2,
		Replace = 0x4
	}

	private static string localDocumentsPath;

	private static string backupDocumentsPath;

	private static string serverDocumentsPath;

	static KFileManager()
	{
		KFileManager.localDocumentsPath = UnityEngine.Application.persistentDataPath;
		KFileManager.backupDocumentsPath = KPlatform.backupPath;
		KFileManager.serverDocumentsPath = string.Empty;
		if (string.IsNullOrEmpty(KFileManager.backupDocumentsPath))
		{
			return;
		}
		// With Priority alone, a backup profile is copied when local lacks it or holds an older
		// write time; nothing is merged or renamed.
		KFileManager.MigrateProfiles(KFileManager.backupDocumentsPath, KFileManager.localDocumentsPath, KFileManager.MigrateFlags.Priority);
	}

	/// <summary>
	/// Each profile is loaded before writing, so files that fail to load are logged and skipped,
	/// and the written copy is re-encrypted through WriteToStreamAndEncrypt. The try wraps the
	/// whole loop, so one thrown exception stops all the files after it.
	/// </summary>
	private static void MigrateProfiles(string sourcePath, string destPath, KFileManager.MigrateFlags flags)
	{
		try
		{
			string[] files = KFileUtils.GetFiles(sourcePath, KFileUtils.profilesFileEx);
			for (int i = 0; i < files.Length; i++)
			{
				string sourceFile = files[i];
				string fileName = KFileUtils.GetFileName(sourceFile);
				string destFile = KFileUtils.Combine(destPath, fileName);
				// Copies when the destination is missing or, with Priority, when its last write
				// time is earlier than the source's.
				if (!KFileUtils.Exists(destFile) || ((flags & KFileManager.MigrateFlags.Priority) != 0 && KFileUtils.GetLastWriteTime(destFile) < KFileUtils.GetLastWriteTime(sourceFile)))
				{
					byte[] fileBytes = KFileUtils.ReadAllBytes(sourceFile);
					KProfiles kProfiles = KProfiles.Load(fileBytes, false, DateTime.MinValue);
					if (kProfiles != null)
					{
						if ((flags & KFileManager.MigrateFlags.Merge) != 0 && KFileUtils.Exists(destFile))
						{
							byte[] fileBytes2 = KFileUtils.ReadAllBytes(destFile);
							KProfiles kProfiles2 = KProfiles.Load(fileBytes2, false, DateTime.MinValue);
							if (kProfiles2 == null)
							{
								KLog.LogError("Unable to load dest profiles: " + destFile);
								continue;
							}
							kProfiles.Merge(kProfiles2);
						}
						using (MemoryStream memoryStream = new MemoryStream())
						{
							kProfiles.WriteToStreamAndEncrypt(memoryStream);
							KFileUtils.WriteAllBytes(destFile, memoryStream.ToArray());
							if ((flags & KFileManager.MigrateFlags.Replace) != 0)
							{
								// Runs only after the destination write returns, so the source is
								// renamed only once a copy exists.
								KFileUtils.Move(sourceFile, sourceFile + "_backup");
							}
						}
					}
					else
					{
						KLog.LogError("Unable to load source profiles: " + sourceFile);
					}
				}
			}
		}
		catch (Exception ex)
		{
			KLog.Log("Error migrating profiles: " + ex.Message);
		}
	}

	public static bool Exists(string fileName)
	{
		// Short-circuits, returning true as soon as any configured location holds the file; empty
		// paths are skipped.
		return (!string.IsNullOrEmpty(KFileManager.localDocumentsPath) && KFileUtils.Exists(KFileUtils.Combine(KFileManager.localDocumentsPath, fileName))) || (!string.IsNullOrEmpty(KFileManager.backupDocumentsPath) && KFileUtils.Exists(KFileUtils.Combine(KFileManager.backupDocumentsPath, fileName))) || (!string.IsNullOrEmpty(KFileManager.serverDocumentsPath) && KFileUtils.Exists(KFileUtils.Combine(KFileManager.serverDocumentsPath, fileName)));
	}

	/// <summary>
	/// Each location has its own try, so a failed delete in one is logged and the others are still
	/// attempted.
	/// </summary>
	public static void Delete(string fileName)
	{
		if (!string.IsNullOrEmpty(KFileManager.localDocumentsPath))
		{
			string localFile = KFileUtils.Combine(KFileManager.localDocumentsPath, fileName);
			try
			{
				if (KFileUtils.Exists(localFile))
				{
					KFileUtils.Delete(localFile);
				}
			}
			catch (Exception ex)
			{
				KLog.LogError("Failed to delete local file: " + localFile + ", " + ex.Message);
			}
		}
		if (!string.IsNullOrEmpty(KFileManager.backupDocumentsPath))
		{
			string backupFile = KFileUtils.Combine(KFileManager.backupDocumentsPath, fileName);
			try
			{
				if (KFileUtils.Exists(backupFile))
				{
					KFileUtils.Delete(backupFile);
				}
			}
			catch (Exception ex2)
			{
				KLog.LogError("Failed to delete backup file: " + backupFile + ", " + ex2.Message);
			}
		}
		if (!string.IsNullOrEmpty(KFileManager.serverDocumentsPath))
		{
			string serverFile = KFileUtils.Combine(KFileManager.serverDocumentsPath, fileName);
			try
			{
				if (KFileUtils.Exists(serverFile))
				{
					KFileUtils.Delete(serverFile);
				}
			}
			catch (Exception ex3)
			{
				KLog.LogError("Failed to delete file from server: " + serverFile + ", " + ex3.Message);
			}
		}
	}

	/// <summary>
	/// With localPrefer, the out values stay false and MinValue and local or backup bytes are
	/// returned. Otherwise only the server is tried, with no fallback, and null comes back when it
	/// is unset or lacks the file.
	/// </summary>
	public static byte[] ReadAllBytes(string fileName, bool localPrefer, out bool saveToServer, out DateTime serverDate)
	{
		saveToServer = false;
		serverDate = DateTime.MinValue;
		if (localPrefer)
		{
			return KFileManager.ReadAllBytesLocalOrBackup(fileName);
		}
		if (!string.IsNullOrEmpty(KFileManager.serverDocumentsPath))
		{
			string serverFile = KFileUtils.Combine(KFileManager.serverDocumentsPath, fileName);
			try
			{
				if (KFileUtils.Exists(serverFile))
				{
					// Tells the caller this data came from the server and gives its write time,
					// for passing back into WriteAllBytes.
					saveToServer = true;
					serverDate = KFileUtils.GetLastWriteTime(serverFile);
					return KFileUtils.ReadAllBytes(serverFile);
				}
			}
			catch (Exception ex)
			{
				KLog.LogError("Failed to load server file: " + serverFile + ", " + ex.Message);
			}
		}
		return null;
	}

	/// <summary>
	/// Local and backup are written whenever they are configured; the server copy is written only
	/// when saveToServer is set.
	/// </summary>
	public static void WriteAllBytes(string fileName, byte[] bytes, ref bool saveToServer, ref DateTime serverDate)
	{
		if (!string.IsNullOrEmpty(KFileManager.localDocumentsPath))
		{
			string localFile = KFileUtils.Combine(KFileManager.localDocumentsPath, fileName);
			try
			{
				KFileUtils.WriteAllBytes(localFile, bytes);
			}
			catch (Exception ex)
			{
				Debug.LogError("Failed to save local file: " + localFile + ", " + ex.Message);
			}
		}
		if (!string.IsNullOrEmpty(KFileManager.backupDocumentsPath))
		{
			string backupFile = KFileUtils.Combine(KFileManager.backupDocumentsPath, fileName);
			try
			{
				KFileUtils.WriteAllBytes(backupFile, bytes);
			}
			catch (Exception ex2)
			{
				KLog.LogError("Failed to save backup file: " + backupFile + ", " + ex2.Message);
			}
		}
		if (saveToServer && !string.IsNullOrEmpty(KFileManager.serverDocumentsPath))
		{
			string serverFile = KFileUtils.Combine(KFileManager.serverDocumentsPath, fileName);
			try
			{
				// Writes when the server file is missing or older than serverDate, then stores the
				// new write time; otherwise it clears saveToServer. On an exception both ref
				// values are left unchanged.
				if (!KFileUtils.Exists(serverFile) || KFileUtils.GetLastWriteTime(serverFile) < serverDate)
				{
					KFileUtils.WriteAllBytes(serverFile, bytes);
					serverDate = KFileUtils.GetLastWriteTime(serverFile);
					saveToServer = true;
				}
				else
				{
					saveToServer = false;
				}
			}
			catch (Exception ex3)
			{
				KLog.LogError("Failed to save server file: " + serverFile + ", " + ex3.Message);
			}
		}
	}

	/// <summary>
	/// Backup is tried only when local is unset, lacks the file or fails to read; returns null if
	/// neither yields bytes.
	/// </summary>
	private static byte[] ReadAllBytesLocalOrBackup(string fileName)
	{
		if (!string.IsNullOrEmpty(KFileManager.localDocumentsPath))
		{
			string localFile = KFileUtils.Combine(KFileManager.localDocumentsPath, fileName);
			try
			{
				if (KFileUtils.Exists(localFile))
				{
					return KFileUtils.ReadAllBytes(localFile);
				}
			}
			catch (Exception ex)
			{
				KLog.LogError("Failed to load local file: " + localFile + ", " + ex.Message);
			}
		}
		if (!string.IsNullOrEmpty(KFileManager.backupDocumentsPath))
		{
			string backupFile = KFileUtils.Combine(KFileManager.backupDocumentsPath, fileName);
			try
			{
				if (KFileUtils.Exists(backupFile))
				{
					return KFileUtils.ReadAllBytes(backupFile);
				}
			}
			catch (Exception ex2)
			{
				KLog.LogError("Failed to load backup file: " + backupFile + ", " + ex2.Message);
			}
		}
		return null;
	}
}
