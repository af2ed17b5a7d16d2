using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Obdevia.Puzzle;
using UnityEngine;
using Xunit;

// each test loads the example's scene afresh, with no saved progress, and plays it through the player's commands
public class GameTests
{
	public GameTests()
	{
		PlayerPrefs.DeleteAll();
		Program.Load();
	}

	static string Do(params string[] commands)
	{
		var output = new StringWriter();
		Console.SetOut(output);
		foreach (string command in commands) Program.Run(command);
		return output.ToString();
	}

	// the shown pieces, topmost first
	static List<(int c, int r, float x, float y, float z)> Pieces(string look) => Regex.Matches(look, @"Piece (\d+),(\d+) \((\S+), (\S+), (\S+)\)")
		.Select(m => (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), float.Parse(m.Groups[3].Value), float.Parse(m.Groups[4].Value), float.Parse(m.Groups[5].Value)))
		.OrderByDescending(p => p.Item5).ToList();

	// where piece c,r belongs: the board is 8 x 10 units centred at the origin, column 0 on the left, row 0 at the top
	static (float x, float y) Home(int c, int r, int cols = 4, int rows = 5) => (-4 + (c + 0.5f) * 8 / cols, 5 - (r + 0.5f) * 10 / rows);

	static string Solve(int level)
	{
		string output = "";
		foreach (var p in Pieces(Do($"click LevelButton {level}", "wait 3", "look")))
			output += Do($"drag {p.x} {p.y} {Home(p.c, p.r).x} {Home(p.c, p.r).y}");
		return output;
	}

	[Fact]
	public void LevelSelectShowsAGreyButtonPerLevelAndAnOutLink()
	{
		Assert.Matches(@"Easy ScrollView\n    Viewport\n      Content\n(        LevelButton\(Clone\) image puzzle_\d grey button\n){3}        OutLinkButton\(Clone\) button\n          Image image more_Easy", Do("look"));
	}

	[Fact]
	public void TabShowsItsOwnLevelsOnly()
	{
		string look = Do("click Medium", "look");
		Assert.Contains("Medium ScrollView", look);
		Assert.DoesNotMatch("Easy ScrollView|Hard ScrollView", look);
		Assert.Contains("Easy ScrollView", Do("click Easy", "look"));
	}

	[Fact]
	public void OutLinkOpensItsTabsURL()
	{
		Assert.Contains("open https://example.com/puzzles/Hard", Do("click Hard", "click OutLinkButton"));
	}

	[Fact]
	public void EveryButtonAndTogglePlaysTheClickSound()
	{
		string output = Do("click Medium", "click OutLinkButton", "click LevelButton", "wait 3", "click Grid", "click Sample", "click Rate", "click Back");
		Assert.Equal(7, Regex.Matches(output, "play click").Count);
	}

	[Fact]
	public void ProgressIsSavedAndShownAfterARestart()
	{
		Assert.Equal("000", PlayerPrefs.GetString("levelcompletion_2"));
		Solve(1);
		Program.Load();
		Assert.Contains("LevelButton(Clone) image puzzle_1 button\n        LevelButton(Clone) image puzzle_2 grey", Do("look"));
	}

	[Fact]
	public void LevelStageComesFromItsSpriteName()
	{
		PlayerPrefs.SetString("levelcompletion_1", "010");
		Program.Load();
		Assert.Contains("puzzle_1 grey button\n        LevelButton(Clone) image puzzle_2 button\n", Do("click Medium", "look"));
	}

	[Theory]
	[InlineData("Easy", 4, 5)]
	[InlineData("Medium", 6, 8)]
	[InlineData("Hard", 8, 11)]
	public void StartingALevelScattersItsBoard(string tab, int cols, int rows)
	{
		string look = Do($"click {tab}", "click LevelButton", "wait 3", "look");
		Assert.DoesNotContain("LevelSelect", look);
		Assert.Contains("InGameCanvas alpha 1\n", look);
		Assert.Contains("Matrix", look);
		Assert.Contains("    Sample (", look);
		var pieces = Pieces(look);
		Assert.Equal(cols * rows, pieces.Count);
		Assert.All(pieces, p => Assert.True(Math.Abs(p.x - Home(p.c, p.r, cols, rows).x) > 8f / cols / 3 || Math.Abs(p.y - Home(p.c, p.r, cols, rows).y) > 10f / rows / 3));
	}

	[Fact]
	public void DraggedPieceFollowsInsideTheDragAreaLiftedAndStaysLoose()
	{
		var (c, r, x, y, _) = Pieces(Do("click LevelButton", "wait 3", "look"))[0];
		var pieces = Pieces(Do($"drag {x} {y} 100 100", "look"));
		Assert.Equal((c, r, 6.5f, 8.75f), (pieces[0].c, pieces[0].r, pieces[0].x, pieces[0].y));
		Assert.True(pieces[0].z > pieces[1].z);
		Assert.Contains($"Piece {c},{r} (0, 0,", Do("drag 6.5 8.75 0 0", "look"));
	}

	[Fact]
	public void RedraggedPieceComesBackOnTopAndLowersThoseAboveIt()
	{
		var pieces = Pieces(Do("click LevelButton", "wait 3", "look"));
		var (a, b) = (pieces[0], pieces[1]);
		float lifted = Pieces(Do($"drag {a.x} {a.y} -1 -1", $"drag {b.x} {b.y} 1 1", "look"))[0].z;
		pieces = Pieces(Do("drag -1 -1 -1 1", "look"));
		Assert.Equal((a.c, a.r, lifted), (pieces[0].c, pieces[0].r, pieces[0].z));
		Assert.Equal((b.c, b.r), (pieces[1].c, pieces[1].r));
		Assert.True(pieces[1].z < lifted);
	}

	[Fact]
	public void PieceDroppedNearItsPlaceSnapsInWithSoundAndStars()
	{
		var (c, r, x, y, _) = Pieces(Do("click LevelButton", "wait 3", "look"))[0];
		var home = Home(c, r);
		string output = Do($"drag {x} {y} {home.x + 0.5f} {home.y - 0.5f}", "look");
		Assert.Contains("play put_down", output);
		Assert.Contains($"Piece {c},{r} ({home.x}, {home.y}, 0)", output);
		Assert.Contains("StarEffect(Clone)", output);
		output = Do("wait 1.1", "look", $"drag {home.x} {home.y} 0 0");
		Assert.DoesNotContain("StarEffect", output);
		Assert.Contains("nothing to drag", output);
	}

	[Fact]
	public void LastPieceSolvesTheLevelAndShowsItsPicture()
	{
		Assert.Contains("play complete", Solve(2));
		Assert.Equal("010", PlayerPrefs.GetString("levelcompletion_0"));
		string look = Do("wait 2", "look");
		Assert.Contains("  SolvedWindow\n    Picture image puzzle_2\n    Done button", look);
		Assert.DoesNotMatch("Back button|Rate|Grid|Sample|Piece", look);
	}

	[Fact]
	public void SolvingMarksOnlyItsOwnStage()
	{
		PlayerPrefs.SetString("levelcompletion_0", "001");
		Program.Load();
		Solve(1);
		Assert.Equal("101", PlayerPrefs.GetString("levelcompletion_0"));

		// a save from a build with fewer levels
		PlayerPrefs.SetString("levelcompletion_0", "1");
		Program.Load();
		Solve(3);
		Assert.Equal("101", PlayerPrefs.GetString("levelcompletion_0"));
	}

	[Fact]
	public void SolvedWindowButtonGoesBackToTheLevelSelect()
	{
		Solve(1);
		string look = Do("wait 1", "click Done", "wait 1", "look");
		Assert.Contains("play click", look);
		Assert.Contains("LevelButton(Clone) image puzzle_1 button\n        LevelButton(Clone) image puzzle_2 grey", look);
		Assert.DoesNotContain("InGameCanvas", look);
		Assert.DoesNotContain("SolvedWindow", Do("click LevelButton", "wait 3", "look"));
	}

	[Fact]
	public void TogglesHideAndShowGridAndSample()
	{
		Do("click LevelButton", "wait 3");
		string look = Do("click Grid", "click Sample", "look");
		Assert.DoesNotMatch("Matrix|    Sample", look);
		Assert.Contains("Grid toggle off", look);
		Assert.Contains("    Matrix (", Do("click Grid", "look"));
		Assert.Contains("    Sample (", Do("click Sample", "look"));
	}

	[Fact]
	public void BackLeavesTheLevelAndTheNextStartsAFreshBoard()
	{
		string look = Do("click LevelButton", "wait 3", "click Back", "wait 1", "look");
		Assert.Contains("LevelSelect", look);
		Assert.DoesNotContain("InGameCanvas", look);
		Assert.Equal(48, Pieces(Do("click Medium", "click LevelButton", "wait 3", "look")).Count);
	}

	[Fact]
	public void RateUsOpensTheStoreLink()
	{
		Assert.Contains("open " + InGameControl.RateUsLink, Do("click LevelButton", "wait 3", "click Rate"));
	}
}
