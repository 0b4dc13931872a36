/*
 * A 2D circle held as a centre and a radius, which can be moved by an offset or by a matrix.
 */
using UnityEngine;

public struct Circle {

    /// <summary>
    /// Radius 0.5 at the origin, so the diameter is one.
    /// </summary>
    public readonly static Circle one = new Circle( Vector2.zero, 0.5f );

    //==============================================================================

    public Vector2 center;

    public float radius;

    //==============================================================================

    public Circle( Vector2 center_, float radius_ ) {
        center = center_;
        radius = radius_;
    }

    //==============================================================================

    public float x {
        get { return center.x; }
        set { center.x = value; }
    }

    public float y {
        get { return center.y; }
        set { center.y = value; }
    }

    public float diameter {
        set { radius = value * 0.5f; }
        get { return radius * 2f; }
    }

    //==============================================================================

    public void Translate( Vector2 xy ) {
        center += xy;
    }
    
    /// <summary>
    /// The full matrix moves the centre, but the radius is scaled only by the length of the x and y
    /// parts of the matrix's first column. Rotation therefore leaves the radius unchanged, and a
    /// non-uniform scale is reduced to its x factor.
    /// </summary>
    public void Transform( Matrix4x4 m ) {
        center = m.MultiplyPoint( center );

        Vector2 sx = new Vector2( m[0],m[1] );

        radius *= sx.magnitude;
    }
    
    /// <summary>
    /// Uses the same mapping as Transform but returns a new circle and leaves this one untouched.
    /// </summary>
    public Circle Transformed( Matrix4x4 m ) {
        return new Circle( m.MultiplyPoint( center ), radius * new Vector2( m[0], m[1] ).magnitude );
    }

    //==============================================================================

    public Vector2 EdgePoint( float r ) {
        return center + Misc.ToNormal( r ) * radius;
    }

    //==============================================================================

}
