/*
 * Moves a pooled projectile in a straight line on each physics step and acts on the first spline
 * ball or fixed ball it touches, then calls Dispose. Its speed ramps up through a timer that is
 * restarted each time Initialize runs. BonusType decides the action: plain shots insert a ball
 * into the spline or pop a fixed ball of the same color, bombs explode the elements around the
 * hit, and color shots launch homing missiles at every element of the hit element's color.
 * SetColor reads BonusType, so BonusType has to be set first.
 */
using UnityEngine;

public class Bullet : PoolGameObject, ColoredElement {
	// Representing gameobject
	public GameObject renderer_gameobject;
	public GameObject missile_renderer_gameobject;
	public SpriteRenderer missile_color_renderer;

	public GameObject rotating_renderer_gameobject;

	/// <summary>
	/// The Completion value of this timer multiplies both movement and spin. It is created once
	/// with a 0.25 second duration and restarted on reuse, so a recycled bullet ramps up again from
	/// the start.
	/// </summary>
	private EventTimer _timer_speed;
	private int color_type;
	private SpriteRenderer _sprite_renderer;

	public Vector2 Direction {
		get;
		set;
	}
	public float BaseSpeed {
		private get;
		set;
	}
	
	public override void Awake ()
	{
		base.Awake ();
		_sprite_renderer = renderer_gameobject.GetComponent<SpriteRenderer>();
	}
	
	public void FixedUpdate() {
		// Each step moves by Direction * dt * BaseSpeed * Completion. For example, with Direction
		// (1,0), dt 0.02, BaseSpeed 10 and Completion 0.5, the bullet moves 0.1 units. Direction
		// is not normalized here, so its length also scales the speed.
		rigidbody2D.MovePosition(rigidbody2D.position + Direction * Time.fixedDeltaTime * BaseSpeed * _timer_speed.Completion);
		// Spins at 75 degrees per second for each unit of BaseSpeed, scaled by the same ramp.
		rotating_renderer_gameobject.transform.Rotate(Vector3.forward * 75.0f * Time.fixedDeltaTime * BaseSpeed * _timer_speed.Completion);
		
		if( BonusType == BonusHandler.BONUS_TYPE.COLOR ) {
			// PingPong(t/2, 1) takes the hue from 0 to 1 in 2 seconds and back in 2 more, so the
			// missile cycles through colors every 4 seconds.
			missile_color_renderer.color = ColorHSV.FromHsv(Mathf.PingPong(Time.timeSinceLevelLoad/2.0f, 1), 0.5f, 1.0f, 1.0f);
		}

	}
	
	public override void Initialize ()
	{
		base.Initialize ();
		// The timer is created on the first Initialize only; later calls on a reused instance
		// restart it instead.
		if( _timer_speed == null ) {
			_timer_speed = EventTimer.CreateTimer(0.25f, 0f, true, false, null, false, false);
		} else {
			_timer_speed.Start();
		}
	}
	
	public override void Dispose ()
	{
		base.Dispose ();
	}

	public int GetColor() {
		return color_type;
	}
	
	// Set the color of sprite and particles.
	public void SetColor(int p_color) {
		color_type = p_color;

		// Shown before the switch; the LASER and COLOR cases hide it again.
		renderer_gameobject.SetActive(true);

		// color_type only affects the NONE case, where it indexes textures_colors to tint the base
		// sprite.
		switch( BonusType ) {
			case BonusHandler.BONUS_TYPE.NONE:
				renderer_gameobject.SetActive(true);
				_sprite_renderer.sprite = TextureLoader.Instance.base_sprite;
				_sprite_renderer.color = TextureLoader.Instance.textures_colors[color_type];
				
				missile_renderer_gameobject.SetActive(false);
			break;
			
			case BonusHandler.BONUS_TYPE.BOMB:
				renderer_gameobject.SetActive(true);

				_sprite_renderer.color = Color.white;
				_sprite_renderer.sprite = TextureLoader.Instance.bomb_sprite;

				missile_renderer_gameobject.SetActive(false);
			break;
			
			case BonusHandler.BONUS_TYPE.LASER:
				renderer_gameobject.SetActive(false);
				missile_renderer_gameobject.SetActive(false);
			break;
			
			case BonusHandler.BONUS_TYPE.COLOR:
				renderer_gameobject.SetActive(false);
				missile_renderer_gameobject.SetActive(true);
			break;
		}
	}
	
