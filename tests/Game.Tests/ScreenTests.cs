using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The menu, loading and in-game screens, run from the start as the program runs them.</summary>
public class ScreenTests : Play
{
	static bool On(string p_name) => Engine.Find(p_name) != null;
	static string Text(string p_name) => Engine.Find(p_name).GetComponentInChildren<UILabel>().text;
	static string Scene => Application.loadedLevelName;
	static bool Music => SoundManager.Instance.IsSoundPlaying("loop_music_1") || SoundManager.Instance.IsSoundPlaying("loop_music_2");
	static LevelPickerStatus Picker(int p_level) => Engine.Find("Button_Level_Pick#" + p_level.ToString("D3")).GetComponent<LevelPickerStatus>();

	/// <summary>A launch of the program, with one value saved before it if given.</summary>
	void Launch(string p_key = null, int p_value = 0)
	{
		if (p_key != null)
		{
			Scenes.Start();
			PlayerPrefs.SetInt(p_key, p_value);
		}
		Scenes.Start();
		Engine.Run(1f);
	}

	/// <summary>A launch, then Play (and Challenge, Start when levels are unlocked) into the game.</summary>
	void Game(string p_key = null, int p_value = 0)
	{
		Launch(p_key, p_value);
		Type("click Button_PLAY", "wait 0.5");
		if (Scene == "Menu")
			Type("click Button_PLAY_NORMAL", "wait 0.5", "click Button_LEVEL_START");
		Type("wait 5");
		Assert.Equal("Game", Scene);
	}

	/// <summary>Pops every ball on the path (the bomb's own explosion) and lets the level end.</summary>
	void Win()
	{
		foreach (SplineElement element in Spline.Instance.SplineElements.ToList())
			element.ExplodeAndSetUnstableAround(1);
		Type("wait 2.5");
	}

	/// <summary>The main menu comes up translated, with its music playing.</summary>
	[Fact]
	public void MenuComesUpTranslatedWithMusic()
	{
		Launch();
		Assert.Contains("Play loop_music_2", Log.ToString());
		Assert.Equal(320f * 2f / 720f, Engine.Find("Banner").GetComponent<UIStretch>().relativeSize.x, 3);
		Assert.True(SoundManager.Instance.IsSoundPlaying("loop_music_2"));
		Assert.Equal("Marble Shooter", Text("Label_Title"));
		Assert.Equal("Play", Text("Button_PLAY"));
		Assert.Equal("Settings", Text("Button_SETTINGS"));
		Assert.True(On("Panel_01_GeneralButtons") && On("Button_SHARE"));
		Assert.DoesNotContain(Engine.Objects, p_go => p_go.activeInHierarchy && p_go.GetComponent<UILabel>() != null && p_go.GetComponent<UILabel>().text.StartsWith("res_"));
	}

	/// <summary>Play goes straight into level 1 on a first launch, else to the mode panel (Escape takes it back).</summary>
	[Fact]
	public void PlayStartsLevelOneOnFirstLaunchElseModePanel()
	{
		Launch();
		Type("click Button_PLAY", "wait 0.5");
		Assert.Equal("Loading", Scene);
		Type("wait 5");
		Assert.Equal("Game", Scene);
		Assert.Equal(0, Memory.Instance.CurrentLevelId);

		Launch("LastLevel", 3);
		Type("click Button_PLAY", "wait 1");
		Assert.Equal("Menu", Scene);
		Assert.True(On("Panel_01_GameButtons"));
		Assert.False(On("Panel_01_GeneralButtons") || On("Button_SHARE"));
		Type("key escape", "wait 1");
		Assert.True(On("Panel_01_GeneralButtons") && On("Button_SHARE"));
		Assert.False(On("Panel_01_GameButtons"));
	}

	/// <summary>The settings' music and sfx toggles are saved, and a new launch keeps them.</summary>
	[Fact]
	public void SettingsTogglesAreSavedAndKept()
	{
		Launch();
		Type("click Button_SETTINGS", "wait 1");
		Assert.True(On("Panel_00_Settings"));
		Assert.False(On("Panel_00_MainMenu"));
		Type("toggle Toggle_Music", "toggle Toggle_Sfx");
		Assert.False(SoundManager.Instance.IsSoundPlaying("loop_music_2"));
		Assert.Equal(0, PlayerPrefs.GetInt("Music"));
		Assert.Equal(0, PlayerPrefs.GetInt("SFX"));

		int mark = Log.Length;
		Launch();
		Assert.DoesNotContain("Play loop_music_2", Since(ref mark));
		Assert.False(Memory.Instance.MusicEnabled || Memory.Instance.SfxEnabled);
		Assert.False(Engine.Find("Toggle_Music", true).GetComponent<UIToggle>().value);
		Type("click Button_SETTINGS", "wait 1", "toggle Toggle_Music");
		Assert.True(SoundManager.Instance.IsSoundPlaying("loop_music_2"));
		Assert.Equal(1, PlayerPrefs.GetInt("Music"));
	}

