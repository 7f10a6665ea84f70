using System.Collections.Generic;
using System.Text;

namespace Mimenia.SDK
{
	/// <summary>
	/// A JSON array of values (see JsonObject for the value types).
	/// </summary>
	public class JsonArray : List<object>
	{
		public JsonArray() { }

		public JsonArray(int capacity) : base(capacity) { }

		public override string ToString()
		{
			var sb = new StringBuilder();
			JsonObject.Write(sb, this);
			return sb.ToString();
		}

		public static JsonArray FromJson(string json)
		{
			return JsonObject.Parse(json) as JsonArray;
		}
	}

	public static class JSONHelper
	{
		/// <summary>
		/// The value under the key, or the default when the object is null or lacks the key.
		/// </summary>
		public static T Get<T>(JsonObject data, string key, T def)
		{
			return data == null ? def : data.Get(key, def);
		}
	}

	public interface ISerializable<T>
	{
		T Serialize();
		void Deserialize(T data);
	}
}
