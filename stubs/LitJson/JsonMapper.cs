// Replacement for LitJson JsonMapper: ToObject(string) parses JSON text into a JsonData tree with Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
	public class JsonMapper
	{
		// Strings stay strings (no date guessing); integers stay integers; null text or JSON null gives null.
		public static JsonData ToObject(string json)
		{
			if (json == null)
			{
				return null;
			}
			using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				JToken token = JToken.ReadFrom(reader);
				while (reader.Read())
				{
					if (reader.TokenType != JsonToken.Comment)
					{
						throw new JsonReaderException("Additional text after the JSON value at position " + reader.LinePosition);
					}
				}
				return JsonData.Wrap(token);
			}
		}
	}
}
