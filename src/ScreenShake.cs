/*
 * Shakes this object sideways about its Start position for a set number of half-swings. Awake
 * publishes the latest instance. Shake loads the count. On each timer end, Update flips direction,
 * restarts the timer and decrements the count, and it returns the object to its base position when
 * the count reaches zero.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ScreenShake : CachedMonoBehaviour
{
    static ScreenShake _instance = null;
    public static ScreenShake Instance { get { return _instance; } }

    public float shake_range;
    public float shake_duration;
    public float shake_occurrences;

    Vector3 _base_position;
    float _current_occurrences;
    EventTimer _timer_shake;
    bool _going_up;

    public override void Awake()
    {
        base.Awake();

        _instance = this;
    }

    public void Start()
    {
        _timer_shake = EventTimer.CreateTimer(shake_duration, 0.0f, _loop: true);
        _base_position = transform.position;
    }

    public void Shake()
    {
        _current_occurrences = shake_occurrences;
    }

    public void Update()
    {
        if (_current_occurrences > 0)
        {
            if (_timer_shake.HasEnded)
            {
                _going_up = !_going_up;
                _timer_shake.Restart();
                _current_occurrences--;

                // The reset happens only when a decrement lands exactly on zero, as it does for
                // whole-number counts.
                if (_current_occurrences == 0)
                {
                    transform.position = _base_position;
                    return;
                }
            }
            // The offset runs from -shake_range/2 to +shake_range/2. With a range of 2, completion
            // 0 gives -1 going down and +1 going up.
            Vector3 shake = Vector3.right * (((_going_up ? (1 - _timer_shake.Completion) : _timer_shake.Completion) - 0.5f) * shake_range);
            transform.position = _base_position + shake;
        }
    }
}
