/*
 * JSON-friendly copies of spline points that convert to and from RageSpline's point type, so level
 * files can store a path. SerializedSpline holds the ordered point list. It can rebuild a
 * RageSplinePoint array, reverse the path, or trim it to its two end points.
 */
using System.Collections.Generic;
using UnityEngine;

public class JsonRageSplinePoint
{
	[JsonPrimitive]
	public Vector3 point;
	[JsonPrimitive]
	public Vector3 inCtrl;
	[JsonPrimitive]
	public Vector3 outCtrl;
	[JsonPrimitive]
	public bool natural;
	[JsonPrimitive]
	public float widthMultiplier = 1f;

	public JsonRageSplinePoint() {}

	public JsonRageSplinePoint(Vector3 point, Vector3 inCtrl, Vector3 outCtrl, float width, bool natural)
	{
		this.point = point;
		this.inCtrl = inCtrl;
		this.outCtrl = outCtrl;
		this.widthMultiplier = width;
		this.natural = natural;
	}

	public JsonRageSplinePoint(RageSplinePoint p_rage_point)
	{
		point = p_rage_point.point;
		inCtrl = p_rage_point.inCtrl;
		outCtrl = p_rage_point.outCtrl;
		widthMultiplier = p_rage_point.widthMultiplier;
		natural = p_rage_point.natural;
	}

	/// <summary>
	/// The fields are value types, so the clone shares nothing with the original.
	/// </summary>
	public JsonRageSplinePoint Clone()
	{
		return new JsonRageSplinePoint(point, inCtrl, outCtrl, widthMultiplier, natural);
	}
}

public class SerializedSpline
{
	[JsonNested]
	public List<JsonRageSplinePoint> points;

	public SerializedSpline() {}

	public SerializedSpline(RageSpline p_spline)
	{
		points = new List<JsonRageSplinePoint>();

		for (int i = 0; i < p_spline.spline.points.Length; i++)
		{
			points.Add(new JsonRageSplinePoint(p_spline.spline.points[i]));
		}
	}

	public RageSplinePoint[] GetRagePoints()
	{
		// This local array shadows the field, which is why the list is reached through
		// this.points.
		RageSplinePoint[] points = new RageSplinePoint[this.points.Count];

		for (int i = 0; i < points.Length; i++)
		{
			points[i] = new RageSplinePoint(this.points[i].point, this.points[i].inCtrl, this.points[i].outCtrl, this.points[i].widthMultiplier, this.points[i].natural);
		}

		return points;
	}

	public void ReversePoints()
	{
		// Swaps points from both ends inward and negates the in and out handles of each swapped
		// point. 5 points give 2 swaps, and index 2 stays in place.
		for(int i = 0; i < points.Count / 2; i++)
		{
			JsonRageSplinePoint temp = points[i];
			points[i] = points[points.Count - 1 - i];
			points[points.Count - 1 - i] = temp;

			points[i].outCtrl = -points[i].outCtrl;
			points[i].inCtrl = -points[i].inCtrl;

			points[points.Count - 1 - i].outCtrl = -points[points.Count - 1 - i].outCtrl;
			points[points.Count - 1 - i].inCtrl = -points[points.Count - 1 - i].inCtrl;
		}
	}

	/// <summary>
	/// Removes interior points until only the first and last remain. Lists of 2 or fewer points are
	/// left as they are.
	/// </summary>
	public void TrimPoints()
	{
		while (points.Count > 2)
		{
			points.RemoveAt(1);
		}
	}
}
