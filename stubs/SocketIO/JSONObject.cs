// Stand-in for JSONObject of the "SocketIO for Unity" asset: a JSON value over Newtonsoft.Json's JToken,
// with only the members the game uses.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

	readonly JToken token;

	public JSONObject(Dictionary<string, string> fields) { token = JObject.FromObject(fields); }

	/// <summary>Parses JSON text; strings that look like dates stay strings.</summary>
	public JSONObject(string json)
	{
		using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
			token = JToken.ReadFrom(reader);
	}

	public bool HasField(string name) { return Field(name) != null; }

	// Each GetField leaves the ref untouched when the field is missing or of another kind.
	public void GetField(ref bool field, string name)
	{
		var t = Field(name);
		if (t != null && t.Type == JTokenType.Boolean) field = (bool)t;
	}

	public void GetField(ref int field, string name)
	{
		var t = Field(name);
		if (t != null && (t.Type == JTokenType.Integer || t.Type == JTokenType.Float)) field = (int)(double)t;
	}

	public void GetField(ref string field, string name)
	{
		var t = Field(name);
		if (t != null && t.Type == JTokenType.String) field = (string)t;
	}

	JToken Field(string name) { return token is JObject o ? o[name] : null; }

	public override string ToString() { return ToString(false); }

	public string ToString(bool pretty) { return token.ToString(pretty ? Formatting.Indented : Formatting.None); }
}
