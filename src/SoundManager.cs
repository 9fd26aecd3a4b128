/*
 * A singleton that plays named clips through two fixed rings of AudioSources: one ring for names
 * starting with music_ or loop_, one for all other names. Play calls look the name up by clip
 * name, check the Memory music or sfx setting, may wait on a cooldown-channel timer, and then hand
 * off to playSound, which fills the next source in the ring. Stop, pitch, pause and resume calls
 * act on the first ring source whose current clip has that name. Awake keeps the first instance
 * and destroys any later one. While the life-loss timer runs, Update keeps an alarm replaying,
 * pitched by the lives left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Sound
{
    /// <summary>
    /// Entries are found by this clip's name, so the clip must be set, and the first entry with a
    /// given name wins.
    /// </summary>
    public AudioClip clip;
    public bool loop;
    public float volume = 1.0f;
}

public class SoundManager : MonoBehaviour
{
	public const float								music_base_volume = 0.5f;
	public const float								music_low_volume = 0.25f;

    public GameObject								left_speaker;
    public GameObject								right_speaker;
    public List<AudioClip>							toLoad;

	private static SoundManager _instance;
    /// <summary>
    /// Lookup picks the list by the name's prefix, not by the Sound's loop flag; a Sound placed in
    /// the wrong list is never found.
    /// </summary>
    public List<Sound>								listLoop;
    public List<Sound>								listOneShot;

    public bool										noSound;
    /// <summary>
    /// Rings reused in turn: effectLoop and effectOneShot index the next source, so after the ring
    /// wraps a new sound cuts off whatever that source was playing.
    /// </summary>
    public AudioSource[]							audioSourcesLoop;
    public AudioSource[]							audioSourcesOneShot;
	/// <summary>
	/// Timers are built from these values only in Init, so Init must run again after this list
	/// changes.
	/// </summary>
	public List<float>								cooldownChannelsDuration;
	private List<EventTimer>						cooldownChannelsTimers;

	private int										effectLoop;
    private int										effectOneShot;
    public int          							MAX_SOUND_ONESHOT;

	/// <summary>
	/// Created on the first PlayLifeLoss call; while it has not ended, Update keeps replaying the
	/// alarm.
	/// </summary>
	private EventTimer								timerLifeLossRepeat;

    SoundManager()
    {

    }

	void Update()
	{
		if(timerLifeLossRepeat != null)
		{
			// While the game is paused the timer is stopped instead of the alarm being replayed.
			if(TimeHelper.Instance.IsPaused())
			{
				timerLifeLossRepeat.Stop(1.0f);
			}
			else if( !timerLifeLossRepeat.HasEnded && !Instance.IsSoundPlaying("sfx_ingame_alarm_loop"))
			{
				// Replayed only when no source is playing it, so it repeats by replay. The name
				// lacks the music_/loop_ prefix, so it is a one-shot governed by the sfx setting.
				// Pitch runs from 1.5 at zero lives to 0.5 at full lives; with 1 of 3 lives,
				// Lerp(1.5, 0.5, 0.333) gives about 1.17.
				Instance.PlaySound("sfx_ingame_alarm_loop", Mathf.Lerp(1.5f, 0.5f, LevelLoad.Instance.CurrentLevel.RemainingLives / (float)LevelLoad.Instance.CurrentLevel.GetMaximumLives()));
			}
		}
	}

    bool isLoop(string name)
    {
        // Only the prefix counts: a name that ends in loop but starts otherwise is treated as a
        // one-shot.
        return (name.StartsWith("music_") || name.StartsWith("loop_"));
    }

    public static SoundManager Instance
    {
        get {
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            Destroy(gameObject);
            return;
        }
		
        _instance = this;

        Init();
    }

	/// <summary>
	/// Each call reuses the same timer and calls Start on it again rather than creating another
	/// timer.
	/// </summary>
	public void PlayLifeLoss() {
		if( timerLifeLossRepeat == null ) {
			timerLifeLossRepeat = EventTimer.CreateTimer(0.35f);
		}
		timerLifeLossRepeat.Start();
	}

    /// <summary>
    /// Rebuilds one timer per cooldownChannelsDuration entry. The channel number passed to
    /// PlaySound is the index into this list. The interface's sounds use them, so they cool down
    /// while the game is paused too.
    /// </summary>
    public void Init()
    {
		if(cooldownChannelsTimers == null)
		{
			cooldownChannelsTimers = new List<EventTimer>();
		} else {
			cooldownChannelsTimers.Clear();
		}
		for(int i = 0; i < cooldownChannelsDuration.Count; i++)
		{
			cooldownChannelsTimers.Add(EventTimer.CreateTimer(cooldownChannelsDuration[i], _ignore_time_scale: true));
		}
    }

	/// <summary>
	/// Unknown names log a warning and return. volume_override replaces the Sound's own volume.
	/// With a cooldown channel, the sound plays only if that channel's timer has ended, and playing
	/// it restarts the timer; an index not below the timer count skips this gate.
	/// </summary>
	public void PlaySound(string soundName, float pitch = 1.0f, int? cooldown_channel = null, float? volume_override = null)
    {
        Sound	snd = getSound(soundName);
		
        if (snd == null) { Debug.LogWarning("MAUVAIS NOM DE FICHIER SON : " + soundName); return; }

		// && binds tighter than ||, so looping sounds obey the music setting and one-shots obey
		// the sfx setting.
		if (snd.loop && !Memory.Instance.MusicEnabled || !snd.loop && !Memory.Instance.SfxEnabled) { return; }

		if(cooldown_channel != null)
		{
			if(cooldown_channel != null && cooldown_channel < cooldownChannelsTimers.Count)
			{
				if(cooldownChannelsTimers[(int)cooldown_channel].HasEnded)
				{
					cooldownChannelsTimers[(int)cooldown_channel].Restart();
				} else {
					return;
				}
			}
		}

        playSound(snd.clip, volume_override == null ? snd.volume : (float)volume_override, snd.loop, pitch);
    }

    /// <summary>
    /// Linear search of the list chosen by prefix; returns null when no clip name matches.
    /// </summary>
    Sound getSound(string soundName)
    {
        Sound snd = null;
        if (isLoop(soundName))
        {
            for (int i = 0; i < listLoop.Count; i++)
            {
                if (soundName.Equals(listLoop[i].clip.name))
                {
                    snd = listLoop[i];
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < listOneShot.Count; i++)
            {
                if (soundName.Equals(listOneShot[i].clip.name))
                {
                    snd = listOneShot[i];
                    break;
                }
            }
        }

        return snd;
    }

    public void PlaySoundPositional(string soundName, GameObject obj)
    {
        Sound snd = getSound(soundName);
        if (snd == null) { Debug.LogWarning("MAUVAIS NOM DE FICHIER SON : " + soundName); return; }
        if (snd.loop && !Memory.Instance.MusicEnabled || !snd.loop && !Memory.Instance.SfxEnabled) { return; }

        // The object's first AudioSource is reused if it already holds this clip, or holds none
        // (it is given this one). Otherwise another AudioSource is added to obj.
        AudioSource source = obj.GetComponent<AudioSource>();
        if (source != null && source.clip == null) source.clip = snd.clip;
        // A reused source keeps its own loop and volume; only a new source copies them from the
        // Sound. A source that holds another clip is left alone, and each such call adds one more
        // AudioSource, which stays on obj.
        if (source == null || !source.clip.name.Equals(soundName))
        {
            AudioSource newSource = obj.AddComponent<AudioSource>();
            newSource.clip = snd.clip;
            newSource.loop = snd.loop;
            newSource.volume = snd.volume;
            newSource.Play();
        }
        else
        {
            source.Play();
        }
    }

    void playSound(AudioClip clip, float volume, bool loop, float pitch)
    {
        if (loop && !Memory.Instance.MusicEnabled || !loop && !Memory.Instance.SfxEnabled) { return; }
        
        // With 4 one-shot sources, calls 1 to 4 use sources 0 to 3 and the fifth call reuses
        // source 0.
        AudioSource     audioSrc = loop ? audioSourcesLoop[effectLoop] : audioSourcesOneShot[effectOneShot];

		audioSrc.clip = clip;
        audioSrc.volume = volume;
        audioSrc.loop = loop;
        audioSrc.pitch = pitch;
        audioSrc.Play();
		// Pan is set back to centre on every play of the reused source.
		audioSrc.panStereo = 0.0f;

        if (loop)
        {
            effectLoop++;
            if (effectLoop >= audioSourcesLoop.Length) effectLoop = 0;
        }
        else
        {
            effectOneShot++;
            if (effectOneShot >= audioSourcesOneShot.Length) effectOneShot = 0;
        }
    }

    public void PlaySoundFadeIn(string soundName, float fadeIn)
    {
        Sound snd = getSound(soundName);
        if (snd == null) { Debug.LogWarning("MAUVAIS NOM DE FICHIER SON : " + soundName); return; }

        // The fade runs on the source that playSound takes next.
        AudioSource audioSrc = snd.loop ? audioSourcesLoop[effectLoop] : audioSourcesOneShot[effectOneShot];
        if (audioSrc == null) { Debug.LogWarning("MAUVAIS NOM DE FICHIER SON : " + soundName); return; }

        if (snd.loop && !Memory.Instance.MusicEnabled || !snd.loop && !Memory.Instance.SfxEnabled) { return; }

        // The fade drives volume from 0 to exactly 1 whatever snd.volume is, after playSound has
        // set snd.volume.
        StartCoroutine(fadeInSound(audioSrc, fadeIn));
        playSound(snd.clip, snd.volume, snd.loop, 1.0f);
    }

    AudioSource getAudioSource(string soundName)
    {
        // Returns the first source in the matching ring whose current clip has this name, even if
        // it has finished playing, or null if there is none.
        AudioSource audioSrc = null; 
        if (isLoop(soundName))
        {
            for (int i = 0; i < audioSourcesLoop.Length; i++)
            {
                if (audioSourcesLoop[i].clip != null && audioSourcesLoop[i].clip.name.Equals(soundName))
                {
                    audioSrc = audioSourcesLoop[i];
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < audioSourcesOneShot.Length; i++)
            {
                if (audioSourcesOneShot[i].clip != null && audioSourcesOneShot[i].clip.name.Equals(soundName))
                {
                    audioSrc = audioSourcesOneShot[i];
                    break;
                }
            }
        }
        return audioSrc;
    }

	public bool IsSoundPlaying(string soundName)
	{
		// Unlike getAudioSource, this checks every source holding the name, so a later copy that
		// is still playing counts.
		if (isLoop(soundName))
		{
			for (int i = 0; i < audioSourcesLoop.Length; i++)
			{
				if(audioSourcesLoop[i].clip != null && audioSourcesLoop[i].clip.name.Equals(soundName))
				{
					if(audioSourcesLoop[i].isPlaying)
					{
						return true;
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < audioSourcesOneShot.Length; i++)
			{
				if(audioSourcesOneShot[i].clip != null && audioSourcesOneShot[i].clip.name.Equals(soundName))
				{
					if(audioSourcesOneShot[i].isPlaying)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

    /// <summary>
    /// Uses Time.timeSinceLevelLoad, which follows the time scale, so the fade stalls while
    /// timeScale is 0. A duration of 0 or less skips the loop and sets volume 1 at once.
    /// </summary>
    public IEnumerator fadeInSound(AudioSource source, float duration) {         float startTime = Time.timeSinceLevelLoad;         while (Time.timeSinceLevelLoad - startTime < duration) {             float percent = (Time.timeSinceLevelLoad - startTime) / duration;             source.volume = percent;             yield return null;         }
         source.volume = 1; 
    } 

    public void StopSound(string soundName)
    {
        // Stops only the first matching source; other ring sources holding the same clip keep
        // playing.
        AudioSource audioSrc = getAudioSource(soundName);
        if (audioSrc != null) audioSrc.Stop();
    }

    public void StopSoundFadeOut(string soundName, float duration)
    {
        AudioSource audioSrc = getAudioSource(soundName);
        if (audioSrc == null) return;

        StartCoroutine(fadeOutSound(audioSrc, duration));
    }

    /// <summary>
    /// Uses real time, so the fade finishes even at timeScale 0. Volume falls linearly from 1
    /// whatever it was before (0.5 at half the duration), and then the source stops.
    /// </summary>
    public IEnumerator fadeOutSound(AudioSource source, float duration) {         float startTime = Time.realtimeSinceStartup;         while (Time.realtimeSinceStartup - startTime < duration) {             float percent = (Time.realtimeSinceStartup - startTime) / duration;             source.volume = 1-percent;             yield return null;         }
         source.Stop(); 
    } 

    public void setSoundPitch(string soundName, float pitch)
    {
        AudioSource audioSrc = getAudioSource(soundName);
        if (audioSrc == null) return;

        audioSrc.pitch = pitch;
    }

    public void pauseSound(string soundName)
    {
        AudioSource audioSrc = getAudioSource(soundName);
        if (audioSrc == null) return;

        audioSrc.Pause();
    }

    public void resumeSound(string soundName)
    {
        AudioSource audioSrc = getAudioSource(soundName);
        if (audioSrc == null) return;

        audioSrc.Play();
    }

    /// <summary>
    /// On resume, the sources that the pause held go on where they were.
    /// </summary>
    public void pause(bool pause)
    {
        for (int i = 0; i < audioSourcesOneShot.Length; i++)
        {
            // Null entries in either ring are skipped.
            if (audioSourcesOneShot[i] != null)
            {
                if (pause) { audioSourcesOneShot[i].Pause(); }
                else { audioSourcesOneShot[i].UnPause(); }

            }
        }

        for (int i = 0; i < audioSourcesLoop.Length; i++)
        {
            if (audioSourcesLoop[i] != null)
            {
                if (pause) { audioSourcesLoop[i].Pause(); }
                else { audioSourcesLoop[i].UnPause(); }
            }
        }
    }
}
