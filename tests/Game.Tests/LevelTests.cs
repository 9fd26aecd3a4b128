/*
 * Tests that drive the game through its scenes and step the engine frame by frame. They check a
 * loaded level against its JSON resource, how waves roll onto the path, how lives lead to game
 * over or a win and what that saves, how arcade levels ramp up, and the TestPlay prefab's file
 * override. L and S read the current singletons on every use, so they follow whichever Game scene
 * is loaded. Go, Matches and Clear are the shared steps: load a chosen file, compare it with the
 * scene, and empty the path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : Play
{
	static Level L => LevelLoad.Instance.CurrentLevel;
	static LinkedList<SplineElement> S => Spline.Instance.SplineElements;
	static bool Shown(string p_name) => Engine.Find(p_name) != null;
	/// <summary>
	/// Button names pad the level index to three digits: level 7 gives "Button_Level_Pick#007".
	/// </summary>
	static LevelPickerStatus Picker(int p_level) => Engine.Find("Button_Level_Pick#" + p_level.ToString("D3")).GetComponent<LevelPickerStatus>();
	static Vector3 V(JToken p_t) => new Vector3((float)p_t[0], (float)p_t[1], (float)p_t[2]);

	static void Clear()
	{
		// A copy of the path is walked, so the list can change while balls explode without
		// breaking the loop.
		foreach (SplineElement e in S.ToArray())
			e.ExplodeAndSetUnstableAround(1);
	}

	/// <summary>StartGame(p_level) with the TestPlay prefab naming p_file.</summary>
	static void Go(string p_file, int p_level)
	{
		Scenes.Start();
		// The file is set on the prefab itself before the Game scene is loaded, so the level that
		// scene builds comes from p_file instead of the chosen level.
		Engine.GetPrefab("Levels/TestPlay").GetComponent<TestPlay>().play_editor_test_level_file = p_file;
		Engine.Frame();
		Memory.Instance.SetLevel(p_level);
		Engine.LoadScene("Game");
		// One frame lets the new scene wake and load its level before the caller inspects it.
		Engine.Frame();
	}

	/// <summary>The loaded level holds what the file says.</summary>
	static void Matches(string p_file)
	{
		// Resources.Load takes the path without extension, so "Levels/Level_020" reads Level_020's
		// text asset.
		JObject j = JObject.Parse(((TextAsset)Resources.Load(p_file)).text);
		Assert.Equal((int)j["MaximumLives"], L.RemainingLives);
		Assert.Equal((float)j["CannonCooldown"], Cannon.Instance.fire_cooldown);
		Assert.Equal((float)j["BulletSpeed"], Cannon.Instance.fire_speed);
		JToken points = j["LevelSpline"]["points"];
		RageSplinePoint[] rage = Spline.Instance.rage_spline.spline.points;
		Assert.Equal(points.Count(), rage.Length);
		// Only point and outCtrl are compared for each spline point; inCtrl is left unchecked.
		for (int i = 0; i < rage.Length; i++)
			Assert.True(V(points[i]["point"]) == rage[i].point && V(points[i]["outCtrl"]) == rage[i].outCtrl);
		// A file may omit FixedElementsPositions or Decorations; an empty array then expects no
		// fixed elements or decorations. FixedElementsColors is read by the same index as the
		// positions.
		JToken positions = j["FixedElementsPositions"] ?? new JArray();
		List<FixedElement> base_ = FixedBase.Instance.FixedElements;
		Assert.Equal(positions.Count(), base_.Count);
		for (int i = 0; i < base_.Count; i++)
			Assert.True(V(positions[i]) == base_[i].transform.position && (int)j["FixedElementsColors"][i] == base_[i].GetColor());
		foreach (JToken d in j["Decorations"] ?? new JArray())
			Assert.True(Engine.Find("Decoration_" + d["prefab"]).transform.position == V(d["position"]));
	}

	/// <summary>A level loads from its file; its waves roll in after their delays, back to front.</summary>
	[Fact]
	public void LevelLoadsAndWavesRollIn()
	{
		// Level indexes are zero based: index 19 loads Level_020.
		Scenes.StartGame(19);
		Matches("Levels/Level_020");
		// At 0.9 s the path is still empty, because the first wave waits for its delay.
		Engine.Run(0.9f);
		Assert.Empty(S);
		Assert.False(LevelLoad.Instance.IsEnding);
		Engine.Run(4f);
		Assert.Equal(0.545f, L.GetCurrentElementSpeed());
		Assert.InRange(S.Count, 3, 5);
		// Balls roll in back to front: the list's first ball has a smaller spline position than
		// its last.
		Assert.True(S.First.Value.SplinePosition < S.Last.Value.SplinePosition);
		Engine.Run(17f);
		Assert.Equal(16, S.Count);
		Assert.Single(((WaveLevel)L).Waves);
		Engine.Run(5f);
		Assert.Empty(((WaveLevel)L).Waves);
		Assert.Equal(0.595f, L.GetCurrentElementSpeed());
		Assert.True(S.Count > 16);
	}

	/// <summary>A ball at the end costs a life; the last life brings the game-over panel with the score, and Escape no longer pauses.</summary>
	[Fact]
	public void BallAtEndCostsLifeThenGameOver()
	{
		Scenes.StartGame(0);
		int n = 0;
		// The 6000-frame cap keeps the test from hanging. n holds the ball count from the frame
		// before the life was lost, so exactly one ball must have left.
		for (int i = 0; L.RemainingLives == 3 && i < 6000; i++)
		{
			n = S.Count;
			Engine.Frame();
		}
		Assert.Equal(2, L.RemainingLives);
		Assert.Equal(n - 1, S.Count);
		Assert.Equal("2", InGameUIEventHandler.Instance.lives_label.text);
		Assert.False(Shown("Panel_00_GameOver"));
		Engine.Run(30f);
		Assert.Equal(0, L.RemainingLives);
		Assert.True(Shown("Panel_00_GameOver"));
		Assert.False(Shown("Panel_00_InGame"));
		Assert.Equal(Score.Instance.TotalScore.ToString("N0"), InGameUIEventHandler.Instance.label_gameover_score.text);
		Assert.False(Shown("Panel_00_GoodJob"));
		Assert.False(LevelLoad.Instance.IsEnding);
		// Game over stops time; Escape must then not open the pause panel.
		Assert.Equal(0f, Time.timeScale);
		Commands.Execute("key escape");
		Engine.Run(0.5f);
		Assert.False(Shown("Panel_00_Pause"));
	}

	/// <summary>The last balls leaving with the last life bring game over only, its panel counting the chain still open: no win, nothing unlocked.</summary>
	[Fact]
	public void LastLifeLostOnLastBallIsNoWin()
	{
		Scenes.StartGame(0);
		for (int i = 0; !L.IsFinished() && i < 6000; i++)
			Engine.Frame();
		S.Last.Value.ExplodeAndSetUnstableAround(1);
		Engine.Run(0.3f);
		// Each remaining ball is removed with a life spent, so the last life goes with the last
		// ball while the chain from the explosion is still open.
		foreach (SplineElement e in S.ToArray())
		{
			e.Dispose();
			L.DepleteLife();
		}
		Engine.Run(2f);
		Assert.True(Shown("Panel_00_GameOver"));
		Assert.True(Score.Instance.TotalScore > 0);
		Assert.Equal(Score.Instance.TotalScore.ToString("N0"), InGameUIEventHandler.Instance.label_gameover_score.text);
		Assert.False(Shown("Panel_00_GoodJob"));
		// Level 1 staying locked shows that no win was recorded.
		Assert.True(Memory.Instance.IsLocked(1));
	}

	/// <summary>Waves spent, path and base empty: the level is won, the good-job panel shows a star per objective met, saved and shown on the level pages, next level unlocked.</summary>
	[Fact]
	public void EmptiedLevelIsWon()
	{
		Go("Level_004", 0);
		Assert.Equal(2, FixedBase.Instance.FixedElements.Count);
		// One life is spent before play starts; the stars checked below are two of three.
		L.DepleteLife();
		Assert.True(Memory.Instance.IsLocked(1));
		for (int i = 0; !LevelLoad.Instance.IsEnding && i < 6000; i++)
		{
			// Clearing every 30 frames keeps emptying the path until the level reports it is
			// ending.
			if (i % 30 == 0)
				Clear();
			Engine.Frame();
		}
		Assert.Empty(FixedBase.Instance.FixedElements);
		Assert.Empty(S);
		Engine.Run(2f);
		Assert.True(Shown("Panel_00_GoodJob"));
		Assert.Equal(new[] { true, true, false }, InGameUIEventHandler.Instance.goodjob_stars.Select(p_star => p_star.activeSelf));
		Assert.Equal(Score.Instance.TotalScore.ToString("N0"), InGameUIEventHandler.Instance.label_goodjob_score.text);
		Assert.Equal(2, Memory.Instance.GetStars(0));
		Assert.StartsWith("20", PlayerPrefs.GetString("Stars"));
		Assert.False(Memory.Instance.IsLocked(1));
		Commands.Execute("click Button_HOME_LEVEL_SELECT");
		Engine.Run(0.5f);
		Assert.Equal(new[] { true, true, false }, Picker(0).stars.Select(p_star => p_star.activeSelf));
		Assert.False(Picker(1).lock_icon.activeSelf);
		Assert.True(Picker(1).selected_feedback.activeSelf);
		Assert.True(Picker(2).lock_icon.activeSelf);
	}

	/// <summary>An arcade level loads, never ends, and grows harder over time.</summary>
	[Fact]
	public void ArcadeIsEndlessAndRamps()
	{
		Scenes.StartArcade();
		// The arcade file follows the id: id 0 gives Arcade/Level_001.
		Matches("Arcade/Level_00" + (Memory.Instance.CurrentArcadeLevelId + 1));
		Engine.Run(1.5f);
		float speed = L.GetCurrentElementSpeed(), score = L.GetScoreFactor();
		int colors = L.GetNbColors();
		for (int i = 0; i < 400; i++)
		{
			Clear();
			Engine.Run(0.5f);
		}
		Assert.False(L.IsFinished());
		Assert.False(LevelLoad.Instance.IsEnding);
		Assert.True(L.GetCurrentElementSpeed() > speed && L.GetScoreFactor() > score && L.GetNbColors() > colors);
		// Each wave logs "wave of N"; the last N must exceed the first.
		MatchCollection waves = Regex.Matches(Log.ToString(), @"wave of (\d+)");
		Assert.True(int.Parse(waves[waves.Count - 1].Groups[1].Value) > int.Parse(waves[0].Groups[1].Value));
	}

	/// <summary>A file named on the TestPlay prefab replaces the selected level.</summary>
	[Fact]
	public void TestPlayFileOverridesLevel()
	{
		Go("Level_016", 0);
		Matches("Levels/Level_016");
		// The selected level id stays 0 even though the loaded content is Level_016's.
		Assert.Equal(0, Memory.Instance.CurrentLevelId);
		Assert.Equal(16, ((WaveLevel)L).Waves[0].Colors.Count);
	}
}
