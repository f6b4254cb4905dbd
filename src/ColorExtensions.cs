/*
 * Color helpers built on UnityEngine.Color: an immutable HSV wrapper that converts to and from
 * Color implicitly, plus extensions that return a copy of a Color or Color32 with one channel
 * replaced or transformed. Every method builds a new value and leaves its input unchanged, so
 * calls can be chained, e.g. c.ToHSV().V(v => v * 0.5f).ToRGB(). RootParent walks a Transform up
 * to the top of its hierarchy.
 */
using System;
using UnityEngine;

public static class ColorExtensions
{
	/// <summary>
	/// Holds hue, saturation, value and alpha as separate floats; the channel methods return a new
	/// instance, so a shared HSVColor is never altered.
	/// </summary>
	public class HSVColor
	{
		public readonly float h;
		public readonly float s;
		public readonly float v;
		public readonly float a;

		public static implicit operator Color(HSVColor src)
		{
			// HSVToRGB produces an opaque colour, so the stored alpha is put back with A.
			return Color.HSVToRGB(src.h, src.s, src.v).A(src.a);
		}

		/// <summary>
		/// The function is applied to the current hue and nothing is clamped here, e.g. H(x =&gt; x
		/// + 0.1f) turns a hue of 0.95 into 1.05.
		/// </summary>
		public HSVColor H(Func<float, float> op)
		{
			return new HSVColor(op(h), s, v, a);
		}

		public HSVColor S(Func<float, float> op)
		{
			return new HSVColor(h, op(s), v, a);
		}

		public HSVColor V(Func<float, float> op)
		{
			return new HSVColor(h, s, op(v), a);
		}

		public HSVColor A(Func<float, float> op)
		{
			return new HSVColor(h, s, v, op(a));
		}

		public static implicit operator HSVColor(Color src)
		{
			Color.RGBToHSV(src, out var h, out var s, out var v);
			return new HSVColor(h, s, v, src.a);
		}

		public HSVColor(float h, float s, float v, float a)
		{
			this.h = h;
			this.s = s;
			this.v = v;
			this.a = a;
		}
	}

	/// <summary>
	/// Returns through the implicit Color to HSVColor conversion; ToRGB uses the reverse one.
	/// </summary>
	public static HSVColor ToHSV(this Color color)
	{
		return color;
	}

	public static Color ToRGB(this HSVColor color)
	{
		return color;
	}

	/// <summary>
	/// Follows parent links until one is missing; a transform with no parent returns itself.
	/// </summary>
	public static Transform RootParent(this Transform transform)
	{
		while (true)
		{
			var parent = transform.parent;
			if (!parent) return transform;
			transform = parent;
		}
	}

	/// <summary>
	/// Overloads taking a float set the channel outright; those taking a function map the old
	/// value.
	/// </summary>
	public static Color R(this UnityEngine.Color src, float value)
	{
		return new UnityEngine.Color(value, src.g, src.b, src.a);
	}

	public static Color G(this UnityEngine.Color src, float value)
	{
		return new UnityEngine.Color(src.r, value, src.b, src.a);
	}

	public static Color B(this UnityEngine.Color src, float value)
	{
		return new UnityEngine.Color(src.r, src.g, value, src.a);
	}

	public static Color A(this UnityEngine.Color src, float value)
	{
		return new UnityEngine.Color(src.r, src.g, src.b, value);
	}

	public static Color R(this UnityEngine.Color src, Func<float, float> op)
	{
		return new UnityEngine.Color(op(src.r), src.g, src.b, src.a);
	}

	public static Color G(this UnityEngine.Color src, Func<float, float> op)
	{
		return new UnityEngine.Color(src.r, op(src.g), src.b, src.a);
	}

	public static Color B(this UnityEngine.Color src, Func<float, float> op)
	{
		return new UnityEngine.Color(src.r, src.g, op(src.b), src.a);
	}

	public static Color A(this UnityEngine.Color src, Func<float, float> op)
	{
		return new UnityEngine.Color(src.r, src.g, src.b, op(src.a));
	}

	/// <summary>
	/// Color32 versions take bytes (0 to 255) and only replace a channel.
	/// </summary>
	public static Color32 R(this UnityEngine.Color32 src, byte value)
	{
		return new UnityEngine.Color32(value, src.g, src.b, src.a);
	}

	public static Color32 G(this UnityEngine.Color32 src, byte value)
	{
		return new UnityEngine.Color32(src.r, value, src.b, src.a);
	}

	public static Color32 B(this UnityEngine.Color32 src, byte value)
	{
		return new UnityEngine.Color32(src.r, src.g, value, src.a);
	}

	public static Color32 A(this UnityEngine.Color32 src, byte value)
	{
		return new UnityEngine.Color32(src.r, src.g, src.b, value);
	}
}
