/*
 * Runs one play session from loading a level file to a win or a defeat. Level is the abstract
 * source of the spline, cannon values, colors, fixed elements, decorations and life limit for a
 * level. It owns the life count and redraws the health bar on every change. LevelLoad is the scene
 * singleton: in Awake it deserializes a normal or arcade level, feeds it into the spline, cannon,
 * fixed base and decorations, and then checks each frame for a win. Defeat is handled inside
 * Level.DepleteLife when lives reach zero. The static helpers stop music, unpause time and switch
 * scenes.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

public abstract class Level
{
	/// <summary>
	/// Written only through RemainingLives, so every change also refreshes the health bar and lives
	/// labels.
	/// </summary>
	private int _remaining_lives;

	public abstract float GetCurrentElementSpeed();
	public abstract List<int> GetRemainingColors();
	public abstract bool IsFinished();
	public abstract void UpdateRemainingColors();
	public abstract int? PickColor();
	public abstract int GetNbColors();
	public abstract SerializedSpline GetLevelSpline();
	public abstract float GetCannonCooldown();
	public abstract float GetBulletSpeed();
	public abstract float GetScoreFactor();
	public abstract List<Vector3> GetFixedElementsPositions();
	public abstract List<int> GetFixedElementsColors();
	public abstract List<Decoration> GetDecorations();
	public abstract void Init();
	public abstract int GetMaximumLives();

	public int RemainingLives
	{
		get
		{
			return _remaining_lives;
		}
		// Every assignment goes through here, including the one in InitLives, so the health bar
		// and both lives texts always show the current value.
		private set
		{
			_remaining_lives = value;
			UpdateHealthBar();
		}
	}

	/// <summary>
	/// LevelLoad calls this right after deserializing a level, so a session starts with
	/// GetMaximumLives lives.
	/// </summary>
	public void InitLives()
	{
		RemainingLives = GetMaximumLives();
	}

	public void DepleteLife()
	{
		int lives_before = RemainingLives;
		// Clamped at zero. A call made at zero leaves the value at 0 but still plays the loss
		// sound and the sign rotation.
		RemainingLives = Mathf.Max(0, RemainingLives - 1);
		SoundManager.Instance.PlayLifeLoss();
		InGameUIEventHandler.Instance.sign_rotation.PlayRotation(null);

		// The check on lives_before means the defeat branch runs only on the call that takes lives
		// from 1 to 0, not on later calls at 0.
		if (RemainingLives == 0 && lives_before > 0)
		{
			InGameUIEventHandler.Instance.PauseAllowed = false;
			// The game over panel appears after a 0.25 second timer, and pause is already disabled
			// for that gap.
			EventTimer.CreateTimer(0.25f, 0f, true, false, InGameUIEventHandler.Instance.SpawnGameOverPanel, true, false);
			AchievementHandler.Instance.PushEvent("Fail", 100);

			if (Memory.Instance.GameMode == Memory.GAME_MODE.ARCADE)
			{
				if (Score.Instance.TotalScore > Memory.Instance.HighScore)
				{
					Memory.Instance.HighScore = Score.Instance.TotalScore;
				}

				Debug.Log("Score " + Score.Instance.TotalScore);

				// Maps an arcade level id to a letter. 64 is the code just below 'A', so id 0
				// gives 65 ('A') and id 5 gives 70 ('F').
				char arcade_letter = (char)(64 + (Memory.Instance.CurrentArcadeLevelId + 1));

				// The two checks are independent, so a score of 1,600,000 pushes both the _1 and
				// the _2 event.
				if (Score.Instance.TotalScore >= 1000000)
				{
					AchievementHandler.Instance.PushEvent("Master_" + arcade_letter + "_1", 100);
				}

				if (Score.Instance.TotalScore >= 1500000)
				{
					AchievementHandler.Instance.PushEvent("Master_" + arcade_letter + "_2", 100);
				}

				// LevelTime is cut to whole seconds in the tracking path.
				PluginScript.Instance.track("Arcade/" + arcade_letter + "/Defeat/" + (int)LevelLoad.Instance.LevelTime + "/" + LevelLoad.Instance.BonusPickupCount);
				PluginScript.Instance.submitScore(Memory.Instance.CurrentArcadeLevelId, Score.Instance.TotalScore);
			}
			else
			{
				PluginScript.Instance.track("Challenge/" + Memory.Instance.CurrentChapterId + "/" + Memory.Instance.CurrentLevelId + "/Defeat/" + (int)LevelLoad.Instance.LevelTime + "/" + LevelLoad.Instance.BonusPickupCount);
			}

			// Runs after the high score update, so a new best is merged into the saved prefs.
			Progress.SavePlayerPrefs();
		}
	}

	/// <summary>
	/// Counts the star objectives that the fraction of lives left meets. With 5 max lives and 3
	/// left the ratio is 0.6, and objectives [0.2, 0.6, 1.0] give 2 stars. The 0.0001 tolerance
	/// lets a ratio equal to an objective still count despite float rounding.
	/// </summary>
	public int GetNbStars()
	{
		int nb_stars = 0;

		for (int i = 0; i < LevelLoad.Instance.stars_objectives.Count; i++)
		{
			if ((float)RemainingLives / (float)GetMaximumLives() >= LevelLoad.Instance.stars_objectives[i] - 0.0001f)
			{
				nb_stars++;
			}
		}

		return nb_stars;
	}

	/// <summary>
	/// The mask ratio is the fraction of lives lost: 3 of 4 left gives 0.25, and full lives give 0.
	/// </summary>
	protected void UpdateHealthBar()
	{
		InGameUIEventHandler.Instance.HealthBarMaskTargetWidthRatio = RemainingLives == GetMaximumLives() ? 0f : 1f - (float)RemainingLives / (float)GetMaximumLives();
		InGameUIEventHandler.Instance.lives_text_mesh.text = RemainingLives.ToString();
		InGameUIEventHandler.Instance.lives_label.text = RemainingLives.ToString();
	}
}

public class LevelLoad : MonoBehaviour
{
	/// <summary>
	/// Every fifth completed level, the win flow opens the rate dialog before saving.
	/// </summary>
	public const int NumberOfCompletedLevelsBetweenAsk4Rate = 5;

	public float startup_delay;

	public int min_nb_colors;
	public int max_nb_colors;
	public List<int> steps_nb_colors;

	public float min_speed;
	public float max_speed;
	public float dur_speed;

	public float min_wave_delay;
	public float max_wave_delay;
	public float dur_wave_delay;

	public int min_wave_length;
	public int max_wave_length;
	public int dur_wave_length;

	public float min_score;
	public float max_score;
	public float dur_score;

	/// <summary>
	/// Life-ratio thresholds read by Level.GetNbStars. Each entry met is one star, so the entry
	/// count is the highest star count.
	/// </summary>
	public List<float> stars_objectives;

	/// <summary>
	/// Set in Awake. Level reads the session through Instance.
	/// </summary>
	private static LevelLoad _instance = null;
	public static LevelLoad Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Seconds accumulated in Update since this scene's LevelLoad started. It is reported as whole
	/// seconds in tracking events.
	/// </summary>
	public float LevelTime
	{
		get;
		private set;
	}
	public int BonusPickupCount
	{
		get;
		private set;
	}
	public Level CurrentLevel
	{
		get;
		private set;
	}
	/// <summary>
	/// Latched true on the first frame the win condition holds and not reset here, so win handling
	/// runs once per scene load.
	/// </summary>
	public bool IsEnding
	{
		get;
		private set;
	}

	/// <summary>
	/// Loads the level for the current game mode as the scene wakes; CurrentLevel stays null until
	/// this runs.
	/// </summary>
	public void Awake()
	{
		_instance = this;

		switch (Memory.Instance.GameMode)
		{
		case Memory.GAME_MODE.NORMAL:
			LoadNormalLevel(Memory.Instance.CurrentLevelId);
			break;

		case Memory.GAME_MODE.ARCADE:
			LoadArcadeLevel(Memory.Instance.CurrentArcadeLevelId);
			break;
		}
	}

	/// <summary>
	/// Level ids are zero-based but file names are one-based and three digits: id 0 loads
	/// "Levels/Level_001". If the TestPlay prefab names a file, that file is loaded instead,
	/// whatever the id.
	/// </summary>
	public void LoadNormalLevel(int p_level)
	{
		TestPlay test_play = (Resources.Load("Levels/TestPlay") as GameObject).GetComponent<TestPlay>();

		CurrentLevel = FileSerializer.LoadFromBuild<WaveLevel>(test_play.play_editor_test_level_file != string.Empty && test_play.play_editor_test_level_file != null ? "Levels/" + test_play.play_editor_test_level_file : "Levels/Level_" + (p_level + 1).ToString("D3"));
		CurrentLevel.InitLives();

		// The TextureLoader is initialized before nb_colors is set on its Instance.
		transform.root.GetComponentInChildren<TextureLoader>().Init();
		// A normal level limits the palette to its own color count, while arcade uses every loaded
		// color.
		TextureLoader.Instance.nb_colors = CurrentLevel.GetNbColors();

		InitLevel();
	}

	public void LoadArcadeLevel(int p_level)
	{
		TestPlay test_play = (Resources.Load("Levels/TestPlay") as GameObject).GetComponent<TestPlay>();

		CurrentLevel = FileSerializer.LoadFromBuild<ArcadeLevel>(test_play.play_editor_test_level_file != string.Empty && test_play.play_editor_test_level_file != null ? "Arcade/" + test_play.play_editor_test_level_file : "Arcade/Level_" + (p_level + 1).ToString("D3"));
		CurrentLevel.InitLives();

		transform.root.GetComponentInChildren<TextureLoader>().Init();
		TextureLoader.Instance.nb_colors = TextureLoader.Instance.colors.Count;

		InitLevel();
	}

	/// <summary>
	/// Sets up the spline, cannon, fixed base and decorations first. Level.Init and
	/// UpdateRemainingColors run last, once those scene objects are set.
	/// </summary>
	private void InitLevel()
	{
		Spline.Instance.InitSpline(CurrentLevel.GetLevelSpline());

		Cannon.Instance.fire_cooldown = CurrentLevel.GetCannonCooldown();
		Cannon.Instance.fire_speed = CurrentLevel.GetBulletSpeed();

		FixedBase.Instance.InitBase(CurrentLevel.GetFixedElementsPositions(), CurrentLevel.GetFixedElementsColors());

		Decoration.ClearAll();
		for (int i = 0; i < CurrentLevel.GetDecorations().Count; i++)
		{
			CurrentLevel.GetDecorations()[i].Create();
		}

		CurrentLevel.Init();
		CurrentLevel.UpdateRemainingColors();

		// The music suffix comes from Memory's music bag. InitSoundsAndTime stops loop_music_1 and
		// loop_music_2.
		SoundManager.Instance.PlaySound("loop_music_" + Memory.Instance.RngMusic.PickValue(), 1f);

		// Ids 1 and 2 are the second and third normal levels, and each triggers its own tutorial
		// event.
		if (Memory.Instance.GameMode == Memory.GAME_MODE.NORMAL && Memory.Instance.CurrentLevelId == 1)
		{
			Tutorial.Instance.PushEvent(Tutorial.TUTORIAL_EVENT.TUTO_LEVEL_2);
		}
		else if (Memory.Instance.GameMode == Memory.GAME_MODE.NORMAL && Memory.Instance.CurrentLevelId == 2)
		{
			Tutorial.Instance.PushEvent(Tutorial.TUTORIAL_EVENT.TUTO_LEVEL_3);
		}
	}

	public void Update()
	{
		LevelTime += Time.deltaTime;

		// A win needs lives left, the level to report finished and both the fixed base and the
		// spline to be empty. IsEnding makes this body run only once per level.
		if (!IsEnding && Instance.CurrentLevel.RemainingLives > 0 && Instance.CurrentLevel.IsFinished() && FixedBase.Instance.FixedElements.Count == 0 && Spline.Instance.SplineElements.Count == 0)
		{
			IsEnding = true;
			InGameUIEventHandler.Instance.PauseAllowed = false;
			Memory.Instance.NbLevelsComplete++;

			if (Memory.Instance.NbLevelsComplete % NumberOfCompletedLevelsBetweenAsk4Rate == 0)
			{
				// On every fifth completion, saving and tracking wait in Ask4RateEnd until the
				// rate dialog calls back. Otherwise they run now, and the panel appears after one
				// second.
				EventTimer.CreateTimer(1f, 0f, true, false, OpenDialogBoxWithDelegate, true, true);
			}
			else
			{
				EventTimer.CreateTimer(1f, 0f, true, false, InGameUIEventHandler.Instance.SpawnGoodJobPanel, true, true);
				CommitLevelEnd();
			}
		}
	}

	private void OpenDialogBoxWithDelegate()
	{
		InGameUIEventHandler.Instance.ask4rate.OpenDialogBox(Ask4RateEnd);
	}

	/// <summary>
	/// Callback handed to the rate dialog. It does the same panel and commit steps as the
	/// non-dialog branch.
	/// </summary>
	public void Ask4RateEnd()
	{
		InGameUIEventHandler.Instance.SpawnGoodJobPanel();
		CommitLevelEnd();
	}

	private void CommitLevelEnd()
	{
		// Inside SetStarsAndSavePrefs, stars can only rise and the next level may unlock, keyed by
		// CurrentLevelId.
		Memory.Instance.SetStarsAndSavePrefs(Memory.Instance.CurrentLevelId, CurrentLevel.GetNbStars());
		PluginScript.Instance.track("Challenge/" + Memory.Instance.CurrentChapterId + "/" + Memory.Instance.CurrentLevelId + "/Win/" + (int)LevelTime + "/" + BonusPickupCount);
	}

	/// <summary>
	/// Called once per destroyed bubble. Once the total passes a threshold, every later call pushes
	/// that achievement event again.
	/// </summary>
	public void PushPop()
	{
		Memory.Instance.BubblesDestroyed++;

		if (Memory.Instance.BubblesDestroyed >= 50000)
		{
			AchievementHandler.Instance.PushEvent("Destruction_1", 100);
		}

		if (Memory.Instance.BubblesDestroyed >= 100000)
		{
			AchievementHandler.Instance.PushEvent("Destruction_2", 100);
		}

		if (Memory.Instance.BubblesDestroyed >= 500000)
		{
			AchievementHandler.Instance.PushEvent("Destruction_3", 100);
		}
	}

	public void PushBonusPickupCount()
	{
		BonusPickupCount++;
	}

	#region static methods

	/// <summary>
	/// Routes through the Loading scene, while LoadMenu loads the menu directly.
	/// </summary>
	public static void LoadGame()
	{
		InitSoundsAndTime();

		Memory.Instance.LoadScene("Game", true);
	}

	public static void LoadMenu(Memory.MENU_START_SCREEN p_start_screen = Memory.MENU_START_SCREEN.MAIN)
	{
		InitSoundsAndTime();

		Memory.Instance.MenuDefaultScreen = p_start_screen;
		Memory.Instance.LoadScene("Menu", false);
	}

	/// <summary>
	/// In arcade mode a restart first draws a new arcade level, so the reloaded scene may play a
	/// different one. The scene is reloaded directly, without the loading screen.
	/// </summary>
	public static void RestartLevel()
	{
		if (Memory.Instance.GameMode == Memory.GAME_MODE.ARCADE)
		{
			Memory.Instance.NextArcadeLevel();
		}

		InitSoundsAndTime();

		Application.LoadLevel(Application.loadedLevel);
	}

	public static void NextLevel()
	{
		InitSoundsAndTime();

		// 74 is the last level id (15 per chapter times 5 chapters, minus one), and finishing it
		// returns to the menu.
		if (Memory.Instance.CurrentLevelId == Memory.NB_LEVELS_PER_CHAPTER * Memory.NB_CHAPTERS - 1)
		{
			Memory.Instance.LoadScene("Menu", true);
		}
		else
		{
			Memory.Instance.NextLevel();
			Memory.Instance.LoadScene("Game", true);
		}
	}

	/// <summary>
	/// Stops both music loops and unpauses time before each scene switch in this region.
	/// </summary>
	public static void InitSoundsAndTime()
	{
		SoundManager.Instance.StopSound("loop_music_1");
		SoundManager.Instance.StopSound("loop_music_2");

		TimeHelper.Instance.Pause(false);
	}

	#endregion
}
