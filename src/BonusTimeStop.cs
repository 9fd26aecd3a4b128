using UnityEngine;

/// <summary>
/// Slows the path while it runs: BonusHandler reports IsTimeSlowed and spline elements divide
/// their speed by time_stop_factor. The duration timer of Bonus ends it. The cannon can still
/// fire.
/// </summary>
public class BonusTimeStop : Bonus
{
	/// <summary>
	/// Seconds a time stop lasts.
	/// </summary>
	private const float _duration = 8.0f;

	public static float time_stop_factor = 4.0f;

	public BonusTimeStop() : base(_duration, BonusHandler.BONUS_TYPE.TIME_STOP, true)
	{
	}
}
