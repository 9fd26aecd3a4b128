/*
 * Moves a float toward a target in equal steps on a repeating timer, so a new target is reached in
 * about the total duration. Setting Target turns the remaining gap into a per-tick step; Tick adds
 * that step, stops exactly at the target, then zeroes the step.
 */
using UnityEngine;

public class SmoothIncrement
{
    private float _target;
    private float _current_step;
    private float _total_duration;
    private float _progress_update_duration;

    public SmoothIncrement(float p_total_duration, float p_progress_update_duration)
    {
        _total_duration = p_total_duration;
        _progress_update_duration = p_progress_update_duration;

        EventTimer.CreateTimer(_progress_update_duration, 0f, true, true, Tick, false, true);
    }

    public float Target
    {
        private get { return _target; }
        set
        {
            _target = value;

            float target_diff = value - CurrentValue;
            // The step is recomputed from the current value. For example, a total of 1 s, ticks
            // every 0.1 s and a gap of 5 give a step of 0.5, which takes ten ticks.
            _current_step = _progress_update_duration * target_diff / _total_duration;
        }
    }

    public float CurrentValue
    {
        get;
        private set;
    }

    private void Tick()
    {
        if (_current_step != 0)
        {
            // Clamping on the side of travel keeps the last step from overshooting, so the
            // equality check below can end the motion.
            CurrentValue = _current_step > 0 ? Mathf.Min(Target, CurrentValue + _current_step) : Mathf.Max(Target, CurrentValue + _current_step);

            if (CurrentValue == Target)
            {
                _current_step = 0;
            }
        }
    }
}
