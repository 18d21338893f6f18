// Stand-in for the Unity engine (UnityEngine.Hash128): a 128-bit value made of four words,
// written as 32 hex digits (each word's bytes low first); Parse reads that text back and gives
// the all-zero (invalid) value for malformed text.
using System;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public struct Hash128 : IComparable, IComparable<Hash128>, IEquatable<Hash128>
	{
		private uint m_u32_0;
		private uint m_u32_1;
		private uint m_u32_2;
		private uint m_u32_3;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
		{
			m_u32_0 = u32_0; m_u32_1 = u32_1; m_u32_2 = u32_2; m_u32_3 = u32_3;
		}

		public bool isValid { get { return m_u32_0 != 0 || m_u32_1 != 0 || m_u32_2 != 0 || m_u32_3 != 0; } }

		public static Hash128 Parse(string hashString)
		{
			if (hashString == null || hashString.Length != 32) return new Hash128();
			uint[] words = new uint[4];
			for (int w = 0; w < 4; w++)
			{
				uint v = 0;
				for (int b = 0; b < 4; b++)
				{
					byte value;
					if (!byte.TryParse(hashString.Substring(w * 8 + b * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
						return new Hash128();
					v |= (uint)value << (8 * b);
				}
				words[w] = v;
			}
			return new Hash128(words[0], words[1], words[2], words[3]);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(32);
			foreach (uint v in new[] { m_u32_0, m_u32_1, m_u32_2, m_u32_3 })
				for (int b = 0; b < 4; b++) sb.Append(((v >> (8 * b)) & 0xFF).ToString("x2", CultureInfo.InvariantCulture));
			return sb.ToString();
		}

		public int CompareTo(Hash128 rhs)
		{
			int c = m_u32_0.CompareTo(rhs.m_u32_0);
			if (c == 0) c = m_u32_1.CompareTo(rhs.m_u32_1);
			if (c == 0) c = m_u32_2.CompareTo(rhs.m_u32_2);
			if (c == 0) c = m_u32_3.CompareTo(rhs.m_u32_3);
			return c;
		}

		public int CompareTo(object obj) { return obj is Hash128 ? CompareTo((Hash128)obj) : 1; }

		public bool Equals(Hash128 o) { return m_u32_0 == o.m_u32_0 && m_u32_1 == o.m_u32_1 && m_u32_2 == o.m_u32_2 && m_u32_3 == o.m_u32_3; }
		public override bool Equals(object obj) { return obj is Hash128 && Equals((Hash128)obj); }
		public override int GetHashCode() { return (int)(m_u32_0 ^ m_u32_1 ^ m_u32_2 ^ m_u32_3); }

		public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
		public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
	}
}
