using UnityEngine;

/// <summary>
/// Provides a few lerp functions including linear and several easing functions
/// </summary>
public class Lerp
{
	public enum Function
	{
		Linear,
		Cubic,
		Exponential,
		Quadratic,
		Sine,
	}

	/// <summary>
	/// Maps a Function to its 0-&gt;1 curve; a new enum member needs a case here or this throws.
	/// </summary>
	public static float Execute(Function f, float t)
	{
#pragma warning disable
		switch(f)
		{
			case Function.Linear:
				return Linear(t,0,1);
			case Function.Cubic:
				return cubicInOut(t);
			case Function.Exponential:
				return exponentialInOut(t);
			case Function.Quadratic:
				return quadraticInOut(t);
			case Function.Sine:
				return sineInOut(t);
		}
		throw new System.NotImplementedException();
#pragma warning restore
	}

	/// <summary>
	/// The curve output is rescaled to a-&gt;b; t below 0 or above 1 gives the value at 0 or 1.
	/// </summary>
	public static float Execute(Function f, float t, float a, float b)
	{
		return Linear(Execute(f,t),a,b);
	}
	
	/// <summary>
	/// Converts a value from a given range to (0-1).
	/// </summary>
	public static float Normalize(float value, float min, float max)
	{
		// With min > max the result is flipped, so Normalize(1, 4, 0) = 0.75, the same as
		// (1-4)/(0-4).
		if(min<max)
			return Mathf.Clamp01((value-min)/(max-min));
		else if(min==max)
			return value<min ? 0f : 1f;
		else
			return 1f-Mathf.Clamp01((value-max)/(min-max));;
	}
	
	/// <summary>
	/// Makes any value within a given range. The range is a [b).
	/// </summary>
	public static float Tile(float value, float min, float max)
	{
		float range = max-min;
		value -= min;
		// C# % keeps the sign of value, so negatives are shifted up by one range: Tile(-1, 0, 360)
		// = 359. A zero range gives NaN.
		value %= range;
		if(value<0)
			value += range;
		return value + min;
	}
	
	/// <summary>
	/// Gets the shortest vector between two unit-scale points: a and b. The range is [-0.5,0.5]
	/// </summary>
	/// <param name="a">The start of the vector</param>
	/// <param name="b">The end of the vector</param>
	public static float NearestUnitDistance(float a, float b)
	{
		a %= 1;
		b %= 1;
		// Example: a=0.9, b=0.1 gives diff -0.8, returned as 0.2 (forward across the wrap).
		var diff = b - a;
		
		if(Mathf.Abs(diff) > 0.5f)
			return diff - Mathf.Sign (diff);
		else
			return diff;
	}

	/// <summary>
	/// t: 0 -> 1. Returns the range [0,1], after 0.5 it, it goes backwards towards zero.
	/// </summary>
	public static float thereAndBack(float t)
	{
		t = Mathf.Clamp01(t);
		// Example: t=0.75 becomes 1.5, then 0.5.
		t *= 2;
		if(t>1)
			t = 2-t;
		
		return Mathf.Max(0,t);
	}

	/// <summary>
	/// Linearly interpolates between a and b by t
	/// </summary>
	/// <param name="t">Percent</param>
	/// <param name="a">Bottom value</param>
	/// <param name="b">Top value</param>
	public static float Linear(float t, float a=0, float b=1)
	{
		t = Mathf.Clamp01(t);
		return t*(b-a)+a;
	}

	/// <summary>
	/// Cubic ease in-out. t and retval: 0->1
	/// </summary>
	public static float cubicInOut(float t, float a, float b)
	{ return Linear(cubicInOut(t),a,b); }

	/// <summary>
	/// Cubic ease in-out. t and retval: 0->1
	/// </summary>
	public static float cubicInOut(float t)
	{
		t = Mathf.Clamp01(t);
		// Both halves give 0.5 at t=0.5, so the curve is continuous.
		return t < 0.5f ? 4 * t * t * t : 0.5f*Mathf.Pow((2 * t - 2), 3) + 1;
	}
	
	/// <summary>
	/// Exponential ease in-out. t and retval: 0->1
	/// </summary>
	public static float exponentialInOut(float t)
	{
		// There is no clamp here. The explicit 0 and 1 branches pin the ends, since 0.5*2^-10 is
		// not exactly 0.
		return t < 0.5f
			? t <= 0f ? 0f : 0.5f * Mathf.Pow(2f, 20f*t - 10f)
			: t >= 1f ? 1f : -0.5f * Mathf.Pow(2f, 10f - t * 20f) + 1f;
	}
	
	/// <summary>
	/// Exponential ease in-out. t: 0->1, ret: a->b
	/// </summary>
	public static float exponentialInOut(float t, float a, float b)
	{ return Linear(exponentialInOut(t),a,b); }

	/// <summary>
	/// Quadratic ease in-out (add a,b to convert it from t=0->1, r=a->b)
	/// </summary>
	public static float quadraticInOut(float t)
	{
		t = Mathf.Clamp01(t);
		var r = 2*t*t;
		// The second half mirrors the first: at t=0.5 both give 0.5, and at t=1 it gives 1.
		return t < 0.5f ? r : -r + 4*t - 1;
	}

	/// <summary>
	/// Quadratic ease in-out (add a,b to convert it from t=0->1, r=a->b)
	/// </summary>
	public static float quadraticInOut(float t, float a, float b)
	{ return Linear(quadraticInOut(t),a,b); }

	public const float PI=3.14159265f;
	
	/// <summary>
	/// Sine wave ease-in-out (add a,b to convert it from t=0->1, r=a->b)
	/// </summary>
	public static float sineInOut(float t)
	{
		t = Mathf.Clamp01(t);
		return -0.5f * (Mathf.Cos(PI*t) - 1);
	}
	
	/// <summary>
	/// Sine wave ease-in-out
	/// </summary>
	/// <param name="t">t=0->1</param>
	/// <param name="a">a->b</param>
	/// <param name="b">a->b</param>
	public static float sineInOut(float t, float a, float b)
	{ return Linear(sineInOut(t),a,b); }
	
	/// <summary>
	/// Sine in, linear out
	/// </summary>
	public static float sineInLinearOut(float t)
	{
		t = Mathf.Clamp01(t);
		// Starts at 0 with zero slope and ends at 1 with slope pi/2, not flat.
		return Mathf.Cos((t-2)*Mathf.PI/2) + 1;
	}
	
	/// <summary>
	/// Sine in, linear out
	/// </summary>
	public static float sineInLinearOut(float t,float a, float b)
	{ return Linear(sineInLinearOut(t),a,b); }
}
