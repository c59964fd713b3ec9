// The tests' host: one fresh save folder for the whole run (the game keeps its loaded save in
// statics for the session, as it does on a phone), the game started as the start program starts
// it, and the start program itself, run with typed lines in a save folder of its own.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class GameHost
{
	public static readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	[ModuleInitializer]
	internal static void Init()
	{
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", SaveDir);
	}

	// A copy of the prefab at that path, made live in an empty scene.
	public static T Spawn<T>(string path) where T : Component
	{
		return (UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject).GetComponent<T>();
	}

	// Starts the game as the start program does, up to the title screen, as a new install: a new
	// save, and the in-memory state a new process starts with.
	public static void Boot()
	{
		// a run left going keeps the mode's handlers on static events: end it as quitting does
		if (KIGameMode.Instance != null && KIGameMode.Instance.isInGame && KPlayer.Instance)
			KIGameMode.Instance.BreakGame();
		Engine.Reset();
		if (Directory.Exists(SaveDir))
			Directory.Delete(SaveDir, true);
		typeof(KGameState).GetField("g_persistentProfiles", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		KMainWidget.playTime = 0;
		Restart();
	}

	// Starts the game again on the save as it stands.
	public static void Restart()
	{
		Engine.Reset();
		new GameObject("KLaunch").AddComponent<KLaunch>();
		Engine.Run(1f);
	}

	// A new start, from the title through the daily sign-in to the main screen.
	public static void ToMain()
	{
		Boot();
		Click("startButton");
		Click("getButton");
		if (Open<KItemDialogWidget>() != null)
			Click("okButton");
		Assert.NotNull(Open<KMainWidget>());
	}

	// The open screen of that class, or null.
	public static T Open<T>() where T : Component
	{
		GameObject go = UICamera.Find(typeof(T).Name + "(Clone)");
		return go != null ? go.GetComponent<T>() : null;
	}

	// The text of the active label of that name or path.
	public static string Text(string path)
	{
		return UICamera.Find(path).GetComponent<UILabel>().text;
	}

	// Clicks the active object of that name or path, then lets the given game time pass.
	public static void Click(string name, float wait = 1f)
	{
		GameObject go = UICamera.Find(name);
		Assert.True(go != null, "no active " + name + " on:\n" + UICamera.Show());
		Assert.True(UICamera.Click(go), name + " takes no click");
		Engine.Run(wait);
	}

	// Runs the start program in a save folder with the typed lines; gives what it printed.
	public static string RunExample(string saveDir, params string[] lines)
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			WorkingDirectory = AppContext.BaseDirectory,
		};
		start.Environment["GAME_SAVE_DIR"] = saveDir;
		using (Process p = Process.Start(start))
		{
			p.StandardInput.Write(string.Join("\n", lines) + "\n");
			p.StandardInput.Close();
			p.ErrorDataReceived += (s, e) => { };
			p.BeginErrorReadLine();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}
}
