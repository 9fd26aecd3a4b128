using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves scenery rightward along x, bobs it vertically and wraps it back after the last waypoint
/// (with PingPong, walks the waypoints back instead).
/// </summary>
public class WaypointFollow : CachedMonoBehaviour
{
    public List<Vector3> Waypoints;

    public bool PingPong;
    public bool RandomOffset;
    public Vector2 RandomRange;

    public float ResetXPos;

    public float SpeedRange;
    public float Speed;
    public float HoverIntensity;
    public float HoverDuration;

    public WaypointFollow Other;

    private int _current;

    public void Start()
    {
        _current = 0;

        if (SpeedRange > 0)
        {
            Speed += Random.Range(-SpeedRange, SpeedRange);
        }

        if (Waypoints.Count > 0)
        {
            // One offset is shared by every waypoint, so the path shifts as a whole and keeps its
            // shape.
            if (RandomOffset)
            {
                Vector2 offset = new Vector2(Random.Range(-RandomRange.x, RandomRange.x),
                    Random.Range(-RandomRange.y, RandomRange.y));

                for (int i = 0; i < Waypoints.Count; ++i)
                {
                    Waypoints[i] += new Vector3(offset.x, offset.y, 0);
                }
            }

            transform.position = Waypoints[0];
        }
    }

    public void Update()
    {
        if (Waypoints.Count > 0)
        {
            // Only x advances here; y changes come from hovering and from the wrap in
            // NextWaypoint.
            transform.position += Vector3.right * Speed * BonusHandler.Instance.TimeRatio * Time.deltaTime;
        }

        if (Mathf.Abs(HoverIntensity) > 0)
        {
            // The factor swings between +0.5 and -0.5, so vertical velocity reverses every
            // HoverDuration seconds.
            transform.position += Vector3.up * HoverIntensity * (0.5f - Mathf.PingPong(Time.timeSinceLevelLoad / HoverDuration, 1f))
                * BonusHandler.Instance.TimeRatio * Time.deltaTime;
        }
    }

    public void LateUpdate()
    {
        if (Waypoints.Count > 0)
        {
            // A waypoint counts as reached once x passes it in the direction of travel; y and z are
            // not compared.
            if (Speed < 0 ? transform.position.x <= Waypoints[_current].x : transform.position.x >= Waypoints[_current].x)
            {
                NextWaypoint();
            }
        }
    }

    public void NextWaypoint()
    {
        if (_current + 1 < Waypoints.Count)
        {
            _current++;
        }
        else if (PingPong)
        {
            // Back the other way: the waypoints are walked in reverse at the opposite speed.
            Waypoints.Reverse();
            Speed = -Speed;
            _current = Mathf.Min(1, Waypoints.Count - 1);
        }
        else
        {
            // Wrapping jumps 37.5 units left of Other when set, else to ResetXPos, at the first
            // waypoint's height.
            _current = 0;

            transform.position = new Vector3(Other != null ? Other.transform.position.x - 37.5f : ResetXPos,
                Waypoints[_current].y, Waypoints[_current].z);
        }
    }
}
