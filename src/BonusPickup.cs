using UnityEngine;

/// <summary>
/// Pooled pickup of one bonus. It falls straight down towards the cannon's line; the cannon
/// catches it in Cannon.OnTriggerEnter2D (which loads the bonus and disposes it), or it goes back
/// to the pool once it has passed below the cannon.
/// </summary>
public class BonusPickup : PoolGameObject
{
	/// <summary>
	/// A missed pickup is disposed once it is this far below the cannon, so it is out of reach.
	/// </summary>
	private const float _leave_distance = 1.0f;

	/// <summary>
	/// Falling speed in world units per second.
	/// </summary>
	public float fall_speed = 2.5f;

	private SpriteRenderer _sprite_renderer;

	public BonusHandler.BONUS_TYPE Type { get; private set; }

	public override void Awake()
	{
		base.Awake();
		_sprite_renderer = GetComponentInChildren<SpriteRenderer>();
	}

	/// <summary>
	/// Back at the prefab's scale before its Blink records it, since a pickup given back mid-pulse
	/// keeps the scale it had.
	/// </summary>
	public override void Initialize()
	{
		transform.localScale = Vector3.one;
		base.Initialize();
	}

	public void Update()
	{
		transform.position += Vector3.down * fall_speed * Time.deltaTime;

		if (transform.position.y < Cannon.Instance.transform.position.y - _leave_distance)
			Dispose();
	}

	/// <summary>
	/// Sets the bonus this pickup gives and shows its sprite.
	/// </summary>
	public void SetType(BonusHandler.BONUS_TYPE p_type)
	{
		Type = p_type;
		if (_sprite_renderer != null)
			_sprite_renderer.sprite = TextureLoader.Instance.GetBonusPickupSprite(p_type);
	}
}
