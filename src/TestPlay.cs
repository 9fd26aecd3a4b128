/*
 * Names a level file that, when set, replaces both normal and arcade levels.
 */
using UnityEngine;

public class TestPlay : MonoBehaviour
{
	public string play_editor_test_level_file;
}
