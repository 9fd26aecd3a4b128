/*
 * Records whether the ad-removal purchase was made and persists it in PlayerPrefs. A purchase
 * callback sets paid, and setL stores an encoded marker under the key "l". checkL reads the marker
 * back; when it decodes to "removeads", it hides ads, turns off PluginScript's pub flag and
 * disables the remove-ads button. The encoding XORs each character with a per-device numeric key
 * stored under "sesame".
 */
using UnityEngine;
using AndroidPlugin;

public class InAppManager : MonoBehaviour {

	private bool		paid = false;


	private static InAppManager _instance = null;

	public static InAppManager Instance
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
		
		DontDestroyOnLoad(this);
	}

	// Use this for initialization
	void Start () {
		
	}
	
	public void OnInApp(bool buy, PluginProps.InAppType type, string identifier)
	{
		Debug.Log("OnInApp: " + identifier);
		// Only the one known product identifier is tracked; any other is logged and ignored.
		if (buy) {
			bool ret = true;
			switch (identifier)
			{
				case "com.renrivan.game.BubbleBlastMarbles.RemoveAds":
					PluginScript.Instance.track("inapp/removeads/buyok");
					ret = true;
				break;
				default:
				{
					Debug.Log("WRONGINAPPNAME");
					ret = false;
					return;
				}
			}
			if (ret == true)
			{
				
			}
			
		}
	}

	public void PaidIOSInApp()
	{
		paid = true;
		setL();
		checkL();
	}


    public void setL()
    {
		if (paid == true) {
						PlayerPrefs.SetString ("l", Encrypt ("removeads", getMagicKey ()));
				} else {
						PlayerPrefs.SetString ("l", string.Empty);
				}

        PlayerPrefs.Save();
    }

    public void checkL()
    {
		// An empty entry means no purchase, so ads stay on. A non-empty entry that does not decode
		// to the marker changes nothing.
		if (PlayerPrefs.GetString("l", string.Empty) != string.Empty) {
			bool valid = (Decrypt (PlayerPrefs.GetString ("l", string.Empty), getMagicKey ()) == "removeads");
						if (valid) {
								paid = valid;
								PubsManager.HidePub();
								PluginScript.Instance.pub = false;
					            MainMenuUIEventHandler.Instance.SetUIObjectEnabled(MainMenuUIEventHandler.Instance.remove_ads, false);
						}	
		} else {
						PluginScript.Instance.pub = true;
				}
    }

    public static string Encrypt(string strIn, string strKey)
	{
		string result = "";
		for (int c = 0; c < strIn.Length; c++) {
			// Each char is XORed with the key char at the same position modulo the key length and
			// written as four digits. For example, 'r' (114) with key char '1' (49) gives 67,
			// written as "0067".
			result += string.Format("{0:0000}", strIn[c] ^ (strKey)[c % strKey.Length]);
		}
		return result;
	}


    public static string getMagicKey()
    {
        string key = PlayerPrefs.GetString("sesame", string.Empty);
        if (key == string.Empty) {
            byte[] bytes = new byte[4];
            new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(bytes);
            // Produces a seven-digit key from 1000000 to 1999999, created once and then reused. A
            // random 123456789 gives 1456789.
            key = (1000000 + (int)(System.BitConverter.ToUInt32(bytes, 0) % 1000000)).ToString();
            PlayerPrefs.SetString("sesame", key);
            PlayerPrefs.Save();
        }
        return key;
    }

    public static string Decrypt(string strIn, string strKey)
    {
        string result = "";
        for (int c = 0; c < strIn.Length; c += 4) {
            // Reads four-digit groups, and each must be 0–255 or Convert.ToByte throws. "0067" XOR
            // '1' gives back 'r'.
            byte individual = System.Convert.ToByte(strIn.Substring(c, 4));
            result += (char)(individual ^ (strKey)[(c / 4) % strKey.Length]);
        }
        return result;
    }
	
	public void PaidWP8InApp()
	{
		paid = true;
		setL();
		checkL();
	}
	
	public void RefundedWP8InApp()
	{
		paid = false;
		setL();
		checkL();
	}
}
