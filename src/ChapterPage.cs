using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level pages: the same 15 buttons show the levels of one chapter at a time.
/// </summary>
public class ChapterPage : MonoBehaviour
{
	public UILabel						label_chapter			= null;
	public float						drag_threshold			= 100.0f; // pixels of drag that turn one page
	
	private List<LevelPickerStatus>		_buttons;
	private int							_current_chapter_id		= 0;
	private float						_drag_accumulated		= 0.0f;
	
	public int CurrentChapterId
	{
		get { return _current_chapter_id; }
	}
	
	public void SetButtons(List<LevelPickerStatus> p_buttons)
	{
		_buttons = p_buttons;
		// Back from a game to the level select, the page of the level just played; otherwise the
		// last chapter reached.
		int chapter = Memory.Instance.MenuDefaultScreen == Memory.MENU_START_SCREEN.LEVEL_SELECT ? Memory.Instance.CurrentChapterId : Memory.Instance.LastChapterUnlocked;
		_current_chapter_id = Mathf.Clamp(chapter, 0, Memory.NB_CHAPTERS - 1);
		UpdateButtons();
	}
	
	/// <summary>
	/// Moves p_offset chapters from the current one (0 refreshes it), clamped to the chapters.
	/// </summary>
	public void ChangePanel(int p_offset)
	{
		int chapter = Mathf.Clamp(_current_chapter_id + p_offset, 0, Memory.NB_CHAPTERS - 1);
		bool changed = chapter != _current_chapter_id;
		
		_current_chapter_id = chapter;
		_drag_accumulated = 0.0f;
		UpdateButtons();
		
		if (changed)
		{
			SoundManager.Instance.PlaySound("sfx_menu_next_page", 1.0f, null, null);
		}
	}
	
	public void Next()
	{
		ChangePanel(1);
	}
	
	public void Previous()
	{
		ChangePanel(-1);
	}
	
	/// <summary>
	/// Horizontal drag in pixels: dragging left by drag_threshold turns to the next chapter,
	/// dragging right to the previous one. Smaller moves add up until the direction changes.
	/// </summary>
	public void Drag(float p_delta_x)
	{
		if (_drag_accumulated * p_delta_x < 0.0f)
		{
			_drag_accumulated = 0.0f;
		}
		_drag_accumulated += p_delta_x;
		
		if (_drag_accumulated <= -drag_threshold)
		{
			Next();
		}
		else if (_drag_accumulated >= drag_threshold)
		{
			Previous();
		}
	}
	
	private void UpdateButtons()
	{
		if (_buttons == null)
			return;
		
		int first_level = _current_chapter_id * Memory.NB_LEVELS_PER_CHAPTER;
		for (int i = 0; i < _buttons.Count; ++i)
		{
			_buttons[i].SetLevel(first_level + i);
			_buttons[i].SetSelected(false);
		}
		
		if (label_chapter != null)
		{
			label_chapter.text = BaseTextManager.GetText("res_chapter").Replace("%1s", (_current_chapter_id + 1).ToString());
		}
		
		// In a chapter that has unlocked levels, the furthest unlocked one is selected, so Start
		// plays the level shown as selected.
		if (_current_chapter_id <= Memory.Instance.LastChapterUnlocked && MainMenuUIEventHandler.Instance != null)
		{
			MainMenuUIEventHandler.Instance.SelectedLevel = Mathf.Min(Memory.Instance.LastLevelUnlocked - first_level, Memory.NB_LEVELS_PER_CHAPTER - 1);
		}
	}
}
