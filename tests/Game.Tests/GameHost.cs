// The tests' host: one fresh save folder for the whole run (the game keeps its loaded save in
// statics for the session, as it does on a phone), and the stand-in engine, one test at a time.
using System;
using System.IO;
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
}
