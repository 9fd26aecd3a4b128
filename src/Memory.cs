/*
 * Holds player progress and settings for the whole app in one object that survives scene loads.
 * Awake removes duplicates, sets defaults, then lets Progress merge saved prefs over them. Level
 * ids run from 0 to 74 in chapters of 15. Stars are kept as one digit character per level in a 75
 * character string. Scene changes go through LoadScene, which can pass the target through the
 * Loading scene by leaving it in SceneToLoad.
 */
using System.Collections.Generic;
using UnityEngine;

public class Memory : MonoBehaviour
{
	private const int _nb_launches_between_ask_4_rate = 10;
	public static readonly int NB_LEVELS_PER_CHAPTER = 15;
	public static readonly int NB_CHAPTERS = 5;
	public static readonly int NB_ARCADE_LEVELS = 6;

	private static Memory _instance;

	public int AutoUnlockToLevel;
	public bool ResetPlayerprefsOnLoad;

	private bool _sfx_enabled;
	private bool _music_enabled;

	private BallBagRandom _rng_arcade;

	public static Memory Instance
	{
		get
		{
			return _instance;
		}
	}

	public int CurrentChapterId
	{
		get
		{
			return CurrentLevelId / NB_LEVELS_PER_CHAPTER;
		}
	}

	public int CurrentLevelId
	{
		get;
		private set;
	}
	public int CurrentArcadeLevelId
	{
		get;
		private set;
	}
	public int LastLevelUnlocked
	{
		get;
		set;
	}
	public int LastChapterUnlocked
	{
		get
		{
			return LastLevelUnlocked / NB_LEVELS_PER_CHAPTER;
		}
	}
	public int HighScore
	{
		get;
		set;
	}
	public int NbLevelsComplete
	{
		get;
		set;
	}
	public bool SfxEnabled
	{
		get
		{
			return _sfx_enabled;
		}
		set
		{
			_sfx_enabled = value;
		}
	}
	public bool MusicEnabled
	{
		get
		{
			return _music_enabled;
		}
		set
		{
			_music_enabled = value;
		}
	}
	public bool Ask4RateDisabled
	{
		get;
		set;
	}
	public bool Ask4RateSeenOnce
	{
		get;
		set;
	}
	public int NbApplicationLaunches
	{
		get;
		set;
	}
	public bool AllowSettingsOverride
	{
		get;
		set;
	}
	public GAME_MODE GameMode
	{
		get;
		set;
	}
	public MENU_START_SCREEN MenuDefaultScreen
	{
		get;
		set;
	}
	public BallBagRandom RngMusic
	{
		get;
		private set;
	}
	public string SceneToLoad
	{
		get;
		private set;
	}

	public string Stars
	{
		get;
		set;
	}
	public int BubblesDestroyed
	{
		get;
		set;
	}
	public Sprite WindSprite
	{
		get;
		set;
	}

