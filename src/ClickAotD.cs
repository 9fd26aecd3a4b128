/*
 * Forwards a click to AppOfTheDayU5.Instance, and does nothing when that instance is absent.
 */
using UnityEngine;

public class ClickAotD : MonoBehaviour {
	public ClickAotD () {}

	public void Click() {
		if (AppOfTheDayU5.Instance) AppOfTheDayU5.Instance.Clicked();
	}
}
