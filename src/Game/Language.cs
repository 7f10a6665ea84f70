/// <summary>
/// Localised texts from the data key "lang"; an unknown key is shown as itself.
/// </summary>
public static class Language
{
	public static string Get(string key)
	{
		if (key == null) return string.Empty;
		var texts = DataManager.Raw == null ? null : DataManager.Raw.Get<JsonObject>("lang", null);
		return texts == null ? key : texts.Get(key, key);
	}

	public static string Get(string key, params object[] args)
	{
		return string.Format(Get(key), args);
	}

	public static string Localize(this string key)
	{
		return Get(key);
	}

	public static string CapitalLocalize(this string key)
	{
		string s = Get(key);
		return s.Length == 0 ? s : char.ToUpper(s[0]) + s.Substring(1);
	}
}
