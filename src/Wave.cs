using UnityEngine;
using System.Collections.Generic;

/**
 * Represents a wave of elements in a level
 */
public class Wave {
	[JsonPrimitive]
	public List<int> Colors;
	[JsonPrimitive]
	public float ElementSpeed;
	[JsonPrimitive]
	public float StartupDelay;
	
	private EventTimer _delay_timer;
	
	/** Default constructor for serialization **/
	public Wave() {
		
	}
	
	/**
	 * Create a new wave with the given sequence of colors
	 * @param _colors the colors of the elements of the wave.
	 **/
	public Wave(List<int> _colors) {
		// The list is kept by reference, so PickColor and InitRandom change the caller's list.
		Colors 		= _colors;
		ElementSpeed= 2.5f;
		StartupDelay= 0f;
	}
	
	/** Clone constructor **/
	public Wave(Wave p_wave) {
		// Copies the colors, so picking from the clone leaves the source wave intact.
		Colors = new List<int>();
		for( int i = 0; i < p_wave.Colors.Count; i++ ) {
			Colors.Add(p_wave.Colors[i]);
		}
		ElementSpeed 	= p_wave.ElementSpeed;
		StartupDelay	= p_wave.StartupDelay;
	}
	
	/**
	 * Replaces all random (-1) colors with random colors.
	 **/
	public void InitRandom() {
		for( int i = 0; i < Colors.Count; i++ ) {
			if( Colors[i] == -1 ) {
				// -1 marks a color to be drawn at random. It is resolved once, because the draw
				// overwrites the marker.
				Colors[i] = TextureLoader.Instance.GetRandomColor();
			}
		}
	}

	/**
	 * Peek the next color, null if the wave is empty.
	 **/
	public int? PeekColor() {
		return Colors.Count > 0 ? (int?) Colors[0] : null;
	}
	
	/**
	 * Pick the next color and remove it from the wave.
	 **/
	public int? PickColor() {
		int? returned = PeekColor();
		// On an empty wave RemoveAt throws, so callers must check PeekColor first.
		Colors.RemoveAt(0);
		return returned;
	}
	
	/** Consume the startup timer **/
	public bool ConsumeStartup() {
		if( _delay_timer == null ) {
			// Created on first poll, so the startup delay counts from when this wave reaches the
			// head of the queue, not from construction.
			_delay_timer = EventTimer.CreateTimer(StartupDelay, 0f, true, false, null, false, false);
		}
		if( _delay_timer.HasEnded ) {
			TimeHelper.Instance.RemoveTimer(_delay_timer);
			return true;
		}
		return false;
	}
}