	public void Awake()
	{
		// If another "Memory"-tagged object already exists, this copy destroys itself and the
		// existing Instance stays.
		if (GameObject.FindGameObjectsWithTag("Memory").Length > 1)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			_instance = this;
			DontDestroyOnLoad(this);

			if (ResetPlayerprefsOnLoad)
			{
				Debug.LogError("Resetting player prefs. To disable this behaviour, untick Reset Playerprefs On Load in the Memory gameobject");
				PlayerPrefs.DeleteAll();
			}

			CurrentLevelId = 0;

			SfxEnabled = true;
			MusicEnabled = true;

			LastLevelUnlocked = AutoUnlockToLevel;

			MenuDefaultScreen = MENU_START_SCREEN.MAIN;

			RngMusic = new BallBagRandom(1, 2);
			_rng_arcade = new BallBagRandom(0, NB_ARCADE_LEVELS - 1);
			// One '0' per level, 75 characters, before saved stars are merged in.
			Stars = new string('0', NB_LEVELS_PER_CHAPTER * NB_CHAPTERS);

			// While this is true, Progress takes music and sfx from prefs. Once it is false again,
			// saves write the in-memory settings instead.
			AllowSettingsOverride = true;
			Progress.RetrievePlayerPrefs();
			AllowSettingsOverride = false;

			// Checked before the increment, so the dialog opens when the stored count is 10, 20
			// and so on, and only in the Menu scene.
			if (NbApplicationLaunches > 0 && NbApplicationLaunches % _nb_launches_between_ask_4_rate == 0 && Application.loadedLevelName == "Menu")
			{
				EventTimer.CreateTimer(1f, 0f, true, false, MainMenuUIEventHandler.Instance.OpenDialogBox, true, true);
			}

			NbApplicationLaunches++;
		}
	}

	public void SetLevel(int p_level)
	{
		GameMode = GAME_MODE.NORMAL;
		// Clamped at the top to id 74. There is no lower bound.
		CurrentLevelId = Mathf.Min(p_level, NB_LEVELS_PER_CHAPTER * NB_CHAPTERS - 1);
	}

	public void NextLevel()
	{
		GameMode = GAME_MODE.NORMAL;
		CurrentLevelId = Mathf.Min(CurrentLevelId + 1, NB_LEVELS_PER_CHAPTER * NB_CHAPTERS - 1);
	}

	public void NextArcadeLevel()
	{
		GameMode = GAME_MODE.ARCADE;
		CurrentArcadeLevelId = _rng_arcade.PickValue();
	}

	public bool IsLocked(int p_level)
	{
		return p_level > LastLevelUnlocked;
	}

	public int GetStars(int p_level)
	{
		// Reads one character as a number: with Stars "3102…", level 1 returns 1.
		return int.Parse(new string(Stars[p_level], 1));
	}

	public void SetStarsAndSavePrefs(int p_level, int p_stars, bool p_force = false)
	{
		// Without p_force, a level's stars only rise.
		if(p_force || p_stars > GetStars(p_level))
		{
			Stars = Stars.Remove(p_level, 1);
			Stars = Stars.Insert(p_level, (p_force ? p_stars : p_stars).ToString());
		}

		// Beating the highest unlocked level unlocks the next one, up to id 74.
		if(p_level == LastLevelUnlocked && p_level + 1 < NB_CHAPTERS * NB_LEVELS_PER_CHAPTER)
		{
			LastLevelUnlocked++;
		}

		for (int i = 0; i < NB_CHAPTERS; i++)
		{
			// Matches levels 14, 29, 44, 59 and 74, the last of each chapter.
			if (p_level == NB_LEVELS_PER_CHAPTER * (i + 1) - 1)
			{
				AchievementHandler.Instance.PushEvent("Chapter_" + (i + 1).ToString(), 100);
			}
		}

		bool chapter_all_stars = true;
		// Scans the chapter of CurrentLevelId, not of p_level. The event needs all 15 of its
		// levels at 3 stars.
		for (int i = CurrentChapterId * NB_LEVELS_PER_CHAPTER; i < NB_LEVELS_PER_CHAPTER + CurrentChapterId * NB_LEVELS_PER_CHAPTER; i++)
		{
			if (GetStars(i) < 3)
			{
				chapter_all_stars = false;
			}
		}

		if(chapter_all_stars)
		{
			AchievementHandler.Instance.PushEvent("Stars_Cpt_" + (CurrentChapterId + 1).ToString(), 100);
		}

		Progress.SavePlayerPrefs();
	}

	/// <summary>
	/// With the loading screen, the Loading scene opens and loads SceneToLoad itself. Otherwise the
	/// target loads directly and SceneToLoad is cleared.
	/// </summary>
	public void LoadScene(string p_scene_name, bool p_use_loading_screen = true)
	{
		if (p_use_loading_screen)
		{
			Application.LoadLevel("Loading");
			SceneToLoad = p_scene_name;
		}
		else
		{
			Application.LoadLevel(p_scene_name);
			SceneToLoad = string.Empty;
		}
	}

	#region enums

	public enum GAME_MODE
	{
		NORMAL,
		ARCADE
	}

	public enum MENU_START_SCREEN
	{
		MAIN,
		LEVEL_SELECT
	}

	#endregion
}
