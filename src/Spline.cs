using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The path the balls roll on. It owns the chain of elements: First is the back, near spline
/// position 0, and Last is the head, near 1.0. Each fixed step it spawns the next colour of the
/// level at the start when there is room, moves every element once and takes a life for each
/// element that reaches the end.
/// </summary>
public class Spline : MonoBehaviour
{
	// Samples used to measure the length of the path.
	private const int _length_samples = 200;

	public RageSpline rage_spline;

	// Distance kept between the centres of two neighbours (about one ball diameter).
	public float element_minimum_distance = 0.6f;
	// Two neighbours closer than this touch: they push each other and echo through each other.
	public float element_push_distance = 0.8f;
	// Distance between two successive goal points of an element's walk.
	public float element_goal_distance = 0.1f;

	// Factors of an element's base speed at the start (0) and the end (1) of the path.
	public float minimum_speed_factor_start = 1.0f;
	public float minimum_speed_factor_end = 0.6f;
	// Factors of the backwards magnet speed at the start (0) and the end (1) of the path.
	public float magnet_speed_factor_start = 0.5f;
	public float magnet_speed_factor_end = 1.0f;

	private static Spline _instance = null;
	public static Spline Instance
	{
		get
		{
			return _instance;
		}
	}

	private LinkedList<SplineElement> _spline_elements = new LinkedList<SplineElement>();
	public LinkedList<SplineElement> SplineElements
	{
		get
		{
			return _spline_elements;
		}
	}

	public RageSpline CurrentRageSpline
	{
		get
		{
			return rage_spline;
		}
	}

	public float SplineLength
	{
		get;
		private set;
	}

	/// <summary>
	/// element_goal_distance as a fraction of the whole path.
	/// </summary>
	public float ElementGoalStep
	{
		get;
		private set;
	}

	public void Awake()
	{
		_instance = this;

		if (rage_spline == null)
		{
			rage_spline = GetComponent<RageSpline>();
		}
	}

	/// <summary>
	/// Puts the level's points on the RageSpline and measures the path.
	/// </summary>
	public void InitSpline(SerializedSpline p_spline)
	{
		rage_spline.spline.points = p_spline.GetRagePoints();

		float length = 0f;
		Vector3 previous = rage_spline.GetPosition(0f);
		for (int i = 1; i <= _length_samples; i++)
		{
			Vector3 current = rage_spline.GetPosition((float)i / (float)_length_samples);
			length += Vector3.Distance(previous, current);
			previous = current;
		}

		SplineLength = length;
		ElementGoalStep = length > 0f ? Mathf.Clamp01(element_goal_distance / length) : 1f;
		_spline_elements.Clear();

		Debug.Log("Spline: " + p_spline.points.Count + " points, length " + SplineLength.ToString("0.00"));
	}

	public void FixedUpdate()
	{
		if (LevelLoad.Instance == null || LevelLoad.Instance.CurrentLevel == null || SplineLength <= 0f)
		{
			return;
		}

		Level level = LevelLoad.Instance.CurrentLevel;

		// After the last life the path stands still behind the game-over panel.
		if (level.RemainingLives == 0)
		{
			return;
		}

		// A new element enters once the back one has left the start by a whole spacing.
		if (_spline_elements.Count == 0 || Vector2.Distance(_spline_elements.First.Value.rigidbody2D.position, rage_spline.GetPosition(0f)) >= element_minimum_distance)
		{
			int? color = level.PickColor();
			if (color != null)
			{
				SplineElement element = SpawnElement("Ball", null, false);
				element.SetColor(color.Value);
				element.base_speed_meters_per_second = level.GetCurrentElementSpeed();
			}
		}

		// Copied, since an element that reaches the end leaves the list. Elements moving forwards
		// go head-first and those moving backwards back-first, so each moves after the neighbour
		// it walks towards and the chain keeps its spacing either way.
		SplineElement[] elements = new SplineElement[_spline_elements.Count];
		_spline_elements.CopyTo(elements, 0);

		for (int i = 0; i < elements.Length * 2; i++)
		{
			bool forwards = i < elements.Length;
			SplineElement element = forwards ? elements[elements.Length - 1 - i] : elements[i - elements.Length];
			if (element.Node.List != _spline_elements || (element.Power > 0) != forwards)
			{
				continue;
			}

			element.Move();

			if (element.HasReachedEnd)
			{
				Debug.Log("Spline: an element reached the end");
				element.Dispose();
				level.DepleteLife();

				if (level.RemainingLives == 0)
				{
					return;
				}
			}
		}
	}

	/// <summary>
	/// Takes an element from the pool. With no node it enters at position 0 as the new back
	/// element; otherwise it is put half a spacing in front of the node's element (p_side true) or
	/// behind it (false), and linked next to it on that side.
	/// </summary>
	public SplineElement SpawnElement(string p_name, LinkedListNode<SplineElement> p_node, bool p_side)
	{
		SplineElement element = Pool.Instance.GetInstance(p_name).GetComponent<SplineElement>();
		LinkedListNode<SplineElement> node;
		float position;

		if (p_node == null)
		{
			node = _spline_elements.AddFirst(element);
			position = 0f;
			element.transform.rotation = Quaternion.identity;
		}
		else
		{
			node = p_side ? _spline_elements.AddAfter(p_node, element) : _spline_elements.AddBefore(p_node, element);
			position = Mathf.Clamp01(p_node.Value.SplinePosition + (p_side ? 1f : -1f) * element_minimum_distance / SplineLength / 2.0f);
			element.base_speed_meters_per_second = p_node.Value.base_speed_meters_per_second;
		}

		element.SetSpline(this, node, position);

		Vector3 point = rage_spline.GetPosition(position);
		element.transform.position = point;
		element.rigidbody2D.position = point;

		return element;
	}

	public float GetMinimumSpeedForPlace(float p_place)
	{
		return Mathf.Lerp(minimum_speed_factor_start, minimum_speed_factor_end, p_place);
	}

	public float GetMagnetSpeedFactorForPlace(float p_place)
	{
		return Mathf.Lerp(magnet_speed_factor_start, magnet_speed_factor_end, p_place);
	}

	/// <summary>
	/// 1 when the two elements touch, so one passes its push on to the other, 0 otherwise.
	/// </summary>
	public float GetPushStrength(SplineElement p_element_1, SplineElement p_element_2)
	{
		return IsWithinEchoDistance(p_element_1, p_element_2) ? 1f : 0f;
	}

	/// <summary>
	/// Echoes (combo counts, magnets, explosions, insert pushes) go only through touching
	/// neighbours.
	/// </summary>
	public bool IsWithinEchoDistance(SplineElement p_element_1, SplineElement p_element_2)
	{
		return Vector2.Distance(p_element_1.rigidbody2D.position, p_element_2.rigidbody2D.position) <= element_push_distance;
	}
}
