/// <summary>
/// Tuning of the laser shot. The cannon fires it as a series of bursts from its loop timer, so
/// the laser is not a timed Bonus and only these values live here.
/// </summary>
public static class BonusLaser
{
	/// <summary>
	/// Seconds between two bursts.
	/// </summary>
	public static float cooldown = 0.35f;
	/// <summary>
	/// Bursts per laser shot.
	/// </summary>
	public static int occurrences = 3;
	/// <summary>
	/// Seconds a burst stays live and can hit.
	/// </summary>
	public static float lingering = 0.2f;
	/// <summary>
	/// Width in world units of the cast that finds what a burst hits.
	/// </summary>
	public static float width = 0.75f;
}
