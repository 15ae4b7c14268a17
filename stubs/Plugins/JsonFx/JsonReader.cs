// Stand-in for JsonFx's JsonReader (namespace JsonFx.Json): hands the parsing on to Newtonsoft.Json and gives back JsonFx's plain
// graph: objects as Dictionary<string, object>, arrays as object[], numbers as int when they fit, else long, else double.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	public class JsonReader
	{
		public static object Deserialize(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}
			var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
			return ToPlain(JsonConvert.DeserializeObject<JToken>(value, settings));
		}

		public static T Deserialize<T>(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return default(T);
			}
			return JsonConvert.DeserializeObject<T>(value);
		}

		static object ToPlain(JToken token)
		{
			if (token == null)
			{
				return null;
			}
			switch (token.Type)
			{
			case JTokenType.Object:
				var dict = new Dictionary<string, object>();
				foreach (var prop in ((JObject)token).Properties())
				{
					dict[prop.Name] = ToPlain(prop.Value);
				}
				return dict;
			case JTokenType.Array:
				var arr = (JArray)token;
				var list = new object[arr.Count];
				for (int i = 0; i < list.Length; i++)
				{
					list[i] = ToPlain(arr[i]);
				}
				return list;
			case JTokenType.Integer:
				object n = ((JValue)token).Value;
				if (!(n is long))
				{
					// Beyond long: JsonFx falls back to a floating value.
					return double.Parse(token.ToString(), System.Globalization.CultureInfo.InvariantCulture);
				}
				long l = (long)n;
				if (l >= int.MinValue && l <= int.MaxValue)
				{
					return (int)l;
				}
				return l;
			case JTokenType.Float:
				return System.Convert.ToDouble(((JValue)token).Value);
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return ((JValue)token).Value;
			}
		}
	}
}
