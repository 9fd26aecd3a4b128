// The Host's stand-in for an NGUI UIButtonMessage aimed at another object than the scene's
// UIEventHandler: clicking the button sends `method` to `target` (e.g. the rate dialog's OnYes).
using UnityEngine;

public class ButtonTarget : MonoBehaviour
{
	public GameObject target;
	public string method;
}
