using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A class of static methods and functions
/// </summary>
public static class Misc
{
	/// <summary>
	/// Swaps two variables
	/// </summary>
	public static void Swap<T>(ref T a, ref T b)
	{
		T t = a;
		a = b;
		b = t;
	}

	/// <summary>
	/// Copies an Array to a Array of a new size, retaining data, if possible.
	/// </summary>
	/// <param name="original">Array to copy from</param>
	/// <param name="newsize">New size of the array. Size of original, if unset</param>
	public static T[] CreateArray<T>(T[] original, int newsize=-1)
	{
		// A null original counts as empty; a negative newsize keeps the original length.
		int origsize = original==null ? 0 : original.Length;
		if(newsize < 0) newsize = origsize;
		var dest = new T[newsize];
		
		int count = Mathf.Min (newsize, origsize);
		while(count-->0)
			dest[count] = original[count];
		
		return dest;
	}

	public static Color LerpHSV(Color a, Color b, float t)
	{
		// Hue is lerped as a plain number, so 0.9 -> 0.1 passes through 0.5 rather than wrapping.
		t = Mathf.Clamp01(t);
		var aHSV = a.HSV();
		var bHSV = b.HSV();
		return FromHSV(
			Mathf.Lerp(aHSV[0],bHSV[0],t),
			Mathf.Lerp(aHSV[1],bHSV[1],t),
			Mathf.Lerp(aHSV[2],bHSV[2],t),
			Mathf.Lerp(a.a,b.a,t)
		);
	}

	public static Color LerpWithFlash(Color a, Color b, float t, float flashposition=0.5f)
	{
		// Goes a -> white -> b, reaching white at t = flashposition, with white's alpha lerped
		// between a and b. flashposition must be strictly between 0 and 1 to avoid dividing by
		// zero.
		var f = Color.white.WithAlpha(Mathf.Lerp(a.a,b.a,flashposition));
		if(t<flashposition)
			return Color.Lerp(a,f,t/flashposition);
		else
			return Color.Lerp(f,b,(t-flashposition)/(1-flashposition));
	}

	/// <summary>
	/// Returns an RGB color based on HSV values, which range from [0,1] each
	/// </summary>
	public static Color FromHSV(float H, float S, float V, float A=1f)
	{
		float r,g,b;
		if(S==0)
		{
			r=V;
			g=V;
			b=V;
		}
		else
		{
			// An H of 1 wraps to red. Otherwise the hue is split into six sectors, i = 0..5.
			if(H>=1)
				H = 0;
			else H *= 6;
			
			int i = (int)Mathf.Floor(H);
			float v1 = V * (1-S);
			float v2 = V * (1-S * (H-i));
			float v3 = V * (1-S * (1-(H-i)));
			
			switch(i) {
			// default covers sector 0 (and any i outside 1..5).
			default:
				r=V;
				g=v3;
				b=v1;
				break;
			case 1:
				r=v2;
				g=V;
				b=v1;
				break;
			case 2:
				r=v1;
				g=V;
				b=v3;
				break;
			case 3:
				r=v1;
				g=v2;
				b=V;
				break;
			case 4:
				r=v3;
				g=v1;
				b=V;
				break;
			case 5:
				r=V;
				g=v1;
				b=v2;
				break;
			}
		}
		return new Color(r,g,b,A);
	}
	
	public static Color FromHSV(Vector3 HSV, float A=1f)
	{ return FromHSV(HSV[0],HSV[1],HSV[2],A); }

	/// <summary>
	/// (frequency) Cycles/Second * (height) Height of wave / 2
	/// </summary>
	/// <param name="frequency">Cycles/Second</param>
	/// <param name="height">Height of wave (-1 to 1)</param>
	/// <param name="t">If Nan, use Game.timeElapsed</param>
	public static float SinWave(float frequency, float height, float t=Single.NaN)
	{
		if(Single.IsNaN(t)) t = Game.timeElapsed;
		// Shifted by -pi/2 so the wave is 0 at t=0 and peaks at height: frequency 1, t 0.5 gives
		// height.
		return (Mathf.Sin(t*frequency*Mathf.PI*2 - Mathf.PI/2)+1)*(height*0.5f);
	}

	/// <summary>
	/// Gives a sine wave from -1 to 1
	/// </summary>
	public static float SinWave2(float frequency, float height, float t=Single.NaN)
	{
		if(Single.IsNaN(t)) t = Game.timeElapsed;
		// Lowered by half the height, so the range is -height/2 to height/2.
		return SinWave(frequency,height,t+0.25f/frequency)-height*0.5f;
	}
	
	/// <summary>
	/// Returns the radian equivalent of the given degree
	/// </summary>
	public static float ToRadians(this float f)
	{
		return f * Mathf.Deg2Rad;
	}
	
