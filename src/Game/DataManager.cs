using System;
using System.Collections.Generic;
using System.IO;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;

/// <summary>
/// The game data (Data/game.json beside the program): the databases, and the whole file as Raw for the
/// sections other classes read. References between entries and to sprites are names.
/// </summary>
public static class DataManager
{
	public static JsonObject Raw;
	public static ItemDatabase items;
	public static UnitDatabase units;
	public static TaskDatabase tasks;
	public static EntityDatabase entities;
	public static QuestDatabase quests;

	static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
	static List<Database> all = new List<Database>();

	/// <summary>
	/// Reads the data once; _reload reads it again (new database objects).
	/// </summary>
	public static void Load(bool _reload = false)
	{
		if (Raw != null && !_reload) return;
		string path = Path.Combine(AppContext.BaseDirectory, "Data", "game.json");
		Raw = (File.Exists(path) ? JsonObject.FromJson(File.ReadAllText(path)) : null) ?? new JsonObject();
		JsonUtility.ResolveAsset = Resolve;
		all = new List<Database>();
		var pending = new List<KeyValuePair<DatabaseEntry, JsonObject>>();
		items = Make<ItemDatabase>("items", typeof(ItemData), pending);
		units = Make<UnitDatabase>("units", typeof(UnitData), pending);
		tasks = Make<TaskDatabase>("tasks", typeof(TaskData), pending);
		entities = Make<EntityDatabase>("entities", typeof(EntityData), pending);
		quests = Make<QuestDatabase>("quests", typeof(QuestData), pending);
		// Entries are all made before any is filled, so references by name find them.
		foreach (var p in pending)
			JsonUtility.FromJsonOverwrite(p.Value.ToJson(), p.Key);
	}

	/// <summary>
	/// Entries of the key's array, "name" naming the entry.
	/// An object under key + "Database" fills the database's own fields.
	/// </summary>
	static T Make<T>(string key, Type entryType, List<KeyValuePair<DatabaseEntry, JsonObject>> pending) where T : Database
	{
		var db = ScriptableObject.CreateInstance<T>();
		db.name = key;
		all.Add(db);
		var own = Raw.Get<JsonObject>(key + "Database", null);
		if (own != null) JsonUtility.FromJsonOverwrite(own.ToJson(), db);
		foreach (object o in Raw.Get(key, new JsonArray()))
		{
			var data = o as JsonObject;
			var entry = (DatabaseEntry)ScriptableObject.CreateInstance(entryType);
			entry.name = data.Get("name", string.Empty);
			db.entries.Add(entry);
			pending.Add(new KeyValuePair<DatabaseEntry, JsonObject>(entry, data));
		}
		return db;
	}

	static UnityEngine.Object Resolve(Type type, string _name)
	{
		if (typeof(Sprite).IsAssignableFrom(type)) return GetSprite(_name);
		foreach (var db in all)
			foreach (var e in db.entries)
				if (e.name == _name && type.IsInstanceOfType(e)) return e;
		return null;
	}

	/// <summary>
	/// The sprite of that name: a blank one made on first request and kept.
	/// </summary>
	public static Sprite GetSprite(string _name)
	{
		if (string.IsNullOrEmpty(_name)) return null;
		Sprite s;
		if (!sprites.TryGetValue(_name, out s) || s == null)
		{
			s = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
			s.name = _name;
			sprites[_name] = s;
		}
		return s;
	}
}
