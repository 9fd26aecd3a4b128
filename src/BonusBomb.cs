/// <summary>
/// Tuning of the triple bomb shot. The bomb is a cannon shot (Bullet with BonusType BOMB), not a
/// timed Bonus, so only these values live here.
/// </summary>
public static class BonusBomb
{
	/// <summary>
	/// Balls walked on each side of the hit spline ball; every one reached explodes, so 2 clears
	/// five balls.
	/// </summary>
	public static int spline_range = 2;
	/// <summary>
	/// Radius in world units around the hit fixed ball within which fixed balls explode.
	/// </summary>
	public static float meter_range = 1.5f;
	/// <summary>
	/// Degrees between the middle shot and each side shot (and the side guide lines).
	/// </summary>
	public static float angle = 15.0f;
	/// <summary>
	/// Strength each bombed spline ball passes to ExplodeAndSetUnstableAround.
	/// </summary>
	public static int magnet_strength = 3;
}
