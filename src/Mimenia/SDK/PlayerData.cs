using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Extra parts of the save: each key's data is written by its save function and given back to its
	/// load function (null when absent).
	/// </summary>
	public static class PlayerData
	{
		internal static readonly Dictionary<string, KeyValuePair<Func<Player, JsonObject>, Action<Player, JsonObject>>> subscriptions =
			new Dictionary<string, KeyValuePair<Func<Player, JsonObject>, Action<Player, JsonObject>>>();

		public static void SerializationSubscribe(string key, Func<Player, JsonObject> save, Action<Player, JsonObject> load)
		{
			subscriptions[key] = new KeyValuePair<Func<Player, JsonObject>, Action<Player, JsonObject>>(save, load);
		}
	}

	/// <summary>
	/// A component of the Player object whose data is saved with the city under its type name.
	/// </summary>
	public class PlayerStored : MonoBehaviour
	{
		public Player Player
		{
			get { return GetComponentInParent<Player>(); }
		}

		public virtual bool CanSave()
		{
			return true;
		}

		/// <summary>Its city stops being shown.</summary>
		public virtual void OnDeactivated()
		{
		}

		public virtual string GetNameShort()
		{
			return GetType().Name;
		}

		public virtual string GetNameFull()
		{
			return GetType().Name;
		}

		public virtual JsonObject Serialize()
		{
			return null;
		}

		public virtual void Deserialize(JsonObject _data)
		{
		}
	}

	/// <summary>
	/// A PlayerStored kept for the own city only.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class PlayerStoredMainOnlyAttribute : Attribute
	{
	}
}
