/*
 * Checks the dictionary getters that convert or fall back, the MD5 and XOR helpers in DataUtils,
 * and Vector2i.Normalize on one shared config table. The table mixes strings, doubles, null and a
 * missing key so each fallback path is reached.
 */
using System.Collections.Generic;
using System.Text;
using GarraVel;
using Xunit;

namespace Stories.Tests.Framework
{
	public class UtilitiesTests
	{
		static readonly Dictionary<string, object> config = new Dictionary<string, object>
		{
			{ "text", "42" }, { "half", 2.5 }, { "big", 3e9 }, { "word", "x" }, { "none", null }, { "flag", "true" },
		};

		[Theory]
		[InlineData("text", 42)]
		[InlineData("half", 2)]
		[InlineData("big", int.MaxValue)]
		[InlineData("word", -1)]
		[InlineData("none", -1)]
		[InlineData("missing", -1)]
		public void SafeGettersConvertOrFallBack(string key, int expected)
		{
			Assert.Equal(expected, config.SafeGetInt(key, -1));
		}

		[Fact]
		public void SafeGettersReadStringsAndBooleans()
		{
			Assert.True(config.SafeGetBoolean("flag"));
			Assert.Equal("42", config.SafeGetString("text"));
			Assert.Equal("fallback", config.SafeGetString("none", "fallback"));
			// The typed lookup returns null for a double stored under the key rather than
			// converting it.
			Assert.Null(config.TryGetDictionaryElement<string>("half"));
		}

		[Fact]
		public void HashesAndXorScrambling()
		{
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", DataUtils.CalculateHashMD5("abc"));

			byte[] data = Encoding.UTF8.GetBytes("saved game");
			byte[] key = { 7, 1, 200 };
			// XOR with the same key is its own inverse, so the second call restores the original
			// bytes. The key here is shorter than the data.
			DataUtils.XorData(data, key);
			Assert.NotEqual("saved game", Encoding.UTF8.GetString(data));
			DataUtils.XorData(data, key);
			Assert.Equal("saved game", Encoding.UTF8.GetString(data));
		}

		[Fact]
		public void NormalizedGridVectorKeepsItsDirection()
		{
			var diagonal = new Vector2i(3, 4);
			diagonal.Normalize();
			// Each component of (3, 4) becomes 1, so the result is not a vector of length 1.
			Assert.Equal(new Vector2i(1, 1), diagonal);
		}
	}
}
