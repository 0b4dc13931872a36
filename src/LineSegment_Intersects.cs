using UnityEngine;

/// <summary>
/// Crossings of a segment with the outline of another shape; the out value is the crossing
/// nearest to axis, or NaN when there is none.
/// </summary>
public partial struct LineSegment {

    public bool Intersects( LineSegment b, out Vector2 intersection ) {
        intersection = new Vector2( Mathf.NaN, Mathf.NaN );

        Vector2 r = delta;
        Vector2 s = b.delta;
        float denominator = r.x * s.y - r.y * s.x;
        // Parallel segments never cross at a single point.
        if ( denominator == 0f ) {
            return false;
        }

        Vector2 q = b.axis - axis;
        float t = ( q.x * s.y - q.y * s.x ) / denominator;
        float u = ( q.x * r.y - q.y * r.x ) / denominator;
        if ( t < 0f || t > 1f || u < 0f || u > 1f ) {
            return false;
        }

        intersection = axis + r * t;
        return true;
    }

    public bool Intersects( AABB box, out Vector2 intersection ) {
        return IntersectsOutline( out intersection, box[0], box[1], box[2], box[3] );
    }

    public bool Intersects( Hexagon hexagon, out Vector2 intersection ) {
        Vector2[] vertices = new Vector2[Hexagon.VertexCount];
        for ( int i = 0; i < vertices.Length; i++ ) {
            vertices[i] = hexagon.GetVertex( i );
        }
        return IntersectsOutline( out intersection, vertices );
    }

    public bool Intersects( Circle c, out Vector2 intersection ) {
        intersection = new Vector2( Mathf.NaN, Mathf.NaN );

        // Solves |axis + delta * t - center| = radius for t in [0, 1], smaller root first.
        Vector2 d = delta;
        Vector2 f = axis - c.center;
        float a = Vector2.Dot( d, d );
        float b = 2f * Vector2.Dot( f, d );
        float k = Vector2.Dot( f, f ) - c.radius * c.radius;
        float discriminant = b * b - 4f * a * k;
        if ( a == 0f || discriminant < 0f ) {
            return false;
        }

        float root = Mathf.Sqrt( discriminant );
        float t1 = ( -b - root ) / ( 2f * a );
        float t2 = ( -b + root ) / ( 2f * a );
        float t = t1 >= 0f && t1 <= 1f ? t1 : t2;
        if ( t < 0f || t > 1f ) {
            return false;
        }

        intersection = axis + d * t;
        return true;
    }

    /// <summary>
    /// Tests each edge of the closed outline through the vertices and keeps the nearest crossing.
    /// </summary>
    bool IntersectsOutline( out Vector2 intersection, params Vector2[] vertices ) {
        intersection = new Vector2( Mathf.NaN, Mathf.NaN );
        float nearest = float.PositiveInfinity;

        for ( int i = 0; i < vertices.Length; i++ ) {
            Vector2 p;
            LineSegment edge = new LineSegment( vertices[i], vertices[( i + 1 ) % vertices.Length] );
            if ( Intersects( edge, out p ) && ( p - axis ).sqrMagnitude < nearest ) {
                nearest = ( p - axis ).sqrMagnitude;
                intersection = p;
            }
        }

        return nearest != float.PositiveInfinity;
    }
}
