using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The in-game interface: pause, the end panels, the tutorial panels, the health bar and lives, the
/// sound toggles and the ways out of the level.
/// Panel groups (object names "Panel_NN..."): group 00 holds the game HUD and the pause, game over
/// and good job panels, one of them in view at a time; group 01 holds the tutorial panels.
/// </summary>
public class InGameUIEventHandler : UIEventHandler
{
	private const float					_health_bar_speed			= 1.0f; // mask width ratio per second
	
	public TransitionWidget				panel_ingame				= null;
	public TransitionWidget				panel_pause					= null;
	public TransitionWidget				panel_gameover				= null;
	public TransitionWidget				panel_goodjob				= null;
	
	public TransitionWidget				panel_tutorial_a			= null;
	public TransitionWidget				panel_tutorial_b			= null;
	public TransitionWidget				panel_tutorial_c			= null;
	public TransitionWidget				panel_tutorial_d			= null;
	
	public UILabel						label_gameover_score		= null;
	public UILabel						label_goodjob_score			= null;
	public List<GameObject>				goodjob_stars;
	
	public Transform					health_bar_mask				= null;
	public TextMesh						lives_text_mesh				= null;
	public UILabel						lives_label					= null;
	public Rotation						sign_rotation				= null;
	
	public UIToggle						toggle_music;
	public UIToggle						toggle_sfx;
	
	public DialogBoxDemoControlScript	ask4rate;
	
	private bool						_paused						= false;
	private TransitionWidget			_tutorial_in_view			= null;
	
	static InGameUIEventHandler			_instance = null;
	
	public static InGameUIEventHandler Instance
	{
		get { return _instance; }
	}
	
	public bool PauseAllowed
	{
		get;
		set;
	}
	
	/// <summary>
	/// The lost fraction of the lives: the health bar mask's width (localScale.x) moves toward it.
	/// </summary>
	public float HealthBarMaskTargetWidthRatio
	{
		get;
		set;
	}
	
	public void Awake()
	{
		_instance = this;
		PauseAllowed = true;
	}
	
	public override void Start()
	{
		base.Start();
		
		// InitGroupPanels has activated every panel; only the HUD stays.
		BringSlidingPanelFromGroup(panel_ingame);
		BringAllSlidingPanelOfGroup(panel_tutorial_a, false);
		
		toggle_music.value = Memory.Instance.MusicEnabled;
		toggle_sfx.value = Memory.Instance.SfxEnabled;
	}
	
	public override void Update()
	{
		base.Update();
		
		Vector3 scale = health_bar_mask.localScale;
		// Unscaled, so the bar still reaches its width when the game over pauses the game.
		float step = _health_bar_speed * Time.unscaledDeltaTime;
		if (scale.x < HealthBarMaskTargetWidthRatio)
		{
			scale.x = Mathf.Min(HealthBarMaskTargetWidthRatio, scale.x + step);
		}
		else
		{
			scale.x = Mathf.Max(HealthBarMaskTargetWidthRatio, scale.x - step);
		}
		health_bar_mask.localScale = scale;
	}
	
