using UnityEngine;
using System;
using System.IO;
using System.Collections;

public class BaseTextManager : MonoBehaviour {

	static BaseTextManager instance;
	static Hashtable textTable;
	static Hashtable defaultTextTable;
	public string lang = "en";
	
#region CONSTRUCT
	BaseTextManager()
	{
		string DeviceCountry = AndroidPlugin.Core.getCountry();

		switch (Application.systemLanguage) {
			case SystemLanguage.English:
				lang = "en";
				break;
			
			case SystemLanguage.French:
				lang = "fr";
				break;

			case SystemLanguage.German:
				lang = "de";
				break;

			case SystemLanguage.Chinese:
				if (DeviceCountry.Equals("TW"))
				{
					lang = "zh-rtw";
				}
				else
				{
					lang = "zh-rcn";
				}
				break;

			case SystemLanguage.ChineseTraditional:
				lang = "zh-rtw";
				break;

			case SystemLanguage.ChineseSimplified:
				lang = "zh-rcn";
				break;

			case SystemLanguage.Korean:
				lang = "ko";
				break;

			case SystemLanguage.Spanish:
				if (DeviceCountry.Equals("ES"))
				{
					lang = "es";					
				}
				else
				{
					lang = "es-r419";
				}
				break;

			case SystemLanguage.Indonesian:
				lang = "id";
				break;

			case SystemLanguage.Italian:
				lang = "it";
				break;

			case SystemLanguage.Japanese:
				lang = "ja";
				break;

			case SystemLanguage.Dutch:
				lang = "nl";
				break;

			case SystemLanguage.Norwegian:
				lang = "no";
				break;

			case SystemLanguage.Polish:
				lang = "pl";
				break;

			case SystemLanguage.Portuguese:
				if (DeviceCountry.Equals("PT"))
				{
					lang = "pt";					
				}
				else
				{
					lang = "pt-br";
				}
				break;

			case SystemLanguage.Russian:
				lang = "ru";
				break;

			case SystemLanguage.Swedish:
				lang = "sv";
				break;

			case SystemLanguage.Thai:
				lang = "th";
				break;
			
			case SystemLanguage.Turkish:
				lang = "tr";
				break;

			case SystemLanguage.Vietnamese:
				lang = "vi";
				break;

			default:
				lang = "en";
				break;
		}

		_filename = "string-" + lang;
	}
	static string _filename = string.Empty;
#endregion
	static BaseTextManager Instance
	{
		get
		{
			if( instance == null )
			{
				GameObject go = new GameObject("Default TextManager");
				instance = (BaseTextManager)go.AddComponent(typeof(BaseTextManager));
				LoadLanguageDefault();
				
				if (defaultTextTable == null)
				{
					defaultTextTable = new Hashtable();
				}
				
				// Create a english default dictionnary in case we don't find the translation
				foreach (DictionaryEntry entry in textTable)
				{
					object Key = entry.Key;
					object Value = entry.Value;
					if (!defaultTextTable.Contains(Key))
					{
						defaultTextTable.Add(Key, Value);
					}
				}
				LoadLanguage(_filename);
			}

			return instance;
		}
	}

	public static BaseTextManager GetInstance()
	{
		return Instance;
	}
	

	public static string GetLang()
	{
		return Instance.lang;
	}

	public static bool LoadLanguage(string filename)
	{
		GetInstance();
		if( filename == null )
		{
			textTable = null;
			return false;
		}
		
		// Clear previous text table
		if (textTable == null)
		{
			textTable = new Hashtable();
		}
		textTable.Clear();
		
		loadLanguageFileIntoTextTable("Languages/" + filename);
		
		// Load Commons Resources
		loadLanguageFileIntoTextTable("Languages/Common/common-" + GetLang());
		
		return true;
	}

	public static bool LoadLanguageDefault()
	{
		GetInstance();
		// Clear previous text table
		if (textTable == null)
		{
			textTable = new Hashtable();
		}
		textTable.Clear();
		
		loadLanguageFileIntoTextTable("Languages/string-en");
		
		// Load Commons Resources
		loadLanguageFileIntoTextTable("Languages/Common/common-en");
		
		return true;
	
	}

	
	private static void loadLanguageFileIntoTextTable(string fullpath)
	{
		TextAsset textAsset = (TextAsset) Resources.Load(fullpath, typeof(TextAsset));

		if (textAsset == null)
		{
			Debug.LogError("[TextManager] " + fullpath + " file not found. Using default string-en instead");
			return;
		}
							

		// A blank line ends each pair; one is added so the last pair ends even when the file has none.
		StringReader reader = new StringReader(textAsset.text + "\n\n");
		string line;
		string key = null;
		string value = null;
		bool multipline = false;
		
		while ((line = reader.ReadLine()) != null)
		{
			if (!multipline)
				line = line.Trim();
			
			if (line.StartsWith("msgid \"")) {
				key = line.Substring(7, line.Length - 8);
				
			} else if (line.StartsWith("msgstr \"")) {
				if (line.EndsWith("\"") && (!line.EndsWith("\\\"")))
				{
					value = line.Substring(8, line.Length - 9);
					multipline = false;
				} else {
					value = line.Substring(8, line.Length - 8);
					multipline = true;
				}
				
			} else if (multipline == true) {
				if (line.EndsWith("\"") && (!line.EndsWith("\\\"")))
				{
					value += line.Substring(0, line.Length - 1);
					multipline = false;
				} else {
					value += line.Substring(0, line.Length);
					multipline = true;
				}
				
			} else if ((key != null) && (value != null)) {
				multipline = false;
				
				if (!textTable.Contains(key))
				{
					textTable.Add(key, value);
				} else {
					Debug.LogWarning("DUPLICATE KEY " + key + ". IGNORING SECOND VALUE");
				}
				
				value = null;
				key = null;
			}
		}
		
		reader.Close();
	}
	
	public static string GetText(string key)
	{
		key = key.Replace("\n", "\\n");

		GetInstance();
		if( key != null && textTable != null)
		{
			if (textTable.ContainsKey(key))
			{
				string ret = (string)textTable[key];
				if (ret.Length >0)
					key = ret.Replace("\\n", "\n");
			}
			else if (defaultTextTable.ContainsKey(key))
			{
				string ret = (string)defaultTextTable[key];
				if (ret.Length >0)
					key = ret.Replace("\\n", "\n");
			}
			else
			{
				#if UNITY_EDITOR
				Debug.LogWarning("COULD not RECOVER KEY " + key);
				#endif
			}
			
		}
		return key;
	}
}
