using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene singleton that keeps the running bonuses (see Bonus), turns caught pickups into bonuses
/// and spawns the pickups. Cannon bonuses (bomb, laser, colour missile) become the cannon's next
/// shot; time stop runs as a timed Bonus that slows the path while it is in the list.
/// </summary>
public class BonusHandler : MonoBehaviour
{
	public enum BONUS_TYPE
	{
		NONE,
		BOMB,
		LASER,
		COLOR,
		TIME_STOP,
	}

	/// <summary>
	/// Pickups appear this far below the top edge of the view.
	/// </summary>
	private const float _spawn_top_margin = 0.5f;
	/// <summary>
	/// Random pickups keep this distance from the side edges, so the cannon can reach them.
	/// </summary>
	private const float _spawn_side_margin = 1.0f;
	/// <summary>
	/// Pickups are placed one unit toward the camera so they draw in front of the balls.
	/// </summary>
	private const float _spawn_depth = -1.0f;

	private List<Bonus> _bonuses = new List<Bonus>();
	/// <summary>
	/// Deals BOMB, LASER, COLOR and TIME_STOP in turn from a shuffled bag, so the same bonus never
	/// comes twice in a row across a refill.
	/// </summary>
	private BallBagRandom _rng_bonus = new BallBagRandom((int)BONUS_TYPE.BOMB, (int)BONUS_TYPE.TIME_STOP);

	#region Singleton

	private static BonusHandler _instance = null;
	public static BonusHandler Instance { get { return _instance; } }

	public void Awake()
	{
		_instance = this;
	}

	#endregion

	/// <summary>
	/// True while a time stop runs.
	/// </summary>
	public bool IsTimeSlowed
	{
		get { return HasBonus(BONUS_TYPE.TIME_STOP); }
	}

	/// <summary>
	/// How much longer things last while time is slowed: 1 normally, time_stop_factor during a
	/// time stop. Spline elements stretch their timers by it while their speed is divided by the
	/// same factor, so a pull-back still covers the same distance, only slower.
	/// </summary>
	public float TimeRatio
	{
		get { return IsTimeSlowed ? BonusTimeStop.time_stop_factor : 1.0f; }
	}

	public void AddBonus(Bonus p_bonus)
	{
		// A restarted bonus is already listed; it is kept once.
		if (!_bonuses.Contains(p_bonus))
			_bonuses.Add(p_bonus);
	}

	public void RemoveBonus(Bonus p_bonus)
	{
		_bonuses.Remove(p_bonus);
	}

	public bool HasBonus(BONUS_TYPE p_type)
	{
		for (int i = 0; i < _bonuses.Count; ++i)
			if (_bonuses[i].Type == p_type)
				return true;
		return false;
	}

	/// <summary>
	/// The cannon may fire only if every running bonus allows it; with none running it may.
	/// </summary>
	public bool CanFire()
	{
		for (int i = 0; i < _bonuses.Count; ++i)
			if (!_bonuses[i].AllowFire)
				return false;
		return true;
	}

	/// <summary>
	/// Called by the cannon when it catches a pickup.
	/// </summary>
	public void PickUpBonus(BONUS_TYPE p_type)
	{
		Debug.Log("BonusHandler: picked up " + p_type);
		switch (p_type)
		{
			case BONUS_TYPE.BOMB:
			case BONUS_TYPE.LASER:
			case BONUS_TYPE.COLOR:
				Cannon.Instance.LoadBonus(p_type);
				break;
			case BONUS_TYPE.TIME_STOP:
				// Each time stop has its own timer; while any of them runs, time is slowed.
				new BonusTimeStop().StartEffect();
				break;
		}
	}

	/// <summary>
	/// Called by Score when the bonus gauge is full: a random bonus drops from the top of the view
	/// at a random x the cannon can reach.
	/// </summary>
	public void SpawnBonusPickup()
	{
		float screen_w = Camera.main.orthographicSize * Camera.main.aspect;
		float x = Camera.main.transform.position.x + Random.Range(-screen_w + _spawn_side_margin, screen_w - _spawn_side_margin);

		SpawnPickup((BONUS_TYPE)_rng_bonus.PickValue(), x);
	}

	/// <summary>
	/// Called by the first level's tutorial: a bomb (the "cannon" bonus) drops right above the
	/// cannon, so the player catches it without moving.
	/// </summary>
	public void SpawnBonusPickupCannon()
	{
		SpawnPickup(BONUS_TYPE.BOMB, Cannon.Instance.transform.position.x);
	}

	private void SpawnPickup(BONUS_TYPE p_type, float p_x)
	{
		float top = Camera.main.transform.position.y + Camera.main.orthographicSize - _spawn_top_margin;

		BonusPickup pickup = Pool.Instance.GetInstance("BonusPickup").GetComponent<BonusPickup>();
		pickup.transform.position = new Vector3(p_x, top, _spawn_depth);
		pickup.SetType(p_type);
		Debug.Log("BonusHandler: spawned a " + p_type + " pickup at " + pickup.transform.position);
	}
}
