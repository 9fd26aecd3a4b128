/*
 * Base for menu controllers. On Start, InitGroupPanels collects the public TransitionWidget fields
 * whose names start with "panel_" into groups numbered by the two digits after "Panel_" in their
 * GameObject names. The group helpers then slide one panel in and its siblings out.
 * ClickGameobject turns a button's name into a CLICK_TYPE and an optional "#" id, then hands them
 * to the subclass's Click. Escape calls Back unless zalriviaIsOpen is set. Group calls made before
 * Start find no group and only log.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class UIEventHandler : MonoBehaviour
{	
	protected enum SOUND_TYPE
	{
		NONE,
		CLICK,
		LEVEL,
		PAUSE,
		NEXT_PAGE,
		BACK,
	}
	
	protected enum CLICK_TYPE
	{
		NONE,
		BACK,
		MORE_GAMES,
		PLAY,
		PLAY_NORMAL,
		PLAY_ARCADE,
		SETTINGS,
		FACEBOOK,
		GAMECENTER,
		GOOGLE_CLOSE,
		GOOGLE_CONNECTION,
		GOOGLE_LEADERBOARDS,
		GOOGLE_ACHIEVEMENTS,
		GOTD,
		SHARE,
		LEVEL_PICK,
		LEVEL_START,
		NEXT_CHAPTER,
		PREVIOUS_CHAPTER,
		ABOUT,
		CLOSE_ABOUT,
		REMOVE_ADS,
		RESTORE_PURCHASES,
		NEWS,
		QUIT_YES,
		QUIT_NO,
		PAUSE,
		RESUME,
		RESTART,
		NEXT_LEVEL,
		HOME_LEVEL_SELECT,
		HOME_MAIN_MENU,
		NEXT_TUT,
        NEWSLETTER, 
        PRIVACY_POLICY,
        OTHER_GAMES
	}
	
	/// <summary>
	/// A GameObject named "Panel_03Settings" falls in group 3.
	/// </summary>
	protected const int		_id_digits = 2; // for group UI elements naming convention
	/// <summary>
	/// Seconds between successive panels in a staggered slide.
	/// </summary>
	protected const float	_delay_between_elements_slide = 0.075f;
	protected const float	_delay_between_elements_right_slide = 0.0f;
	protected const string	_field_panel_base_name = "panel_";
	protected const string	_button_base_name = "Button_";
	protected const string	_toggle_base_name = "Toggle_";
	protected const string	_panel_base_name = "Panel_";
	
	private List<List<TransitionWidget>>	_panel_groups;
	
	/// <summary>
	/// While true, Update ignores Escape; the ZALRIVIA open and close methods below set and clear
	/// it.
	/// </summary>
	public bool zalriviaIsOpen = false;
	
	public abstract void ToggleGameobject(GameObject p_object);
	protected abstract void Click(CLICK_TYPE p_type, int p_id = -1);
	
	protected abstract void Back();
	
	public virtual void Start()
	{		
		InitGroupPanels();
	}
	
	private void ZALRIVIAListOpen() /// ZALRIVIA COMPLIANCE
	{
		PubsManager.HidePub();
		zalriviaIsOpen = true;
	}
	
	private void ZALRIVIAListClose() /// ZALRIVIA COMPLIANCE
	{
		zalriviaIsOpen = false;
	}

	public virtual void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (zalriviaIsOpen)
				return;
            Back();
		}
	}
	
	public void ClickGameobject(GameObject p_object) // used by UIButtonMessage
	{
		// "Button_Level_Pick#004" becomes "LEVEL_PICK". The matching index is cast straight to
		// CLICK_TYPE, which holds only because the enum values run 0, 1, 2 in declaration order.
		string button_name = p_object.name.Replace(_button_base_name, string.Empty).ToUpper().Split(new char[]{'#'})[0];
		CLICK_TYPE type = CLICK_TYPE.NONE;
		for (int i = 0; i < Enum.GetNames(typeof(CLICK_TYPE)).Length; ++i)
		{
			if (button_name.Equals(Enum.GetNames(typeof(CLICK_TYPE))[i]))
			{
				type = (CLICK_TYPE)i;
				break;
			}
		}
		
		// An unknown name is still passed on to Click as NONE.
		if (type == CLICK_TYPE.NONE)
		{
			Debug.Log("Could not find ClickGameobject Type for button " + button_name);
		}
		
		int param_id = -1;
		
		// Only a name with exactly one '#' yields an id. A suffix that is not a number makes
		// TryParse return 0 rather than keep -1.
		if (p_object.name.Split(new char[]{'#'}).Length == 2)
		{
			int.TryParse(p_object.name.Split(new char[]{'#'})[1], out param_id);
		}
		
		Click(type, param_id);
	}
	
	protected void PlaySFX(SOUND_TYPE p_type)
	{
		switch (p_type)
		{
			case SOUND_TYPE.NONE:
			{
				// nothing to play
			}
			break;
			
			case SOUND_TYPE.CLICK:
			{
				SoundManager.Instance.PlaySound("sfx_menu_click", 1.0f, 1, null);
			}
			break;
			
			case SOUND_TYPE.LEVEL:
			{
				SoundManager.Instance.PlaySound("sfx_menu_level", 1.0f, 2, null);
			}
			break;
			
			case SOUND_TYPE.PAUSE:
			{
				SoundManager.Instance.PlaySound("sfx_ingame_pause", 1.0f, null, null);
			}
			break;
			
			case SOUND_TYPE.NEXT_PAGE:
			{
				SoundManager.Instance.PlaySound("sfx_menu_next_page", 1.0f, null, null);
			}
			break;
			
			case SOUND_TYPE.BACK:
			{
				SoundManager.Instance.PlaySound("sfx_menu_back", 1.0f, null, null);
			}
			break;
		}
	}
	
	protected void InitGroupPanels()
	{
		_panel_groups = new List<List<TransitionWidget>>();
		// Only public fields are seen; every matching panel is activated so it starts out visible
		// to the group helpers.
		foreach (System.Reflection.FieldInfo f in this.GetType().GetFields())
		{
			if (f.FieldType == typeof(TransitionWidget))
			{
				if (f.Name.StartsWith(_field_panel_base_name))
				{
					int group_id = -1;
					TransitionWidget tw = f.GetValue(this) as TransitionWidget;
					tw.gameObject.SetActive(true);
					if (int.TryParse(tw.name.Replace(_panel_base_name, string.Empty).Substring(0, _id_digits), out group_id))
					{
						// Groups are added up to the id, so ids may come in any order or with gaps.
						while (group_id >= _panel_groups.Count)
						{
							_panel_groups.Add(new List<TransitionWidget>());
						}
						// A panel that fails to parse is logged and left out of every group, so
						// FindGroup returns null for it.
						_panel_groups[group_id].Add(tw);
					}
					else
					{
						Debug.Log("Could not find group id for gameobject panel " + tw.name + " of field " + f.Name);
					}
				}
			}
		}
		
	}
	
	protected void BringSlidingPanel(TransitionWidget p_panel, bool p_in = true)
	{
		if (p_in)
		{
			p_panel.ComeIn();
		}
		else
		{
			p_panel.Leave();
		}
	}
	
	/// <summary>
	/// Panel i is scheduled at p_delay_between_panels * i + p_global_delay; p_order false walks the
	/// list from the end. Three panels with 0.075 and 0.5 fire at 0.5, 0.575 and 0.65 seconds.
	/// </summary>
	protected void BringSlidingPanels(List<TransitionWidget> p_panels, bool p_in, float p_delay_between_panels, float p_global_delay, bool p_order)
	{
		for (int i = 0; i < p_panels.Count; i++)
		{
			TransitionWidget panel;
			if (p_order)
				panel = p_panels[i];
			else
				panel = p_panels[p_panels.Count - 1 - i];
				
			if (p_in)
			{
				EventTimer.CreateTimer(p_delay_between_panels * i + p_global_delay, 0, true, false, panel.ComeIn, true, false);
			}
			else
			{
				EventTimer.CreateTimer(p_delay_between_panels * i + p_global_delay, 0, true, false, panel.Leave, true, false);
			}
		}
	}
	
	protected void BringSlidingPanelFromGroup(TransitionWidget p_panel_to_bring)
	{
		// bring all the elements of the group out
		BringSlidingPanel(p_panel_to_bring);
		
		// Every other member of the group is sent out, so only the requested panel stays in.
		List<TransitionWidget> group_elements = FindGroup(p_panel_to_bring);
		
		if (group_elements != null)
		{
			for (int i = 0; i < group_elements.Count; i++)
			{
				if (group_elements[i] != p_panel_to_bring)
				{
					BringSlidingPanel(group_elements[i], false);
				}
			}
		}
		else
		{
			Debug.Log("Could not find group for panel " + p_panel_to_bring.name);
		}
	}
	
	protected void BringAllSlidingPanelOfGroup(TransitionWidget p_panel_group, bool p_in)
	{
		List<TransitionWidget> group_elements = FindGroup (p_panel_group);
		
		if (group_elements != null)
		{
			for (int i = 0; i < group_elements.Count; ++i)
			{
				BringSlidingPanel(group_elements[i], p_in);	
			}
		}
		else
		{
			Debug.Log("Could not find group for panel " + p_panel_group.name);
		}
	}
	
	/// <summary>
	/// Returns the first group containing the panel, or null before InitGroupPanels has run.
	/// </summary>
	protected List<TransitionWidget> FindGroup(TransitionWidget p_panel)
	{
		if (_panel_groups == null)
			return null;
		
		for (int i = 0; i < _panel_groups.Count; ++i)
		{
			if (_panel_groups[i].Contains(p_panel))
			{
				return _panel_groups[i];
			}
		}
		return null;
	}
}
