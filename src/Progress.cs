/*
 * Persists progress to PlayerPrefs, and for some keys to the iOS cloud through PluginScript.
 * Loading and saving both pass through GetIntBest and GetStringBest, which merge the stored value
 * with the one in Memory. Counters and flags take the larger value, and stars take the larger
 * digit per level. Music and sfx take one side or the other depending on
 * Memory.AllowSettingsOverride. RetrievePlayerPrefs fills Memory from the merge, and
 * SavePlayerPrefs writes the merged values back and commits a cloud snapshot.
 */
using UnityEngine;

public class Progress
{
	private const string _key_last_level = "LastLevel";
	private const string _key_stars = "Stars";
	private const string _key_score = "HighScore";
    private const string _key_bubbles = "BubblesDestroyed";
	private const string _key_music = "Music";
	private const string _key_sfx = "SFX";
	private const string _key_nb_levels_complete = "LevelsComplete";
	private const string _key_ask_4_rate_disabled = "Ask4RateDisabled";
	private const string _key_ask_4_rate_seen_once = "Ask4RateSeen";
	private const string _key_nb_application_launches = "ApplicationLaunches";

	public static void RetrievePlayerPrefs()
	{
		// At this point Memory holds AutoUnlockToLevel, so the larger of it and the saved level
		// wins.
		int last_level = GetIntBest(_key_last_level);
		Debug.Log("Retrieving LastLevel as " + last_level);
		Memory.Instance.LastLevelUnlocked = last_level;

		string stars = GetStringBest(_key_stars);
		Debug.Log("Retrieving Stars as " + stars);
		Memory.Instance.Stars = stars;

		int high_score = GetIntBest(_key_score);
		Debug.Log("Retrieving HighScore as " + high_score);
		Memory.Instance.HighScore = high_score;

        int bubbles_destroyed = GetIntBest(_key_bubbles);
        Debug.Log("Retrieving BubblesDestroyed as " + bubbles_destroyed);
        Memory.Instance.BubblesDestroyed = bubbles_destroyed;

		// When no pref exists, music and sfx default to on (1).
		int music_enabled = GetIntBest(_key_music);
		Debug.Log("Retrieving Music as " + music_enabled);
		Memory.Instance.MusicEnabled = music_enabled == 0 ? false : true;

		int sfx_enabled = GetIntBest(_key_sfx);
		Debug.Log("Retrieving SFX as " + sfx_enabled);
		Memory.Instance.SfxEnabled = sfx_enabled == 0 ? false : true;

		int nb_levels_complete = GetIntBest(_key_nb_levels_complete);
		Debug.Log("Retrieving LevelsComplete as " + nb_levels_complete);
		Memory.Instance.NbLevelsComplete = nb_levels_complete;

		// Flags are stored as 0 or 1 ints.
		bool ask_4_rate_disabled = GetIntBest(_key_ask_4_rate_disabled) == 0 ? false : true;
		Debug.Log("Retrieving Ask4RateDisabled as " + ask_4_rate_disabled);
		Memory.Instance.Ask4RateDisabled = ask_4_rate_disabled;

		bool ask_4_rate_seen_once = GetIntBest(_key_ask_4_rate_seen_once) == 0 ? false : true;
		Debug.Log("Retrieving Ask4RateSeen as " + ask_4_rate_seen_once);
		Memory.Instance.Ask4RateSeenOnce = ask_4_rate_seen_once;

		int nb_application_launches = GetIntBest(_key_nb_application_launches);
		Debug.Log("Retrieving ApplicationLaunches as " + nb_application_launches);
		Memory.Instance.NbApplicationLaunches = nb_application_launches;
	}

