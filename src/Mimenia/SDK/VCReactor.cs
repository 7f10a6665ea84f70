using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Reacts once to a new game version: each city keeps the data version it was last brought to (saved under
	/// "version"); when a loaded city's is older than the data's "version", every reactor's OnVersionChanged runs
	/// for it and the city is brought to the new version. A city with no version kept counts as up to date.
	/// </summary>
	public class VCReactor : MonoBehaviour
	{
		static readonly List<VCReactor> reactors = new List<VCReactor>();
		static readonly Dictionary<Player, int> versions = new Dictionary<Player, int>();

		static int DataVersion
		{
			get { return DataManager.Raw.Get("version", 0); }
		}

		void Awake()
		{
			reactors.Add(this);
			PlayerData.SerializationSubscribe("version", Save, Load);
			Player.OnAfterLoaded -= Check;
			Player.OnAfterLoaded += Check;
		}

		void OnDestroy()
		{
			reactors.Remove(this);
		}

		static JsonObject Save(Player _player)
		{
			JsonObject result = new JsonObject();
			result["v"] = versions.ContainsKey(_player) ? versions[_player] : DataVersion;
			return result;
		}

		static void Load(Player _player, JsonObject _data)
		{
			versions[_player] = _data != null ? _data.Get("v", 0) : DataVersion;
		}

		static void Check(Player _player, bool _isFirst)
		{
			int version = DataVersion;
			if (versions.ContainsKey(_player) && versions[_player] < version)
			{
				foreach (VCReactor r in reactors.ToArray())
					r.OnVersionChanged(_player);
			}
			versions[_player] = version;
		}

		protected virtual void OnVersionChanged(Player _player)
		{
		}
	}
}
