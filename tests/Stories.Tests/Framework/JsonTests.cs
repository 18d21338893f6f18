/*
 * Tests the JSON reader and writer: the number types decoding picks, round trips, fractions under
 * any culture, indented output, and null for malformed input.
 */
using System.Collections.Generic;
using System.Globalization;
using GarraVel;
using Xunit;

namespace Stories.Tests.Framework
{
	public class JsonTests
	{
		[Fact]
		public void DecodesObjectsArraysAndTypedNumbers()
		{
			var data = (Dictionary<object, object>)JSON.Decode(
				"{ \"name\": \"Anna \\\"A\\\"\\u00e9\", \"age\": 27, \"debt\": -3, \"ratio\": 2.5e1, \"tags\": [\"a\", null, \"b\"], \"ok\": true, \"none\": null }");

			Assert.Equal("Anna \"A\"\u00e9", data["name"]);
			// A non-negative integer decodes as ulong, a negative one as long, and a number with
			// an exponent as double.
			Assert.Equal(27UL, data["age"]);
			Assert.Equal(-3L, data["debt"]);
			Assert.Equal(25.0, data["ratio"]);
			// A null inside an array is dropped, while a null object value is kept as null.
			Assert.Equal(new List<object> { "a", "b" }, data["tags"]);
			Assert.Equal(true, data["ok"]);
			Assert.Null(data["none"]);
		}

		[Fact]
		public void EncodedDataDecodesBackToTheSameValues()
		{
			var source = new Dictionary<string, object>
			{
				{ "msg", "line1\nline2\t\"q\" \u00e9" },
				{ "count", 3 },
				{ "list", new List<object> { 1L, false, "x" } },
			};

			// Sorted keys give the fixed order count, list, msg that the exact string below needs.
			string text = JSON.Encode(source, sortDictionaryEntries: true);
			var back = (Dictionary<object, object>)JSON.Decode(text);

			Assert.Equal("{\"count\":3,\"list\":[1,false,\"x\"],\"msg\":\"line1\\nline2\\t\\\"q\\\" \\u00e9\"}", text);
			Assert.Equal(source["msg"], back["msg"]);
			Assert.Equal(3UL, back["count"]);
			// The long 1 comes back as a ulong, like every non-negative integer.
			Assert.Equal(new List<object> { 1UL, false, "x" }, back["list"]);
		}

		[Fact]
		public void FractionsUseADecimalPointUnderAnyCulture()
		{
			var culture = CultureInfo.CurrentCulture;
			// de-DE writes 1,5 with a comma, and the finally restores the culture so later tests
			// run under the old one.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.Equal("[1.5]", JSON.Encode(new List<object> { 1.5 }));
				Assert.Equal(new List<object> { 2.25 }, JSON.Decode("[2.25]"));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void HumanReadableEncodingIndentsNestedContainers()
		{
			var source = new Dictionary<string, object> { { "a", new List<object> { 1 } } };

			Assert.Equal("{\n\t\"a\":[\n\t\t1\n\t]\n}", JSON.Encode(source, humanReadable: true));
		}

		[Theory]
		[InlineData("{\"a\":1")]
		[InlineData("[1, 2")]
		[InlineData("{\"a\":1, ")]
		[InlineData("[1,")]
		[InlineData("{\"a\" 1}")]
		[InlineData("\"bad \\q escape\"")]
		[InlineData("\"\\u12G4\"")]
		[InlineData("tru")]
		public void BrokenInputDecodesToNull(string text)
		{
			Assert.Null(JSON.Decode(text));
		}
	}
}
