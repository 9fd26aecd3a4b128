using UnityEngine;

/// <summary>
/// The rate dialog. OpenDialogBox shows it and pauses the game; each answer closes it, records the
/// answer in Memory and calls the callback. Once the player has answered "yes" or "never", the
/// callback is called at once and the dialog no longer shows.
/// Answers come from the dialog's buttons (OnYes, OnNever, OnLater).
/// </summary>
public class DialogBoxDemoControlScript : MonoBehaviour
{
	public delegate void AnswerHandler();
	
	public GameObject					dialog_box			= null;
	
	private AnswerHandler				_callback			= null;
	
	public void Awake()
	{
		dialog_box.SetActive(false);
	}
	
	public void OpenDialogBox(AnswerHandler p_callback)
	{
		if (Memory.Instance.Ask4RateDisabled)
		{
			p_callback();
			return;
		}
		
		_callback = p_callback;
		TimeHelper.Instance.Pause(true);
		dialog_box.SetActive(true);
	}
	
	public void OnYes()
	{
		// The share link is the store page of the game.
		if (!string.IsNullOrEmpty(PluginScript.Instance.googlshare))
		{
			Application.OpenURL(PluginScript.Instance.googlshare);
		}
		Answer(true);
	}
	
	public void OnNever()
	{
		Answer(true);
	}
	
	public void OnLater()
	{
		Answer(false);
	}
	
	private void Answer(bool p_disable)
	{
		dialog_box.SetActive(false);
		
		Memory.Instance.Ask4RateSeenOnce = true;
		if (p_disable)
		{
			Memory.Instance.Ask4RateDisabled = true;
		}
		Progress.SavePlayerPrefs();
		
		// The callback is cleared first, so an answer arriving twice (button and plug-in) calls it
		// once.
		AnswerHandler callback = _callback;
		_callback = null;
		if (callback != null)
		{
			callback();
		}
	}
}
