// Stand-in for RageSpline (RageSpline, its curve's points, RageSplinePoint, IRageTriangulator):
// a cubic Bézier path through its points and their control handles; it draws nothing.
using UnityEngine;

[System.Serializable]
public class RageSplinePoint
{
	public Vector3 point;
	public Vector3 inCtrl;
	public Vector3 outCtrl;
	public float widthMultiplier = 1f;
	public bool natural;

	public RageSplinePoint(Vector3 p_point, Vector3 p_in_ctrl, Vector3 p_out_ctrl, float p_width, bool p_natural)
	{
		point = p_point;
		inCtrl = p_in_ctrl;
		outCtrl = p_out_ctrl;
		widthMultiplier = p_width;
		natural = p_natural;
	}
}

/// <summary>The curve a RageSpline holds: its points in order (local space, handles relative to their point).</summary>
[System.Serializable]
public class RageCurve
{
	public RageSplinePoint[] points = new RageSplinePoint[0];
}

public interface IRageTriangulator
{
	int[] Triangulate(Vector2[] verts);
}

public class RageSpline : MonoBehaviour
{
	public RageCurve spline = new RageCurve();

	/// <summary>
	/// The world position at p_t (0 = first point, 1 = last point). The curve has one cubic segment
	/// per pair of neighbouring points, each taking an equal share of t: segment i runs from
	/// points[i].point (control points[i].point + outCtrl) to points[i + 1].point (control
	/// points[i + 1].point + inCtrl).
	/// </summary>
	public Vector3 GetPosition(float p_t)
	{
		RageSplinePoint[] points = spline.points;
		if (points == null || points.Length == 0)
		{
			return transform.position;
		}
		if (points.Length == 1)
		{
			return transform.position + points[0].point;
		}

		int segments = points.Length - 1;
		float scaled = Mathf.Clamp01(p_t) * segments;
		int i = Mathf.Min((int)scaled, segments - 1);
		float u = scaled - i;
		float v = 1f - u;

		Vector3 p0 = points[i].point;
		Vector3 p1 = points[i].point + points[i].outCtrl;
		Vector3 p2 = points[i + 1].point + points[i + 1].inCtrl;
		Vector3 p3 = points[i + 1].point;

		Vector3 local = p0 * (v * v * v) + p1 * (3f * v * v * u) + p2 * (3f * v * u * u) + p3 * (u * u * u);
		return transform.position + local;
	}
}
