// Stand-in for the maker's Android plug-in: AndroidPlugin.Core, AndroidPlugin.GameServices
// (sign-in, achievements, leaderboards, cloud snapshots), AndroidPlugin.Inapp, the abstract
// AndroidPlugin.EventHandler that receives the plug-in's answers, PluginProps, PluginScript,
// PubsManager and AppOfTheDayU5. Each service prints what was asked and answers through the
// scene's EventHandler as the plug-in does: sign-in succeeds, an opened snapshot returns the bytes
// last committed (kept in a file under Application.persistentDataPath), purchases answer unpaid
// unless a test sets PluginScript.TestPurchaseAnswerPaid.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AndroidPlugin
{
	public static class Core
	{
		/// <summary>The country of the environment's locale (LANG): "fr_FR.UTF-8" gives "FR"; "US" if it names none.</summary>
		public static string getCountry()
		{
			string locale = System.Environment.GetEnvironmentVariable("LANG") ?? "";
			string[] parts = locale.Split('.', '@')[0].Replace('-', '_').Split('_');
			if (parts.Length > 1 && parts[1].Length > 0)
			{
				return parts[1].ToUpperInvariant();
			}
			return "US";
		}

		public static bool IsAmazon()
		{
			return false;
		}
	}

	public static class GameServices
	{
		private static bool _signed_in;

		/// <summary>A new plug-in session (a new PluginScript) starts signed out with no snapshot open.</summary>
		internal static void ResetSession()
		{
			_signed_in = false;
			Snapshots.ResetSession();
		}

		public static bool isSignedIn()
		{
			return _signed_in;
		}

		public static void signIn()
		{
			Debug.Log("GameServices: sign in (succeeds)");
			_signed_in = true;
			if (EventHandler.Instance != null)
			{
				EventHandler.Instance.GameServices_onSignInSucceeded();
			}
		}

		public static void signOut()
		{
			Debug.Log("GameServices: sign out");
			_signed_in = false;
		}

		public static class Achievements
		{
			public class Achievement
			{
			}

			public static void show()
			{
				Debug.Log("GameServices: show achievements");
			}

			public static void unlock(string p_id)
			{
				Debug.Log("GameServices: unlock achievement " + p_id);
			}
		}

		public static class Leaderboards
		{
			public static void showAll()
			{
				Debug.Log("GameServices: show all leaderboards");
			}
		}

		public static class Snapshots
		{
			private static string _open_name;

			internal static void ResetSession()
			{
				_open_name = null;
			}

			/// <summary>Where a snapshot's committed bytes are kept: &lt;persistentDataPath&gt;/snapshot-&lt;name&gt;.bytes.</summary>
			public static string GetFilePath(string p_name)
			{
				return Path.Combine(Application.persistentDataPath, "snapshot-" + p_name + ".bytes");
			}

			/// <summary>Opens the snapshot and answers GameServices_onSnapshotLoaded with its bytes, or null if none were committed.</summary>
			public static void open(string p_name)
			{
				_open_name = p_name;
				string path = GetFilePath(p_name);
				byte[] data = File.Exists(path) ? File.ReadAllBytes(path) : null;
				Debug.Log("GameServices: open snapshot " + p_name + (data == null ? " (empty)" : " (" + data.Length + " bytes)"));
				if (EventHandler.Instance != null)
				{
					EventHandler.Instance.GameServices_onSnapshotLoaded(data);
				}
			}

			/// <summary>
			/// Writes the data into the snapshot the game opened last (the game commits again after each
			/// save, so the name is kept after closing). Ignored when signed out or before any open.
			/// </summary>
			public static void commitAndClose(long p_played_time, string p_description, byte[] p_image, byte[] p_data)
			{
				if (!_signed_in || _open_name == null)
				{
					Debug.Log("GameServices: commit snapshot ignored (" + (_signed_in ? "no snapshot opened" : "not signed in") + ")");
					return;
				}
				string path = GetFilePath(_open_name);
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
				File.WriteAllBytes(path, p_data ?? new byte[0]);
				Debug.Log("GameServices: commit snapshot " + _open_name + " (" + (p_data == null ? 0 : p_data.Length) + " bytes) and close");
			}
		}
	}

	public static class Inapp
	{
		public class ProductDetails
		{
		}

		public class PurchaseDetails
		{
			public string productId;
			public string developerPayload;
		}
	}

	/// <summary>
	/// Receives the plug-in's answers. The scene's subclass (MyEventHandler) overrides what it needs;
	/// the last one to wake is Instance, through which the services answer.
	/// </summary>
	public abstract class EventHandler : MonoBehaviour
	{
		public static EventHandler Instance { get; private set; }

		protected virtual void Awake()
		{
			Instance = this;
		}

		public virtual void Mmusia_onAsk4RateClickYes() { }
		public virtual void Mmusia_onAsk4RateClickNeverAgain() { }
		public virtual void Mmusia_onAsk4RateClickLater() { }
		public virtual void Mmusia_AppOfTheDayReady(string p_key) { }
		public virtual void GameServices_onSignInFailed() { }
		public virtual void GameServices_onSignInSucceeded() { }
		public virtual void GameServices_onSignInCanceled() { }
		public virtual void GameServices_onStateConflict(int p_state_key, string p_resolved_version, byte[] p_local_data, byte[] p_server_data) { }
		public virtual void GameServices_onStateLoaded(int p_status_code, int p_state_key, byte[] p_data) { }
		public virtual void GameServices_onAchievementsLoaded(int p_status_code, List<GameServices.Achievements.Achievement> p_data) { }
		public virtual void Inapp_onBillingSupported(string p_yes_no) { }
		public virtual void Inapp_onProductDetails(List<Inapp.ProductDetails> p_data) { }
		public virtual void Inapp_onPurchaseDetails(List<Inapp.PurchaseDetails> p_data) { }
		public virtual void Inapp_onPurchase(Inapp.PurchaseDetails p_data) { }
		public virtual void Adskit_onInterstitialAdClosed(int p_index) { }
		public virtual void Adskit_onInterstitialAdLoaded(int p_index) { }
		public virtual void GameServices_onSnapshotLoaded(byte[] p_data) { }
	}
}

