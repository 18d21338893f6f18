// Stand-in for the SharpJson decoder (SharpJson): parses with Newtonsoft.Json and hands back plain shapes:
// objects as Dictionary<string, object>, arrays as List<object>, strings, whole numbers as long, other numbers as
// double, bool and null.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SharpJson
{
    public class JsonDecoder
    {
        /// <summary>The decoded value, or null (with the error logged) when the text is not JSON.</summary>
        public static object DecodeText(string text)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(text)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    var token = JToken.ReadFrom(reader);
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment) throw new JsonReaderException("Unexpected content after the JSON value.");
                    }
                    return Convert(token);
                }
            }
            catch (JsonException e)
            {
                Debug.LogError("SharpJson: " + e.Message);
                return null;
            }
        }

        static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (var property in (JObject)token) dictionary[property.Key] = Convert(property.Value);
                    return dictionary;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var item in (JArray)token) list.Add(Convert(item));
                    return list;
                case JTokenType.Integer:
                    var value = ((JValue)token).Value;
                    return value is long ? value : (object)System.Convert.ToDouble(value);
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
