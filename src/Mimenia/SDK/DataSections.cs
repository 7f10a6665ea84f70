using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Reads a top-level section of the game data file into an object, the way the engine fills assets.
	/// </summary>
	internal static class DataSections
	{
		internal static JsonObject Get(string _key)
		{
			DataManager.Load();
			return DataManager.Raw != null && DataManager.Raw.ContainsKey(_key) ? DataManager.Raw[_key] as JsonObject : null;
		}

		internal static bool Read(string _key, object _target)
		{
			JsonObject section = Get(_key);
			if (section == null) return false;
			JsonUtility.FromJsonOverwrite(section.ToJson(), _target);
			return true;
		}
	}
}
