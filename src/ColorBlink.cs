/*
 * Drives the renderer's _TintColor and the object's scale from one animation curve, sampled at the
 * time elapsed within a repeating period of total_duration seconds. Initialize records the base
 * scale and restarts the period, and each Update advances it and samples the curve.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Renderer))]
public class ColorBlink : CachedMonoBehaviour
{
    public AnimationCurve blink_curve;
    public float total_duration;

    public Color color_from;
    public Color color_to;
    public float scale_from;
    public float scale_to;

    Renderer _renderer;
    float _time_elapsed;

    Color _color;
    Vector3 _base_scale;



    public override void Awake()
    {
        base.Awake();

        _renderer = GetComponent<Renderer>();
    }

    public void Initialize()
    {
        _base_scale = transform.localScale;
        _time_elapsed = 0;
    }

    public void Update()
    {
        // Time wraps at the period: with total_duration 2, 1.9 elapsed and a 0.2 step give 0.1.
        _time_elapsed = (_time_elapsed + Time.deltaTime) % total_duration;

        float step = blink_curve.Evaluate(_time_elapsed);

        _color = Color.Lerp(color_from, color_to, step);
        transform.localScale = _base_scale * Mathf.Lerp(scale_from, scale_to, step);

        _renderer.material.SetColor("_TintColor", _color);
    }
}
