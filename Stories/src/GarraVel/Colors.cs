/*
 * Named color constants plus Color extension methods. Because Color is a struct, each extension
 * edits and returns a copy, leaving the caller's value unchanged. The int converters pack channels
 * as 8-bit bytes, with alpha in the top byte for ARGB.
 */
using UnityEngine;

namespace GarraVel
{
	public static class Colors // тоже самое, что и UnityEngine.Color
	{
		public static readonly Color black					= new Color(0f, 0f, 0f);
		public static readonly Color blue					= new Color(0f, 0f, 1f);
		public static readonly Color clear					= new Color(0f, 0f, 0f, 0f);
		public static readonly Color cyan					= new Color(0f, 1f, 1f);
		public static readonly Color gray					= new Color(0.5f, 0.5f, 0.5f);
		public static readonly Color green					= new Color(0f, 1f, 0f);
		public static readonly Color grey					= Colors.gray;
		public static readonly Color magenta				= new Color(1f, 0f, 1f);
		public static readonly Color orange					= new Color(1f, 0.5f, 0f);
		public static readonly Color red					= new Color(1f, 0f, 0);
		public static readonly Color white					= new Color(1f, 1f, 1f);
		public static readonly Color yellow					= new Color(1f, 1f, 0f);


		public static Color Bright(this Color color)
		{
			// Adds 0.5 to each RGB channel without clamping, so (0.8, 0.2, 0) becomes (1.3, 0.7,
			// 0.5); alpha is kept.
			color.r += 0.5f;
			color.g	+= 0.5f;
			color.b	+= 0.5f;

			return color;
		}

		public static Color Dark(this Color color)
		{
			color.r	*= 0.5f;
			color.g	*= 0.5f;
			color.b	*= 0.5f;

			return color;
		}

		public static Color MultiplyRGB(this Color color, float value)
		{
			color.r	*= value;
			color.g	*= value;
			color.b	*= value;

			return color;
		}

		public static Color Transparent(this Color color)
		{
			color.a	= 0.0f;
			return color;
		}

		public static Color Transparent(this Color color, float alpha)
		{
			// Scales the existing alpha rather than setting it: 0.8 with alpha 0.5 gives 0.4.
			color.a	*= alpha;
			return color;
		}

		public static Color Opaque(this Color color)
		{
			color.a	= 1.0f;
			return color;
		}



		public static Color FromARGB(int value)
		{
			// The & 255 mask keeps each byte right even when the sign bit is set, since >> on a
			// negative int fills with ones.
			int  i = (int) (value >> 24 & 255);
			int  j = (int) (value >> 16 & 255);
			int  k = (int) (value >> 8 & 255);
			int  l = (int) (value & 255);
			return new Color(((float) j / 255f), ((float) k / 255f), ((float) l / 255f), ((float) i / 255f));
		}

		public static Color FromRGB(int value)
		{
			int  i = (int) (value >> 16 & 255);
			int  j = (int) (value >> 8 & 255);
			int  k = (int) (value & 255);
			return new Color(((float) i / 255f), ((float) j / 255f), ((float) k / 255f));
		}

		public static int ToARGB(this Color value)
		{
			// Rounds to nearest by adding 0.5 before truncating: 0.5 * 255 + 0.5 = 128.
			int i = (int) (value.a * 255f + 0.5f);
			int j = (int) (value.r * 255f + 0.5f);
			int k = (int) (value.g * 255f + 0.5f);
			int l = (int) (value.b * 255f + 0.5f);

			return (int) ((i & 255) << 24 | (j & 255) << 16 | (k & 255) << 8 | l & 255);
		}

		public static int ToRGB(this Color value)
		{
			// Same rounding as ToARGB, with alpha dropped and red in bits 16 to 23.
			int i = (int) (value.r * 255f + 0.5f);
			int j = (int) (value.g * 255f + 0.5f);
			int k = (int) (value.b * 255f + 0.5f);

			return (int) ((i & 255) << 16 | (j & 255) << 8 | k & 255);
		}
	}
}
