/*
 * Shows a random translated tip, picking key res_tip_01 through res_tip_09.
 */
using UnityEngine;

public class Tips : MonoBehaviour
{
	void Start ()
	{
		this.GetComponent<UILabel>().text = "res_tip_" + UnityEngine.Random.Range(1, 10).ToString("D2");
		this.GetComponent<BaseUILabelTranslation>().Translate();
	}
}
