/*
 * Ping-pongs the renderer's _Tint color and the object's scale between two settings. Start makes a
 * looping timer. Update flips direction each time that timer ends and restarts it, then lerps both
 * values by the timer's completion. Initialize records the base scale that Update multiplies.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Renderer))]
public class Blink : CachedMonoBehaviour
{
    public float blink_duration;
    public Color color_from;
    public Color color_to;
    public float scale_from;
    public float scale_to;

    Renderer _renderer;
    EventTimer _timer_blink;
    bool _going_up;

    Color _color;
    public Vector3 _base_scale;

    public override void Awake()
    {
        base.Awake();

        _renderer = GetComponent<Renderer>();
    }

    public void Start()
    {
        _timer_blink = EventTimer.CreateTimer(blink_duration, 0.0f, _loop: true);
    }

    public void Initialize()
    {
        // Update multiplies this value, so Initialize must run before the first Update for the
        // object to keep its size.
        _base_scale = transform.localScale;
    }

    public void Update()
    {
        if (_timer_blink.HasEnded)
        {
            _going_up = !_going_up;
            _timer_blink.Restart();
        }

        _color = Color.Lerp(color_from, color_to, (_going_up ? (1 - _timer_blink.Completion) : _timer_blink.Completion));

        transform.localScale = _base_scale * Mathf.Lerp(scale_from, scale_to, (_going_up ? (1 - _timer_blink.Completion) : _timer_blink.Completion));

        _renderer.material.SetColor("_Tint", _color);
    }
}
