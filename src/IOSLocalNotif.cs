/*
 * Singleton that survives scene loads. It calls createNotifs at Awake and whenever the app
 * resumes, and createNotifs looks up the translated app name and reminder text through
 * BaseTextManager.
 */
using UnityEngine;

public class IOSLocalNotif : MonoBehaviour {

	private static IOSLocalNotif instance = null;
	
	public static IOSLocalNotif Instance
	{
		get
		{
			return instance;
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// pauseStatus is false when the app resumes.
		if (!pauseStatus)
		{
			createNotifs();
		}
	}
	
	private void Awake()
	{
		if( instance != null && instance != this )
		{
			Destroy( this );
			Destroy(this.gameObject);
			return;
		}
		else
		{
			instance = this;
		}
		
		DontDestroyOnLoad(this);
		createNotifs();
	}


	public void createNotifs()
	{
		string title = BaseTextManager.GetText("app_name");
		string message = BaseTextManager.GetText("Come on and play ! :)");
	}

}
