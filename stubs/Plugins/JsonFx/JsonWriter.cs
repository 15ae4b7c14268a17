// Stand-in for JsonFx's JsonWriter (namespace JsonFx.Json): hands the writing on to Newtonsoft.Json, compact, nulls kept.
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonWriter
	{
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value);
		}
	}
}