	protected override void Click(CLICK_TYPE p_type, int p_id = -1)
	{
		SOUND_TYPE sound = SOUND_TYPE.NONE;
		switch (p_type)
		{
			case CLICK_TYPE.BACK:
			{
				Back();
			}
			break;
			
			case CLICK_TYPE.PAUSE:
			{
				PauseGame();
			}
			break;
			
			case CLICK_TYPE.RESUME:
			{
				ResumeGame();
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.RESTART:
			{
				LevelLoad.RestartLevel();
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.NEXT_LEVEL:
			{
				LevelLoad.NextLevel();
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.HOME_LEVEL_SELECT:
			{
				LevelLoad.LoadMenu(Memory.MENU_START_SCREEN.LEVEL_SELECT);
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.HOME_MAIN_MENU:
			{
				LevelLoad.LoadMenu(Memory.MENU_START_SCREEN.MAIN);
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.NEXT_TUT:
			{
				CloseTutorial();
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			default:
			{
				Debug.Log("Click " + p_type + " is not handled in game");
			}
			break;
		}
		PlaySFX(sound);
	}
	
	public override void ToggleGameobject(GameObject p_object)
	{
		string button_name = p_object.name.Replace(_toggle_base_name, string.Empty).ToUpper();
		UIToggle toggle = p_object.GetComponent<UIToggle>();
		switch (button_name)
		{
			case "MUSIC":
			{
				// The level plays loop 1 or 2; turning the music back on picks one again.
				if (Memory.Instance.MusicEnabled == false && toggle.value == true)
				{
					Memory.Instance.MusicEnabled = toggle.value;
					SoundManager.Instance.PlaySound("loop_music_" + Memory.Instance.RngMusic.PickValue(), 1.0f, null, null);
					PlaySFX(SOUND_TYPE.CLICK);
					Progress.SavePlayerPrefs();
				}
				else if (Memory.Instance.MusicEnabled == true && toggle.value == false)
				{
					Memory.Instance.MusicEnabled = toggle.value;
					SoundManager.Instance.StopSound("loop_music_1");
					SoundManager.Instance.StopSound("loop_music_2");
					PlaySFX(SOUND_TYPE.CLICK);
					Progress.SavePlayerPrefs();
				}
			}
			break;
			
			case "SFX":
			{
				if (Memory.Instance.SfxEnabled != toggle.value)
				{
					Memory.Instance.SfxEnabled = toggle.value;
					PlaySFX(SOUND_TYPE.CLICK);
					Progress.SavePlayerPrefs();
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Back and Escape pause the game, or resume it when paused. Once the level is over (PauseAllowed
	/// false) they do nothing.
	/// </summary>
	protected override void Back()
	{
		if (_paused)
		{
			ResumeGame();
			PlaySFX(SOUND_TYPE.BACK);
		}
		else
		{
			PauseGame();
		}
	}
	
	public void BringTutorialA()
	{
		BringTutorial(panel_tutorial_a);
	}
	
	public void BringTutorialB()
	{
		BringTutorial(panel_tutorial_b);
	}
	
	public void BringTutorialC()
	{
		BringTutorial(panel_tutorial_c);
	}
	
	public void BringTutorialD()
	{
		BringTutorial(panel_tutorial_d);
	}
	
	public void SpawnGameOverPanel()
	{
		EndLevel();
		label_gameover_score.text = Score.Instance.TotalScore.ToString("N0");
		BringSlidingPanelFromGroup(panel_gameover);
	}
	
	/// <summary>
	/// Shows the score and one star object per star won in this play (Level.GetNbStars).
	/// </summary>
	public void SpawnGoodJobPanel()
	{
		EndLevel();
		label_goodjob_score.text = Score.Instance.TotalScore.ToString("N0");
		int nb_stars = LevelLoad.Instance.CurrentLevel.GetNbStars();
		for (int i = 0; i < goodjob_stars.Count; ++i)
		{
			goodjob_stars[i].SetActive(i < nb_stars);
		}
		BringSlidingPanelFromGroup(panel_goodjob);
	}
	
	private void PauseGame()
	{
		if (!PauseAllowed || _paused)
			return;
		
		_paused = true;
		PlaySFX(SOUND_TYPE.PAUSE);
		TimeHelper.Instance.Pause(true);
		BringSlidingPanelFromGroup(panel_pause);
	}
	
	private void ResumeGame()
	{
		if (!_paused)
			return;
		
		_paused = false;
		TimeHelper.Instance.Pause(false);
		BringSlidingPanelFromGroup(panel_ingame);
	}
	
	/// <summary>
	/// The end panels stop the game under them; the scene change that follows unpauses it. A chain
	/// still open is scored first, since its timer would not end under the pause.
	/// </summary>
	private void EndLevel()
	{
		Score.Instance.TimeUpChain();
		PauseAllowed = false;
		_paused = false;
		TimeHelper.Instance.Pause(true);
		CloseTutorial();
	}
	
	private void BringTutorial(TransitionWidget p_panel)
	{
		// Bringing a tutorial panel sends away the one in view.
		BringSlidingPanelFromGroup(p_panel);
		_tutorial_in_view = p_panel;
	}
	
	private void CloseTutorial()
	{
		if (_tutorial_in_view != null)
		{
			BringSlidingPanel(_tutorial_in_view, false);
			_tutorial_in_view = null;
		}
	}
}