	/// <summary>About, Back and Escape through the panels; the quit panel's No returns and Yes quits.</summary>
	[Fact]
	public void PanelsBackAndQuit()
	{
		Launch();
		Type("click Button_SETTINGS", "wait 1", "click Button_ABOUT", "wait 0.5");
		Assert.True(On("Container_About"));
		Assert.Contains("Version 1.0 - First release", Text("Label_About"));
		Type("click Button_CLOSE_ABOUT", "wait 0.5");
		Assert.False(On("Container_About"));
		Type("click Button_BACK", "wait 1");
		Assert.True(On("Panel_01_GeneralButtons") && On("Button_SHARE"));
		Assert.False(On("Panel_00_Settings"));

		Type("key escape", "wait 0.5");
		Assert.True(On("Panel_00_Quit"));
		Assert.False(On("Panel_00_MainMenu"));
		Type("click Button_QUIT_NO", "wait 0.5");
		Assert.True(On("Panel_01_GeneralButtons"));
		Assert.False(On("Panel_00_Quit") || Engine.QuitRequested);
		Type("key escape", "wait 0.5", "click Button_QUIT_YES");
		Assert.True(Engine.QuitRequested);
	}

	/// <summary>The level pages turn by buttons and drags; a locked level shows the lock notice for a second, an unlocked one is selected, Start plays it.</summary>
	[Fact]
	public void LevelPagesPickAndStart()
	{
		Launch("LastLevel", 16);
		Type("click Button_PLAY", "wait 0.5", "click Button_PLAY_NORMAL", "wait 0.5");
		ChapterPage page = MainMenuUIEventHandler.Instance.chapter_page;
		Assert.True(On("Panel_00_LevelSelect"));
		Camera pages_camera = Engine.Find("Camera_LevelPages").GetComponent<Camera>();
		Assert.Equal(6f / 7.2f, pages_camera.rect.width, 3);
		Assert.Equal(6f / 12.8f, pages_camera.orthographicSize, 3);
		Assert.Equal(1, page.CurrentChapterId);
		Assert.Equal("Chapter 2", Text("Label_Chapter"));
		Assert.True(Picker(16).selected_feedback.activeSelf);
		Type("click Button_PREVIOUS_CHAPTER");
		Assert.Equal(0, page.CurrentChapterId);
		Type("click Button_NEXT_CHAPTER", "drag -60", "drag -60");
		Assert.Equal(2, page.CurrentChapterId);
		Assert.True(Picker(30).lock_icon.activeSelf);
		Type("drag 150");
		Assert.Equal(1, page.CurrentChapterId);

		Type("click Button_Level_Pick#020", "wait 0.5");
		Assert.True(On("Container_Lock"));
		Type("wait 1");
		Assert.False(On("Container_Lock"));
		Type("click Button_Level_Pick#015");
		Assert.True(Picker(15).selected_feedback.activeSelf);
		Assert.False(Picker(16).selected_feedback.activeSelf);
		Type("click Button_LEVEL_START", "wait 5");
		Assert.Equal("Game", Scene);
		Assert.Equal(15, Memory.Instance.CurrentLevelId);
	}

	/// <summary>The loading screen shows a tip, is ready 4.5 s in and moves on only once the touch is released.</summary>
	[Fact]
	public void LoadingShowsTipAndWaitsForRelease()
	{
		Launch();
		Type("click Button_PLAY", "wait 4.2");
		Assert.Equal("Loading", Scene);
		Assert.True(Engine.Find("Particles").GetComponent<ParticleSystem>().isPlaying);
		string tip = Text("Label_Tip");
		Assert.DoesNotContain("res_", tip);
		Assert.Contains(tip, Enumerable.Range(1, 9).Select(p_i => BaseTextManager.GetText("res_tip_0" + p_i)));
		Type("press 0 0", "wait 3");
		Assert.Equal("Loading", Scene);
		Assert.StartsWith("Ready!", Text("Label_Loading"));
		Type("release", "wait 0.5");
		Assert.Equal("Loading", Scene);
		Type("wait 0.5");
		Assert.Equal("Game", Scene);
	}

