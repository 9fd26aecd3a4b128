// Stand-in for the NGUI widgets the game's scripts use (UILabel, UISprite, UIButtonColor, UIButton,
// UIToggle, UIGrid, UITweener, UIStretch). They hold their state and draw nothing; a tween advances
// its factor each frame and, when it ends, calls what the scene hooked to it (onFinished).
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
	public Material material;
	[SerializeField] private Font _font;

	public Font trueTypeFont
	{
		get { return _font; }
		set
		{
			_font = value;
			Debug.Log("UILabel " + name + ": font " + (value != null ? value.name : "none"));
		}
	}
}

public class UISprite : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	[SerializeField] private string _sprite_name = "";

	public string spriteName
	{
		get { return _sprite_name; }
		set
		{
			if (_sprite_name != value)
			{
				Debug.Log("UISprite " + name + ": sprite " + value);
			}
			_sprite_name = value;
		}
	}

	public void SetDimensions(int p_width, int p_height)
	{
		width = p_width;
		height = p_height;
	}
}

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Disabled,
	}

	private State _state = State.Normal;

	public void SetState(State p_state, bool p_instant)
	{
		if (_state != p_state)
		{
			Debug.Log("UIButton " + name + ": " + p_state);
		}
		_state = p_state;
	}
}

public class UIButton : UIButtonColor
{
	[SerializeField] private bool _enabled_button = true;

	/// <summary>A disabled button ignores presses: its collider is switched off, as NGUI does.</summary>
	public bool isEnabled
	{
		get { return _enabled_button; }
		set
		{
			_enabled_button = value;
			Collider collider = GetComponent<Collider>();
			if (collider != null)
			{
				collider.enabled = value;
			}
		}
	}
}

public class UIToggle : MonoBehaviour
{
	[SerializeField] private bool _value;

	public bool value
	{
		get { return _value; }
		set
		{
			if (_value != value)
			{
				Debug.Log("UIToggle " + name + ": " + (value ? "on" : "off"));
			}
			_value = value;
		}
	}
}

public class UIGrid : MonoBehaviour
{
	/// <summary>Puts the child under the grid, after the children it already has.</summary>
	public void AddChild(Transform p_child)
	{
		p_child.SetParent(transform, false);
	}

	/// <summary>The grid's p_index-th child in order, leaving out destroyed ones; null past the end.</summary>
	public Transform GetChild(int p_index)
	{
		int found = 0;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (child != null)
			{
				if (found == p_index)
				{
					return child;
				}
				++found;
			}
		}
		return null;
	}
}

/// <summary>
/// A tween from factor 0 to 1 over duration seconds (unscaled time by default, as NGUI's tweens).
/// It runs while it is enabled and its object is active, like NGUI's: a tween added enabled plays
/// forward from the start, so a scene adds idle tweens with enabled = false. When it reaches its end
/// it disables itself and calls onFinished (e.g. TransitionWidget.CommitTransition).
/// </summary>
public class UITweener : MonoBehaviour
{
	public float duration = 0.3f;
	public bool ignoreTimeScale = true;
	public System.Action onFinished;

	private float _factor = 0f;
	private bool _forward = true;

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	private void Play(bool p_forward)
	{
		_forward = p_forward;
		enabled = true;
		Debug.Log("UITweener " + name + ": play " + (p_forward ? "forward" : "reverse"));
	}

	public void ResetToBeginning()
	{
		_factor = _forward ? 0f : 1f;
	}

	public void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float step = duration > 0f ? delta / duration : 1f;
		_factor = Mathf.Clamp01(_factor + (_forward ? step : -step));

		if ((_forward && _factor >= 1f) || (!_forward && _factor <= 0f))
		{
			enabled = false;
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}

public class UIStretch : MonoBehaviour
{
	public Vector2 relativeSize = Vector2.one;
}
