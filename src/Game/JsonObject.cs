using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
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
		return Parse(json) as JsonObject;
	}

	internal static T Convert<T>(object v, T def)
	{
		if (v == null) return def;
		if (v is T) return (T)v;
		try
		{
			Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (t.IsEnum) return (T)Enum.ToObject(t, System.Convert.ToInt64(v, CultureInfo.InvariantCulture));
			if (t == typeof(string)) return (T)(object)System.Convert.ToString(v, CultureInfo.InvariantCulture);
			return (T)System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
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
				WriteString(sb, e.Key.ToString());
				sb.Append(':');
				Write(sb, e.Value);
			}
			sb.Append('}');
		}
		else if (v is IEnumerable)
		{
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
		int i = 0;
		return ParseValue(json, ref i);
	}

	static void Skip(string s, ref int i)
	{
		while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
	}

	static object ParseValue(string s, ref int i)
	{
		Skip(s, ref i);
		if (i >= s.Length) return null;
		char c = s[i];
		if (c == '{')
		{
			var o = new JsonObject();
			i++;
			Skip(s, ref i);
			if (s[i] == '}') { i++; return o; }
			while (true)
			{
				Skip(s, ref i);
				string key = ParseString(s, ref i);
				Skip(s, ref i);
				i++; // ':'
				o[key] = ParseValue(s, ref i);
				Skip(s, ref i);
				if (s[i++] == '}') return o;
			}
		}
		if (c == '[')
		{
			var a = new JsonArray();
			i++;
			Skip(s, ref i);
			if (s[i] == ']') { i++; return a; }
			while (true)
			{
				a.Add(ParseValue(s, ref i));
				Skip(s, ref i);
				if (s[i++] == ']') return a;
			}
		}
		if (c == '"') return ParseString(s, ref i);
		if (string.CompareOrdinal(s, i, "true", 0, 4) == 0) { i += 4; return true; }
		if (string.CompareOrdinal(s, i, "false", 0, 5) == 0) { i += 5; return false; }
		if (string.CompareOrdinal(s, i, "null", 0, 4) == 0) { i += 4; return null; }
		int start = i;
		while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
		string num = s.Substring(start, i - start);
		long l;
		if (long.TryParse(num, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) return l;
		return double.Parse(num, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	static string ParseString(string s, ref int i)
	{
		var sb = new StringBuilder();
		i++; // opening quote
		while (s[i] != '"')
		{
			char c = s[i++];
			if (c == '\\')
			{
				c = s[i++];
				switch (c)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
					default: sb.Append(c); break;
				}
			}
			else sb.Append(c);
		}
		i++;
		return sb.ToString();
	}

	#endregion
}
