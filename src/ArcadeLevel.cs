using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Endless level: it never finishes, only a game over ends it. Its file gives the path, the fixed
/// base, the lives and the cannon settings; the waves are generated with random colours, and from
/// the level's start the colour count, element speed, wave delay, wave length and score factor
/// ramp between LevelLoad's min_* and max_* values over its dur_* seconds. Colours are added one
/// by one as the elapsed seconds pass each entry of steps_nb_colors.
/// </summary>
public class ArcadeLevel : Level
{
	[JsonNested]
	public SerializedSpline LevelSpline;
	[JsonPrimitive]
	public float CannonCooldown;
	[JsonPrimitive]
	public float BulletSpeed;
	[JsonPrimitive]
	public int MaximumLives;
	[JsonPrimitive]
	public List<Vector3> FixedElementsPositions;
	[JsonPrimitive]
	public List<int> FixedElementsColors;
	[JsonNested]
	public List<Decoration> Decorations;

	// Colours that may still come: every colour in play, plus the fixed base's
	private List<int> _remaining_colors;
	// Wave being emitted
	private Wave _current_wave;
	// Wave waiting for its delay
	private Wave _next_wave;
	// Speed of the last wave shifted in
	private float _current_element_speed;
	// Timer for startup wave
	private EventTimer _timer_delay;
	// Level time when Init ran, origin of the ramps
	private float _start_time;

	public ArcadeLevel()
	{
	}

	public override void Init()
	{
		// Created only once, so a repeated Init does not restart the level.
		if (_timer_delay == null)
		{
			_timer_delay = EventTimer.CreateTimer(LevelLoad.Instance.startup_delay, 0f, true, false, null, false, false);
			_start_time = Time.timeSinceLevelLoad;
			_current_element_speed = LevelLoad.Instance.min_speed;
		}
	}

	public override float GetCurrentElementSpeed()
	{
		return _current_element_speed;
	}

	public override List<int> GetRemainingColors()
	{
		return _remaining_colors;
	}

	public override bool IsFinished()
	{
		return false;
	}

	public override void UpdateRemainingColors()
	{
		if (_remaining_colors == null)
		{
			_remaining_colors = new List<int>();
		}
		_remaining_colors.Clear();

		for (int i = 0; i < GetNbColors(); i++)
		{
			_remaining_colors.Add(i);
		}
		for (int i = 0; i < FixedBase.Instance.FixedElements.Count; i++)
		{
			int color = FixedBase.Instance.FixedElements[i].GetColor();
			if (!_remaining_colors.Contains(color))
			{
				_remaining_colors.Add(color);
			}
		}
	}

	/// <summary>
	/// Same rhythm as WaveLevel: null until the startup delay ends, then the colours of the current
	/// wave, then null while the next wave waits for its delay.
	/// </summary>
	public override int? PickColor()
	{
		if (_timer_delay.HasEnded)
		{
			if (_current_wave != null)
			{
				if (_current_wave.PeekColor() != null)
				{
					return _current_wave.PickColor();
				}
			}
			_current_wave = NextWave();
		}
		return null;
	}

	/// <summary>
	/// min_nb_colors, plus one for each step of steps_nb_colors (seconds) already passed, up to
	/// max_nb_colors and the colours loaded.
	/// </summary>
	public override int GetNbColors()
	{
		int nb_colors = LevelLoad.Instance.min_nb_colors;

		if (LevelLoad.Instance.steps_nb_colors != null)
		{
			for (int i = 0; i < LevelLoad.Instance.steps_nb_colors.Count; i++)
			{
				if (GetElapsedTime() >= LevelLoad.Instance.steps_nb_colors[i])
				{
					nb_colors++;
				}
			}
		}

		nb_colors = Mathf.Min(nb_colors, LevelLoad.Instance.max_nb_colors);
		if (TextureLoader.Instance != null && TextureLoader.Instance.colors.Count > 0)
		{
			nb_colors = Mathf.Min(nb_colors, TextureLoader.Instance.colors.Count);
		}
		return Mathf.Max(1, nb_colors);
	}

	public override SerializedSpline GetLevelSpline()
	{
		return LevelSpline;
	}

	public override float GetCannonCooldown()
	{
		return CannonCooldown;
	}

	public override float GetBulletSpeed()
	{
		return BulletSpeed;
	}

	public override float GetScoreFactor()
	{
		return Ramp(LevelLoad.Instance.min_score, LevelLoad.Instance.max_score, LevelLoad.Instance.dur_score);
	}

	public override List<Vector3> GetFixedElementsPositions()
	{
		return FixedElementsPositions;
	}

	public override List<int> GetFixedElementsColors()
	{
		return FixedElementsColors;
	}

	public override List<Decoration> GetDecorations()
	{
		return Decorations;
	}

	public override int GetMaximumLives()
	{
		return MaximumLives;
	}

	/// <summary>
	/// The next wave is drawn once the current one is spent: its length and delay from the ramps at
	/// that time. It is shifted in once its delay is consumed, at the speed of that moment.
	/// </summary>
	private Wave NextWave()
	{
		if (_next_wave == null)
		{
			int length = Mathf.RoundToInt(Ramp(LevelLoad.Instance.min_wave_length, LevelLoad.Instance.max_wave_length, LevelLoad.Instance.dur_wave_length));
			int nb_colors = GetNbColors();
			List<int> colors = new List<int>();

			for (int i = 0; i < length; i++)
			{
				colors.Add(Random.Range(0, nb_colors));
			}

			_next_wave = new Wave(colors);
			// Harder over time: the delay shrinks from max to min.
			_next_wave.StartupDelay = Ramp(LevelLoad.Instance.max_wave_delay, LevelLoad.Instance.min_wave_delay, LevelLoad.Instance.dur_wave_delay);
		}

		if (_next_wave.ConsumeStartup())
		{
			Wave result = _next_wave;
			_next_wave = null;
			result.ElementSpeed = Ramp(LevelLoad.Instance.min_speed, LevelLoad.Instance.max_speed, LevelLoad.Instance.dur_speed);
			_current_element_speed = result.ElementSpeed;
			SoundManager.Instance.PlaySound("sfx_ingame_wave", 1f, null, null);
			Debug.Log("ArcadeLevel: wave of " + result.Colors.Count + " in " + GetNbColors() + " colours at speed " + result.ElementSpeed.ToString("0.00"));
			return result;
		}
		return null;
	}

	private float GetElapsedTime()
	{
		return Time.timeSinceLevelLoad - _start_time;
	}

	/// <summary>
	/// From p_from at the start to p_to after p_duration seconds, then stays at p_to.
	/// </summary>
	private float Ramp(float p_from, float p_to, float p_duration)
	{
		return p_duration > 0f ? Mathf.Lerp(p_from, p_to, GetElapsedTime() / p_duration) : p_to;
	}
}
