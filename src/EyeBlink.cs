/*
 * Plays a short blink loop on a list of eye sprite renderers, using the human or the animal sprite
 * set. Start caches the renderers, builds a four-frame sequence with hold counts, and starts a
 * looping 0.035-second timer, flagged to ignore time scale, that calls NextFrame. NextFrame counts
 * the hold down and, once it drops below zero, moves every renderer to the next frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class EyeBlink : MonoBehaviour
{
    public List<GameObject> eyes;
    const float _step = 0.035f;

    public bool animal;

    List<Sprite> _animation_sequence;
    List<int> _animation_timings;
    int _current_position;
    int _current_position_duration;

    List<SpriteRenderer> _sprite_renderers;

    public void Start()
    {
        _sprite_renderers = new List<SpriteRenderer>();
        for (int i = 0; i < eyes.Count; i++)
            _sprite_renderers.Add(eyes[i].GetComponent<SpriteRenderer>());

        _animation_sequence = new List<Sprite>();

        if (animal == false)
        {
            _animation_sequence.Add(TextureLoader.Instance.eye_blink[1]);
            _animation_sequence.Add(TextureLoader.Instance.eye_blink[2]);
            _animation_sequence.Add(TextureLoader.Instance.eye_blink[1]);
            _animation_sequence.Add(TextureLoader.Instance.eye_blink[0]);
        }
        else
        {
            _animation_sequence.Add(TextureLoader.Instance.eye_blink_animal[1]);
            _animation_sequence.Add(TextureLoader.Instance.eye_blink_animal[2]);
            _animation_sequence.Add(TextureLoader.Instance.eye_blink_animal[1]);
            _animation_sequence.Add(TextureLoader.Instance.eye_blink_animal[0]);
        }

        // Hold counts are in timer ticks, one per frame. The -1 on the last frame asks for a
        // random hold of 50 to 149 ticks instead.
        _animation_timings = new List<int>();
        _animation_timings.Add(1);
        _animation_timings.Add(2);
        _animation_timings.Add(1);
        _animation_timings.Add(-1);

        EventTimer.CreateTimer(_step, 0.0f, _loop: true, _start: true, _call: NextFrame, _ignore_time_scale: true);
        _current_position_duration = Random.Range(10, 60);
    }

    public void NextFrame()
    {
        _current_position_duration--;

        // The switch happens only once the count goes below zero, so a hold of n lasts n+1 ticks.
        // The random rest of 50 to 149 therefore lasts 51 to 150 ticks, about 1.8 to 5.25 seconds.
        if (_current_position_duration < 0)
        {
            _current_position = (_current_position + 1) % _animation_sequence.Count;
            for (int i = 0; i < _sprite_renderers.Count; i++)
            {
                if (_sprite_renderers[i] != null)
                    _sprite_renderers[i].sprite = _animation_sequence[_current_position];
            }

            _current_position_duration = _animation_timings[_current_position] != -1 ? _animation_timings[_current_position] : Random.Range(50, 150);
        }
    }
}