	public static void SavePlayerPrefs()
	{
		int last_level = GetIntBest(_key_last_level);
		Debug.Log("Saving LastLevel to " + last_level);
		// Only last level, stars and high score are also sent to the iOS cloud.
		PlayerPrefs.SetInt(_key_last_level, last_level);
		PluginScript.Instance.saveIntForCloudIOS(_key_last_level, last_level);

		string stars = GetStringBest(_key_stars);
		Debug.Log("Saving Stars to " + stars);
		PlayerPrefs.SetString(_key_stars, stars);
		PluginScript.Instance.saveStringForCloudIOS(_key_stars, stars);

		int high_score = GetIntBest(_key_score);
		Debug.Log("Saving HighScore to " + high_score);
		PlayerPrefs.SetInt(_key_score, high_score);
		PluginScript.Instance.saveIntForCloudIOS(_key_score, high_score);

		int bubbles_destroyed = GetIntBest(_key_bubbles);
		Debug.Log("Saving BubblesDestroyed to " + bubbles_destroyed);
		PlayerPrefs.SetInt(_key_bubbles, bubbles_destroyed);

		// AllowSettingsOverride is false outside Memory.Awake, so the current in-memory setting is
		// saved rather than the old pref.
		int music_enabled = GetIntBest(_key_music);
		Debug.Log("Saving Music to " + music_enabled);
		PlayerPrefs.SetInt(_key_music, music_enabled);

		int sfx_enabled = GetIntBest(_key_sfx);
		Debug.Log("Saving SFX to " + sfx_enabled);
		PlayerPrefs.SetInt(_key_sfx, sfx_enabled);

		int nb_levels_complete = GetIntBest(_key_nb_levels_complete);
		Debug.Log("Saving LevelsComplete to " + nb_levels_complete);
		PlayerPrefs.SetInt(_key_nb_levels_complete, nb_levels_complete);

		int ask_4_rate_disabled = GetIntBest(_key_ask_4_rate_disabled);
		Debug.Log("Saving Ask4RateDisabled as " + ask_4_rate_disabled);
		PlayerPrefs.SetInt(_key_ask_4_rate_disabled, ask_4_rate_disabled);

		int ask_4_rate_seen_once = GetIntBest(_key_ask_4_rate_seen_once);
		Debug.Log("Saving Ask4RateSeen as " + ask_4_rate_seen_once);
		PlayerPrefs.SetInt(_key_ask_4_rate_seen_once, ask_4_rate_seen_once);

		int nb_application_launches = GetIntBest(_key_nb_application_launches);
		Debug.Log("Saving ApplicationLaunches as " + nb_application_launches);
		PlayerPrefs.SetInt(_key_nb_application_launches, nb_application_launches);

		CloudManager.Instance.commitSnapshot ();
	}