	/*******
	* COLLISIONS MANAGEMENT
	********/
	public BonusHandler.BONUS_TYPE BonusType {
		get;
		set;
	} 
	
	// Only SplineElement and FixedElement colliders are handled.
	void OnTriggerEnter2D(Collider2D p_collider) {
		// Once disposed, the bullet ignores further triggers, so it acts on only one collision.
		if (!Disposed) {
			// If spline element?
			if (p_collider.gameObject.CompareTag("SplineElement")) {
				// If colored, little comparison.
				SplineElement element = p_collider.gameObject.GetComponent<SplineElement>();
				
				if (element != null) {
					switch( BonusType ) {
						// Is Bomb
						case BonusHandler.BONUS_TYPE.BOMB: {
							int range = BonusBomb.spline_range;
							// range is passed by ref, so it is reset to spline_range before the
							// backward echo.
							element.Echo(SplineElement.ECHO.FRONT, SplineElement.EchoExplodeAndSetUnstableAround, ref range);
							range = BonusBomb.spline_range;
							element.Echo(SplineElement.ECHO.BACK, SplineElement.EchoExplodeAndSetUnstableAround, ref range);

							// Send explosion vfx
							PoolGameObject fx = Pool.Instance.GetInstance("FX_BombImpact");
							// The effect is placed 2 units along negative z and half a unit below
							// the hit ball.
							fx.transform.position = element.transform.position - (2f * Vector3.forward) - Vector3.up * 0.5f;

							// Shakes camera if off
							ScreenShake.Instance.Shake();
							SoundManager.Instance.PlaySound("sfx_ingame_bonus_canonshoot", 1f, 0, null);

							break;
						}
						// Is Color
						case BonusHandler.BONUS_TYPE.COLOR: {
							LaunchMissiles(element);

							break;
						}
						case BonusHandler.BONUS_TYPE.NONE: {
							// Half the minimum ball spacing, expressed as a fraction of spline
							// length. For example, spacing 1 on a 50-unit spline gives 0.01.
							float target_delta = element.Spline.element_minimum_distance / element.Spline.SplineLength / 2.0f;
							// Compares the bullet's distance to spline points just ahead of and
							// just behind the hit ball. The result is true when the point behind
							// is nearer, and its negation is passed to SpawnElement.
							bool position_before_callback = Vector3.Distance(transform.position, element.Node.Value.Spline.CurrentRageSpline.GetPosition(element.SplinePosition + target_delta)) 
							                                > Vector3.Distance(transform.position, element.Node.Value.Spline.CurrentRageSpline.GetPosition(element.SplinePosition - target_delta));
							
							SplineElement current_element = element.Spline.SpawnElement("Ball", element.Node, !position_before_callback);
							
							// Colorize the ball
							current_element.SetColor(color_type);
							// Rotate the ball
							current_element.transform.rotation = transform.rotation;
							// Only when CheckCombo returns false does the new ball copy the hit
							// ball's speed and fit itself among its neighbors.
							if( !current_element.CheckCombo() ) {
								SoundManager.Instance.PlaySound("sfx_ingame_insertion", 1f, null, null);
								current_element.base_speed_meters_per_second = element.base_speed_meters_per_second;
								current_element.AccomodateWithinNeighboringElements();
							}
							break;
						}
					}
				}
				
			// HANDLING FIXED ELEMENTS
			} else if( p_collider.gameObject.tag == "FixedBall" ) {
				FixedElement element = p_collider.gameObject.GetComponent<FixedElement>();
				
				if (element != null ) {
					switch( BonusType ) {
						// BOMB
						case BonusHandler.BONUS_TYPE.BOMB: {
							// Explodes every fixed element within meter_range of the hit one,
							// including the hit element itself at distance 0.
							for( int i = 0; i < FixedBase.Instance.FixedElements.Count; i++ ) {
								if( Vector3.Distance(FixedBase.Instance.FixedElements[i].transform.position, element.transform.position) <= BonusBomb.meter_range ) {
									FixedBase.Instance.FixedElements[i].StartExplosion(true);
								}
							}

							// Send explosion vfx
							PoolGameObject fx = Pool.Instance.GetInstance("FX_BombImpact");
							fx.transform.position = element.transform.position - Vector3.forward - Vector3.up * 0.5f;
							
							// Shakes camera if off
							ScreenShake.Instance.Shake();
							SoundManager.Instance.PlaySound("sfx_ingame_bonus_canonshoot", 1f, 0, null);

							break;
						}
						// MISSILE
						case BonusHandler.BONUS_TYPE.COLOR: {
							LaunchMissiles(element);
						} break;
						//SAME COLOR => EXPLODE ELSE HIT
						case BonusHandler.BONUS_TYPE.NONE: {
							if (element.GetColor() == color_type) {
								element.StartExplosion(true);
							} else {
								PoolGameObject particle = Pool.Instance.GetInstance("FX_Miss");
								particle.GetComponent<ParticleSystem>().startColor = TextureLoader.Instance.colors[color_type];
								// The miss effect sits 0.5 units from the hit ball toward the
								// bullet, shifted 1 unit along negative z.
								particle.transform.position = Vector3.MoveTowards(p_collider.transform.position, transform.position, 0.5f) - Vector3.forward;
								SoundManager.Instance.PlaySound("sfx_ingame_protectionlaser", 1f, null, null);
							}
						} break;
					}	
				}
			}
			
			// Reached after any trigger, including other tags or a missing component, so the
			// bullet is spent on its first contact.
			Dispose();
		}
	}
	
