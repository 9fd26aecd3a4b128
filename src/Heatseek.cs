using UnityEngine;

/// <summary>
/// Pooled homing missile of the colour bonus. It flies to its target ball, follows it while it
/// moves, and explodes it on arrival. If the target goes first (exploded, disposed, destroyed or
/// recoloured), the missile is disposed without effect.
/// </summary>
public class Heatseek : PoolGameObject
{
	/// <summary>
	/// The target explodes once the missile is this close to it, in world units.
	/// </summary>
	private const float _hit_distance = 0.25f;
	/// <summary>
	/// Strength passed to ExplodeAndSetUnstableAround for a spline ball: the ball explodes and its
	/// neighbours get a short pull-back, as after a normal three-ball combo.
	/// </summary>
	private const int _explosion_strength = 1;

	/// <summary>
	/// Flight speed in world units per second.
	/// </summary>
	public float speed = 12.0f;

	private GameObject _target;
	private SplineElement _target_spline_element;
	private FixedElement _target_fixed_element;
	private PoolGameObject _target_pool_object;
	private int _target_color;

	public override void Initialize()
	{
		base.Initialize();
		_target = null;
		_target_spline_element = null;
		_target_fixed_element = null;
		_target_pool_object = null;
	}

	/// <summary>
	/// p_target is a spline ball (SplineElement) or a fixed ball (FixedElement).
	/// </summary>
	public void SetTarget(GameObject p_target)
	{
		_target = p_target;
		_target_spline_element = p_target.GetComponent<SplineElement>();
		_target_fixed_element = p_target.GetComponent<FixedElement>();
		_target_pool_object = p_target.GetComponent<PoolGameObject>();
		_target_color = _target_spline_element != null ? _target_spline_element.GetColor() : _target_fixed_element != null ? _target_fixed_element.GetColor() : -1;
	}

	public void Update()
	{
		if (Disposed)
			return;

		if (!IsTargetAlive())
		{
			Dispose();
			return;
		}

		// Only x and y are chased; the missile keeps its own depth so it draws in front.
		Vector3 target_position = new Vector3(_target.transform.position.x, _target.transform.position.y, transform.position.z);
		Vector3 direction = target_position - transform.position;
		if (direction.sqrMagnitude > 0.0f)
			transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90.0f);
		transform.position = Vector3.MoveTowards(transform.position, target_position, speed * Time.deltaTime);

		if (Vector3.Distance(transform.position, target_position) <= _hit_distance)
		{
			ExplodeTarget();
			Dispose();
		}
	}

	private bool IsTargetAlive()
	{
		// A destroyed object compares equal to null; a pooled one is inactive and Disposed once
		// given back, and may come back as another ball, which the colour check catches.
		if (_target == null || !_target.activeInHierarchy)
			return false;
		if (_target_pool_object != null && _target_pool_object.Disposed)
			return false;
		if (_target_spline_element != null)
			return !_target_spline_element.IsExploding && _target_spline_element.GetColor() == _target_color;
		if (_target_fixed_element != null)
			return !_target_fixed_element.IsExploding && _target_fixed_element.GetColor() == _target_color;
		return false;
	}

	private void ExplodeTarget()
	{
		if (_target_spline_element != null)
			_target_spline_element.ExplodeAndSetUnstableAround(_explosion_strength);
		else if (_target_fixed_element != null)
			_target_fixed_element.StartExplosion(true);
	}
}