	/// <summary>
	/// Returns the degree equivalent of the given radian.
	/// </summary>
	public static float ToDegrees(this float f)
	{
		return f * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Returns the degree direction of the given normal
	/// </summary>
	public static float ToDegrees(Vector2 v)
	{ return ToDegrees(ToRadians(v)); }
	
	/// <summary>
	/// Returns the direction of the given normal, in radians
	/// </summary>
	public static float ToRadians(Vector2 v)
	{ return Mathf.Atan2(-v.y,-v.x) + Mathf.PI; }
	
	/// <summary>
	/// Gets the current rotation used by the matrix
	/// </summary>
	public static float ToRadians(Matrix4x4 transform)
	{
		// Reads m00 and m10, the matrix's rotated X axis. Adding pi to Atan2 of the negated vector
		// gives 0 to 2pi instead of -pi to pi.
		return Mathf.Atan2(-transform[1],-transform[0]) + Mathf.PI;
	}
	
	/// <summary>
	/// Returns a normal in the direction of the radian value
	/// </summary>
	public static Vector2 ToNormal(this float r)
	{
		return new Vector2(Mathf.Cos(r),Mathf.Sin(r));
	}

	/// <summary>
	/// Returns a normal in the direction of the radian value, with the given magnitude
	/// </summary>
	public static Vector2 ToVector(this float magnitude, float r)
	{
		return ToNormal(r)*magnitude;
	}

	/// <summary>
	/// Returns the angle, in which a given ray would bounce if intersecting a surface pointing in the given direction
	/// </summary>
	public static Vector2 BounceNormal(Vector2 ray, Vector2 surface_normal)
	{
		// Reflects ray about the surface; surface_normal must be unit length.
		return 2 * Vector2.Dot(-ray, surface_normal) * surface_normal + ray;
	}

	//---------- Math shortcuts --------------------------
	
	public static float sq(this float f)
	{ return f*f; }
	
	public static float abs(this float f)
	{ return Mathf.Abs(f); }
	
	public static float sign(this float f)
	{ return Mathf.Sign(f); }
	
	//---------- Math shortcuts (float) ------------------
	
	public static float min(float a, float b)
	{ return Mathf.Min(a,b); }
	
	public static float max(float a, float b)
	{ return Mathf.Max(a,b); }
	
	/// <summary>
	/// Returns the argument which has the lowest value, even if it is negative
	/// </summary>
	public static float minabs(float a, float b)
	{
		// On a tie, a is returned.
		return abs(a)<=abs(b) ? a : b;
	}
	
	/// <summary>
	/// Returns the argument which has the highest value, even if it's negative
	/// </summary>
	public static float maxabs(float a, float b)
	{
		return abs(a)>=abs(b) ? a : b;
	}
	
	/// <summary>
	/// Lerps in radians, going the shortest distance around a circle in either direction
	/// </summary>
	public static float LerpRadians(float from, float to, float t)
	{
		t = Mathf.Clamp01(t);
		
		return Mathf.Deg2Rad*Mathf.LerpAngle(Mathf.Rad2Deg*from,Mathf.Rad2Deg*to, t);
	}
	
	/// <summary>
	/// Moves an angle, in radians, towards another by at most the given distance. The result is in the range [0-pi*2)
	/// </summary>
	public static float MoveRadians(float from, float to, float dist)
	{
		var delta = DeltaRadians(from,to);
		// Never overshoots: the step is capped at the remaining shortest difference. Example: from
		// 0.1 to 6.2 with dist 1 steps by about -0.183 and returns 6.2.
		return RoundRadians(from + min(dist.abs(),delta.abs())*(delta.sign()));
	}
	
	/// <summary>
	/// Shortest signed difference, -pi to pi, via Mathf.DeltaAngle.
	/// </summary>
	public static float DeltaRadians(float a, float b)
	{ return ToRadians(Mathf.DeltaAngle(ToDegrees(a), ToDegrees(b))); }
	
	public static float RoundRadians(this float r)
	{
		// % keeps the sign, so negatives are shifted up: -0.5 becomes about 5.783.
		r %= Mathf.PI*2;
		if(r<0) r+=Mathf.PI*2;
		return r;
	}
	
	//---------- Other extensions ------------------------
	
	/// <summary>
	/// Removes the item at the given index, moving the top item into its space.
	/// </summary>
	public static void RemoveAt_Unordered<T>(this List<T> list, int index)
	{
		// O(1) but changes order. Removing the last item works; an empty list throws.
		list[index] = list[list.Count-1];
		list.RemoveAt(list.Count-1);
	}

	/// <summary>
	/// Returns the Dictionary as a List, where "key" is kept: value
	/// </summary>
	public static List<T> ToList<K,T>(this Dictionary<K,T> dict)
	{
		// Order follows the dictionary's enumeration order.
		List<T> list = new List<T>(dict.Count);
		foreach(var pair in dict)
			list.Add(pair.Value);
		return list;
	}
	
	public static T[] ToArray<K,T>(this Dictionary<K,T> dict)
	{
		var array = new T[dict.Count];
		var i = 0;
		foreach(var pair in dict)
			array[i++] = pair.Value;
		return array;
	}

	/// <summary>
	/// Returns the Dictionary as a list of keys, where "key (of key: value)" is kept
	/// </summary>
	public static List<K> ToList_keys<K,T>(this Dictionary<K,T> dict)
	{
		List<K> list = new List<K>(dict.Count);
		foreach(var pair in dict)
			list.Add(pair.Key);
		return list;
	}
	
	public static K[] ToArray_key<K,T>(this Dictionary<K,T> dict)
	{
		var array = new K[dict.Count];
		var i = 0;
		foreach(var pair in dict)
			array[i++] = pair.Key;
		return array;
	}
}
