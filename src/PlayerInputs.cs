/*
 * Moves the cannon sideways to follow the pointer and fires it on release, feeding a
 * MouseInputInterpreter once per frame.
 */
using UnityEngine;

public class PlayerInputs : MonoBehaviour {

	public Bounds TouchDeadZone;
	private MouseInputInterpreter _mouse_input_interpreter;
	private int _ignore_frames = 0;

	public void Awake() {
		_mouse_input_interpreter = new MouseInputInterpreter();
		// Down and hold share HoldDrag, so the cannon jumps to a press immediately.
		_mouse_input_interpreter.SubscribeMouseDown(HoldDrag);
		_mouse_input_interpreter.SubscribeMouseHold(HoldDrag);
		_mouse_input_interpreter.SubscribeMouseUp(EndDrag);
	}
	
	public void Update() {
		// No input is handled while time is stopped, and the first frame after resuming is skipped
		// too. The counter goes 2 to 1 on the paused frame, 1 to 0 on the next, and input runs the
		// frame after that.
		if (Mathf.Approximately(Time.timeScale,0.0f))
			_ignore_frames = 2;
		if (_ignore_frames-- <= 0) {
			_mouse_input_interpreter.Update();
		}
	}
	
	public void StartDrag(Vector2 p_position) {

	}
	
	public void HoldDrag(Vector2 p_position) {
		if (TouchDeadZone.Contains(p_position)) {
			return;
		}
		Cannon.Instance.rigidbody2D.position = new Vector3(p_position.x, Cannon.Instance.rigidbody2D.position.y, Cannon.Instance.transform.position.z);
	}
	
	public void EndDrag(Vector2 p_position) {
		// Fires on every release, including releases inside TouchDeadZone.
		Cannon.Instance.Fire();
	}
}
