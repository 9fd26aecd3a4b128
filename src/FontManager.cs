/*
 * Scene singleton exposing a Font assigned in the Inspector, which BaseUILabelTranslation uses as
 * its system font. Duplicate instances destroy themselves.
 */
using UnityEngine;

public class FontManager : MonoBehaviour {
	
	private static FontManager _instance;
	private FontManager() {}

	public static FontManager Instance
	{
		get
		{
			return _instance;
		}
	}

	private void Awake()
	{

		if( _instance != null && _instance != this )
		{
			Destroy( this );
			Destroy(this.gameObject);
			return;
		}
		else
		{
			_instance = this;
		}

	}


	public Font SystemFont;
	
}
