/*
 * An axis-aligned 2D rectangle stored as four edges, with y growing upward so T is the larger y
 * and B the smaller. Constructors sort corner pairs or build the box from a centre and size,
 * queries test points and other boxes, and mutators grow the box in place. The ratio methods map
 * points to and from fractions of the box, and TranslatePointFrom chains them to carry a point
 * into another box.
 */
using System;
using UnityEngine;

public struct AABB {

    public readonly static AABB zero = new AABB ( 0, 0, 0, 0 );
    /// <summary>
    /// The argument order is L, R, T, B, so this box spans x 0..1 and y 0..1.
    /// </summary>
    public readonly static AABB unit = new AABB ( 0, 1, 1, 0 );
    public readonly static AABB unit_centered = new AABB ( -0.5f, 0.5f, 0.5f, -0.5f );
    /// <summary>
    /// Every edge is pushed out to infinity, so Contains accepts any finite point.
    /// </summary>
    public readonly static AABB infinite = new AABB (
        Single.NegativeInfinity, Single.PositiveInfinity,
        Single.PositiveInfinity, Single.NegativeInfinity );
    public readonly static AABB NaN = new AABB ( Single.NaN, Single.NaN, Single.NaN, Single.NaN );
    
    public float L, R, T, B;

    public AABB( float X=0f, float Y=0f ) {
        L = R = X;
        T = B = Y;
    }

    /// <summary>
    /// The two points may be any opposite corners, because Min and Max sort them: (3,1) and (1,4)
    /// give L 1, R 3, T 4, B 1.
    /// </summary>
    public AABB( Vector2 a, Vector2 b ) {
        L = Mathf.Min( a.x, b.x );
        R = Mathf.Max( a.x, b.x );
        T = Mathf.Max( a.y, b.y );
        B = Mathf.Min( a.y, b.y );
    }

    public AABB( Vector2 xy ) {
        L = R = xy.x;
        T = B = xy.y;
    }

    public AABB( Vector2 center, float radius ) {
        L   = center.x - radius;
        R   = center.x + radius;
        T   = center.y + radius;
        B   = center.y - radius;
    }

    /// <summary>
    /// R and T are measured from L and B: centre (2,2), width 4 and height 2 give L 0, R 4, B 1, T
    /// 3.
    /// </summary>
    public AABB( Vector2 center, float Width, float Height ) {
        L = center.x - Width * 0.5f;
        R = L + Width;
        B = center.y - Height * 0.5f;
        T = B + Height;
    }

    public AABB( float L, float R, float T, float B ) {
        this.L = L;
        this.R = R;
        this.T = T;
        this.B = B;
    }

    public Vector2 TL {
        get { return new Vector2( L, T ); }
        set { L = value.x; T = value.y; }
    }

    public Vector2 TR {
        get { return new Vector2( R, T ); }
        set { R = value.x; T = value.y; }
    }

    public Vector2 BL {
        get { return new Vector2( L, B ); }
        set { L = value.x; B = value.y; }
    }

    public Vector2 BR {
        get { return new Vector2( R, B ); }
        set { R = value.x; B = value.y; }
    }

    /// <summary>
    /// Corners run clockwise from the top-left, and any index outside 0..3 throws.
    /// </summary>
    public Vector2 this[int i] {
        get {
            switch ( i ) {
                case 0: return TL;
                case 1: return TR;
                case 2: return BR;
                case 3: return BL;
            }
            throw new IndexOutOfRangeException();
        }
    }

    public float Width  {
        get { return R - L; }
    }

    public float Height {
        get { return T - B; }
    }

    public Vector2 Center {
        get { return new Vector2( CenterX, CenterY ); }
    }

    public float CenterX {
        get { return (L+R) / 2; }
    }

    public float CenterY {
        get { return (T+B) / 2; }
    }

    public override string ToString ()
    {
        return "["+L+":"+R+","+B+":"+T+"]";
    }

    public void Zero() {
        L = 0;
        R = 0;
        T = 0;
        B = 0;
    }
    
