/*
 * Shows a loading screen that loads Memory.SceneToLoad in the background but holds back its
 * activation. Activation needs two conditions. First, the 4.5 second minimum must have passed, at
 * which point EnableLoad sets _ready and plays the tweens. Second, the pointer must have been
 * released for 0.75 seconds, since holding it drags Target and restarts the hold timer each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class Loading : MonoBehaviour
{
	private const float _minimum_duration = 4.5f;

	public GameObject Target;
	public List<UITweener> LoadingTweens;
	public UILabel LoadingLabel;
	public ParticleSystem SubSystem;

	private EventTimer _timer_held;
	private AsyncOperation _operation;
	private bool _ready;

	public void Start()
	{
		_timer_held = EventTimer.CreateTimer(0.75f);

		if (Memory.Instance != null && Memory.Instance.SceneToLoad != null)
		{
			EventTimer.CreateTimer(_minimum_duration, 0f, true, false, EnableLoad, true, true);

			_operation = Application.LoadLevelAsync(Memory.Instance.SceneToLoad);
			_operation.allowSceneActivation = false;
		}

		PubsManager.HidePub();

		Invoke("UpdateSprite", 0.1f);
	}

	public void Update()
	{
		// The hue ping-pongs from 0 to 1 and back every 4 seconds of scene time.
		SubSystem.startColor = ColorHSV.FromHsv(Mathf.PingPong(Time.timeSinceLevelLoad / 2f, 1f), 0.5f, 1f, 0.75f);

		if (Input.GetMouseButton(0))
		{
			Vector3 press_position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Target.transform.position = Vector3.Lerp(Target.transform.position, new Vector3(press_position.x, press_position.y, Target.transform.position.z), 0.4f);
			_timer_held.Start();

			if (_ready)
			{
				LoadingLabel.text = "res_loading_ready";
				LoadingLabel.GetComponent<BaseUILabelTranslation>().Translate();
			}
		}
		else if(_ready && _timer_held.HasEnded)
		{
			// _ready only becomes true through EnableLoad, which is scheduled only when the async
			// load was started, so _operation is set here.
			_operation.allowSceneActivation = _ready;
		}
	}

	private void UpdateSprite()
	{
		if (Memory.Instance != null && Memory.Instance.WindSprite == null)
		{
			Memory.Instance.WindSprite = PerlinSprite.GetSprite();
		}
	}

	private void EnableLoad()
	{
		_ready = true;

		for (int i = 0; i < LoadingTweens.Count; i++)
		{
			LoadingTweens[i].PlayForward();
		}
	}
}