	/// <summary>
	/// Returns the merged value for a key, reading 0 when the pref is missing unless stated
	/// otherwise. For max-merged keys, a save can never lower a stored value, and Memory can only
	/// gain from a load.
	/// </summary>
	public static int GetIntBest(string p_key)
	{
		switch (p_key)
		{
		case _key_last_level:
			int prefs_last_unlock = PlayerPrefs.HasKey(p_key) ? PlayerPrefs.GetInt(p_key) : 0;
			int level_last_unlock = Memory.Instance.LastLevelUnlocked;

			return Mathf.Max(prefs_last_unlock, level_last_unlock);

		case _key_score:
			int prefs_score = PlayerPrefs.HasKey(p_key) ? PlayerPrefs.GetInt(p_key) : 0;
			int level_score = Memory.Instance.HighScore;

			return Mathf.Max(prefs_score, level_score);

        case _key_bubbles:
            int prefs_bubbles_destroyed = PlayerPrefs.HasKey(p_key) ? PlayerPrefs.GetInt(p_key) : 0;
            int memory_bubbles_destroyed = Memory.Instance.BubblesDestroyed;

            return Mathf.Max(prefs_bubbles_destroyed, memory_bubbles_destroyed);

		case _key_music:
			int prefs_music = PlayerPrefs.HasKey(p_key) ? PlayerPrefs.GetInt(p_key) : 1;
			int memory_music = Memory.Instance.MusicEnabled ? 1 : 0;

			// Memory.Awake turns the override on so the saved setting replaces the default. Later
			// calls use the in-memory toggle.
			return Memory.Instance.AllowSettingsOverride ? prefs_music : memory_music;

		case _key_sfx:
			int prefs_sfx= PlayerPrefs.HasKey(p_key) ? PlayerPrefs.GetInt(p_key) : 1;
			int memory_sfx = Memory.Instance.SfxEnabled ? 1 : 0;

			return Memory.Instance.AllowSettingsOverride ? prefs_sfx : memory_sfx;

		case _key_nb_levels_complete:
			int prefs_nb_levels_complete = PlayerPrefs.HasKey(p_key) ? PlayerPrefs.GetInt(p_key) : 0;
			int memory_nb_levels_complete = Memory.Instance.NbLevelsComplete;

			return Mathf.Max(prefs_nb_levels_complete, memory_nb_levels_complete);

		case _key_ask_4_rate_disabled:
			int prefs_ask_4_rate_disabled = PlayerPrefs.HasKey(p_key) ? PlayerPrefs.GetInt(p_key) : 0;
			int memory_ask_4_rate_disabled = Memory.Instance.Ask4RateDisabled ? 1 : 0;

			// Once either side is 1, the flag stays 1.
			return Mathf.Max(prefs_ask_4_rate_disabled, memory_ask_4_rate_disabled);

		case _key_ask_4_rate_seen_once:
			int prefs_ask_4_rate_seen_once = PlayerPrefs.HasKey(p_key) ? PlayerPrefs.GetInt(p_key) : 0;
			int memory_ask_4_rate_seen_once = Memory.Instance.Ask4RateSeenOnce ? 1 : 0;

			return Mathf.Max(prefs_ask_4_rate_seen_once, memory_ask_4_rate_seen_once);

		case _key_nb_application_launches:
			int prefs_nb_application_launches = PlayerPrefs.HasKey(p_key) ? PlayerPrefs.GetInt(p_key) : 0;
			int memory_nb_application_launches = Memory.Instance.NbApplicationLaunches;

			return Mathf.Max(prefs_nb_application_launches, memory_nb_application_launches);
		}

		// An unknown key is logged and returns 0.
		Debug.Log("Key not found " + p_key);

		return 0;
	}

	public static string GetStringBest(string p_key)
	{
		switch (p_key)
		{
		case _key_stars:
			string prefs_stars = PlayerPrefs.HasKey(p_key) ? PlayerPrefs.GetString(p_key) : string.Empty;
			string level_stars = Memory.Instance.Stars;

			// Merges over 75 positions, one per level.
			return MergeIntStrings(Memory.NB_CHAPTERS * Memory.NB_LEVELS_PER_CHAPTER, prefs_stars, level_stars);
		}

		return string.Empty;
	}

	/// <summary>
	/// Builds a string of exactly p_length characters by taking, at each position, the larger
	/// character of the two inputs. A side that is too short gives way to the other, and '0' fills
	/// where both are short. For example, a = "12", b = "031" and length 4 give "1310". Characters
	/// beyond p_length are dropped.
	/// </summary>
	public static string MergeIntStrings(int p_length, string p_candidate_a, string p_candidate_b)
	{
		string new_string = string.Empty;

		for (int i = 0; i < p_length; i++)
		{
			if (p_candidate_a.Length <= i)
			{
				if (p_candidate_b.Length <= i)
				{
					new_string = new_string.Insert(i, "0");
				}
				else
				{
					new_string = new_string.Insert(i, p_candidate_b[i].ToString());
				}
			}
			else if (p_candidate_b.Length <= i)
			{
				new_string = new_string.Insert(i, p_candidate_a[i].ToString());
			}
			else
			{
				// Comparing characters works for digits because '0' to '9' have ascending codes.
				new_string = new_string.Insert(i, ((char)Mathf.Max(p_candidate_b[i], p_candidate_a[i])).ToString());
			}
		}

		return new_string;
	}
}