	/// <summary>In game, pause (its music toggle, every click sounding) and resume (button and Escape), restart, and the two ways home.</summary>
	[Fact]
	public void PauseResumeRestartAndHome()
	{
		Game();
		int mark = Log.Length;
		Type("click Button_PAUSE", "wait 0.5");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(On("Panel_00_Pause"));
		Assert.False(On("Panel_00_InGame"));
		Type("toggle Toggle_Music", "wait 0.2");
		Assert.False(Music);
		Assert.Equal(0, PlayerPrefs.GetInt("Music"));
		Type("toggle Toggle_Music", "wait 0.2");
		Assert.True(Music);
		Type("click Button_RESUME", "wait 0.5");
		Assert.Equal(3, Since(ref mark).Split("Play sfx_menu_click").Length - 1);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(On("Panel_00_InGame"));
		Assert.False(On("Panel_00_Pause"));
		Type("key escape", "wait 0.5");
		Assert.True(On("Panel_00_Pause"));
		Type("key escape", "wait 0.5");
		Assert.Equal(1f, Time.timeScale);

		Type("wait 3", "click Button_PAUSE", "click Button_RESTART", "wait 0.5");
		Assert.Equal("Game", Scene);
		Assert.True(LevelLoad.Instance.LevelTime < 1f);
		Assert.Equal(1f, Time.timeScale);

		Type("click Button_PAUSE", "click Button_HOME_LEVEL_SELECT", "wait 0.5");
		Assert.Equal("Menu", Scene);
		Assert.True(On("Panel_00_LevelSelect"));
		Assert.False(On("Panel_00_MainMenu"));
		Type("click Button_LEVEL_START", "wait 5", "click Button_PAUSE", "click Button_HOME_MAIN_MENU", "wait 1");
		Assert.True(On("Panel_01_GeneralButtons"));
		Assert.False(On("Panel_00_LevelSelect"));
		Assert.Equal(1f, Time.timeScale);
	}

	/// <summary>Level 1 brings tutorial A after the first pop, a bomb over the cannon and D later, levels 2 and 3 bring B and C; NEXT_TUT closes them.</summary>
	[Fact]
	public void TutorialPanels()
	{
		Game();
		Type("wait 3");
		Spline.Instance.SplineElements.Last.Value.ExplodeAndSetUnstableAround(1);
		Type("wait 2");
		Assert.True(On("Panel_01_TutorialA"));
		Type("click Button_NEXT_TUT", "wait 0.5");
		Assert.False(On("Panel_01_TutorialA"));
		Type("wait 8");
		Assert.True(On("Panel_01_TutorialD"));
		Assert.Contains("picked up BOMB", Log.ToString());

		for (int level = 1; level <= 2; level++)
		{
			string panel = "Panel_01_Tutorial" + "ABC"[level];
			Game("LastLevel", level);
			Assert.Equal(level, Memory.Instance.CurrentLevelId);
			Type("wait 4");
			Assert.True(On(panel));
			Type("click Button_NEXT_TUT", "wait 0.5");
			Assert.False(On(panel));
		}
	}

	/// <summary>The fifth won level asks for a rating, then shows and saves the result (Next level plays on); the tenth launch asks in the menu; once answered it no longer asks.</summary>
	[Fact]
	public void RateDialogOnFifthWinAndTenthLaunch()
	{
		Game("LevelsComplete", 4);
		Type("wait 22");
		Win();
		Assert.True(On("DialogBox"));
		Assert.Equal(0f, Time.timeScale);
		Assert.False(On("Panel_00_GoodJob"));
		Assert.Equal('0', PlayerPrefs.GetString("Stars")[0]);
		Type("click Button_Rate_Later", "wait 0.5");
		Assert.False(On("DialogBox"));
		Assert.True(On("Panel_00_GoodJob"));
		Assert.Equal('3', PlayerPrefs.GetString("Stars")[0]);
		Assert.Equal(5, PlayerPrefs.GetInt("LevelsComplete"));
		Assert.Equal(1, PlayerPrefs.GetInt("Ask4RateSeen"));
		Assert.Equal(0, PlayerPrefs.GetInt("Ask4RateDisabled"));
		Type("click Button_NEXT_LEVEL", "wait 5");
		Assert.Equal("Game", Scene);
		Assert.Equal(1, Memory.Instance.CurrentLevelId);

		Launch("ApplicationLaunches", 9);
		Type("wait 0.5");
		Assert.False(On("DialogBox"));
		Launch();
		Type("wait 0.5");
		Assert.True(On("DialogBox"));
		Assert.Equal(0f, Time.timeScale);
		Type("click Button_Rate_Yes");
		Assert.False(On("DialogBox"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1, PlayerPrefs.GetInt("Ask4RateDisabled"));
		Assert.Contains("OpenURL http", Log.ToString());
		Launch("ApplicationLaunches", 20);
		Type("wait 0.5");
		Assert.False(On("DialogBox"));
		Assert.Equal(1f, Time.timeScale);
	}
}
