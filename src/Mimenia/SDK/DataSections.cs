using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Reads a top-level section of the game data file into an object, the way the engine fills assets.
	/// </summary>
	internal static class DataSections
	{
		internal static bool Read(string _key, object _target)
		{
			DataManager.Load();
			JsonObject section = DataManager.Raw.Get<JsonObject>(_key, null);
			if (section == null) return false;
			JsonUtility.FromJsonOverwrite(section.ToJson(), _target);
			return true;
		}
	}
}