	private void LaunchMissiles(ColoredElement p_element) {
		int color = p_element.GetColor();
		float screen_w = Camera.main.orthographicSize * Camera.main.aspect;
		float screen_h = Camera.main.orthographicSize;

		int nb_spawned = 0;

		// 1 divided by the number of spline balls, or 0 when the spline is empty, which avoids
		// dividing by zero.
		float spawn_offset = Spline.Instance.SplineElements.Count == 0 ? 0f : 1f / Spline.Instance.SplineElements.Count;

		foreach( SplineElement element in Spline.Instance.SplineElements ) {
			if( element.GetColor() == color ) {
				// Even-numbered missiles start on the left edge and move down from the top, while
				// odd ones start on the right and move up from the bottom. With screen_w 8,
				// screen_h 5 and spawn_offset 0.1, missile 0 starts at (-8, 5), missile 1 at (8,
				// -4) and missile 2 at (-8, 3).
				Vector3 position = new Vector3(screen_w * ((nb_spawned % 2 == 0) ? -1f : 1f), 2.0f * screen_h * (spawn_offset * nb_spawned * ((nb_spawned % 2 == 0) ? -1f : 1f)) + ((nb_spawned % 2 == 0) ? screen_h : -screen_h), -2.5f);
				PoolGameObject heatseek = Pool.Instance.GetInstance("Heatseek");
				heatseek.transform.position = position;

				heatseek.GetComponent<Heatseek>().SetTarget(element.gameObject);

				nb_spawned ++;
			}
		}

		// nb_spawned carries on from the spline loop, so the left/right alternation continues
		// across both lists.
		foreach( FixedElement element in FixedBase.Instance.FixedElements ) {
			if( element.GetColor() == color ) {
				Vector3 position = new Vector3(screen_w * ((nb_spawned % 2 == 0) ? -1f : 1f), 2.0f * screen_h * (spawn_offset * nb_spawned * ((nb_spawned % 2 == 0) ? -1f : 1f)) + ((nb_spawned % 2 == 0) ? screen_h : -screen_h), -2.5f);
				PoolGameObject heatseek = Pool.Instance.GetInstance("Heatseek");
				heatseek.transform.position = position;
				
				heatseek.GetComponent<Heatseek>().SetTarget(element.gameObject);
				
				nb_spawned ++;
			}
		}

		if( Spline.Instance.SplineElements.Count > 0 ) {
			Spline.Instance.SplineElements.Last.Value.SetMagnetStrength(5);
		}
	}
}
