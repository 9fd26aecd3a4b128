using UnityEngine;

public class ParticleDelay : MonoBehaviour
{
    public float Delay;
    public bool IgnoreTimeScale;
    EventTimer _timer_time_remaining;

    public void Start()
    {
        // With no positive Delay, no timer is made and the system is left alone.
        if (Delay > 0)
            EventTimer.CreateTimer(Delay, 0.0f, _loop : true, _call : Tick, _call_with : true, _ignore_time_scale : IgnoreTimeScale);
    }

    public void Tick()
    {
        // Small hack so that the particle systems that emits at distance from the emitter can work
        var particle_system = GetComponent<ParticleSystem>();
        // Advances this system and its children by a tiny step before playing.
        particle_system.Simulate(0.001f, true);
        particle_system.Play(true);
    }
}
