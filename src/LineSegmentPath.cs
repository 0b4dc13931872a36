using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A series of line segments that are connected at their endpoints
/// </summary>
public class LineSegmentPath	
{
	public List<Vector2> vertices = new List<Vector2>();
	
	/// <summary>
	/// VertexCount is only the starting capacity; the path starts with no vertices.
	/// </summary>
	public LineSegmentPath(int VertexCount=2)
	{
		vertices = new List<Vector2>(VertexCount);
	}
	
	public Vector2 axis
	{ get { return vertices[0]; } }
	
	public Vector2 end
	{ get { return vertices[vertices.Count-1]; } }
	
	/// <summary>
	/// Needs at least one vertex, since it starts from vertices[0] and grows from there.
	/// </summary>
	public AABB bounds
	{
		get
		{
			var AABB = new AABB();
			AABB.BR = AABB.TL = axis;
			for(int i=1;i<VertexCount;i++)
				AABB.ExpandToContain(vertices[i]);
			return AABB;
		}
	}
	
	public int VertexCount
	{ get { return vertices.Count; } }
	
	public int SegmentCount
	{ get { return vertices.Count-1; } }
	
	/// <summary>
	/// Valid for i from 0 to SegmentCount-1; each call builds a new segment from vertices i and
	/// i+1.
	/// </summary>
	public LineSegment this[int i]
	{
		get { return new LineSegment(vertices[i],vertices[i+1]); }
	}

	/// <summary>
	///  Adds a vertex to the end
	/// </summary>
	public void Add(Vector2 vertex)
	{
		vertices.Add(vertex);
	}
	
	/// <summary>
	/// Applies a transformation matrix to all points
	/// </summary>
	public void Transform(Matrix4x4 m)
	{
		for(int i=0;i<VertexCount;i++)
			vertices[i] = m.MultiplyPoint(vertices[i]);
	}
	
	/// <summary>
	///  Similar to Transform, but returns a new Path with the transform applied
	/// </summary>
	public LineSegmentPath Transformed(Matrix4x4 m)
	{
		LineSegmentPath p = new LineSegmentPath(VertexCount);
		for(int i=0;i<VertexCount;i++)
			p.vertices.Add(m.MultiplyPoint(vertices[i]));
		return p;
	}
	
	/// <summary>
	/// Generate triangles for drawing the path as a thick line
	/// </summary>
	public Vector2[] GenerateTriangles(float thickness)
	{
		// Six vertices (two triangles) per segment, so a single vertex gives an empty array and an
		// empty path asks for a size of -6, which throws.
		Vector2[] triangles = new Vector2[SegmentCount*6];
		
		for(int i=0;i<SegmentCount;i++)
		{
			var seg = this[i];
			
			Vector2 norm = seg.normal;
			var delta = new Vector2(-norm.y,norm.x)*thickness*0.5f; // Half thickness, towards the left of the segment
			
			Vector2 t1,t3; // the end corners (t4 and t2) of the last segment's triangles. If it doesn't exist, we're drawing the first one
			if(i>0)
			{
				t1 = triangles[(i-1)*6+3];
				t3 = triangles[(i-1)*6+2];
			}
			else
			{
				t1 = seg.axis + delta;
				t3 = seg.axis - delta;
			}
			
			Vector2 t2,t4;
			
			// if this is not the last segment, continue
			if(i<SegmentCount-1)
			{
				var nextseg = this[i+1];
				var norm2 = nextseg.normal;
				var delta2 = new Vector2(-norm2.y,norm2.x)*thickness*0.5f;
				
				// The corners at the joint are where the offset edges of this segment and the next
				// meet. Both are lengthened first so the offset lines reach each other.
				var seg2main = new LineSegment(seg.axis, seg.end+seg.delta); 	// A version of the segment, with double the length
				var seg2 = new LineSegment(seg2main.axis+delta, seg2main.end+delta);	// A version of the segment, with double the length, then shifted into place
				var seg2b = new LineSegment(seg2main.axis-delta, seg2main.end-delta);
				
				var seg1main = new LineSegment(nextseg.axis-nextseg.delta, nextseg.end);	// lengthened backwards, towards the joint
				var seg1 = new LineSegment(seg1main.axis+delta2, seg1main.end+delta2);
				var seg1b = new LineSegment(seg1main.axis-delta2, seg1main.end-delta2);
				
				t4 = seg2.Intersection(seg1);
				t2 = seg2b.Intersection(seg1b);
			}
			else
			{
				// The last segment ends square, with its corners straight beside its end point.
				t4 = seg.end + delta;
				t2 = seg.end - delta;
			}
			
			// The triangles are (t1,t3,t2) and (t4,t1,t2), covering the quad between the start and
			// end corners.
			triangles[i*6+0] = t1;
			triangles[i*6+1] = t3;
			triangles[i*6+2] = t2;
			triangles[i*6+3] = t4;
			triangles[i*6+4] = t1;
			triangles[i*6+5] = t2;
		}
		
		return triangles;
	}
}
