/*
 * Drives the game's core services through a running scene and checks the results: event timers
 * under pause, a looping counter, pool reuse, preferences saved across launches, packed preference
 * files, and achievement forwarding. Each test restarts the scene before acting. The helpers build
 * preference wrappers from a key alone, so a wrapper made after a restart reads back what an
 * earlier one wrote under the same key. The static call counter is shared, so each timer test
 * resets it before use.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The game's timers, pool, preferences and achievements, as they run in a scene.</summary>
public class CoreTests : Play
{
	/// <summary>
	/// A fixed instant that the preference tests write and then compare after a restart.
	/// </summary>
	static readonly DateTime When = new DateTime(0x08D8DEADBEEF0000);

	/// <summary>
	/// This is static, so it keeps its value from earlier tests until a test sets it to zero.
	/// </summary>
	static int _calls;

	static void Call()
	{
		_calls++;
	}

	/// <summary>
	/// Only the key is set, so two wrappers with equal keys reach the same stored value.
	/// </summary>
	static T Pref<T>(string p_key) where T : PlayerPreferenceRoot, new()
	{
		return new T { key = p_key };
	}

	static PlayerPreferenceEnum<Memory.GAME_MODE> Mode()
	{
		PlayerPreferenceEnum<Memory.GAME_MODE> mode = Pref<PlayerPreferenceEnum<Memory.GAME_MODE>>("mode");
		// The default is the enum member's name as a string, not the enum value.
		mode.defaultValue = "NORMAL";
		return mode;
	}

	static PlayerPreferenceDateTime Date(string p_key = "d")
	{
		PlayerPreferenceDateTime date = Pref<PlayerPreferenceDateTime>(p_key);
		date.defaultValue = new SerDateTime();
		return date;
	}

	/// <summary>A delayed call happens once, after its delay.</summary>
	[Fact]
	public void DelayedCallHappensOnceAfterItsDelay()
	{
		Scenes.StartGame(0);
		_calls = 0;
		// The last argument is false here and true for the unscaled timer in the pause test.
		EventTimer.CreateTimer(0.5f, 0f, true, false, Call, true, false);
		// Running 0.45 s stays short of the 0.5 s delay, and another 0.1 s passes it. The last 1 s
		// shows that the timer does not repeat.
		Engine.Run(0.45f);
		Assert.Equal(0, _calls);
		Engine.Run(0.1f);
		Assert.Equal(1, _calls);
		Engine.Run(1f);
		Assert.Equal(1, _calls);
	}

	/// <summary>Pausing holds scaled timers; unscaled ones run on.</summary>
	[Fact]
	public void PauseHoldsScaledTimersOnly()
	{
		Scenes.StartGame(0);
		_calls = 0;
		int unscaled = 0;
		TimeHelper.Instance.Pause(true);
		Assert.True(TimeHelper.Instance.IsPaused());
		EventTimer.CreateTimer(0.5f, 0f, true, false, Call, true, false);
		EventTimer.CreateTimer(0.5f, 0f, true, false, () => unscaled++, true, true);
		// While paused, only the unscaled timer reaches its 0.5 s delay. After unpausing, 0.6 s
		// lets the scaled one fire.
		Engine.Run(1f);
		Assert.Equal(0, _calls);
		Assert.Equal(1, unscaled);
		TimeHelper.Instance.Pause(false);
		Engine.Run(0.6f);
		Assert.Equal(1, _calls);
	}

	/// <summary>A looping handler (SmoothIncrement's tick) is called every period, counting up or down.</summary>
	[Fact]
	public void LoopingHandlerIsCalledEveryPeriod()
	{
		Scenes.StartGame(0);
		SmoothIncrement counter = new SmoothIncrement(1f, 0.1f);
		counter.Target = 10f;
		// The asserts fit one unit per 0.1 s tick, so 0.55 s gives 5. Counting down for 0.25 s
		// gives two ticks, which is 8 and within 7–8.
		Engine.Run(0.55f);
		Assert.Equal(5f, counter.CurrentValue);
		Engine.Run(1f);
		Assert.Equal(10f, counter.CurrentValue);
		counter.Target = 0f;
		Engine.Run(0.25f);
		Assert.InRange(counter.CurrentValue, 7f, 8f);
		Engine.Run(1f);
		Assert.Equal(0f, counter.CurrentValue);
	}

	/// <summary>A disposed ball comes back from the pool the same, active and initialised.</summary>
	[Fact]
	public void PoolReturnsDisposedBallInitialised()
	{
		Scenes.StartGame(0);
		PoolGameObject ball = Pool.Instance.GetInstance("Ball");
		Collider2D collider = ball.GetComponent<Collider2D>();
		// The collider is turned off so that the next get can show it has been enabled again.
		collider.enabled = false;
		ball.Dispose();
		Assert.False(ball.gameObject.activeSelf);
		Assert.Same(ball, Pool.Instance.GetInstance("Ball"));
		Assert.True(ball.gameObject.activeSelf && collider.enabled && !ball.Disposed);
		// While the first ball is active, the pool hands out a different instance.
		Assert.NotSame(ball, Pool.Instance.GetInstance("Ball"));
	}

	/// <summary>Typed preferences and unpacked arrays keep their values for a new launch.</summary>
	[Fact]
	public void PreferencesKeepTheirValuesAcrossLaunches()
	{
		Scenes.Start();
		Pref<PlayerPreferenceBool>("b").val = true;
		Pref<PlayerPreferenceString>("s").val = "x";
		Mode().val = Memory.GAME_MODE.ARCADE;
		Date().val = When;
		Pref<PlayerPreferenceArrayInt>("ai")[2] = 7;
		Pref<PlayerPreferenceArrayFloat>("af")[1] = 1.5f;
		Pref<PlayerPreferenceArray2DInt>("a2")[1, 2] = 8;
		Pref<PlayerPreferenceArray3DInt>("a3")[1, 2, 3] = 9;
		Pref<PlayerPreferenceArray3DBool>("ab")[1, 2, 3] = true;
		Pref<PlayerPreferenceArrayString>("as")[0] = "y";
		// The second start acts as a new launch, and new wrappers read the saved values.
		Scenes.Start();
		Assert.True(Pref<PlayerPreferenceBool>("b").val);
		Assert.Equal("x", Pref<PlayerPreferenceString>("s").val);
		Assert.Equal(Memory.GAME_MODE.ARCADE, Mode().val);
		Assert.Equal(When, Date().val);
		Assert.Equal(7, Pref<PlayerPreferenceArrayInt>("ai")[2]);
		Assert.Equal(1.5f, Pref<PlayerPreferenceArrayFloat>("af")[1]);
		Assert.Equal(8, Pref<PlayerPreferenceArray2DInt>("a2")[1, 2]);
		Assert.Equal(9, Pref<PlayerPreferenceArray3DInt>("a3")[1, 2, 3]);
		Assert.True(Pref<PlayerPreferenceArray3DBool>("ab")[1, 2, 3]);
		// A cell that was never written reads as false.
		Assert.False(Pref<PlayerPreferenceArray3DBool>("ab")[1, 2, 4]);
		Assert.Equal("y", Pref<PlayerPreferenceArrayString>("as")[0]);
	}

	/// <summary>Packed arrays write their file on the next LateUpdate and a new launch reads it back; a date not in the file is its own unpacked entry.</summary>
	[Fact]
	public void PackedArraysWriteOnLateUpdateAndReadBack()
	{
		Scenes.Start();
		Engine.Frame();
		PlayerPreferenceArrayIntPackaged ints = Pref<PlayerPreferenceArrayIntPackaged>("pi");
		ints[3] = 7;
		ints[-4] = -1;
		Pref<PlayerPreferenceArrayBoolPackaged>("pb")[2] = true;
		Pref<PlayerPreferenceArrayDateTimePackaged>("pd")[1] = When;
		Pref<PlayerPreferenceArray2DIntPackaged>("p2")[1, 2] = 8;
		Pref<PlayerPreferenceArray2DBoolPackaged>("q2")[1, 2] = true;
		Pref<PlayerPreferenceArray3DBoolPackaged>("p3")[1, 2, 3] = true;
		string file = Path.Combine(DataPath, "pi.data");
		// Writes are held in memory until the next frame's LateUpdate writes the file.
		Assert.False(File.Exists(file));
		Engine.Frame();
		// The asserted size pins down the file's byte layout, so a change to the format breaks
		// this check.
		Assert.Equal(17, new FileInfo(file).Length);
		Scenes.Start();
		ints = Pref<PlayerPreferenceArrayIntPackaged>("pi");
		Assert.Equal(7, ints[3]);
		Assert.Equal(-1, ints[-4]);
		Assert.True(Pref<PlayerPreferenceArrayBoolPackaged>("pb")[2]);
		Assert.Equal(When, Pref<PlayerPreferenceArrayDateTimePackaged>("pd")[1]);
		Assert.Equal(8, Pref<PlayerPreferenceArray2DIntPackaged>("p2")[1, 2]);
		Assert.True(Pref<PlayerPreferenceArray2DBoolPackaged>("q2")[1, 2]);
		Assert.True(Pref<PlayerPreferenceArray3DBoolPackaged>("p3")[1, 2, 3]);
		Assert.False(Pref<PlayerPreferenceArray3DBoolPackaged>("p3")[3, 2, 1]);
		// Index 2 was never packed, so reading it falls back to the unpacked entry under this key.
		Date("pd[2]").val = When.AddDays(1);
		PlayerPreferenceArrayDateTimePackaged dates = Pref<PlayerPreferenceArrayDateTimePackaged>("pd");
		dates.defaultValue = new SerDateTime();
		Assert.Equal(When.AddDays(1), dates[2]);
	}

	/// <summary>An achievement event reaches the plug-in's game services.</summary>
	[Fact]
	public void AchievementEventReachesGameServices()
	{
		Scenes.Start();
		// Marking the log first limits the search to lines written after the push.
		int mark = Log.Length;
		AchievementHandler.Instance.PushEvent("Combo_1", 100);
		Assert.Contains("GameServices: unlock achievement Combo_1", Since(ref mark));
	}
}
