using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Visiting friends' cities: each from the game server (GameServer.Cities, where the own city is put on
	/// Save), else from the data key "cities" (the bot James), else an empty city.
	/// </summary>
	public static class Players
	{
		internal static Player loading;

		/// <summary>The city being loaded, else the active one.</summary>
		public static Player ActiveOrLoading
		{
			get { return loading != null ? loading : Player.Active; }
		}

		/// <summary>
		/// Loads the friend's city beside the own one (whose views are removed) and makes it Active.
		/// </summary>
		public static Player LoadFriend(string _userId)
		{
			GoHome();
			Player own = Player.Current;
			string json;
			JsonObject city = GameServer.Cities.TryGetValue(_userId, out json) ? JsonObject.FromJson(json) : ((JsonObject)DataManager.Raw["cities"]).Get(_userId, new JsonObject());
			foreach (var s in own.GetComponentsInChildren<PlayerStored>(true)) s.OnDeactivated();
			own.SetViewsActive(false);
			Player friend = new GameObject("Player " + _userId).AddComponent<Player>();
			friend.userId = _userId;
			friend.LoadFrom(city, false);
			Player.Active = friend;
			Player.RaiseAfterLoaded(friend, false);
			Player.RaiseActiveChanged(friend);
			return friend;
		}

		/// <summary>
		/// Leaves a friend's city: it is removed and the own city's views are made again; it is Active again.
		/// </summary>
		public static void GoHome()
		{
			Player friend = Player.Active, own = Player.Current;
			if (friend == null || friend == own) return;
			// The views go at once, so none of them hears the own city's load.
			foreach (var e in friend.Entities.GetEntities().ToList())
			{
				GameObject view = e.ViewGameObject;
				e.Destroy(true);
				if (view) Object.DestroyImmediate(view);
			}
			Object.Destroy(friend.gameObject);
			Player.Active = own;
			own.SetViewsActive(true);
			Player.RaiseAfterLoaded(own, false);
			Player.RaiseActiveChanged(own);
		}
	}
}
