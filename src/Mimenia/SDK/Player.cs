using System;
using System.IO;
using Mimenia.SDK.Entities;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Items;
using Mimenia.SDK.SocialPlatforms;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// A city: its level, storage, entities, quests and the PlayerStored components beside it (the own city also
	/// keeps the sum paid and the Facebook quest stage).
	/// Current is the own city (saved to persistentDataPath/player.json), Active the city shown (own or a
	/// friend's, see Players).
	/// </summary>
	public class Player : MonoBehaviour
	{
		public static Player Current;
		public static Player Active;

		public static event Action<Player, bool> OnBeforeLoad;
		public static event Action<Player, bool> OnAfterLoaded;
		public static event Action<Player> OnActiveChanged;
		public static event Action<Player> OnLevelUp;

		public int level = 1;
		public PlayerEntities Entities;
		public PlayerItems Items;
		public CBQuestManager Quests;
		public PlayerQuests CitizenQuests;
		public PlayerQuests ShipQuests;
		public Population Population;
		/// <summary>True once the city is loaded.</summary>
		public bool Loaded;

		internal string userId = string.Empty;
		long lastSaveTime;

		/// <summary>
		/// The calendar day has changed since the save this city was loaded from (false again after Save).
		/// </summary>
		public bool IsDateChanged { get; private set; }

		/// <summary>
		/// The calendar day of the game clock now differs from the day of the last save or load.
		/// </summary>
		public bool IsDateChangedNow
		{
			get { return Day(Clocks.time) != Day(lastSaveTime); }
		}

		/// <summary>The Facebook id of the city's owner.</summary>
		public string UserId
		{
			get { return IsCurrent() ? SocialManager.id : userId; }
		}

		public static string SavePath
		{
			get { return Path.Combine(Application.persistentDataPath, "player.json"); }
		}

		static long Day(long _time)
		{
			return _time / 86400;
		}

		public bool IsCurrent()
		{
			return this == Current;
		}

		/// <summary>
		/// Loads the own city from its save, or makes the starting city from the data key "city"; it becomes
		/// Current and Active.
		/// </summary>
		public static void Load()
		{
			DataManager.Load();
			Player p = Current != null ? Current : FindObjectOfType(typeof(Player)) as Player;
			if (p == null) p = new GameObject("Player").AddComponent<Player>();
			Current = Active = p;
			JsonObject data = File.Exists(SavePath) ? JsonObject.FromJson(File.ReadAllText(SavePath)) : null;
			p.LoadFrom(data ?? DataManager.Raw.Get("city", new JsonObject()), true);
			RaiseAfterLoaded(p, true);
		}

		public void Save()
		{
			if (!IsCurrent()) return;
			string json = Serialize().ToJson();
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(SavePath, json);
			if (!string.IsNullOrEmpty(UserId)) GameServer.Cities[UserId] = json;
			lastSaveTime = Clocks.time;
			IsDateChanged = false;
		}

		public JsonObject Serialize()
		{
			var d = new JsonObject();
			d["time"] = Clocks.time;
			d["level"] = level;
			d["capacity"] = Items.Capacity;
			d["population"] = Population.Value;
			d["items"] = Items.Serialize();
			d["entities"] = Entities.Serialize(Entities.GetEntities());
			d["storage"] = Entities.Serialize(Entities.Storage);
			d["quests"] = Quests.Serialize();
			d["citizenQuests"] = CitizenQuests.Serialize();
			d["shipQuests"] = ShipQuests.Serialize();
			d["pays"] = BankBundles.BuySum;
			d["fbQuest"] = UISuperFriendly.QuestStage;
			foreach (var s in GetComponentsInChildren<PlayerStored>(true))
			{
				if (!s.CanSave()) continue;
				JsonObject j = s.Serialize();
				if (j != null) d[s.GetType().Name] = j;
			}
			foreach (var sub in PlayerData.subscriptions)
			{
				JsonObject j = sub.Value.Key(this);
				if (j != null) d[sub.Key] = j;
			}
			return d;
		}

		/// <summary>
		/// Replaces the city with the one in the data; raises OnBeforeLoad (OnAfterLoaded is the caller's).
		/// </summary>
		internal void LoadFrom(JsonObject d, bool _isFirst)
		{
			Players.loading = this;
			try
			{
				OnBeforeLoad.Execute(this, _isFirst);
				if (Entities != null)
					foreach (var e in Entities.GetEntities().ToList()) e.Destroy(true);
				Loaded = false;
				Entities = new PlayerEntities(this);
				Items = new PlayerItems(this);
				Population = new Population();
				Quests = new CBQuestManager();
				CitizenQuests = new PlayerQuests();
				ShipQuests = new PlayerQuests();

				level = d.Get("level", 1);
				lastSaveTime = d.Get("time", Clocks.time);
				IsDateChanged = Day(Clocks.time) != Day(lastSaveTime);
				Items.Capacity = d.Get("capacity", 0);
				Items.Deserialize(d.Get<JsonObject>("items", null));
				Population.Value = d.Get("population", 0);
				foreach (var s in GetComponentsInChildren<PlayerStored>(true))
				{
					if (!IsCurrent() && Attribute.IsDefined(s.GetType(), typeof(PlayerStoredMainOnlyAttribute))) continue;
					JsonObject j = d.Get<JsonObject>(s.GetType().Name, null);
					if (j != null) s.Deserialize(j);
				}
				Entities.Deserialize(d.Get<JsonArray>("entities", null), false);
				Entities.Deserialize(d.Get<JsonArray>("storage", null), true);
				JsonObject q;
				if ((q = d.Get<JsonObject>("quests", null)) != null) Quests.Deserialize(q);
				if ((q = d.Get<JsonObject>("citizenQuests", null)) != null) CitizenQuests.Deserialize(q);
				if ((q = d.Get<JsonObject>("shipQuests", null)) != null) ShipQuests.Deserialize(q);
				if (IsCurrent())
				{
					BankBundles.BuySum = d.Get("pays", 0);
					UISuperFriendly.QuestStage = d.Get("fbQuest", 0);
				}
				foreach (var sub in PlayerData.subscriptions)
					sub.Value.Value(this, d.Get<JsonObject>(sub.Key, null));
				lastSaveTime = Clocks.time;
				Loaded = true;
			}
			finally
			{
				Players.loading = null;
			}
		}

		/// <summary>
		/// Raises the level while the experience reaches the next threshold of the data key "levels"
		/// (levels[n] = experience needed for level n + 1).
		/// </summary>
		internal void CheckLevel()
		{
			JsonArray levels = DataManager.Raw.Get<JsonArray>("levels", null);
			while (levels != null && level < levels.Count && Items.Experience.Count >= JsonObject.Convert(levels[level], long.MaxValue))
			{
				level++;
				OnLevelUp.Execute(this);
			}
		}

		/// <summary>
		/// Makes the views of the city's entities, or removes them at once (one city is shown at a time; a
		/// hidden view would still hear the other city's events).
		/// </summary>
		internal void SetViewsActive(bool _active)
		{
			foreach (var e in Entities.GetEntities())
			{
				GameObject view = e.ViewGameObject;
				if (_active && !view) e.CreateView();
				else if (!_active && view)
				{
					e.ViewObjectDestroy();
					DestroyImmediate(view);
				}
			}
		}

		internal static void RaiseAfterLoaded(Player p, bool _isFirst)
		{
			OnAfterLoaded.Execute(p, _isFirst);
		}

		internal static void RaiseActiveChanged(Player p)
		{
			OnActiveChanged.Execute(p);
		}
	}
}
