/*
 * Localizes the UILabel on the same object once, at Awake. It first switches to FontManager's
 * system font for the listed languages, then replaces the label text with BaseTextManager's
 * translation, using the current text as the key, and can upper-case the result.
 */
using UnityEngine;

public class BaseUILabelTranslation : MonoBehaviour 
{
	public bool upperCase;
	public bool translateMe = true;
	
	public void Awake()
	{
		ChangeFont();
		Translate();
	}

	public void Translate() 
	{
		if (gameObject.GetComponent<UILabel>() != null && translateMe) 
		{

			UILabel label = gameObject.GetComponent<UILabel>();
			
			if (label != null)
			{
				// GetText hands back the key when no translation exists, so untranslated text
				// stays as it was.
				label.text = BaseTextManager.GetText(label.text);				
			}
			
			if (upperCase && label != null)
			{
				label.text = label.text.ToUpper();
			}
		}
	}

	private void ChangeFont()
	{
		UILabel label = gameObject.GetComponent<UILabel>();
		// The label is not null-checked here, so in these languages the object needs a UILabel and
		// FontManager.Instance must already be set.
		if (BaseTextManager.GetLang().Equals("ja") || BaseTextManager.GetLang().Equals("ko") ||  BaseTextManager.GetLang().Equals("tr") ||  BaseTextManager.GetLang().Equals("ru") ||  BaseTextManager.GetLang().Equals("zh-rcn") ||  BaseTextManager.GetLang().Equals("zh-rtw") || BaseTextManager.GetLang().Equals("th") ||  BaseTextManager.GetLang().Equals("vi") )
		{
			label.trueTypeFont = FontManager.Instance.SystemFont;
			label.material = FontManager.Instance.SystemFont.material;
		}
	}
}
