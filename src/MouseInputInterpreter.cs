/*
 * Turns the left mouse button's state into down, hold and up events, each carrying the pointer's
 * world position from Camera.main. It is a plain class, so its owner must subscribe handlers and
 * call Update once per frame.
 */
using UnityEngine;

public class MouseInputInterpreter {
	public delegate void MouseDownHandler(Vector2 p_position);
	public delegate void MouseHoldHandler(Vector2 p_position);
	public delegate void MouseUpHandler(Vector2 p_position);

	private event MouseDownHandler _event_down;
	private event MouseHoldHandler _event_hold;
	private event MouseUpHandler _event_up;

	public void Update() {
		// Down and hold exclude each other within a frame. Up is checked separately, so a press
		// and release in the same frame raise both down and up.
		if ( Input.GetMouseButtonDown(0) ) {
			if ( _event_down != null ) {
				// ScreenToWorldPoint returns a Vector3, and its z is dropped when it is passed as
				// a Vector2.
				_event_down(Camera.main.ScreenToWorldPoint(Input.mousePosition));
			}
		} else if ( Input.GetMouseButton(0) ) {
			if ( _event_hold != null ) {
				_event_hold(Camera.main.ScreenToWorldPoint(Input.mousePosition));
			}
		}
		
		if ( Input.GetMouseButtonUp(0) ) {
			if ( _event_up != null ) {
				_event_up(Camera.main.ScreenToWorldPoint(Input.mousePosition));
			}
		}
	}

	public void SubscribeMouseDown(MouseDownHandler p_handler) {
		_event_down += p_handler;
	}
	
	public void SubscribeMouseUp(MouseUpHandler p_handler) {
		_event_up += p_handler;
	}
	
	public void SubscribeMouseHold(MouseHoldHandler p_handler) {
		_event_hold += p_handler;
	}
	
	public void UnsubscribeMouseDown(MouseDownHandler p_handler) {
		_event_down -= p_handler;
	}
	
	public void UnsubscribeMouseUp(MouseUpHandler p_handler) {
		_event_up -= p_handler;
	}
	
	public void UnsubscribeMouseHold(MouseHoldHandler p_handler) {
		_event_hold -= p_handler;
	}
}
