// Stand-in for FingerGestures' DragGesture, the event that the drag recognizer sends to OnDrag.
using UnityEngine;

public class DragGesture
{
	/// <summary>The object under the finger when the drag began (null if none).</summary>
	public GameObject StartSelection { get; set; }

	/// <summary>How far the finger moved since the previous drag event, in screen pixels.</summary>
	public Vector2 DeltaMove { get; set; }
}
