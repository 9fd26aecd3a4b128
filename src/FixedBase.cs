using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's fixed balls, which stand still and block the shots until they are exploded. A level
/// is won only once this base is empty too.
/// </summary>
public class FixedBase : MonoBehaviour
{
	private static FixedBase _instance = null;
	public static FixedBase Instance
	{
		get
		{
			return _instance;
		}
	}

	private List<FixedElement> _fixed_elements = new List<FixedElement>();
	public List<FixedElement> FixedElements
	{
		get
		{
			return _fixed_elements;
		}
	}

	public void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Replaces the base with one "FixedBall" per position, coloured by the parallel colour list.
	/// </summary>
	public void InitBase(List<Vector3> p_positions, List<int> p_colors)
	{
		for (int i = _fixed_elements.Count - 1; i >= 0; i--)
		{
			_fixed_elements[i].Dispose();
		}
		_fixed_elements.Clear();

		if (p_positions == null)
		{
			return;
		}

		for (int i = 0; i < p_positions.Count; i++)
		{
			FixedElement element = Pool.Instance.GetInstance("FixedBall").GetComponent<FixedElement>();
			element.transform.parent = transform;
			element.transform.position = p_positions[i];
			element.SetColor(p_colors[i]);
			_fixed_elements.Add(element);
		}

		Debug.Log("FixedBase: " + _fixed_elements.Count + " fixed balls");
	}

	/// <summary>
	/// Rebuilds the list from the active fixed balls under the base.
	/// </summary>
	public void UpdateList()
	{
		_fixed_elements.Clear();
		_fixed_elements.AddRange(GetComponentsInChildren<FixedElement>());
	}
}
