using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Static helpers for loosely typed data: random strings, MD5 hashing, XOR scrambling, tolerant
	/// conversions of dictionary and list values, null-tolerant delegate calls and deep copies.
	/// </summary>
	public static class DataUtils
	{
		#region Random

		/// <summary>
		/// Generates string with random alpha-numeric characters.
		/// </summary>    
		public static string GenerateRandomAlphaNumericString(int length, bool numeric = true, bool lowerCase = true, bool upperCase = true)
		{
			// Sizes the array exactly for the enabled groups, so the fill loops below never run
			// past its end. With every flag false the set is empty and GenerateRandomString cannot
			// pick a character.
			int setLength = (numeric ? 10 : 0) + (lowerCase ? 26 : 0) + (upperCase ? 26 : 0);
			var charsSet = new char[setLength];
			int charsSetLength = 0;

			if (numeric) //0 to 9
			{
				// The order digits, lower case, upper case only fixes where each character sits in
				// the array; each one is still picked with equal chance.
				for (char i = '0'; i <= '9'; i++)
				{
					charsSet[charsSetLength++] = i;
				}
			}

			if (lowerCase) //Lower case a to z
			{
				for (char i = 'a'; i <= 'z'; i++)
				{
					charsSet[charsSetLength++] = i;
				}
			}

			if (upperCase) //Upper case A to Z
			{
				for (char i = 'A'; i <= 'Z'; i++)
				{
					charsSet[charsSetLength++] = i;
				}
			}

			return GenerateRandomString(charsSet, length);
		}

		/// <summary>
		/// Generates string with random characters from charsSet array.
		/// </summary>    
		public static string GenerateRandomString(char[] charsSet, int length)
		{
			// A zero or negative length throws instead of returning an empty string, so callers
			// must ask for at least one character.
			if (length <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(length));
			}

			var stringBuilder = new StringBuilder(length);

			for (var i = 0; i < length; i++)
			{
				// The int overload of UnityEngine.Random.Range excludes the upper bound, so the
				// index stays in 0..Length-1. It uses Unity's shared generator, so the result is
				// not suitable where unpredictable values are needed.
				var itemIndex = UnityEngine.Random.Range(0, charsSet.Length);

				stringBuilder.Append(charsSet[itemIndex]);
			}

			return stringBuilder.ToString();
		}

		#endregion Random

		#region BytesToString

		/// <summary>
		/// Computes MD5 hash of string, then converts array bytes to string.
		/// </summary>
		public static string CalculateHashMD5(string value)
		{
			// Hashes the UTF-8 bytes, so the same text gives the same hash on every platform; the
			// result is always lower-case hex.
			return CalculateHashMD5(Encoding.UTF8.GetBytes(value));
		}

		/// <summary>
		/// Computes MD5 hash of bytes array, then converts array bytes to string. 
		/// </summary>
		public static string CalculateHashMD5(byte[] value, bool uppercase = false)
		{
			// The MD5 instance is created on every call and never disposed.
			var md5 = MD5.Create();
			return BytesToHexString(md5.ComputeHash(value), uppercase);
		}

		/// <summary>
		/// Converts array bytes to string. 
		/// </summary>        
		public static string BytesToHexString(byte[] value, bool uppercase = false)
		{
			// Each byte becomes exactly two hex digits, so the output length is twice the input
			// length, e.g. 16 MD5 bytes give 32 characters.
			var builder = new StringBuilder(value.Length * 2);
			var hex = uppercase ? "X2" : "x2";

			foreach (var b in value)
			{
				// The digits are passed as a format string; this works only because hex digits
				// contain no braces.
				builder.AppendFormat(b.ToString(hex));
			}

			return builder.ToString();
		}

		#endregion BytesToString

		#region Encryption

		/// <summary>
		/// Performs XOR encryption or decoding using provided key.
		/// </summary>
		/// <param name="data">Data to encrypt\decrypt.</param>
		/// <param name="key">Xor key.</param>        
		public static void XorData(byte[] data, byte[] key)
		{
			// Applying the same key a second time restores the data, so one method both scrambles
			// and unscrambles. The array is changed in place.
			int keyIndex = 0;

			for (int i = 0; i < data.Length; ++i)
			{
				data[i] ^= key[keyIndex];
				// Wraps the key around, e.g. with a 3-byte key, data bytes 0..5 use key bytes
				// 0,1,2,0,1,2. An empty key makes the first access throw.
				keyIndex = ++keyIndex % key.Length;
			}
		}

		/// <summary>
		/// Computes MD5 hash of string, then converts array bytes to Hash128.
		/// </summary>        
		public static Hash128 CalculateHash128(string value)
		{
			return CalculateHash128FromMD5(CalculateHashMD5(value));
		}

		/// <summary>
		/// Computes MD5 hash of bytes array, then converts array bytes to Hash128. 
		/// </summary>        
		public static Hash128 CalculateHash128(byte[] value)
		{
			return CalculateHash128FromMD5(CalculateHashMD5(value));
		}

		/// <summary>
		/// Relies on the input being exactly 32 ASCII hex characters, which CalculateHashMD5 always
		/// yields; reads past offset 31 would throw.
		/// </summary>
		private static Hash128 CalculateHash128FromMD5(string md5str)
		{
			//Casting to Hash128
			var md5strBytes = Encoding.ASCII.GetBytes(md5str);

			// XOR-folds the 32 character bytes, read as eight 4-byte words, into four words, so
			// the Hash128 comes from the hex text and not from the raw 16 digest bytes.
			return new Hash128(
				BitConverter.ToUInt32(md5strBytes, 0) ^ BitConverter.ToUInt32(md5strBytes, 4),
				BitConverter.ToUInt32(md5strBytes, 8) ^ BitConverter.ToUInt32(md5strBytes, 12),
				BitConverter.ToUInt32(md5strBytes, 16) ^ BitConverter.ToUInt32(md5strBytes, 20),
				BitConverter.ToUInt32(md5strBytes, 24) ^ BitConverter.ToUInt32(md5strBytes, 28)
				);
		}

		/// <summary>
		/// Performs XOR encryption or decoding using provided key.
		/// </summary>
		/// <param name="data">Data to encrypt\decrypt.</param>
		/// <param name="key">Enumerator of xor key bytes.</param>        
		public static void XorData(byte[] data, IEnumerator<byte> key)
		{
			// The enumerator is consumed and reset across calls, so its position is carried from
			// one call to the next; keys that cannot Reset throw once they run out.
			for (int i = 0; i < data.Length; ++i)
			{
				if (!key.MoveNext())
				{
					// Reset restarts the key when it runs out; the second MoveNext failing means
					// the key has no bytes at all.
					key.Reset();
					if (!key.MoveNext())
					{
						throw new ArgumentException("Key is empty.");
					}
				}

				data[i] ^= key.Current;
			}
		}

		#endregion Encryption

		#region SafeAccess

		/// <summary>
		/// Determines whether the value is any number.
		/// </summary>
		/// <returns>
		/// Returns true if value is a number.
		/// </returns>
		public static bool IsNumber(this object value)
		{
			// Only built-in numeric types count; numeric strings, bool, char and enums return
			// false.
			if (value == null) return false;

			// If its of type byte, decimal,double,short,int,long,sbyte,float,uint,ulong,ushort return true, else false.
			return value is sbyte
				|| value is byte
				|| value is short
				|| value is ushort
				|| value is int
				|| value is uint
				|| value is long
				|| value is ulong
				|| value is float
				|| value is double
				|| value is decimal;
		}

		private const string TRUE_STRING = "true";
		private const string FALSE_STRING = "false";
		private const string VALID_NUMBER_CHARACTERS = "+-.0123456789eE";

		/// <summary>
		/// Safely converts an object to boolean value.
		/// </summary>
		/// <param name="value">Object to convert.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Boolean representation of object value or defaultValue in case of error.
		/// </returns>
		public static bool SafeToBoolean(this object value, bool defaultValue = false)
		{
			if (value == null)
			{
				return defaultValue;
			}

			if (value is string)
			{
				string strValue = (string)value;
				// The case-insensitive "true"/"false" match is tried first; other strings fall
				// through to the checks below, which strings never satisfy, so "1" or "yes" yield
				// defaultValue.
				if (string.Equals(TRUE_STRING, strValue, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
				else if (string.Equals(FALSE_STRING, strValue, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}

			if (value is bool)
			{
				return (bool)value;
			}

			if(IsNumber(value))
			{
				// Any number other than zero is true, e.g. 0.5 gives true. A value too small to
				// show as a float, such as 1e-50, becomes 0f and so gives false.
				float number = SafeToFloat(value, 0f);
				return number != 0f;
			}
            
            return defaultValue;
		}

		/// <summary>
		/// Safely converts an object to string.
		/// </summary>
		/// <param name="value">Object to convert.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// String representation of object value or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// </returns>
		public static string SafeToString(this object value, string defaultValue = null)
		{
			if (value == null)
			{
				return defaultValue;
			}

			if (value is string)
			{
				return (string)value;
			}
			else
			{
				// Uses the current culture's formatting, so decimal numbers may print differently
				// on different devices.
				return value.ToString();
			}
		}

		/// <summary>
		/// Safely converts an object to byte.
		/// </summary>
		/// <param name="value">Object to convert.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Byte representation of object value or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then 0 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then 0 will be returned.
		/// If value is float 42.42f then 42 will be returned.
		/// </returns>
		public static byte SafeToByte(this object value, byte defaultValue = 0)
		{
			if (value == null)
			{
				return defaultValue;
			}

			try
			{
				// The first attempt handles integer types and integer strings directly.
				return Convert.ToByte(value);
			}
			catch (Exception)
			{
			}

			// The fallback goes through double so strings like "42.7" still convert.
			// Convert.ToByte rounds to nearest (half to even), so 42.7 gives 43, not the truncated
			// 42.
			try
			{
				return Convert.ToByte(Convert.ToDouble(value));
			}
			catch (OverflowException)
			{
				// An out-of-range value clamps to the type's limit from its sign instead of
				// falling back to the default, e.g. "300" gives 255 and "-5" gives 0.
				return HandleOverflowException(value, defaultValue, byte.MinValue, byte.MaxValue);
			}
			catch (Exception)
			{
			}

			return defaultValue;
		}

		/// <summary>
		/// Safely converts an object to signed int.
		/// </summary>
		/// <param name="value">Object to convert.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Signed int representation of object value or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then -42 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then -42 will be returned.
		/// If value is float 42.42f then 42 will be returned.
		/// </returns>
		public static int SafeToInt(this object value, int defaultValue = 0)
		{
			if (value == null)
			{
				return defaultValue;
			}

			try
			{
				// Values of type bool are accepted here, so true gives 1.
				return Convert.ToInt32(value);
			}
			catch (Exception)
			{
			}

			try
			{
				// Fractions round rather than truncate, e.g. 2.5 gives 2 and 3.5 gives 4.
				return Convert.ToInt32(Convert.ToDouble(value));
			}
			catch (OverflowException)
			{
				// Out-of-range values clamp, e.g. 3e9 gives int.MaxValue. NaN also overflows and,
				// being not greater than zero, gives int.MinValue.
				return HandleOverflowException(value, defaultValue, int.MinValue, int.MaxValue);
			}
			catch (Exception)
			{
			}

			return defaultValue;
		}

		/// <summary>
		/// Safely converts an object to unsigned int.
		/// </summary>
		/// <param name="value">Object to convert.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Unsigned int representation of object value or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then 0 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then 0 will be returned.
		/// If value is float 42.42f then 42 will be returned.
		/// </returns>
		public static uint SafeToUnsignedInt(this object value, uint defaultValue = 0U)
		{
			if (value == null)
			{
				return defaultValue;
			}

			try
			{
				// A negative integer overflows here and then again on the double path, so it
				// clamps to 0 rather than returning defaultValue.
				return Convert.ToUInt32(value);
			}
			catch (Exception)
			{
			}

			try
			{
				return Convert.ToUInt32(Convert.ToDouble(value));
			}
			catch (OverflowException)
			{
				return HandleOverflowException(value, defaultValue, uint.MinValue, uint.MaxValue);
			}
			catch (Exception)
			{
			}

			return defaultValue;
		}

		/// <summary>
		/// Safely converts an object to signed long.
		/// </summary>
		/// <param name="value">Object to convert.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Signed long representation of object value or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then -42 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then -42 will be returned.
		/// If value is float 42.42f then 42 will be returned.
		/// </returns>
		public static long SafeToLong(this object value, long defaultValue = 0L)
		{
			if (value == null)
			{
				return defaultValue;
			}

			try
			{
				return Convert.ToInt64(value);
			}
			catch (Exception)
			{
			}

			try
			{
				// Doubles only carry 53 bits of mantissa, so longs from fractional strings near
				// the limits lose precision.
				return Convert.ToInt64(Convert.ToDouble(value));
			}
			catch (OverflowException)
			{
				return HandleOverflowException(value, defaultValue, long.MinValue, long.MaxValue);
			}
			catch (Exception)
			{
			}

			return defaultValue;
		}

		/// <summary>
		/// Safely converts an object to unsigned long.
		/// </summary>
		/// <param name="value">Object to convert.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Unsigned long representation of object value or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then 0 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then 0 will be returned.
		/// If value is float 42.42f then 42 will be returned.
		/// </returns>
		public static ulong SafeToUnsignedLong(this object value, ulong defaultValue = 0UL)
		{
			if (value == null)
			{
				return defaultValue;
			}

			try
			{
				return Convert.ToUInt64(value);
			}
			catch (Exception)
			{
			}

			try
			{
				// Negative values such as "-42" overflow and clamp to 0, as the summary shows.
				return Convert.ToUInt64(Convert.ToDouble(value));
			}
			catch (OverflowException)
			{
				return HandleOverflowException(value, defaultValue, ulong.MinValue, ulong.MaxValue);
			}
			catch (Exception)
			{
			}

			return defaultValue;
		}

		/// <summary>
		/// Safely converts an object to float.
		/// </summary>
		/// <param name="value">Object to convert.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Float representation of object value or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then -42 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then -42.42f will be returned.
		/// If value is float 42.42f then 42.42f will be returned.
		/// </returns>
		public static float SafeToFloat(this object value, float defaultValue = 0f)
		{
			if (value == null)
			{
				return defaultValue;
			}

			try
			{
				// Only one attempt; string parsing follows the current culture's decimal
				// separator, so "42.42" may fail on devices whose culture uses a comma.
				return Convert.ToSingle(value);
			}
			catch (OverflowException)
			{
				// A string such as "1e40" overflows float and clamps to float.MaxValue; a leading
				// '-' clamps to float.MinValue.
				return HandleOverflowException(value, defaultValue, float.MinValue, float.MaxValue);
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Safely converts an object to double.
		/// </summary>
		/// <param name="value">Object to convert.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Double representation of object value or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then -42 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is string "-42.42" then -42.42 will be returned.
		/// If value is string "42.42" then 42.42 will be returned.
		/// </returns>
		public static double SafeToDouble(this object value, double defaultValue = 0.0)
		{
			if (value == null)
			{
				return defaultValue;
			}

			try
			{
				// Strings too large for a double, such as "1e400", take the overflow path and
				// clamp by their leading sign.
				return Convert.ToDouble(value);
			}
			catch (OverflowException)
			{
				return HandleOverflowException(value, defaultValue, double.MinValue, double.MaxValue);
			}
			catch (Exception)
			{
			}

			return defaultValue;
		}

		/// <summary>
		/// Safely converts an object to enum value.
		/// </summary>
		/// <param name="value">Object to convert.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <param name="ignoreCase">Optional parameter determines whether enum parsing should ignore character case.</param>
		/// <returns>
		/// Enum representation of object value or defaultValue in case of error.
		/// If value is null or cannot be parsed as enum then defaultValue will be returned.
		/// </returns>
		public static T SafeToEnum<T>(this object value, T defaultValue = default(T), bool ignoreCase = true)
		{
			if (value == null)
			{
				return defaultValue;
			}

			try
			{
				// Enum.Parse also accepts numeric text, so "3" or the number 3 map to the enum
				// value 3 even if no member is defined with it. Comma-separated names combine as
				// flags.
				if (value is string)
				{
					// A T that is not an enum throws inside Parse and so returns defaultValue
					// instead of failing.
					return (T)Enum.Parse(typeof(T), (string)value, ignoreCase);
				}
				else
				{
					return (T)Enum.Parse(typeof(T), value.ToString(), ignoreCase);
				}
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Gets element with specified key from dictionary.
		/// </summary>
		/// <param name="dictionary">Dictionary to get element.</param>
		/// <param name="key">Key of element to get.</param>
		/// <returns>Element with specified key in dictionary or null if dictionary doesn't contain such element.</returns>
		public static T TryGetDictionaryElement<T>(this IDictionary dictionary, object key)
			where T : class
		{
			// A present key whose value is of another type also returns null, so null does not
			// prove the key is missing.
			if (dictionary != null && dictionary.Contains(key))
			{
				return dictionary[key] as T;
			}

			return null;
		}

		/// <summary>
		/// Gets value as bool from dictionary.
		/// </summary>
		/// <param name="dictionary">Dictionary to get value from.</param>
		/// <param name="key">Key of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>Boolean representation of object value from dictionary if exists or defaultValue in case of error.</returns>
		public static bool SafeGetBoolean(this IDictionary dictionary, object key, bool defaultValue = false)
		{
			if (dictionary != null && dictionary.Contains(key))
			{
				// A key that is present but holds null, or an unconvertible value, also yields
				// defaultValue.
				return dictionary[key].SafeToBoolean(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as string from dictionary.
		/// </summary>
		/// <param name="dictionary">Dictionary to get value from.</param>
		/// <param name="key">Key of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// String representation of object value from dictionary if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// </returns>
		public static string SafeGetString(this IDictionary dictionary, object key, string defaultValue = null)
		{
			if (dictionary != null && dictionary.Contains(key))
			{
				return dictionary[key].SafeToString(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as int from dictionary.
		/// </summary>
		/// <param name="dictionary">Dictionary to get value from.</param>
		/// <param name="key">Key of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Signed int representation of object value from dictionary if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then -42 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then -42 will be returned.
		/// If value is float 42.42f then 42 will be returned.
		/// </returns>
		public static int SafeGetInt(this IDictionary dictionary, object key, int defaultValue = 0)
		{
			if (dictionary != null && dictionary.Contains(key))
			{
				return dictionary[key].SafeToInt(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as unsigned int from dictionary.
		/// </summary>
		/// <param name="dictionary">Dictionary to get value from.</param>
		/// <param name="key">Key of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Unsigned int representation of object value from dictionary if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then 0 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then 0 will be returned.
		/// If value is float 42.42f then 42 will be returned.
		/// </returns>
		public static uint SafeGetUnsignedInt(this IDictionary dictionary, object key, uint defaultValue = 0u)
		{
			if (dictionary != null && dictionary.Contains(key))
			{
				return dictionary[key].SafeToUnsignedInt(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as signed long from dictionary.
		/// </summary>
		/// <param name="dictionary">Dictionary to get value from.</param>
		/// <param name="key">Key of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Signed long representation of object value from dictionary if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then -42 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then -42 will be returned.
		/// If value is float 42.42f then 42 will be returned.
		/// </returns>
		public static long SafeGetLong(this IDictionary dictionary, object key, long defaultValue = 0L)
		{
			if (dictionary != null && dictionary.Contains(key))
			{
				return dictionary[key].SafeToLong(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as unsigned long from dictionary.
		/// </summary>
		/// <param name="dictionary">Dictionary to get value from.</param>
		/// <param name="key">Key of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Unsigned long representation of object value from dictionary if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then 0 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then 0 will be returned.
		/// If value is float 42.42f then 42 will be returned.
		/// </returns>
		public static ulong SafeGetUnsignedLong(this IDictionary dictionary, object key, ulong defaultValue = 0UL)
		{
			if (dictionary != null && dictionary.Contains(key))
			{
				return dictionary[key].SafeToUnsignedLong(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as float from dictionary.
		/// </summary>
		/// <param name="dictionary">Dictionary to get value from.</param>
		/// <param name="key">Key of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Float representation of object value from dictionary if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then -42 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then -42.42f will be returned.
		/// If value is float 42.42f then 42.42f will be returned.
		/// </returns>
		public static float SafeGetFloat(this IDictionary dictionary, object key, float defaultValue = 0f)
		{
			if (dictionary != null && dictionary.Contains(key))
			{
				return dictionary[key].SafeToFloat(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as double from dictionary.
		/// </summary>
		/// <param name="dictionary">Dictionary to get value from.</param>
		/// <param name="key">Key of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Double representation of object value from dictionary if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then -42 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is string "-42.42" then -42.42 will be returned.
		/// If value is string "42.42" then 42.42 will be returned.
		/// </returns>
		public static double SafeGetDouble(this IDictionary dictionary, object key, double defaultValue = 0d)
		{
			if (dictionary != null && dictionary.Contains(key))
			{
				return dictionary[key].SafeToDouble(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as enum from dictionary.
		/// </summary>
		/// <param name="dictionary">Dictionary to get value from.</param>
		/// <param name="key">Key of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <param name="ignoreCase">Optional parameter determines whether enum parsing should ignore character case.</param>
		/// <returns>
		/// Enum representation of object value from dictionary if exists or defaultValue in case of error.
		/// If value is null or cannot be parsed as enum then defaultValue will be returned.
		/// </returns>
		public static T SafeGetEnum<T>(this IDictionary dictionary, object key, T defaultValue = default(T), bool ignoreCase = true)
		{
			if (dictionary != null && dictionary.Contains(key))
			{
				return dictionary[key].SafeToEnum<T>(defaultValue, ignoreCase);
			}

			return defaultValue;
		}


		/// <summary>
		/// Gets element with specified index from list.
		/// </summary>
		/// <param name="list">List to get element.</param>
		/// <param name="index">Index of element to get.</param>
		/// <returns>Element with specified index in list or null if index out of bounds.</returns>
		public static T TryGetListElement<T>(this IList list, int index)
			where T : class
		{
			// Out-of-range indexes, including negative ones, give null instead of throwing.
			if (list != null && index >= 0 && index < list.Count)
			{
				return list[index] as T;
			}

			return null;
		}

		/// <summary>
		/// Gets value as bool from list.
		/// </summary>
		/// <param name="list">List to get value from.</param>
		/// <param name="index">Index of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>Boolean representation of object value from list if exists or defaultValue in case of error.</returns>
		public static bool SafeGetBoolean(this IList list, int index, bool defaultValue = false)
		{
			if (list != null && index >= 0 && index < list.Count)
			{
				return list[index].SafeToBoolean(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as string from list.
		/// </summary>
		/// <param name="list">List to get value from.</param>
		/// <param name="index">Index of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// String representation of object value from list if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// </returns>
		public static string SafeGetString(this IList list, int index, string defaultValue = null)
		{
			if (list != null && index >= 0 && index < list.Count)
			{
				return list[index].SafeToString(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as int from list.
		/// </summary>
		/// <param name="list">List to get value from.</param>
		/// <param name="index">Index of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Signed int representation of object value from list if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then -42 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then -42 will be returned.
		/// If value is float 42.42f then 42 will be returned.
		/// </returns>
		public static int SafeGetInt(this IList list, int index, int defaultValue = 0)
		{
			if (list != null && index >= 0 && index < list.Count)
			{
				return list[index].SafeToInt(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as unsigned int from list.
		/// </summary>
		/// <param name="list">List to get value from.</param>
		/// <param name="index">Index of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Unsigned int representation of object value from list if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then 0 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then 0 will be returned.
		/// If value is float 42.42f then 42 will be returned.
		/// </returns>
		public static uint SafeGetUnsignedInt(this IList list, int index, uint defaultValue = 0U)
		{
			if (list != null && index >= 0 && index < list.Count)
			{
				return list[index].SafeToUnsignedInt(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as signed long from list.
		/// </summary>
		/// <param name="list">List to get value from.</param>
		/// <param name="index">Index of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Signed long representation of object value from list if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then -42 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then -42 will be returned.
		/// If value is float 42.42f then 42 will be returned.
		/// </returns>
		public static long SafeGetLong(this IList list, int index, long defaultValue = 0L)
		{
			if (list != null && index >= 0 && index < list.Count)
			{
				return list[index].SafeToLong(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as unsigned long from list.
		/// </summary>
		/// <param name="list">List to get value from.</param>
		/// <param name="index">Index of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Unsigned long representation of object value from list if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then 0 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then 0 will be returned.
		/// If value is float 42.42f then 42 will be returned.
		/// </returns>
		public static ulong SafeGetUnsignedLong(this IList list, int index, ulong defaultValue = 0UL)
		{
			if (list != null && index >= 0 && index < list.Count)
			{
				return list[index].SafeToUnsignedLong(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as float from list.
		/// </summary>
		/// <param name="list">List to get value from.</param>
		/// <param name="index">Index of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Float representation of object value from list if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then -42 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is float -42.42f then -42.42f will be returned.
		/// If value is float 42.42f then 42.42f will be returned.
		/// </returns>
		public static float SafeGetFloat(this IList list, int index, float defaultValue = 0f)
		{
			if (list != null && index >= 0 && index < list.Count)
			{
				return list[index].SafeToFloat(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as double from list.
		/// </summary>
		/// <param name="list">List to get value from.</param>
		/// <param name="index">Index of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <returns>
		/// Double representation of object value from list if exists or defaultValue in case of error.
		/// If value is null then defaultValue will be returned.
		/// If value is string "-42" then -42 will be returned.
		/// If value is string "42" then 42 will be returned.
		/// If value is string "-42.42" then -42.42 will be returned.
		/// If value is string "42.42" then 42.42 will be returned.
		/// </returns>
		public static double SafeGetDouble(this IList list, int index, double defaultValue = 0d)
		{
			if (list != null && index >= 0 && index < list.Count)
			{
				return list[index].SafeToDouble(defaultValue);
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets value as enum from list.
		/// </summary>
		/// <param name="list">List to get value from.</param>
		/// <param name="index">Index of element to get value from.</param>
		/// <param name="defaultValue">Optional default value if conversion fails.</param>
		/// <param name="ignoreCase">Optional parameter determines whether enum parsing should ignore character case.</param>
		/// <returns>
		/// Enum representation of object value from list if exists or defaultValue in case of error.
		/// If value is null or cannot be parsed as enum then defaultValue will be returned.
		/// </returns>
		public static T SafeGetEnum<T>(this IList list, int index, T defaultValue = default(T), bool ignoreCase = true)
		{
			if (list != null && index >= 0 && index < list.Count)
			{
				return list[index].SafeToEnum<T>(defaultValue, ignoreCase);
			}

			return defaultValue;
		}

		/// <summary>
		/// Safely calls action (if not null).
		/// </summary>
		/// <param name="action">Action to invoke.</param>
		public static void SafeCall(this Action action)
		{
			// The delegate is read once into the parameter, so another thread clearing the
			// caller's field after the check cannot cause a null call.
			if (action != null)
				action();
		}

		/// <summary>
		/// Safely calls action (if not null).
		/// </summary>
		/// <param name="action">Action to invoke.</param>
		/// <param name="arg1">Action argument 1.</param>
		public static void SafeCall<T1>(this Action<T1> action, T1 arg1)
		{
			if (action != null)
				action(arg1);
		}

		/// <summary>
		/// Safely calls action (if not null).
		/// </summary>
		/// <param name="action">Action to invoke.</param>
		/// <param name="arg1">Action argument 1.</param>
		/// <param name="arg2">Action argument 2.</param>
		public static void SafeCall<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
		{
			if (action != null)
				action(arg1, arg2);
		}

		/// <summary>
		/// Safely calls action (if not null).
		/// </summary>
		/// <param name="action">Action to invoke.</param>
		/// <param name="arg1">Action argument 1.</param>
		/// <param name="arg2">Action argument 2.</param>
		/// <param name="arg3">Action argument 3.</param>
		public static void SafeCall<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
		{
			if (action != null)
				action(arg1, arg2, arg3);
		}

		/// <summary>
		/// Safely calls action (if not null).
		/// </summary>
		/// <param name="action">Action to invoke.</param>
		/// <param name="arg1">Action argument 1.</param>
		/// <param name="arg2">Action argument 2.</param>
		/// <param name="arg3">Action argument 3.</param>
		/// <param name="arg4">Action argument 4.</param>
		public static void SafeCall<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
		{
			if (action != null)
				action(arg1, arg2, arg3, arg4);
		}

		/// <summary>
		/// Safely calls action (if not null).
		/// </summary>
		/// <param name="action">Action to invoke.</param>
		public static TResult SafeCall<TResult>(this Func<TResult> action)
		{
			if (action != null)
				return action();

			// A null delegate yields default(TResult), which for value types is indistinguishable
			// from a real zero or false result.
			return default(TResult);
		}

		/// <summary>
		/// Safely calls action (if not null).
		/// </summary>
		/// <param name="action">Action to invoke.</param>
		/// <param name="arg1">Action argument 1.</param>
		public static TResult SafeCall<T1, TResult>(this Func<T1, TResult> action, T1 arg1)
		{
			if (action != null)
				return action(arg1);

			return default(TResult);
		}

		/// <summary>
		/// Safely calls action (if not null).
		/// </summary>
		/// <param name="action">Action to invoke.</param>
		/// <param name="arg1">Action argument 1.</param>
		/// <param name="arg2">Action argument 2.</param>
		public static TResult SafeCall<T1, T2, TResult>(this Func<T1, T2, TResult> action, T1 arg1, T2 arg2)
		{
			if (action != null)
				return action(arg1, arg2);

			return default(TResult);
		}

		/// <summary>
		/// Safely calls action (if not null).
		/// </summary>
		/// <param name="action">Action to invoke.</param>
		/// <param name="arg1">Action argument 1.</param>
		/// <param name="arg2">Action argument 2.</param>
		/// <param name="arg3">Action argument 3.</param>
		public static TResult SafeCall<T1, T2, T3, TResult>(this Func<T1, T2, T3, TResult> action, T1 arg1, T2 arg2, T3 arg3)
		{
			if (action != null)
				return action(arg1, arg2, arg3);

			return default(TResult);
		}

		/// <summary>
		/// Safely calls action (if not null).
		/// </summary>
		/// <param name="action">Action to invoke.</param>
		/// <param name="arg1">Action argument 1.</param>
		/// <param name="arg2">Action argument 2.</param>
		/// <param name="arg3">Action argument 3.</param>
		/// <param name="arg4">Action argument 4.</param>
		public static TResult SafeCall<T1, T2, T3, T4, TResult>(this Func<T1, T2, T3, T4, TResult> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
		{
			if (action != null)
				return action(arg1, arg2, arg3, arg4);

			return default(TResult);
		}

		#endregion SafeAccess

		#region Clone

		/// <summary>
		/// Clones an object of serializable type by serializing/deserializing it to/from temporary memory.
		/// </summary>    
		/// <param name="toClone">Object to clone.</param>
		/// <returns>Duplicate of passed object.</returns>        
		public static T CloneSerializableObject<T>(T toClone)
		{
			// The check is on the static type T, so passing a serializable object typed as a
			// non-serializable base or interface throws. The parameter name given in the exception
			// does not match toClone.
			if (!typeof(T).IsSerializable)
			{
				throw new ArgumentException("The type must be serializable.", "source");
			}

			//The 'if' is required in Unity as the 'ReferenceEquals' method throws exception
			//in case of 'null' passed as a parameter.
			if (ReferenceEquals(toClone, null))
			{
				return default(T);
			}

			// BinaryFormatter copies the whole reachable object graph and keeps shared references
			// shared inside the copy; every object in that graph must be serializable.
			IFormatter formatter = new BinaryFormatter();
			Stream stream = new MemoryStream();
			using (stream)
			{
				formatter.Serialize(stream, toClone);
				// The stream must be rewound after writing or Deserialize reads from the end and
				// fails.
				stream.Seek(0, SeekOrigin.Begin);
				return (T)formatter.Deserialize(stream);
			}
		}

		#endregion Clone

		#region Private Methods

		/// <summary>
		/// Picks the limit to clamp to from the sign of the original value; for strings only the
		/// first non-space character is checked, so "+1e40" or "1e40" clamp to maxValue.
		/// </summary>
		static T HandleOverflowException<T>(object value, T defaultValue, T minValue, T maxValue)
		{
			if (value is string)
			{
				string strValue = ((string)value).Trim();
				// Blank strings yield defaultValue because no sign can be read.
				if (strValue.Length > 0)
				{
					if (strValue[0] == '-')
					{
						return minValue;
					}
					else
					{
						return maxValue;
					}
				}
			}
			else if (value is float || value is double)
			{
				try
				{
					double tmp = Convert.ToDouble(value);
					// Zero and NaN take the else branch and clamp to minValue.
					if (tmp > 0.0)
					{
						return maxValue;
					}
					else
					{
						return minValue;
					}
				}
				catch (Exception)
				{
				}
			}
			else if (value is short || value is int || value is long)
			{
				try
				{
					long tmp = Convert.ToInt64(value);
					if (tmp > 0)
					{
						return maxValue;
					}
					else
					{
						return minValue;
					}
				}
				catch (Exception)
				{
				}
			}
			else
			{
				// Remaining types (byte, ushort, uint, ulong, sbyte, decimal and others) go
				// through ulong; any negative input makes that conversion throw and so yields
				// defaultValue.
				try
				{
					ulong tmp = Convert.ToUInt64(value);
					if (tmp > 0)
					{
						return maxValue;
					}
					else
					{
						return minValue;
					}
				}
				catch (Exception)
				{
				}
			}

			return defaultValue;
		}

		#endregion Private Methods
	}
}
