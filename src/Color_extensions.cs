using UnityEngine;

/// <summary>
/// Color functions, like HSV, support for alpha values, etc.
/// </summary>
public static class Color_extensions
{
	/// <summary>
	/// Multiplies the alpha values of the color
	/// </summary>
	public static Color MulAlpha(this Color c, float f)
	{
		return new Color(c.r,c.g,c.b,c.a*f);
	}
	
	/// <summary>
	/// Alpha. Sets the alpha value of the color
	/// </summary>
	public static Color WithAlpha(this Color c, float f)
	{
		return new Color(c.r,c.g,c.b,f);
	}

	/// <summary>
	/// Returns the HSV values for this color
	/// </summary>
	public static Vector3 HSV(this Color c)
	{
		float h,s,v;
		
		var min = Mathf.Min(new float[]{c.r,c.g,c.b});
		var max = Mathf.Max(new float[]{c.r,c.g,c.b});
		var C = max - min;
		
		// Grays (within 1e-5) get hue and saturation 0, which also avoids dividing by a C or max
		// of 0.
		if(Vector2_extensions.CloseToZero(C))
			h=s=0;
		else
		{
			s = C/max;
			var rr =(((max - c.r)/6) + (C/2))/C;
			var rg =(((max - c.g)/6) + (C/2))/C;
			var rb =(((max - c.b)/6) + (C/2))/C;
			
			// Hue in 0..1 depends on which channel is largest. Example: pure red gives 0, pure
			// green 0.333.
			if(c.r==max)
				h = rb-rg;
			else if(c.g==max)
				h = 0.333333f + rr -rb;
			else
				h = 0.666667f + rg - rr;
			
			if(h<0)
				h++;
			else if(h>1)
				h--;
		}
		
		v=max;
		
		return new Vector3(h,s,v);
	}
	
	/// <summary>
	/// Multiplies the value of this color's HSV representation
	/// </summary>
	public static Color MulLuminosity(this Color c,float f)
	{
		var hsv = c.HSV();
		var h = hsv[0];
		var s = hsv[1];
		// v is not clamped, and FromHSV does not clamp either, so an f above 1 can push channels
		// above 1.
		var v = hsv[2] * f;
		return Misc.FromHSV(h,s,v,c.a);
	}
	
	/// <summary>
	/// Multiplies the saturation of this color's HSV representation
	/// </summary>
	public static Color MulSaturation(this Color c,float f)
	{
		var hsv = c.HSV();
		var h = hsv[0];
		var s = hsv[1]*f;
		var v = hsv[2];
		return Misc.FromHSV(h,s,v,c.a);
	}
}
