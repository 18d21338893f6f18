// Stand-in for the JSONObject library (global namespace): parses a JSON text (through Newtonsoft.Json) and reads
// fields; a string value is in str.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    readonly JToken token;

    /// <summary>The text of a string value (null for other kinds).</summary>
    public string str;

    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
        : this(Parse(str))
    {
    }

    JSONObject(JToken token)
    {
        this.token = token;
        if (token != null && token.Type == JTokenType.String) str = (string)token;
    }

    static JToken Parse(string text)
    {
        try
        {
            using (var reader = new JsonTextReader(new System.IO.StringReader(text ?? string.Empty)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>The named field of an object, or null.</summary>
    public JSONObject GetField(string name)
    {
        var obj = token as JObject;
        JToken field;
        return obj != null && obj.TryGetValue(name, out field) ? new JSONObject(field) : null;
    }
}
