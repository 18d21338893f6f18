/*
 * Converts between Unity Color values and six-digit hexadecimal RGB strings, dropping alpha on the
 * way out and setting it to 1 on the way in.
 */
using System;
using UnityEngine;

namespace GarraVel
{
	public static class ColorExtensions
	{
		/// <summary>
		/// Each channel is scaled to 0..255 and truncated, not rounded: r = 0.5 gives 127.5, then
		/// 127, written as 7F.
		/// </summary>
		public static string ToHex (this Color color)
		{
			return ((int) (color.r * 255f)).ToString ("X2") +
			       ((int) (color.g * 255f)).ToString ("X2") +
			       ((int) (color.b * 255f)).ToString ("X2");
		}

		public static Color ToColor (this string hex)
		{
			// A seven-character string loses its first character, whatever it is, to allow a
			// leading #. Any length other than six returns the blue plus red fallback instead of
			// throwing, while non-hex digits make Convert.ToInt32 throw FormatException.
			if (hex.Length == 7)
				hex = hex.Substring (1);
			if (hex.Length != 6)
				return Color.blue + Color.red;
			int hexInt_r = Convert.ToInt32 (hex.Substring (0, 2), 16);
			int hexInt_g = Convert.ToInt32 (hex.Substring (2, 2), 16);
			int hexInt_b = Convert.ToInt32 (hex.Substring (4, 2), 16);
			Color color = new Color (hexInt_r / 255f, hexInt_g / 255f, hexInt_b / 255f, 1f);
			return color;
		}
	}
}