public static class PluginProps
{
	public enum InAppType
	{
		NonConsumable,
	}

	/// <summary>An in-app product the game sells.</summary>
	[System.Serializable]
	public class InApp
	{
		public string identifier;
		public InAppType type;

		public InApp(string p_identifier, InAppType p_type)
		{
			identifier = p_identifier;
			type = p_type;
		}
	}
}

/// <summary>
/// The plug-in's scene object. The first one to wake is Instance and is kept across scene loads
/// (it starts a new plug-in session: signed out); later duplicates remove themselves.
/// onLateUpdate is raised in every LateUpdate.
/// </summary>
public class PluginScript : MonoBehaviour
{
	/// <summary>
	/// The test's switch: when true, showBuyFeature and restorePurchases answer that the product is
	/// paid. Default false (unpaid); nothing in the game or the Host sets it.
	/// </summary>
	public static bool TestPurchaseAnswerPaid = false;

	public bool pub = true;
	public string googlshare = "https://store.example/app";
	public string newsletterURl = "https://newsletter.example.com/";
	public List<PluginProps.InApp> listInApp = new List<PluginProps.InApp>
	{
		new PluginProps.InApp("removeads", PluginProps.InAppType.NonConsumable),
	};

	public event System.Action onLateUpdate;

	private static PluginScript _instance;

