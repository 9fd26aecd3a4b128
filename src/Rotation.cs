using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Rotation : CachedMonoBehaviour
{
    public Vector3 direction;
    public float duration;
    public int occurrences;
    public ParticleSystem particles;

    Vector3 _base_position;
    EventTimer _timer_current_rotation;
    int _current_occurrences;

    public void Start()
    {
        _timer_current_rotation = EventTimer.CreateTimer(duration, 1.0f, _loop: true);
        _base_position = transform.position;
    }

    public void PlayRotation(int? p_occurrences = null)
    {
        _current_occurrences = p_occurrences.HasValue ? p_occurrences.Value : (occurrences - 1);
    }

    public void Update()
    {
        if (_timer_current_rotation.HasEnded)
        {
            // Between passes and once they are over, the sign is back at its base.
            transform.position = _base_position;
            if (_current_occurrences > 0)
            {
                _current_occurrences--;
                _timer_current_rotation.Start();
            }
            else if (particles != null && particles.isPlaying)
                particles.Stop();
        }
        else
        {
            // t goes from 0 to 1 and back to 0 over one pass.
            float t = Mathf.PingPong(_timer_current_rotation.Completion * 2, 1);
            // The nested lerps reduce to 2t(1 − t), peaking at half of direction when t is 0.5.
            // The offset is added to the base position, where each pass starts and ends.
            transform.position = _base_position + direction * Mathf.Lerp(Mathf.Lerp(0, 1, t), Mathf.Lerp(1, 0, t), t);

            if (particles != null && particles.isPlaying == false)
                particles.Play();
        }
    }
}
