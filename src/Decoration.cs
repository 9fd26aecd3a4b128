using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece of scenery of a level file: a sprite named "prefab" placed at "position". Create puts
/// it in the scene as a plain GameObject with a SpriteRenderer.
/// </summary>
public class Decoration
{
	[JsonPrimitive]
	public string prefab;
	[JsonPrimitive]
	public Vector3 position;

	private static List<Decoration> _all = new List<Decoration>();

	private GameObject _gameobject;

	public Decoration()
	{
	}

	public void Create()
	{
		_gameobject = new GameObject("Decoration_" + prefab);
		_gameobject.transform.position = position;
		_gameobject.AddComponent<SpriteRenderer>();
		_all.Add(this);

		Debug.Log("Decoration: created " + prefab + " at " + position);
	}

	/// <summary>
	/// Removes the decorations that Create put in the scene.
	/// </summary>
	public static void ClearAll()
	{
		for (int i = 0; i < _all.Count; i++)
		{
			if (_all[i]._gameobject != null)
			{
				Object.Destroy(_all[i]._gameobject);
			}
			_all[i]._gameobject = null;
		}
		_all.Clear();
	}

	/// <summary>
	/// The decorations now in the scene, as new Decorations holding their current positions.
	/// </summary>
	public static List<Decoration> GetAll()
	{
		List<Decoration> result = new List<Decoration>();

		for (int i = 0; i < _all.Count; i++)
		{
			if (_all[i]._gameobject != null)
			{
				Decoration decoration = new Decoration();
				decoration.prefab = _all[i].prefab;
				decoration.position = _all[i]._gameobject.transform.position;
				result.Add(decoration);
			}
		}
		return result;
	}
}
