/*
 * Runs the game through GameHost.RunExample on a script of lines such as "click", "wait", "show"
 * and "quit", and checks the text that the "show" lines print. Lines flattens strings and string
 * arrays into one script, and Coins takes the coin value from the last top-bar line printed. Each
 * test gets a fresh save directory, and the second test reuses one directory across two runs.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class StartTests
{
	// The lines that take a player from the title screen through the daily sign-in to the main screen.
	static readonly string[] WayIn = { "click startButton", "wait 2", "click getButton", "wait 1", "click okButton", "wait 2" };

	static string NewSaveDir()
	{
		// A new GUID gives each call an unused directory.
		return Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N"));
	}

	static string[] Lines(params object[] parts)
	{
		var lines = new System.Collections.Generic.List<string>();
		foreach (object p in parts)
			if (p is string[] many) lines.AddRange(many); else lines.Add((string)p);
		return lines.ToArray();
	}

	static string Coins(string shown)
	{
		MatchCollection m = Regex.Matches(shown, @"KTopWidget\(Clone\)/middle/coinLabel: (\d+)");
		Assert.NotEmpty(m);
		// The last match is the latest "show"; with two shows, the second one's value is returned.
		return m[m.Count - 1].Groups[1].Value;
	}

	[Fact]
	public void TheStartShowsTheTitleThenTheMainScreenWithTheCharacterAndCoins()
	{
		string shown = GameHost.RunExample(NewSaveDir(), Lines("show", WayIn, "show"));

		Assert.Contains("KIndexWidget(Clone)/middle/startButton/label: 开始游戏", shown);
		Assert.Contains("KMainWidget(Clone)/middle/nameLabel: 爸爸一", shown);
		Assert.Contains("KMainWidget(Clone)/middle/info1Level: LV.1", shown);
		Assert.Contains("KBottomWidget(Clone)/middle/startButton/label: 开始", shown);
		Coins(shown);
	}

	[Fact]
	public void ASecondStartShowsTheCharacterCoinsAndSignedDayTheFirstSaved()
	{
		string dir = NewSaveDir();
		string first = GameHost.RunExample(dir, Lines(WayIn, "click rightButton", "wait 2", "click unLockButton", "wait 1", "show", "quit"));
		Assert.Contains("KMainWidget(Clone)/middle/nameLabel: 孩子一", first);

		// The same directory makes this run start from the first run's save, so no sign-in
		// appears.
		string second = GameHost.RunExample(dir, "click startButton", "wait 2", "show");
		Assert.DoesNotContain("KDailyBonusWidget", second);
		Assert.Contains("KMainWidget(Clone)/middle/nameLabel: 孩子一", second);
		Assert.Equal(Coins(first), Coins(second));
	}
}
