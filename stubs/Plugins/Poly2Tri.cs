// Stand-in for the Poly2Tri types that FarseerTriangulator calls (Polygon, PolygonPoint,
// TriangulationContext, DTSweepContext, DTSweep, TriangulationPoint, DelaunayTriangle). It
// triangulates a simple polygon by ear clipping: n points give n - 2 triangles whose Points are the
// polygon's own PolygonPoint objects, each triangle counter-clockwise.
using System.Collections.Generic;

namespace Poly2Tri.Triangulation
{
	public class TriangulationPoint
	{
		public double X;
		public double Y;

		public TriangulationPoint(double p_x, double p_y)
		{
			X = p_x;
			Y = p_y;
		}
	}

	/// <summary>What a context can triangulate (the polygon).</summary>
	public interface ITriangulatable
	{
		IList<TriangulationPoint> Points { get; }
		void AddTriangle(Delaunay.DelaunayTriangle p_triangle);
		void ClearTriangles();
	}

	public abstract class TriangulationContext
	{
		public ITriangulatable Triangulatable { get; private set; }

		public void PrepareTriangulation(ITriangulatable p_target)
		{
			Triangulatable = p_target;
			p_target.ClearTriangles();
		}
	}

	public struct FixedArray3<T>
	{
		public T _0;
		public T _1;
		public T _2;
	}
}

namespace Poly2Tri.Triangulation.Delaunay
{
	public class DelaunayTriangle
	{
		public FixedArray3<TriangulationPoint> Points;

		public DelaunayTriangle(TriangulationPoint p_a, TriangulationPoint p_b, TriangulationPoint p_c)
		{
			Points._0 = p_a;
			Points._1 = p_b;
			Points._2 = p_c;
		}
	}
}

namespace Poly2Tri.Triangulation.Polygon
{
	public class PolygonPoint : TriangulationPoint
	{
		public PolygonPoint(double p_x, double p_y) : base(p_x, p_y)
		{
		}
	}

	public class Polygon : ITriangulatable
	{
		private readonly List<TriangulationPoint> _points;
		private readonly List<Delaunay.DelaunayTriangle> _triangles = new List<Delaunay.DelaunayTriangle>();

		public Polygon(IList<PolygonPoint> p_points)
		{
			_points = new List<TriangulationPoint>(p_points);
		}

		public IList<TriangulationPoint> Points
		{
			get { return _points; }
		}

		public IList<Delaunay.DelaunayTriangle> Triangles
		{
			get { return _triangles; }
		}

		public void AddTriangle(Delaunay.DelaunayTriangle p_triangle)
		{
			_triangles.Add(p_triangle);
		}

		public void ClearTriangles()
		{
			_triangles.Clear();
		}
	}
}

namespace Poly2Tri.Triangulation.Delaunay.Sweep
{
	public class DTSweepContext : TriangulationContext
	{
	}

	public static class DTSweep
	{
		/// <summary>Ear clipping: cuts off, one by one, a convex corner with no other point inside it.</summary>
		public static void Triangulate(DTSweepContext p_context)
		{
			ITriangulatable target = p_context.Triangulatable;
			List<TriangulationPoint> remaining = new List<TriangulationPoint>(target.Points);
			if (remaining.Count < 3)
			{
				return;
			}

			// The corners are taken in counter-clockwise order, so a convex corner turns left.
			if (SignedArea(remaining) < 0)
			{
				remaining.Reverse();
			}

			while (remaining.Count > 3)
			{
				int ear = FindEar(remaining);
				int n = remaining.Count;
				target.AddTriangle(new DelaunayTriangle(remaining[(ear + n - 1) % n], remaining[ear], remaining[(ear + 1) % n]));
				remaining.RemoveAt(ear);
			}
			target.AddTriangle(new DelaunayTriangle(remaining[0], remaining[1], remaining[2]));
		}

		private static int FindEar(List<TriangulationPoint> p_points)
		{
			int n = p_points.Count;
			int flat = -1;
			for (int i = 0; i < n; ++i)
			{
				TriangulationPoint a = p_points[(i + n - 1) % n];
				TriangulationPoint b = p_points[i];
				TriangulationPoint c = p_points[(i + 1) % n];
				double turn = Cross(a, b, c);
				if (turn < 0)
				{
					continue;
				}
				if (turn == 0)
				{
					// A straight or doubled corner is clipped only when no real ear exists.
					if (flat < 0)
					{
						flat = i;
					}
					continue;
				}

				bool empty = true;
				for (int j = 0; j < n && empty; ++j)
				{
					TriangulationPoint p = p_points[j];
					if (p == a || p == b || p == c)
					{
						continue;
					}
					if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0)
					{
						empty = false;
					}
				}
				if (empty)
				{
					return i;
				}
			}
			// A polygon that is not simple has no ear; one corner is cut anyway so the loop ends.
			return flat >= 0 ? flat : 0;
		}

		private static double Cross(TriangulationPoint p_a, TriangulationPoint p_b, TriangulationPoint p_c)
		{
			return (p_b.X - p_a.X) * (p_c.Y - p_a.Y) - (p_b.Y - p_a.Y) * (p_c.X - p_a.X);
		}

		private static double SignedArea(List<TriangulationPoint> p_points)
		{
			double area = 0;
			for (int i = 0; i < p_points.Count; ++i)
			{
				TriangulationPoint a = p_points[i];
				TriangulationPoint b = p_points[(i + 1) % p_points.Count];
				area += a.X * b.Y - b.X * a.Y;
			}
			return area / 2;
		}
	}
}