	public static PluginScript Instance
	{
		get { return _instance; }
	}

	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(this);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		AndroidPlugin.GameServices.ResetSession();
	}

	private void LateUpdate()
	{
		System.Action handler = onLateUpdate;
		if (handler != null)
		{
			handler();
		}
	}

	public void track(string p_event)
	{
		Debug.Log("PluginScript: track " + p_event);
	}

	public void submitScore(int p_leaderboard_index, int p_score)
	{
		Debug.Log("PluginScript: submit score " + p_score + " to leaderboard " + p_leaderboard_index);
	}

	public void saveStringForCloudIOS(string p_key, string p_value)
	{
		Debug.Log("PluginScript: iOS cloud save " + p_key + " = " + p_value + " (not on Android)");
	}

	public void saveIntForCloudIOS(string p_key, int p_value)
	{
		Debug.Log("PluginScript: iOS cloud save " + p_key + " = " + p_value + " (not on Android)");
	}

	public void GPGSLogin()
	{
		Debug.Log("PluginScript: Google Play Games login");
		AndroidPlugin.GameServices.signIn();
	}

	public void showPromo()
	{
		Debug.Log("PluginScript: show promo");
	}

	public void showMoreGames()
	{
		Debug.Log("PluginScript: show more games");
	}

	public void showOtherGames()
	{
		Debug.Log("PluginScript: show other games");
	}

	public void showMagmaFacebook()
	{
		Debug.Log("PluginScript: show Facebook page");
	}

	public void showNews()
	{
		Debug.Log("PluginScript: show news");
	}

	public void OnPrivacy()
	{
		Debug.Log("PluginScript: show privacy policy");
	}

	public void share(string p_text, string p_subject, string p_title, string p_url)
	{
		Debug.Log("PluginScript: share \"" + p_text + "\" (subject " + p_subject + ", title " + p_title + ", url " + p_url + ")");
	}

	/// <summary>Asks to buy a product. Unpaid (default): no purchase is answered. Paid (test switch): Inapp_onPurchase.</summary>
	public void showBuyFeature(string p_id, string p_title, string p_description, string p_payload)
	{
		if (!TestPurchaseAnswerPaid)
		{
			Debug.Log("PluginScript: buy " + p_id + " (" + p_title + "): not paid");
			return;
		}
		Debug.Log("PluginScript: buy " + p_id + " (" + p_title + "): paid");
		if (AndroidPlugin.EventHandler.Instance != null)
		{
			AndroidPlugin.EventHandler.Instance.Inapp_onPurchase(new AndroidPlugin.Inapp.PurchaseDetails { productId = p_id, developerPayload = p_payload });
		}
	}

	/// <summary>Answers Inapp_onPurchaseDetails with the products owned: none (default), or every listed product (test switch).</summary>
	public void restorePurchases()
	{
		List<AndroidPlugin.Inapp.PurchaseDetails> owned = new List<AndroidPlugin.Inapp.PurchaseDetails>();
		if (TestPurchaseAnswerPaid)
		{
			for (int i = 0; i < listInApp.Count; ++i)
			{
				owned.Add(new AndroidPlugin.Inapp.PurchaseDetails { productId = listInApp[i].identifier, developerPayload = "Purchase " + listInApp[i].identifier });
			}
		}
		Debug.Log("PluginScript: restore purchases: " + owned.Count + " owned");
		if (AndroidPlugin.EventHandler.Instance != null)
		{
			AndroidPlugin.EventHandler.Instance.Inapp_onPurchaseDetails(owned);
		}
	}
}

public static class PubsManager
{
	public static void HidePub()
	{
		Debug.Log("PubsManager: hide ad");
	}

	/// <summary>Shows the ad at that placement, unless ads were removed (PluginScript.pub false).</summary>
	public static void ShowPub(int p_placement)
	{
		if (PluginScript.Instance != null && !PluginScript.Instance.pub)
		{
			Debug.Log("PubsManager: ad " + p_placement + " not shown (ads removed)");
			return;
		}
		Debug.Log("PubsManager: show ad " + p_placement);
	}
}

public class AppOfTheDayU5 : MonoBehaviour
{
	private static AppOfTheDayU5 _instance;
	private string _key;

	public static AppOfTheDayU5 Instance
	{
		get { return _instance; }
	}

	private void Awake()
	{
		_instance = this;
	}

	public void AppOfTheDayReady(string p_key)
	{
		_key = p_key;
		Debug.Log("AppOfTheDay: ready " + p_key);
	}

	public void Clicked()
	{
		Debug.Log("AppOfTheDay: clicked" + (_key != null ? " (" + _key + ")" : " (nothing ready)"));
	}
}
