using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One level button of the level pages: its number, its stars, its lock and whether it is the
/// selected one. ChapterPage gives it the level it stands for.
/// </summary>
public class LevelPickerStatus : MonoBehaviour
{
	public UILabel				label_level				= null;
	public List<GameObject>		stars;
	public GameObject			lock_icon				= null;
	public GameObject			selected_feedback		= null;
	
	public void SetLevel(int p_level)
	{
		// The "#NNN" suffix carries the absolute level id back to Click(LEVEL_PICK, p_id), so
		// IsLocked(p_id) checks the level shown; "Button_Level_Pick#003" on chapter 2 becomes
		// "Button_Level_Pick#018".
		gameObject.name = gameObject.name.Split(new char[]{'#'})[0] + "#" + p_level.ToString("D3");
		
		bool locked = Memory.Instance.IsLocked(p_level);
		int nb_stars = locked ? 0 : Memory.Instance.GetStars(p_level);
		
		label_level.text = (p_level + 1).ToString();
		lock_icon.SetActive(locked);
		for (int i = 0; i < stars.Count; ++i)
		{
			stars[i].SetActive(i < nb_stars);
		}
	}
	
	public void SetSelected(bool p_selected)
	{
		selected_feedback.SetActive(p_selected);
	}
}
