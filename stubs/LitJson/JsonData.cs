// Replacement for LitJson JsonData: one node of a parsed JSON tree (object, array, string, number or bool) over a Newtonsoft JToken.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
	public class JsonData
	{
		private readonly JToken token;

		internal JsonData(JToken token)
		{
			this.token = token;
		}

		// A JSON null (or a missing token) is a null JsonData, as the callers test with == null.
		internal static JsonData Wrap(JToken token)
		{
			if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
			{
				return null;
			}
			return new JsonData(token);
		}

		// Number of members of an object or elements of an array.
		public int Count
		{
			get
			{
				if (token is JObject obj)
				{
					return obj.Count;
				}
				if (token is JArray arr)
				{
					return arr.Count;
				}
				throw new InvalidOperationException("JsonData of type " + token.Type + " is neither an object nor an array; it has no Count");
			}
		}

		// Member of an object; a missing key throws KeyNotFoundException.
		public JsonData this[string key]
		{
			get
			{
				JObject obj = token as JObject;
				if (obj == null)
				{
					throw new InvalidOperationException("JsonData of type " + token.Type + " is not an object; cannot read key '" + key + "'");
				}
				JToken value;
				if (!obj.TryGetValue(key, StringComparison.Ordinal, out value))
				{
					throw new KeyNotFoundException("The key '" + key + "' is not in the JSON object");
				}
				return Wrap(value);
			}
		}

		// Element of an array, or the member at that position of an object.
		public JsonData this[int index]
		{
			get
			{
				if (token is JArray arr)
				{
					if (index < 0 || index >= arr.Count)
					{
						throw new ArgumentOutOfRangeException("index", index, "The JSON array has " + arr.Count + " elements");
					}
					return Wrap(arr[index]);
				}
				if (token is JObject obj)
				{
					int i = 0;
					foreach (JProperty prop in obj.Properties())
					{
						if (i == index)
						{
							return Wrap(prop.Value);
						}
						i++;
					}
					throw new ArgumentOutOfRangeException("index", index, "The JSON object has " + obj.Count + " members");
				}
				throw new InvalidOperationException("JsonData of type " + token.Type + " is neither an array nor an object; cannot read index " + index);
			}
		}

		// True for an integer that fits an int; a larger integer is a long and does not cast to int.
		private bool IsInt
		{
			get
			{
				if (token.Type != JTokenType.Integer)
				{
					return false;
				}
				object value = ((JValue)token).Value;
				if (value is long l)
				{
					return l >= int.MinValue && l <= int.MaxValue;
				}
				return value is int;
			}
		}

		public static explicit operator int(JsonData data)
		{
			if (data == null)
			{
				throw new NullReferenceException("Cannot cast a null JsonData to int");
			}
			if (!data.IsInt)
			{
				throw new InvalidCastException("JsonData of type " + data.token.Type + " (" + data.token.ToString(Formatting.None) + ") does not hold an int");
			}
			return Convert.ToInt32(((JValue)data.token).Value, CultureInfo.InvariantCulture);
		}

		public static explicit operator string(JsonData data)
		{
			if (data == null)
			{
				return null;
			}
			if (data.token.Type != JTokenType.String)
			{
				throw new InvalidCastException("JsonData of type " + data.token.Type + " (" + data.token.ToString(Formatting.None) + ") does not hold a string");
			}
			return (string)((JValue)data.token).Value;
		}

		// The text of a string, number or bool; the JSON text of an object or array.
		public override string ToString()
		{
			switch (token.Type)
			{
				case JTokenType.String:
					return (string)((JValue)token).Value;
				case JTokenType.Integer:
				case JTokenType.Float:
					return Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
				case JTokenType.Boolean:
					return ((bool)((JValue)token).Value).ToString();
				default:
					return token.ToString(Formatting.None);
			}
		}
	}
}
