using UnityEngine;

/// <summary>
/// A countdown ticked by TimeHelper. Completion runs from 0 to 1 over the duration; at 1 the timer
/// has ended and its end handlers are called. A timer created with completion 1 starts out ended
/// and calls nothing until it is started.
/// </summary>
public class EventTimer
{
    public delegate void TickHandler();

    float _duration;
    float _time_elapsed;
    float _completion;
    bool _active;
    bool _repeat;
    bool _remove_after_call;
    bool _ignore_time_scale;

    // An event keeps the handlers in an immutable multicast delegate: a handler may unsubscribe
    // itself (or others) while the handlers run, and add/remove are thread-safe.
    event TickHandler _on_end;

    /// <summary>
    /// p_completion is the starting completion: 1 means already ended, with no end call.
    /// _loop: the timer runs from creation. _start: it starts again at each end (so _call is called
    /// every period). _call: end handler. _call_with: the timer is dropped after its first end.
    /// _ignore_time_scale: counts unscaled time, so it runs on while the game is paused.
    /// </summary>
    public static EventTimer CreateTimer(float p_duration, float p_completion = 1f, bool _loop = false, bool _start = false, TickHandler _call = null, bool _call_with = false, bool _ignore_time_scale = false)
    {
        EventTimer timer = new EventTimer();
        timer._duration = p_duration;
        timer._repeat = _start;
        timer._remove_after_call = _call_with;
        timer._ignore_time_scale = _ignore_time_scale;
        if (_call != null)
            timer._on_end += _call;

        timer._completion = Mathf.Clamp01(p_completion);
        timer._time_elapsed = timer._completion * p_duration;
        timer._active = _loop && timer._completion < 1f;

        TimeHelper.AddTimer(timer);
        return timer;
    }

    public bool HasEnded { get { return _completion >= 1f; } }

    public bool IsActive { get { return _active; } }

    public float Completion { get { return _completion; } }

    public float TimeElapsed { get { return _time_elapsed; } }

    internal bool IgnoreTimeScale { get { return _ignore_time_scale; } }

    internal bool Registered { get; set; }

    /// <summary>
    /// Runs the timer from p_completion. A duration given here is kept for later starts.
    /// </summary>
    public void Start(float? p_duration = null, float p_completion = 0f)
    {
        if (p_duration.HasValue)
            _duration = p_duration.Value;

        _completion = Mathf.Clamp01(p_completion);
        _time_elapsed = _completion * _duration;
        _active = true;

        if (!Registered)
            TimeHelper.AddTimer(this);
    }

    public void Restart()
    {
        Start();
    }

    /// <summary>
    /// Halts the timer at p_completion without calling the end handlers.
    /// </summary>
    public void Stop(float p_completion)
    {
        _active = false;
        _completion = Mathf.Clamp01(p_completion);
        _time_elapsed = _completion * _duration;
    }

    public void SubscribeEnd(TickHandler p_handler)
    {
        _on_end += p_handler;
    }

    public void UnsubscribeEnd(TickHandler p_handler)
    {
        _on_end -= p_handler;
    }

    internal void Tick(float p_delta_time)
    {
        if (!_active)
            return;

        _time_elapsed += p_delta_time;

        if (_duration > 0f && _time_elapsed < _duration)
        {
            _completion = _time_elapsed / _duration;
            return;
        }

        if (_repeat && !_remove_after_call)
        {
            if (_duration <= 0f)
            {
                _time_elapsed = 0f;
                _completion = 0f;
                RaiseEnd();
                return;
            }

            // One end per period passed; a handler may stop or restart the timer meanwhile.
            while (_active && _repeat && _time_elapsed >= _duration)
            {
                _time_elapsed -= _duration;
                _completion = _time_elapsed / _duration;
                RaiseEnd();
            }
        }
        else
        {
            // The state is final before the handlers run, so a handler may start the timer again.
            _time_elapsed = _duration;
            _completion = 1f;
            _active = false;

            if (_remove_after_call)
                TimeHelper.UnregisterTimer(this);

            RaiseEnd();
        }
    }

    void RaiseEnd()
    {
        TickHandler handlers = _on_end;
        if (handlers != null)
            handlers();
    }
}
