using UnityEngine;
using System;

/// <summary>
/// Vector2 extensions
/// </summary>
public static class Vector2_extensions
{
	/// <summary>
	/// Returns a boolean indicating whether or not the values are close to (0,0)
	/// </summary>
	public static bool CloseToZero(this Vector2 v)
	{
		return v.x.CloseToZero() && v.y.CloseToZero();
	}
	
	public static bool CloseToZero(this float f)
	{
		// Checked per component, below 1e-5.
		return Mathf.Abs(f) < 0.00001f;
	}

	/// <summary>
	/// Determines whether v has any NaN values
	/// </summary>
	public static bool IsNaN(this Vector2 v)
	{ return Single.IsNaN(v.x) || Single.IsNaN(v.y); }
	
	/// <summary>
	/// Multiplies each individual component directly
	/// </summary>
	public static Vector2 Mul(this Vector2 a, Vector2 b)
	{
		return new Vector2(a.x*b.x,a.y*b.y);
	}
	
	/// <summary>
	/// Returns a projection of this vector onto the given vector
	/// </summary>
	public static Vector2 Projected(this Vector2 a, Vector2 b)
	{
		// A zero b gives 0/0, so NaN components.
		return b * (Vector2.Dot(a,b) / Vector2.Dot(b,b));
	}
	
	/// <summary>
	/// Returns the CrossProduct of a and b
	/// </summary>
	public static float CrossProduct(this Vector2 a, Vector2 b)
	{
		// The z of the 3D cross product: positive when b is counterclockwise from a.
		return a.x * b.y - b.x * a.y;
	}

	/// <summary>
	/// Returns the direction of this vector, in radians
	/// </summary>
	public static float Radians(this Vector2 v)
	{ return Misc.ToRadians(v); }
	
	/// <summary>
	/// Returns the direction of this vector, in degrees
	/// </summary>
	public static float Degrees(this Vector2 v)
	{ return Misc.ToDegrees(v); }

	/// <summary>
	/// Gets the angle towards the destination, in radians
	/// </summary>
	public static float AngleTo(this Vector2 a, Vector2 b)
	{ return (b-a).Radians(); }

	/// <summary>
	/// Returns true if the distance (squared) between a and b is less than c (squared)
	/// </summary>
	public static bool DistanceLessThan(this Vector2 a, Vector2 b, float f)
	{
		Vector2 v = a - b;
		// Compares squares to avoid a square root; the sign of f does not matter.
		return v.x * v.x + v.y * v.y < f * f;
	}
	
	/// <summary>
	/// Returns true if the distance (squared) between a and b is greater than c (squared)
	/// </summary>
	public static bool DistanceGreaterThan(this Vector2 a, Vector2 b, float f)
	{
		Vector2 v = a - b;
		return v.x * v.x + v.y * v.y > f * f;
	}
	
	/// <summary>
	/// Returns true if the magnitude (squared) of this Vector2 is less than c (squared)
	/// </summary>
	public static bool MagnitudeLessThan(this Vector2 a, float f)
	{
		return a.x * a.x + a.y * a.y < f * f;
	}

	/// <summary>
	/// Rotates a vector about the origin by the given angle in radians
	/// </summary>
	public static Vector2 Rotated(this Vector2 v, float r)
	{
		// Just uses the 2x2 rotation matrix
		var sin = Mathf.Sin(r);
		var cos = Mathf.Cos(r);
		// Positive r turns counterclockwise.
		return new Vector2(v.x*cos-v.y*sin,v.x*sin+v.y*cos);
	}

	/// <summary>
	/// Rotates a vector about the given axis by the given angle in radians
	/// </summary>
	public static Vector2 RotatedAround(this Vector2 v, Vector2 axis, float r)
	{
		var sin = Mathf.Sin(r);
		var cos = Mathf.Cos(r);
		v -= axis;
		// Moves axis to the origin, rotates, then moves back.
		return new Vector2(v.x*cos-v.y*sin,v.x*sin+v.y*cos)+axis;
	}

	/// <summary>
	/// Returns a boolean indicating if the origin is closest to '_true' vs '_false'
	/// </summary>
	public static bool ClosestPoint(this Vector2 origin, Vector2 _true, Vector2 _false)
	{
		// measured from origin
		var x = _true.x - origin.x;
		var y = _true.y - origin.y;
		var u = _false.x - origin.x;
		var v = _false.y - origin.y;
		// Compares squared lengths; a tie returns false.
		return x*x+y*y < u*u+v*v;
	}
}
