using UnityEngine;

/// <summary>
/// A fixed ball of the FixedBase. A shot of its colour (or a bonus) explodes it: it scores, shrinks
/// for the explosion time, then pops, counts as a pop and leaves the base. The base list keeps it
/// until the pop, so callers may loop over the list while starting explosions.
/// </summary>
public class FixedElement : PoolGameObject, ColoredElement
{
	private const float _explosion_time = 0.3f;

	public int score_value = 100;
	public ParticleSystem target_system;

	private int _color_type;
	private bool _marked;
	private EventTimer _explode_timer;
	private SpriteRenderer _sprite_renderer;

	public bool IsExploding
	{
		get
		{
			return _explode_timer != null && _explode_timer.IsActive;
		}
	}

	public override void Awake()
	{
		base.Awake();
		_sprite_renderer = GetComponentInChildren<SpriteRenderer>();
	}

	public override void Initialize()
	{
		base.Initialize();

		if (_explode_timer == null)
		{
			_explode_timer = EventTimer.CreateTimer(_explosion_time, 0.0f);
		}

		_explode_timer.SubscribeEnd(Pop);
		_explode_timer.Stop(0.0f);
		_marked = false;

		transform.localScale = Vector3.one;
		GetComponent<Collider2D>().enabled = true;
	}

	public override void Dispose()
	{
		base.Dispose();

		if (_explode_timer != null)
		{
			_explode_timer.UnsubscribeEnd(Pop);
		}

		if (FixedBase.Instance != null)
		{
			FixedBase.Instance.FixedElements.Remove(this);
		}
	}

	public void Update()
	{
		if (IsExploding)
		{
			transform.localScale = Vector3.one * (1f - _explode_timer.Completion);
		}
	}

	/// <summary>
	/// Mark must be called again every frame to keep the target particles playing.
	/// </summary>
	public void LateUpdate()
	{
		if (target_system != null)
		{
			if (_marked && !target_system.isPlaying)
			{
				target_system.Play();
			}
			else if (!_marked && target_system.isPlaying)
			{
				target_system.Stop();
			}
		}

		_marked = false;
	}

	public void Mark()
	{
		_marked = true;
	}

	public int GetColor()
	{
		return _color_type;
	}

	public void SetColor(int p_color)
	{
		_color_type = p_color;
		_sprite_renderer.color = TextureLoader.Instance.textures_colors[_color_type];
	}

	/// <summary>
	/// A second call while exploding does nothing. p_sfx plays the score sound, so a whole base
	/// exploding at once sounds only for the balls asked to.
	/// </summary>
	public void StartExplosion(bool p_sfx)
	{
		if (!IsExploding && !Disposed)
		{
			GetComponent<Collider2D>().enabled = false;
			Score.Instance.PushFlatScore(score_value, transform.position, p_sfx);
			_explode_timer.Start();
		}
	}

	private void Pop()
	{
		PoolGameObject effect = Pool.Instance.GetInstance("FX_Explosion");
		effect.GetComponent<ParticleSystem>().startColor = TextureLoader.Instance.colors[_color_type];
		effect.transform.position = transform.position - Vector3.forward;

		LevelLoad.Instance.PushPop();

		Dispose();
	}
}
