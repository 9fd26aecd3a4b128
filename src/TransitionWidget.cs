using UnityEngine;

public class TransitionWidget : MonoBehaviour
{	
	private UITweener	_tween;
	private bool		_going_in = false;
	private Collider[]	_colliders;
	private bool		_enabled = true;
	
	public void Awake()
	{
		_enabled = true;
		_tween = GetComponent<UITweener>();
		// Colliders are cached once in Awake, so children added later are not toggled by ComeIn or
		// Leave.
		_colliders = GetComponentsInChildren<Collider>();
	}
	
	public void ComeIn()
	{
		if (_enabled)
		{
			_going_in = true;
			// The object must be active before the tween can play; deactivating on leave waits for
			// CommitTransition.
			gameObject.SetActive(_going_in);
			_tween.PlayForward();
			for (int i = 0; i < _colliders.Length; ++i)
			{
				_colliders[i].enabled = true;
			}
		}
	}
	
	public void Leave()
	{
		// A disabled widget ignores both enter and leave calls, so it keeps whatever state it had.
		if (_enabled)
		{
			_going_in = false;
			_tween.PlayReverse();
			for (int i = 0; i < _colliders.Length; ++i)
			{
				_colliders[i].enabled = false;
			}
		}
	}
	
	public void CommitTransition()
	{
		if (_enabled)
		{
			// Only an outgoing panel is deactivated, after its reverse tween has ended.
			if (!_going_in) //do not put that in the transitionFinished because this function will be call each time you will animate the panel
			{
				gameObject.SetActive(_going_in);
			}
		}
	}
	public void SetEnabled(bool p_enabled)
	{
		_enabled = p_enabled;
	}
}
