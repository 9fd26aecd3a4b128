/*
 * Persistent singleton holding a list of notification messages, each a delay in seconds paired
 * with a text. Callers fill the list with addNotif and empty it with clearMessageList.
 * createNotifs runs when the app resumes and returns at once while the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;



public class IOSLocalNotifManager : MonoBehaviour {
	
	private static IOSLocalNotifManager instance = null;

	public class notifMessage{
		private string _message = string.Empty;
		/// <summary>
		/// This is only a field default; the sole constructor always replaces it.
		/// </summary>
		private int _delayInSeconds = 100000;

		public notifMessage(int __delayInSeconds, string __message)
		{
			_message = __message;
			_delayInSeconds = __delayInSeconds;
		}

		public string message
		{
			get
			{
				return _message;
			}
			set
			{
				_message = value;
			}
		}

		public int delayInSeconds
		{
			get
			{
				return _delayInSeconds;
			}
			set
			{
				_delayInSeconds = value;
			}
		}
	}

	public List<notifMessage> messages = new List<notifMessage>();
	
	public static IOSLocalNotifManager Instance
	{
		get
		{
			return instance;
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
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			createNotifs();
		}
	}

	public void addNotif(int delayInSeconds, string messageInEnglish)
	{
		messages.Add (new notifMessage(delayInSeconds, messageInEnglish));
	}

	public void clearMessageList()
	{
		// Because messages is public it can be set to null, so it is recreated rather than
		// cleared.
		if(messages != null)
		{
			if(messages.Count > 0)
			{
				messages.Clear();
			}
		}
		else
		{
			messages = new List<notifMessage>();
		}

	}

	public void createNotifs()
	{
		if (messages.Count == 0)
		{
			//No message to send
			return;
		}
	}
	
}
