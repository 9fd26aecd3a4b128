/*
 * Keeps local progress in Memory in step with two kinds of cloud storage: a game-services snapshot
 * and per-key cloud changes. Progress travels as one slash-joined string,
 * "bubbles/lastLevel/highScore/stars". For each counter the higher value wins, and stars are
 * merged through Progress.MergeIntStrings. When the local copy holds something the cloud lacks, it
 * is written back. snapshotLoaded does this at once through commitSnapshot, while onCloudChange
 * only raises cloudToSend and leaves the upload to onCloudFinish.
 */
using UnityEngine;
using System;
using AndroidPlugin;
using static AndroidPlugin.GameServices.Achievements;

public class CloudManager : MonoBehaviour {

	private static CloudManager _instance = null;
	/// <summary>
	/// Raised by onCloudChange when local data beats or differs from the cloud, and cleared by
	/// onCloudFinish after the upload.
	/// </summary>
	private bool cloudToSend = false;

	public static CloudManager Instance
	{
		get
		{
			return _instance;
		}
	}

	private void Awake()
	{
		// The first instance wins and survives scene loads; any later copy destroys itself and its
		// object.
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
	
	// Update is called once per frame
	void Update () {
	}

	public void snapshotLoaded(byte[] data)
	{
		// With no snapshot yet, the current local progress is uploaded as the first one.
		if (data == null)
		{
			commitSnapshot();
			return;
		}

		// The bytes are read back as in-memory chars, two bytes each, mirroring commitSnapshot, so
		// data must hold a whole number of chars.
		char[] chars = new char[data.Length / sizeof(char)];
		System.Buffer.BlockCopy(data, 0, chars, 0, data.Length);
		string result = new string(chars);

		Debug.Log("BBM : " + result);

		char[] splitter = { '/' };

		string[] values = result.Split(splitter);

		Debug.Log("BBM : " + values.Length);

		// Expects at least four fields in commitSnapshot's order, and int.Parse throws on a
		// malformed field. Example: "120/7/5000/…" with 150 bubbles stored locally keeps 150 and
		// marks the snapshot to be resent.
		int bubblesDestroyed = int.Parse(values[0]);
		int latestlevel = int.Parse(values[1]);
		int highScore = int.Parse(values[2]);
		string stars = values[3];

		bool toSend = false;

		if (bubblesDestroyed >= Memory.Instance.BubblesDestroyed)
		{
			Memory.Instance.BubblesDestroyed = bubblesDestroyed;
		}
		else
		{
			toSend = true;
		}

		if (highScore >= Memory.Instance.HighScore)
		{
			Memory.Instance.HighScore = highScore;
		}
		else
		{
			toSend = true;
		}

		if (latestlevel >= Memory.Instance.LastLevelUnlocked)
		{
			Memory.Instance.LastLevelUnlocked = latestlevel;
		}
		else
		{
			toSend = true;
		}

		// Any difference in the star string triggers a merge and a resend, whichever side the
		// difference came from.
		if (!stars.Equals(Memory.Instance.Stars))
		{
			Memory.Instance.Stars = Progress.MergeIntStrings(Memory.NB_CHAPTERS*Memory.NB_LEVELS_PER_CHAPTER, stars, Memory.Instance.Stars);
			toSend = true;
		}

		if (toSend)
			commitSnapshot();

	}

	public void commitSnapshot()
	{
		this.commitSnapshot(null);
	}

	public void commitSnapshot(Texture2D texturePromo)
	{
		
		// Field order must match what snapshotLoaded parses back.
		string result = string.Empty + Memory.Instance.BubblesDestroyed +"/"+Memory.Instance.LastLevelUnlocked+"/"+Memory.Instance.HighScore+"/"+Memory.Instance.Stars;

		Debug.Log("BBM: " + result);

		// Copies each char's two bytes as they lie in memory, so a 10-char string yields 20 bytes.
		Byte[] chars = new Byte[result.Length * sizeof(char)];
		System.Buffer.BlockCopy(result.ToCharArray(), 0, chars, 0, chars.Length);

		string description = string.Empty;
		Byte[] imagedata = null;

		// A failed JPG encoding is only logged, and the snapshot is committed without an image.
		if (texturePromo != null) {
			try {
					imagedata = texturePromo.EncodeToJPG();
			} catch (Exception e) {
					Debug.LogException(e);
			}
		}

		AndroidPlugin.GameServices.Snapshots.commitAndClose(0L, description, imagedata, chars);
	}

	private void onCloudChange(string keyvalue)
	{
		Debug.Log("CLOUD : " + keyvalue);
		
		int intent = 0;
		char[] splitter = { '/' };

		string[] values = keyvalue.Split(splitter);

		// Each message has the form "Key/value"; unknown keys are ignored.
		switch (values[0])
		{
			case "Stars":
				if (!values[1].Equals(Memory.Instance.Stars))
				{
					Memory.Instance.Stars = Progress.MergeIntStrings(Memory.NB_CHAPTERS*Memory.NB_LEVELS_PER_CHAPTER, values[1], Memory.Instance.Stars);
					cloudToSend = true;
				}
				break;
			case "HighScore":
				intent = int.Parse(values[1]);
				// The cloud value is taken when it is at least Progress.GetIntBest for this key.
				// Otherwise the local value is kept and is uploaded at onCloudFinish.
				if (intent>= Progress.GetIntBest("HighScore"))
				{
					Memory.Instance.HighScore = intent;
				}
				else
				{
					cloudToSend = true;
				}
				break;

			case "BubblesDestroyed":
				intent = int.Parse(values[1]);
				if (intent>= Progress.GetIntBest("BubblesDestroyed"))
				{
					Memory.Instance.BubblesDestroyed = intent;
				}
				else
				{
					cloudToSend = true;
				}
				break;

			case "LastLevel":
				intent = int.Parse(values[1]);
				if (intent >= Progress.GetIntBest("LastLevel"))
				{
					Memory.Instance.LastLevelUnlocked =  intent;
				}
				else
				{
					cloudToSend = true;
				}
				break;
		}
	}

	private void onCloudFinish()
	{
		Debug.Log("cloudfinish");
		// Pushes all four values, not only the ones that differed.
		if (cloudToSend) {
			PluginScript.Instance.saveStringForCloudIOS("Stars", Memory.Instance.Stars);
			PluginScript.Instance.saveIntForCloudIOS("HighScore", Memory.Instance.HighScore);
			PluginScript.Instance.saveIntForCloudIOS("BubblesDestroyed", Memory.Instance.BubblesDestroyed);
			PluginScript.Instance.saveIntForCloudIOS("LastLevel", Memory.Instance.LastLevelUnlocked);
			cloudToSend = false;
		}
	}

	public void resetCloud()
	{
		// Overwrites the snapshot with the current local progress.
		commitSnapshot();
	}
}