    public void AddLocal( AABB that ) {
        L = Mathf.Min( L, that.L );
        R = Mathf.Max( R, that.R );
        T = Mathf.Max( T, that.T );
        B = Mathf.Min( B, that.B );
    }

    /// <summary>
    /// Each edge takes the tighter of the two boxes. When the boxes don't overlap, the result comes
    /// out inverted and its Width or Height is negative: x ranges 0..1 and 2..3 give L 2, R 1.
    /// </summary>
    public AABB GetOverlap( AABB b ) {
        AABB a;

        a.L = Mathf.Max( L, b.L );
        a.R = Mathf.Min( R, b.R );
        a.T = Mathf.Min( T, b.T );
        a.B = Mathf.Max( B, b.B );

        return a;
    }

    /// <summary>
    /// The comparisons are strict, so boxes that only share an edge or a corner still count as
    /// intersecting.
    /// </summary>
    public bool Intersects( AABB that ) {
        if ( that.L > this.R ) return false;
        if ( that.R < this.L ) return false;
        if ( that.T < this.B ) return false;
        if ( that.B > this.T ) return false;
        return true;
    }

    public bool Contains( Vector2 xy ) {
        if ( xy.x > R ) return false;
        if ( xy.x < L ) return false;
        if ( xy.y < B ) return false;
        if ( xy.y > T ) return false;
        return true;
    }

    public bool Contains( AABB that ) {
        if ( that.R > this.R ) return false;
        if ( that.L < this.L ) return false;
        if ( that.B < this.B ) return false;
        if ( that.T > this.T ) return false;
        return true;
    }

    public void ExpandToContain( Vector2 xy ) {
        L = Mathf.Min( L, xy.x );
        R = Mathf.Max( R, xy.x );
        T = Mathf.Max( T, xy.y );
        B = Mathf.Min( B, xy.y );
    }

    public void ExpandToContain( AABB that ) {
        L = Mathf.Min( L, that.L );
        R = Mathf.Max( R, that.R );
        T = Mathf.Max( T, that.T );
        B = Mathf.Min( B, that.B );
    }
    
    public void ExpandBy( float XY ) {
        ExpandBy ( XY, XY );
    }

    /// <summary>
    /// X and Y are the total growth, split half to each side: the unit box with ExpandBy(2, 0)
    /// gives L -1, R 2, and T and B stay unchanged. Negative values shrink the box.
    /// </summary>
    public void ExpandBy( float X, float Y ) {
        L -= X/2;
        R += X/2;
        B -= Y/2;
        T += Y/2;
    }

    public Vector2 AbsoluteToRatio( Vector2 xy ) {
        return AbsoluteToRatio( xy.x, xy.y );
    }

    /// <summary>
    /// Gives the point as a fraction of the box, measured from the bottom-left: with L 2, R 6, B 1,
    /// T 3, the point (4,2) maps to (0.5,0.5). A zero Width or Height makes the division give
    /// infinity or NaN.
    /// </summary>
    public Vector2 AbsoluteToRatio( float x, float y ) {
        return new Vector2( (x-L) / Width, (y-B) / Height );
    }

    public Vector2 RatioToAbsolute( Vector2 xy ) {
        return RatioToAbsolute( xy.x, xy.y );
    }

    public Vector2 RatioToAbsolute( float x, float y ) {
        return new Vector2( x * Width + L, y * Height + B );
    }

    public Vector2 TranslatePointFrom( AABB other, Vector2 xy ) {
        return RatioToAbsolute( other.AbsoluteToRatio( xy ) );
    }

    //==============================================================================
    //  OPERATOR OVERLOADS

    public static AABB operator *( AABB aabb, float m ) {
        return new AABB( aabb.L*m, aabb.R*m, aabb.T*m, aabb.B*m );
    }

    public static AABB operator /( AABB aabb, float d ) {
        return new AABB( aabb.L/d, aabb.R/d, aabb.T/d, aabb.B/d );
    }

    //==============================================================================
}
