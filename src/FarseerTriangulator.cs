using UnityEngine;
using Poly2Tri.Triangulation;
using Poly2Tri.Triangulation.Delaunay.Sweep;
using Poly2Tri.Triangulation.Polygon;


public class FarseerTriangulator : ScriptableObject, IRageTriangulator 
{
	public int[] Triangulate( Vector2[] verts )
	{
		// Create a list of PolygonPoints from your vertexes
		var points = new PolygonPoint[verts.Length];
		for( var i = 0; i < verts.Length; i++ )
		{
			points[i] = new PolygonPoint( verts[i].x, verts[i].y );
		}
		
		// Make a Polygon 
		var polygon = new Polygon( points );
        
		// Create a SweepContext for Poly2Tri and pass in the Polygon
		TriangulationContext context = new DTSweepContext();
		context.PrepareTriangulation( polygon );
		
        
		// Triangulate
		DTSweep.Triangulate( (DTSweepContext)context );
        
		// Round up data and convert it back to our triangle indices
		var triangles = new int[polygon.Triangles.Count * 3];
		var i2 = 0;
		foreach( var dt in polygon.Triangles )
		{
			triangles[i2++] = FindIndex( points, dt.Points._0 );
			triangles[i2++] = FindIndex( points, dt.Points._1 );
			triangles[i2++] = FindIndex( points, dt.Points._2 );
		}
		
		return triangles;
	}
	
	
	int FindIndex( PolygonPoint[] points, Poly2Tri.Triangulation.TriangulationPoint toFind )
	{
		for( var i = 0; i < points.Length; i++ )
		{
			var point = points[i];
	        
			// A reference match is tried first; an equal-coordinate match is the fallback, and it
			// returns the first duplicate vertex.
			if( point == toFind )
			{
				return i;
			}
			else if( point.X == toFind.X && point.Y == toFind.Y )
			{
				return i;
			}
		}
		
		// -1 means the point is not in the input, which would give an invalid mesh index.
		return -1;
	}
	
	
}
