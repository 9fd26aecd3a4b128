/*
 * Drives the main menu screen: Start clones one level-pick button per chapter slot from a
 * template, syncs the sound toggles from Memory and opens either the main menu or level select
 * according to Memory.MenuDefaultScreen. Button presses reach Click through the base class's
 * ClickGameobject, which turns a button name into a CLICK_TYPE and an optional id; Click performs
 * the action and plays one sound at the end. Back walks the open panels in a fixed priority order.
 * The Google connection state lives in _google_connection and only UpdateGoogleConnectionGUI turns
 * it into label, button and sprite changes. Awake must run before anything reads Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuUIEventHandler : UIEventHandler
{
	public TransitionWidget				panel_main_menu				= null;
	public TransitionWidget				panel_level_select			= null;
	public TransitionWidget				panel_settings				= null;
	public TransitionWidget				panel_quit					= null;
	public TransitionWidget				panel_gamebuttons			= null;
	public TransitionWidget				panel_generalbuttons		= null;
		
	public TransitionWidget				container_about				= null;
	public TransitionWidget				container_lock				= null;
	
	public TransitionWidget				container_google			= null;
	public GameObject remove_ads;
	public GameObject restore_purchases;
	
	public UILabel						label_google_connection		= null;
	public List<UIButton>				buttons_google_actions;
	public UISprite						gamecenter_button_sprite	= null;
	
	public UITweener					level_select_feedback		= null;
	public UITweener					chapter_label_alpha			= null;
	
	public ChapterPage					chapter_page				= null;
	
	public List<TransitionWidget>		side_panel_buttons;
	public List<TransitionWidget>		right_side_panel_buttons;
	public UIGrid						level_pick_grid				= null;
	public GameObject					model_level_pick_button		= null;
	
	public UIToggle						toggle_music;
	public UIToggle						toggle_sfx;
	
	public List<GameObject>				amazon_disabled_objects;
	public DialogBoxDemoControlScript	ask4rate;
	
	public UILabel						labelAbout;
	
	private int							_selected_level				= 0;
	private LevelPickerStatus			_selected_level_status;
	private bool						_google_connection;
	
	/// <summary>
	/// Set in Awake, so Instance is null until this component has awoken and holds the last
	/// instance to awake.
	/// </summary>
	static MainMenuUIEventHandler		_instance = null;
	
	public static MainMenuUIEventHandler Instance
	{
		get { return _instance; }
	}
	
	public void Awake()
	{
		_instance = this;	
	}
	
	/// <summary>
	/// The setter works on grid children, so it needs the clones Start creates; setting it before
	/// Start has filled level_pick_grid fails on GetChild.
	/// </summary>
	public int SelectedLevel
	{
		get { return _selected_level; }
		set
		{
			_selected_level = value;
			if (_selected_level_status != null)
				_selected_level_status.SetSelected(false);
			// Only the in-chapter slot is used: with N levels per chapter a value of N + 3 selects
			// child 3, and the previous status is cleared first so one button shows as selected.
			_selected_level_status = level_pick_grid.GetChild(_selected_level % Memory.NB_LEVELS_PER_CHAPTER).GetComponent<LevelPickerStatus>();
			_selected_level_status.SetSelected(true);
		}
	}

	public override void Start()
	{
		// base.Start builds the panel groups; it has to come first, because every
		// BringSlidingPanelFromGroup call below looks its panel up in those groups.
		base.Start();
		
		Debug.LogWarning("ATTENTION SUR ANDROID IL FAUT PASSER LE STRIPPING LEVEL EN USE MICRO MSCORLIB");
		// Disabled objects are also dropped from both side lists, so the staggered
		// BringSlidingPanels calls later do not slide them back in.
		if(AndroidPlugin.Core.IsAmazon())
		{
			for (int i = 0; i < amazon_disabled_objects.Count; ++i)
			{
				amazon_disabled_objects[i].SetActive(false);
				for (int j = 0; j < side_panel_buttons.Count; j++)
				{
					if (side_panel_buttons[j].gameObject == amazon_disabled_objects[i])
					{
						side_panel_buttons.RemoveAt(j);
					}
				}
				for (int j = 0; j < right_side_panel_buttons.Count; j++)
				{
					if (right_side_panel_buttons[j].gameObject == amazon_disabled_objects[i])
					{
						right_side_panel_buttons.RemoveAt(j);
					}
				}
			}
		}
		
		BringSlidingPanel(container_about, false);
				
		List<LevelPickerStatus> level_pick_buttons = new List<LevelPickerStatus>();
		for (int i = 0; i < Memory.NB_LEVELS_PER_CHAPTER; ++i)
		{
			// Each clone is renamed to "Button_Level_Pick#000", "#001" and so on, which
			// ClickGameobject parses into CLICK_TYPE.LEVEL_PICK with p_id equal to the slot index.
			GameObject go = GameObject.Instantiate(model_level_pick_button) as GameObject;
			
			level_pick_grid.AddChild(go.transform);
			
			go.SetActive(true);
			go.name = go.name.Replace("(Clone)", string.Empty);
			go.name = _button_base_name + "Level_Pick#" + i.ToString("D3");
			level_pick_buttons.Add(go.GetComponent<LevelPickerStatus>());
		}
		
		// The template is no longer needed once every slot has its clone; Unity performs the
		// destroy at the end of the frame.
		GameObject.Destroy(model_level_pick_button);
		
		// Setting the toggles to the stored values first makes any ToggleGameobject callback they
		// trigger a no-op, since it acts only when a toggle differs from Memory.
		toggle_music.value = Memory.Instance.MusicEnabled;
		toggle_sfx.value = Memory.Instance.SfxEnabled;
		
		BringSlidingPanel(container_lock, false);
		
		if (toggle_music != null)
		{
			SoundManager.Instance.PlaySound("loop_music_2", 1.0f, null, null);
		}
		chapter_page.SetButtons(level_pick_buttons);
		
		
		// Any value other than MAIN or LEVEL_SELECT leaves every panel as InitGroupPanels left it.
		// For MAIN the side buttons slide in one after another after a 0.5 second wait, and the
		// right-side buttons all slide in at 0.5 seconds.
		switch (Memory.Instance.MenuDefaultScreen)
		{
			case Memory.MENU_START_SCREEN.MAIN:
			{
				BringSlidingPanelFromGroup(panel_main_menu);
				BringSlidingPanelFromGroup(panel_generalbuttons);
				BringSlidingPanels(side_panel_buttons, true, _delay_between_elements_slide, 0.5f, true);
				BringSlidingPanels(right_side_panel_buttons, true, 0.0f, 0.5f, true);
				PubsManager.HidePub();
			}
			break;
			
			case Memory.MENU_START_SCREEN.LEVEL_SELECT:
			{
				BringSlidingPanelFromGroup(panel_level_select);
				PubsManager.ShowPub(0);
				chapter_page.ChangePanel(0);
			}
			break;	
		}
		
		PluginScript.Instance.track("Home");
		Progress.SavePlayerPrefs();
		PluginScript.Instance.showPromo();
		// The flag is written before the login call, so the automatic login is attempted only on
		// the first launch, even if it does not succeed.
		if (PlayerPrefs.GetInt("firstSignIn", 0) == 0)
		{
			PlayerPrefs.SetInt("firstSignIn", 1);
			if (!AndroidPlugin.Core.IsAmazon())
			{
				PluginScript.Instance.GPGSLogin();
			}
		}
		SetGoogleConnection(AndroidPlugin.GameServices.isSignedIn());
		// Passing false also disables each object's TransitionWidget, so later ComeIn or Leave
		// calls on it do nothing and it stays hidden.
		SetUIObjectEnabled(remove_ads, false);
		SetUIObjectEnabled(restore_purchases, false);
	}
	
	public void OpenDialogBox()
	{
		ask4rate.OpenDialogBox(Ask4RateEnd);
	}
	
	protected override void Click(CLICK_TYPE p_type, int p_id = -1)
	{
		// Each case picks a sound and PlaySFX plays it once after the switch. Cases that load a
		// scene or quit keep NONE.
		SOUND_TYPE sound = SOUND_TYPE.NONE;
		switch (p_type)
		{
			case CLICK_TYPE.BACK:
			{
				Back();
				sound = SOUND_TYPE.NONE;
			}
			break;
			
			case CLICK_TYPE.PLAY:
			{
				// With nothing unlocked past level 0, the game buttons are skipped and level 0 is
				// loaded straight away.
				if (Memory.Instance.LastLevelUnlocked == 0)
				{
					Memory.Instance.SetLevel(0);
					PubsManager.HidePub();
					LevelLoad.LoadGame();
					sound = SOUND_TYPE.NONE;
				}
				else
				{
					BringSlidingPanelFromGroup(panel_gamebuttons);
					BringSlidingPanels(side_panel_buttons, false, _delay_between_elements_slide, 0.0f, true);
					BringSlidingPanels(right_side_panel_buttons, false, 0.0f, 0.0f, true);
					PubsManager.ShowPub(0);
					sound = SOUND_TYPE.NEXT_PAGE;
				}
			}
			break;
			
			case CLICK_TYPE.MORE_GAMES:
			{
				PluginScript.Instance.track("moregames");
				AchievementHandler.Instance.PushEvent("MoreGames", 100);
				sound = SOUND_TYPE.CLICK;
				PluginScript.Instance.showMoreGames();					
			}
			break;
			
			case CLICK_TYPE.PLAY_ARCADE:
			{
				Memory.Instance.NextArcadeLevel();
				PubsManager.HidePub();
				LevelLoad.LoadGame();
				sound = SOUND_TYPE.NONE;
			}
			break;
			
			case CLICK_TYPE.PLAY_NORMAL:
			{
				BringSlidingPanelFromGroup(panel_level_select);
				BringAllSlidingPanelOfGroup(panel_gamebuttons, false);
				chapter_page.ChangePanel(0);
				sound = SOUND_TYPE.NEXT_PAGE;
			}
			break;
			
			case CLICK_TYPE.SETTINGS:
			{
				BringAllSlidingPanelOfGroup(panel_gamebuttons, false);
				BringAllSlidingPanelOfGroup(panel_generalbuttons, false);
				BringSlidingPanelFromGroup(panel_settings);
				BringSlidingPanels(side_panel_buttons, false, _delay_between_elements_slide, 0.0f, true);
				BringSlidingPanels(right_side_panel_buttons, false, 0.0f, 0.0f, true);
				PluginScript.Instance.track("menu/settings");
				PubsManager.ShowPub(0);
				sound = SOUND_TYPE.NEXT_PAGE;
			}
			break;
            
            case CLICK_TYPE.GOTD:
            {
				sound = SOUND_TYPE.CLICK;
            }
            break;
			
			case CLICK_TYPE.GAMECENTER:
			{
				Debug.Log("GAME CENTER ANDROID");
				BringSlidingPanel(container_google, true);
				UpdateGoogleConnectionGUI();
				PluginScript.Instance.track("menu/gamecenter");
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.GOOGLE_CLOSE:
			{
				BringSlidingPanel(container_google, false);
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.GOOGLE_ACHIEVEMENTS:
			{
				PluginScript.Instance.track("menu/achievements");
				AndroidPlugin.GameServices.Achievements.show();
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.GOOGLE_CONNECTION:
			{
				Debug.Log("GOOGLE CONNECTION");
				// Signing out updates the GUI at once. Signing in leaves it unchanged, and it
				// changes only when SetGoogleConnection is called.
				if (AndroidPlugin.GameServices.isSignedIn())
				{
					AndroidPlugin.GameServices.signOut();
					SetGoogleConnection(false);
				}
				else
				{
					AndroidPlugin.GameServices.signIn();
				}
				PluginScript.Instance.track("menu/gpgs");
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.GOOGLE_LEADERBOARDS:
			{
				PluginScript.Instance.track("menu/leaderboards");
				AndroidPlugin.GameServices.Leaderboards.showAll();
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.FACEBOOK:
			{
				PluginScript.Instance.track("menu/facebook");
				PluginScript.Instance.showMagmaFacebook();
				AchievementHandler.Instance.PushEvent("Social", 100);
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.SHARE:
			{
				// The "res_share" text has "%1s" replaced by the app name and "%2s" by googlshare,
				// and the same link is passed as a separate argument.
				PluginScript.Instance.share(
					(BaseTextManager.GetText("res_share")).Replace("%1s", BaseTextManager.GetText("app_name")).Replace("%2s", PluginScript.Instance.googlshare),
					BaseTextManager.GetText("app_name"),
					BaseTextManager.GetText("app_name"),
					PluginScript.Instance.googlshare);
				PluginScript.Instance.track("menu/share");
				AchievementHandler.Instance.PushEvent("Share", 100);
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.LEVEL_PICK:
			{
				// The lock check uses the full level id from the button name, while the selection
				// keeps only the in-chapter slot.
				if (!Memory.Instance.IsLocked(p_id))
				{
					// p_id is the level's id (the button's "#NNN", set by LevelPickerStatus), so
					// reducing it modulo NB_LEVELS_PER_CHAPTER leaves an in-chapter index.
					SelectedLevel = p_id % Memory.NB_LEVELS_PER_CHAPTER;
					// The feedback tween is restarted only when it is not running, so a click
					// during its playback does not restart it.
					if (level_select_feedback.enabled == false)
					{
						level_select_feedback.ResetToBeginning();
						level_select_feedback.PlayForward();
					}
					sound = SOUND_TYPE.LEVEL;
				}
				else
				{
					BringSlidingPanel(container_lock, true);
					// The lock panel is shown for one second, after which the timer calls
					// LockPanelOut to slide it away.
					EventTimer.CreateTimer(1.0f, 0, true, false, LockPanelOut, true, false);
				}
			}
			break;
			
			case CLICK_TYPE.NEXT_CHAPTER:
			{
				chapter_page.Next();
				sound = SOUND_TYPE.NONE;
			}
			break;
			
			case CLICK_TYPE.PREVIOUS_CHAPTER:
			{
				chapter_page.Previous();
				sound = SOUND_TYPE.NONE;
			}
			break;
			
			case CLICK_TYPE.LEVEL_START:
			{
				// The absolute level is rebuilt from the chapter and clamped to the last unlocked
				// level. For example, with 10 levels per chapter, chapter 2 and slot 3 give 23,
				// and if LastLevelUnlocked is 20 then level 20 is loaded.
				Memory.Instance.SetLevel(Mathf.Min(Memory.Instance.LastLevelUnlocked, SelectedLevel + chapter_page.CurrentChapterId * Memory.NB_LEVELS_PER_CHAPTER));
				PubsManager.HidePub();
				LevelLoad.LoadGame();
				sound = SOUND_TYPE.NONE;
			}
			break;
			
			case CLICK_TYPE.ABOUT:
			{
				BringSlidingPanel(container_about, true);
				// After the first opening "%1s" no longer appears in the text, so later openings
				// leave the label unchanged.
				labelAbout.text = labelAbout.text.Replace("%1s", "- First release");
				sound = SOUND_TYPE.CLICK;
				PluginScript.Instance.track("settings/about");
			}
			break;
			
			case CLICK_TYPE.CLOSE_ABOUT:
			{
				BringSlidingPanel(container_about, false);
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.REMOVE_ADS:
			{
				// Only the first in-app entry is used, and its identifier also forms the "Purchase
				// " payload.
				string payload = "Purchase " + PluginScript.Instance.listInApp[0].identifier;
				PluginScript.Instance.showBuyFeature(PluginScript.Instance.listInApp[0].identifier,
						BaseTextManager.GetText("res_removeads"),
						BaseTextManager.GetText("res_removeads"),
						payload);
				PluginScript.Instance.track("inapp/removeads/try");
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.RESTORE_PURCHASES:
			{
				PluginScript.Instance.restorePurchases();
				PluginScript.Instance.track("settings/restorepurchases");
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.NEWS:
			{
				PluginScript.Instance.showNews();
				PluginScript.Instance.track("settings/news");
				sound = SOUND_TYPE.CLICK;
			}
			break;
			
			case CLICK_TYPE.QUIT_YES:
			{
				PluginScript.Instance.track("quit/yes");
				Application.Quit();
			}
			break;
			
			case CLICK_TYPE.QUIT_NO:
			{
				PluginScript.Instance.track("quit/no");
				Back();
			}
			break;
            
            case CLICK_TYPE.NEWSLETTER:
                {
                    PluginScript.Instance.track("menu/newsletter");
                    Application.OpenURL(PluginScript.Instance.newsletterURl);
                }break;
            case CLICK_TYPE.PRIVACY_POLICY:
            {
                PluginScript.Instance.track("privacypolicy");
                PluginScript.Instance.OnPrivacy();
			}break;
            case CLICK_TYPE.OTHER_GAMES:
			{
                PluginScript.Instance.showOtherGames();
                PluginScript.Instance.track("quit/othergames");   
            }break;
		}
		PlaySFX(sound);
	}
	
	private void Ask4RateEnd()
	{
		TimeHelper.Instance.Pause(false);	
	}
	
	public override void ToggleGameobject(GameObject p_object)
	{
		// "Toggle_Music" becomes "MUSIC". Each branch acts only when the toggle differs from the
		// stored setting, so repeated callbacks neither replay the click nor save again.
		string button_name = p_object.name.Replace(_toggle_base_name, string.Empty).ToUpper();
		UIToggle toggle = p_object.GetComponent<UIToggle>();
		switch (button_name)
		{
			case "MUSIC":
			{
				if (Memory.Instance.MusicEnabled == false && toggle.value == true)
				{
					Memory.Instance.MusicEnabled = toggle.value;
					SoundManager.Instance.PlaySound("loop_music_2", 1.0f, null, null);
					PlaySFX(SOUND_TYPE.CLICK);
					Progress.SavePlayerPrefs();
				}
				else if (Memory.Instance.MusicEnabled == true && toggle.value == false)
				{
					Memory.Instance.MusicEnabled = toggle.value;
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
	/// The first active panel in this order decides what Back does. Leave deactivates a panel only
	/// when its transition is committed, so a panel that is still sliding out can still match here.
	/// </summary>
	protected override void Back()
	{
		if (panel_settings.gameObject.activeInHierarchy)
		{
			BringSlidingPanelFromGroup(panel_main_menu);
			BringSlidingPanelFromGroup(panel_generalbuttons);
			BringSlidingPanels(side_panel_buttons, true, _delay_between_elements_slide, 0.0f, true);
			BringSlidingPanels(right_side_panel_buttons, true, 0.0f, 0.0f, true);
			BringSlidingPanel(container_about, false);
			PubsManager.HidePub();
			PlaySFX(SOUND_TYPE.BACK);
		}
		else if (container_google.gameObject.activeInHierarchy)
		{
			BringSlidingPanel(container_google, false);
			PlaySFX(SOUND_TYPE.BACK);
		}
		else if (panel_generalbuttons.gameObject.activeInHierarchy)
		{
			// The general buttons being active means the main screen is showing, so Back opens the
			// quit panel instead of closing anything.
			BringSlidingPanelFromGroup(panel_quit);
			PubsManager.ShowPub(1);
			PlaySFX(SOUND_TYPE.BACK);
		}
		else if (panel_quit.gameObject.activeInHierarchy)
		{
			BringSlidingPanelFromGroup(panel_main_menu);
			PubsManager.HidePub();
			PlaySFX(SOUND_TYPE.BACK);
		}
		else if (panel_gamebuttons.gameObject.activeInHierarchy)
		{
			BringSlidingPanelFromGroup(panel_generalbuttons);
			BringSlidingPanels(side_panel_buttons, true, _delay_between_elements_slide, 0.0f, true);
			BringSlidingPanels(right_side_panel_buttons, true, 0.0f, 0.0f, true);
			PubsManager.HidePub();
			PlaySFX(SOUND_TYPE.BACK);
		}
		else if (panel_level_select.gameObject.activeInHierarchy)
		{
			BringSlidingPanelFromGroup(panel_main_menu);
			BringSlidingPanelFromGroup(panel_gamebuttons);
			PubsManager.ShowPub(0);
			PlaySFX(SOUND_TYPE.BACK);
		}
	}
	
	public void OnDrag(DragGesture p_gesture)
	{
		// Only drags that started on a selection move the chapter page, and only by their
		// horizontal delta.
		if (p_gesture.StartSelection != null)
		{
			chapter_page.Drag(p_gesture.DeltaMove.x);	
		}
	}
	
	public void SetGoogleConnection(bool p_on)
	{
		_google_connection = p_on;
		UpdateGoogleConnectionGUI();
	}
	
	public void SetUIObjectEnabled(GameObject p_gameobject, bool p_enabled)
	{
		p_gameobject.SetActive(p_enabled);
		TransitionWidget tw = null;
		// The assignment inside the condition relies on Unity's Object-to-bool conversion, which
		// is false when the component is absent.
		if (tw = p_gameobject.GetComponent<TransitionWidget>())
		{
			tw.SetEnabled(p_enabled);
		}
	}
	
	private void UpdateGoogleConnectionGUI()
	{
		// The label first receives a translation key, and Translate then replaces it with the
		// localized text.
		label_google_connection.text = _google_connection ? "res_google_disconnect" : "res_google_connect";
		label_google_connection.GetComponent<BaseUILabelTranslation>().Translate();
	
		for (int i = 0; i < buttons_google_actions.Count; ++i)
		{
			// The action buttons are usable only while connected; they are disabled and greyed out
			// otherwise.
			buttons_google_actions[i].isEnabled = _google_connection;
			buttons_google_actions[i].SetState(_google_connection ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
		}
		
		gamecenter_button_sprite.spriteName = _google_connection ? "icn_googleplay_on" : "icn_googleplay_off";
	}
	
	/// <summary>
	/// Timer callback from the locked-level branch of Click.
	/// </summary>
	private void LockPanelOut()
	{
		BringSlidingPanel(container_lock, false);
	}

}
