using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Six slips in the game's own scripts, one test each.</summary>
public class SlipTests : Play
{
	static Level Lvl { get { return LevelLoad.Instance.CurrentLevel; } }

	static int Count(string p_text, string p_what)
	{
		return Regex.Matches(p_text, Regex.Escape(p_what)).Count;
	}

	/// <summary>Starts level 1 and runs until balls are on the path.</summary>
	static void StartLevel()
	{
		Scenes.StartGame(0);
		Engine.Run(5f);
		Assert.NotEmpty(Spline.Instance.SplineElements);
	}

	/// <summary>Pops the head ball and waits for its explosion to end.</summary>
	static void Pop()
	{
		Spline.Instance.SplineElements.Last.Value.ExplodeAndSetUnstableAround(0);
		Engine.Run(1f);
	}

	/// <summary>A cast that hits nothing returns no hit left over from an earlier cast.</summary>
	[Fact]
	public void CastAfterHitsLeavesNoStaleHits()
	{
		StartLevel();
		LineOfSight sight = Cannon.Instance.line_of_sight;
		sight.Direction = (Spline.Instance.SplineElements.First.Value.transform.position - sight.transform.position).normalized;
		Assert.Contains(sight.GetElementsInSight(1f), p_hit => p_hit.collider != null);
		sight.Direction = Vector3.down;
		Assert.DoesNotContain(sight.GetElementsInSight(1f), p_hit => p_hit.collider != null);
	}

	/// <summary>Saving keeps the popped-ball count for the next launch.</summary>
	[Fact]
	public void BubblesDestroyedSurvivesRelaunch()
	{
		StartLevel();
		Pop();
		int popped = Memory.Instance.BubblesDestroyed;
		Assert.True(popped > 0);
		Progress.SavePlayerPrefs();
		Scenes.Start();
		Assert.Equal(popped, Memory.Instance.BubblesDestroyed);
	}

	/// <summary>LevelTime counts seconds of play, not pops.</summary>
	[Fact]
	public void LevelTimeCountsSeconds()
	{
		StartLevel();
		float start = LevelLoad.Instance.LevelTime;
		Engine.Run(3f);
		Assert.InRange(LevelLoad.Instance.LevelTime - start, 2.95f, 3.05f);
		start = LevelLoad.Instance.LevelTime;
		LevelLoad.Instance.PushPop();
		Assert.Equal(start, LevelLoad.Instance.LevelTime);
	}

	/// <summary>Hue runs over 360 degrees: magenta at 300, at 5/6, and Offset keeps its value offset.</summary>
	[Fact]
	public void HueScaleReachesMagentaAndOffsetIsNotClamped()
	{
		Color magenta = ColorHSV.FromHsvInt(300, 255, 255);
		Assert.Equal(Color.magenta, magenta);
		Color near = ColorHSV.FromHsv(5f / 6f, 1f, 1f);
		Assert.True(near.r > 0.98f && near.g < 0.02f && near.b > 0.98f, near.ToString());
		Color dark = Color.red.Offset(0f, 0f, -0.5f);
		Assert.InRange(dark.r, 0.48f, 0.52f);
		Assert.Equal(0f, dark.g);
	}

	/// <summary>Hits after the last life do not run game over again.</summary>
	[Fact]
	public void GameOverRunsOnceAtZeroLives()
	{
		StartLevel();
		int mark = Log.Length;
		for (int i = Lvl.RemainingLives + 2; i > 0; i--)
			Lvl.DepleteLife();
		Engine.Run(1f);
		string log = Since(ref mark);
		Assert.Equal(0, Lvl.RemainingLives);
		Assert.Equal(1, Count(log, "unlock achievement Fail"));
		Assert.Equal(1, Count(log, "/Defeat/"));
		Assert.Equal(1, Count(log, "Saving LastLevel"));
		Assert.Equal(1, Count(log, "Panel_00_GameOver: play forward"));
	}

	/// <summary>The lives sign shakes about its own place, not the origin, and comes to rest there.</summary>
	[Fact]
	public void SignShakesAboutItsPlace()
	{
		StartLevel();
		Transform sign = InGameUIEventHandler.Instance.sign_rotation.transform;
		Vector3 home = sign.position;
		Lvl.DepleteLife();
		float moved = 0f;
		for (int i = 0; i < 60; i++)
		{
			Engine.Frame();
			float away = Vector3.Distance(sign.position, home);
			Assert.True(away < 0.2f, sign.position.ToString());
			moved = Mathf.Max(moved, away);
		}
		Assert.True(moved > 0.05f);
		Assert.Equal(home, sign.position);
	}
}
