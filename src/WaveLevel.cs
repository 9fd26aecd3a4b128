using UnityEngine;
using System.Collections.Generic;

/**
 * Level composed by waves. Waves consist of a queue of elements with the same speed.
 **/
public class WaveLevel : Level {
	[JsonNested]
	public List<Wave>				Waves;
	[JsonNested]
	public SerializedSpline			LevelSpline;
	[JsonPrimitive]
	public int						NbColors;
	[JsonPrimitive]
	public float					CannonCooldown;
	[JsonPrimitive]
	public float					BulletSpeed;
	[JsonPrimitive]
	public int						MaximumLives;
	[JsonPrimitive]
	public List<Vector3>			FixedElementsPositions;
	[JsonPrimitive]
	public List<int>				FixedElementsColors;
	[JsonNested]
	public List<Decoration> 		Decorations;
	
	// Remaining unemitted colors
	private List<int>				_remaining_colors;
	// Current Wave
	private Wave					_current_wave;
	// Current element speed
	private float					_current_element_speed;
	// Timer for startup wave
	private EventTimer				_timer_delay;

	public WaveLevel() {
		
	}
	
	/**
	 * Create a level from the given level design
	 * @param p_waves 	the waves of elements.
	 * @param p_nb_colors the number of colors on the screen.
	 * @param p_spline	the design of the level.
	 * @param p_base	the fixed elements.
	 **/
	public WaveLevel( List<Wave> p_waves, int p_nb_colors, RageSpline p_spline, FixedBase p_base, float p_cannon_cooldown, float p_bullet_speed, int p_lives) {		
		Waves = p_waves;
		NbColors = p_nb_colors;
		// Converted to a serializable form. The live spline is not kept.
		LevelSpline = new SerializedSpline(p_spline);
		FixedElementsPositions = new List<Vector3>();
		FixedElementsColors = new List<int>();
		// Refreshed before the snapshot. Positions and colors are parallel lists sharing one index
		// per fixed element.
		p_base.UpdateList();
		for( int i = 0; i < p_base.FixedElements.Count; i++) {
			FixedElementsPositions.Add(p_base.FixedElements[i].transform.position);
			FixedElementsColors.Add(p_base.FixedElements[i].GetColor());
		}
		Decorations = Decoration.GetAll();
		CannonCooldown = p_cannon_cooldown;
		BulletSpeed = p_bullet_speed;
		MaximumLives = p_lives;
	}
	
	public override void Init () {
		// The level startup timer is created only once, so a repeated Init does not restart it.
		if( _timer_delay == null ) {
			_timer_delay = EventTimer.CreateTimer(LevelLoad.Instance.startup_delay, 0f, true, false, null, false, false);
		}
		if( _current_wave != null ) {
			// Resolves random (-1) colors in the current wave and every queued wave before any are
			// emitted.
			_current_wave.InitRandom();
		}
		for( int i = 0; i < Waves.Count; i++ ) {
			Waves[i].InitRandom();
		}
	}

	public override float GetCurrentElementSpeed () {
		return _current_element_speed;
	}
	
	public override List<int> GetRemainingColors() {
		return _remaining_colors;
	}
	
	public override float GetScoreFactor() {
		return 1.0f;
	}

	public override bool IsFinished() {
		// An emptied current wave is cleared only by PickColor. This becomes true one PickColor
		// call after the last color is emitted.
		return Waves.Count == 0 && _current_wave == null;
	}
	
	/**
	 * Update the remaining colors, enumerating all the remaining wave colors.
	 **/
	public override void UpdateRemainingColors() {
		// Builds distinct colors in this order: current wave, queued waves, balls on the spline,
		// then fixed elements. Unresolved -1 entries are skipped.
		if( _remaining_colors == null ) {
			_remaining_colors = new List<int>();
		}
		_remaining_colors.Clear();
		if( _current_wave != null ) {
			for( int i = 0; i < _current_wave.Colors.Count; i++ ) {
				int color = _current_wave.Colors[i];
				if( color != -1 && !_remaining_colors.Contains(color) ) {
					_remaining_colors.Add(color);
				}
			}
		}
		for( int i = 0; i < Waves.Count; i++ ) {
			for( int j = 0; j < Waves[i].Colors.Count; j++ ) {
				int color = Waves[i].Colors[j];
				if( color != -1 && !_remaining_colors.Contains(color) ) {
					_remaining_colors.Add(color);
				}
			}
		}
		foreach( SplineElement elem in Spline.Instance.SplineElements ) {
			// Only ColoredElement instances contribute a color.
			if( elem is ColoredElement ) {
				int color = ((ColoredElement) elem).GetColor();
				if( !_remaining_colors.Contains(color) ) {
					_remaining_colors.Add(color);
				}
			}
		}
		// If empty, make the fixed base explode
		if( _remaining_colors.Count == 0 ) {
			for( int i = 0; i < FixedBase.Instance.FixedElements.Count; i++ ) {
				FixedBase.Instance.FixedElements[i].StartExplosion(i < 2);
			}
		} else {
			for( int i = 0; i < FixedBase.Instance.FixedElements.Count; i++ ) {
				int color = FixedBase.Instance.FixedElements[i].GetColor();
				if( !_remaining_colors.Contains(color) ) {
					_remaining_colors.Add(color);
				}
			}
		}
	}
		
	/**
	 * Pick the next color from the current wave, and try shifting a new wave if empty
	 **/
	public override int? PickColor () {
		// Returns null until the level startup delay ends. When the current wave is empty, the
		// call shifts in the next wave but still returns null. For example, a 3-color wave yields
		// c1, c2, c3, null, then the next wave's first color.
		if( _timer_delay.HasEnded ) {
			if( _current_wave != null ) {
				if( _current_wave.PeekColor() != null ) {
					return _current_wave.PickColor();
				} 
			} 
			// Sets null while the head wave's startup delay is running, and keeps polling on later
			// calls.
			_current_wave = NextWave();
		}
		return null;
	}
	
	/**
	 * Get the number of colors
	 **/
	public override int GetNbColors () {
		return NbColors;
	}
	
	/**
	 * Return the path of the level
	 **/
	public override SerializedSpline GetLevelSpline () {
		return LevelSpline;
	}
	
	/**
	 * Return the Cannon cooldown between 2 fires.
	 **/
	public override float GetCannonCooldown () {
		return CannonCooldown;
	}
	
	/**
	 * Return the bullet speed
	 **/
	public override float GetBulletSpeed () {
		return BulletSpeed;
	}
	
	
	public override List<Vector3> GetFixedElementsPositions () {
		return FixedElementsPositions;
	}
	
	public override List<int> GetFixedElementsColors () {
		return FixedElementsColors;
	}
	
	public override List<Decoration> GetDecorations () {
		return Decorations;
	}
	
	public override int GetMaximumLives() {
		return MaximumLives;
	}
	
	/**
	 * Shift the next queue of elements once its startup delay is consumed, and update the current element speed.
	 * @return the next wave, null if none is ready.
	 **/
	private Wave NextWave() {
		// Only the head wave is polled, so later waves wait behind it. The element speed changes
		// only on a shift and keeps the last wave's value once the queue is empty.
		if( Waves.Count > 0 ) {
			if( Waves[0].ConsumeStartup() ) {
				Wave result = Waves[0];
				_current_element_speed = result.ElementSpeed;
				Waves.RemoveAt(0);
				SoundManager.Instance.PlaySound("sfx_ingame_wave", 1f, null, null);
				return result;
			} else {
				return null;
			}

		} else {
			return null;
		}
	}
}
