/*
 * Turns JSON text into nested JsonObject and JsonArray trees of long, double, bool, string and
 * null values, and writes such trees back as JSON text. FromJson hands the text to
 * System.Text.Json, and the recursive Read copies each element into plain objects. ToJson runs the
 * recursive Write, which sends every string and key through WriteString for escaping. Get and the
 * shared Convert turn a stored value into the type asked for, falling back to a default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using Mimenia.SDK;

/// <summary>
/// A JSON object: string keys to values that are JsonObject, JsonArray, long, double, bool, string or null.
/// A missing key reads as null.
/// </summary>
public class JsonObject : Dictionary<string, object>
{
	public new object this[string key]
	{
		get
		{
			object v;
			// A missing key gives null instead of the KeyNotFoundException a plain Dictionary
			// indexer throws.
			return TryGetValue(key, out v) ? v : null;
		}
		set { base[key] = value; }
	}

	public void Set(string key, object value)
	{
		base[key] = value;
	}

	public T Get<T>(string key, T def)
	{
		return Convert(this[key], def);
	}

	public string ToJson()
	{
		var sb = new StringBuilder();
		Write(sb, this);
		return sb.ToString();
	}

	public override string ToString()
	{
		return ToJson();
	}

	public static JsonObject FromJson(string json)
	{
		// The result is null when the root is not an object, for example "[1]" or an empty string.
		return Parse(json) as JsonObject;
	}

	internal static T Convert<T>(object v, T def)
	{
		if (v == null) return def;
		// Only an exact type match returns here; a parsed 5L read as int goes on to ChangeType and
		// comes back as 5.
		if (v is T) return (T)v;
		try
		{
			Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			// Enums are read from their numbers, which is how Write stores them.
			if (t.IsEnum) return (T)Enum.ToObject(t, System.Convert.ToInt64(v, CultureInfo.InvariantCulture));
			if (t == typeof(string)) return (T)(object)System.Convert.ToString(v, CultureInfo.InvariantCulture);
			return (T)System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			// A failed conversion returns def instead of throwing, for example "abc" as int or a
			// too-large long as int.
			return def;
		}
	}

	#region Writing

	internal static void Write(StringBuilder sb, object v)
	{
		if (v == null) sb.Append("null");
		else if (v is string) WriteString(sb, (string)v);
		else if (v is bool) sb.Append((bool)v ? "true" : "false");
		else if (v is Enum) sb.Append(System.Convert.ToInt64(v, CultureInfo.InvariantCulture));
		else if (v is float || v is double || v is decimal)
		{
			double d = System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
			// NaN and infinities have no JSON form, so they are written as 0; the "R" format keeps
			// enough digits to read back the same double.
			sb.Append(double.IsNaN(d) || double.IsInfinity(d) ? "0" : d.ToString("R", CultureInfo.InvariantCulture));
		}
		else if (v is IConvertible && !(v is char)) sb.Append(System.Convert.ToString(v, CultureInfo.InvariantCulture));
		else if (v is IDictionary)
		{
			sb.Append('{');
			bool first = true;
			foreach (DictionaryEntry e in (IDictionary)v)
			{
				if (!first) sb.Append(',');
				first = false;
				// Keys of any type are written through ToString as JSON strings.
				WriteString(sb, e.Key.ToString());
				sb.Append(':');
				Write(sb, e.Value);
			}
			sb.Append('}');
		}
		else if (v is IEnumerable)
		{
			// Strings were handled above, so only non-string collections reach this branch.
			sb.Append('[');
			bool first = true;
			foreach (object o in (IEnumerable)v)
			{
				if (!first) sb.Append(',');
				first = false;
				Write(sb, o);
			}
			sb.Append(']');
		}
		else WriteString(sb, v.ToString());
	}

	static void WriteString(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
					else sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}

	#endregion

	#region Parsing

	internal static object Parse(string json)
	{
		if (string.IsNullOrEmpty(json)) return null;
		// Read copies every value out of the document, so nothing refers to it after it is
		// disposed.
		using (JsonDocument doc = JsonDocument.Parse(json))
		{
			return Read(doc.RootElement);
		}
	}

	static object Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				var o = new JsonObject();
				foreach (JsonProperty p in e.EnumerateObject())
					o[p.Name] = Read(p.Value);
				return o;
			case JsonValueKind.Array:
				var a = new JsonArray();
				foreach (JsonElement v in e.EnumerateArray())
					a.Add(Read(v));
				return a;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			case JsonValueKind.Number:
				long l;
				// Whole numbers that fit in Int64 come back as long; others, such as 1.5 or 1e30,
				// come back as double.
				return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
			default: return null;
		}
	}

	#endregion
}
