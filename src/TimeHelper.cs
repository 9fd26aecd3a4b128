using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ticks every EventTimer once per frame, with scaled time or, for timers that ignore the time
/// scale, unscaled time, and pauses the game through Time.timeScale. One lives in each scene; when
/// it goes with its scene, the timers of that scene go with it.
/// </summary>
public class TimeHelper : MonoBehaviour
{
    static TimeHelper _instance = null;
    public static TimeHelper Instance { get { return _instance; } }

    static List<EventTimer> _timers = new List<EventTimer>();

    public void Awake()
    {
        _instance = this;
    }

    public void OnDestroy()
    {
        // A helper that has already been replaced leaves the timers to the new one.
        if (ReferenceEquals(_instance, this))
        {
            for (int i = 0; i < _timers.Count; i++)
                _timers[i].Registered = false;
            _timers.Clear();
            _instance = null;
        }
    }

    public void Update()
    {
        if (!ReferenceEquals(_instance, this))
            return;

        float delta_time = Time.deltaTime;
        float unscaled_delta_time = Time.unscaledDeltaTime;

        // Handlers may create or remove timers while the timers tick: new ones start next frame,
        // removed ones are skipped.
        EventTimer[] timers = _timers.ToArray();
        for (int i = 0; i < timers.Length; i++)
        {
            if (timers[i].Registered)
                timers[i].Tick(timers[i].IgnoreTimeScale ? unscaled_delta_time : delta_time);
        }
    }

    public void Pause(bool p_pause)
    {
        Time.timeScale = p_pause ? 0f : 1f;
    }

    public bool IsPaused()
    {
        return Time.timeScale == 0f;
    }

    /// <summary>
    /// The timer is no longer ticked; it keeps its state, and a later Start ticks it again.
    /// </summary>
    public void RemoveTimer(EventTimer p_timer)
    {
        UnregisterTimer(p_timer);
    }

    internal static void AddTimer(EventTimer p_timer)
    {
        if (p_timer.Registered)
            return;

        p_timer.Registered = true;
        _timers.Add(p_timer);
    }

    internal static void UnregisterTimer(EventTimer p_timer)
    {
        if (p_timer == null || !p_timer.Registered)
            return;

        p_timer.Registered = false;
        _timers.Remove(p_timer);
    }
}
