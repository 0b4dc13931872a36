/*
 * A 2D segment from axis to end. Its delta, magnitude, direction and normal are all derived from
 * these two points, and their setters move end while axis stays put.
 */
using UnityEngine;

public partial struct LineSegment {

    public Vector2 axis;

    public Vector2 end;

    public LineSegment( Vector2 axis_, Vector2 end_ ) {
        axis = axis_;
        end = end_;
    }

    public Vector2 delta {
        get { return end - axis; }
        set { end = axis + value; }
    }

    public Vector2 center {
        get { return ( axis + end ) * 0.5f; }
    }

    public float magnitude {
        // Keeps the direction and sets the length. On a zero-length segment the normal is the zero
        // vector, so end stays at axis.
        set { end = axis + normal * value; }
        get { return (end - axis).magnitude; }
    }

    public float direction {
        set { end = axis + Misc.ToNormal(value) * magnitude; }
        get { return Misc.ToRadians( end - axis); }
    }

    public Vector2 normal {
        // The value is scaled by the current length and is not normalised first.
        set { end = axis + magnitude * value; }
        get { return (end - axis).normalized; }
    }

    //==============================================================================

    public void Translate( Vector2 xy ) {
        axis += xy;
        end += xy;
    }
    
    public void Transform( Matrix4x4 m ) {
        axis = m.MultiplyPoint( axis );
        end = m.MultiplyPoint( end );
    }

    public LineSegment Transformed( Matrix4x4 m ) {
        return new LineSegment( m.MultiplyPoint(axis), m.MultiplyPoint(end) );
    }

    //==============================================================================

    public bool Intersects( LineSegment b ) {
        Vector2 intersection;
        return Intersects( b, out intersection );
    }

    /// <summary>
    /// Returns whatever the out overload writes, whether or not the segments meet.
    /// </summary>
    public Vector2 Intersection( LineSegment b ) {
        Vector2 q = new Vector2(Mathf.NaN,Mathf.NaN);
        Intersects ( b, out q );
        return q;
    }
    
    public bool Intersects( AABB box ) {
        Vector2 p;
        return Intersects( box, out p );
    }
    
    public bool Intersects( Circle c ) {
        Vector2 p;
        return Intersects( c, out p );
    }
    
    public bool Intersects( Hexagon hexagon ) {
        Vector2 p;
        return Intersects( hexagon, out p );
    }

    //==============================================================================

    public float DistanceTo( Vector2 point ) {
        // Moves the point into a frame where axis is the origin and the segment runs along +x.
        // Behind the start it measures to axis, and past the end it measures to end. For the
        // segment (0,0)-(4,0) and the point (6,3), the distance is from (6,3) to (4,0), about
        // 3.61.
        Vector2 delta = ( this.end - this.axis );
        float radians = Misc.ToRadians( delta );
        float length = delta.magnitude;
        point = ( point - this.axis ).Rotated( -radians );
        if ( point.x < 0f ) {
            return point.magnitude;
        }
        if ( point.x > length ) {
            return ( point - new Vector2( length, 0f ) ).magnitude;
        }
        // Between the ends, the perpendicular distance, on either side.
        return Mathf.Abs( point.y );
    }
}
