using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// A city's entities on the map, and those put away in its storage (no view).
	/// </summary>
	public class PlayerEntities
	{
		public readonly Player Player;
		public readonly List<EntityBase> Storage = new List<EntityBase>();
		readonly List<EntityBase> entities = new List<EntityBase>();

		public PlayerEntities(Player _player)
		{
			Player = _player;
		}

		/// <summary>Called by EntityBase.Create.</summary>
		public void Add(EntityBase _entity)
		{
			if (!entities.Contains(_entity)) entities.Add(_entity);
		}

		/// <summary>Called when an entity is destroyed.</summary>
		public void Remove(EntityBase _entity)
		{
			entities.Remove(_entity);
			Storage.Remove(_entity);
		}

		/// <summary>The live list of entities on the map.</summary>
		public List<EntityBase> GetEntities()
		{
			return entities;
		}

		public List<EntityBase> GetEntities(Predicate<EntityBase> _match)
		{
			return entities.FindAll(_match);
		}

		public List<T> GetEntities<T>() where T : class
		{
			var r = new List<T>();
			foreach (var e in entities)
				if (e is T) r.Add(e as T);
			return r;
		}

		public T GetEntity<T>() where T : class
		{
			foreach (var e in entities)
				if (e is T) return e as T;
			return null;
		}

		/// <summary>The first entity whose data has that name (case ignored).</summary>
		public EntityBase GetEntity(string _name)
		{
			return entities.Find(e => string.Equals(e.EntityData.name, _name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Takes the entity off the map (its view is removed) into the storage.</summary>
		public void AddEntityInStorage(EntityBase _entity)
		{
			entities.Remove(_entity);
			if (!Storage.Contains(_entity)) Storage.Add(_entity);
			_entity.ViewObjectDestroy();
		}

		/// <summary>Each entity but the tourists (the plane makes them) as {"n": data name, "i": ID, "p": {x,y,z}, "d": its own data}.</summary>
		internal JsonArray Serialize(List<EntityBase> _list)
		{
			var r = new JsonArray(_list.Count);
			foreach (var e in _list)
			{
				if (e is EntityTourist) continue;
				var o = new JsonObject();
				o["n"] = e.EntityData.name;
				o["i"] = e.ID;
				Vector3 p = e.ViewObjectPosition;
				var pos = new JsonObject();
				pos["x"] = p.x;
				pos["y"] = p.y;
				pos["z"] = p.z;
				o["p"] = pos;
				JsonObject d = e.Serialize();
				if (d != null) o["d"] = d;
				r.Add(o);
			}
			return r;
		}

		internal void Deserialize(JsonArray _list, bool _toStorage)
		{
			if (_list == null) return;
			foreach (JsonObject o in _list)
			{
				string n = o.Get("n", string.Empty);
				EntityData data = DataManager.entities.Find(n) as EntityData;
				if (data == null)
				{
					Debug.LogError("Unknown entity " + n);
					continue;
				}
				JsonObject p = o.Get<JsonObject>("p", new JsonObject());
				var pos = new Vector3(p.Get("x", 0f), p.Get("y", 0f), p.Get("z", 0f));
				EntityBase e = EntityBase.Create(data, pos, this, o.Get<JsonObject>("d", null));
				if (o.ContainsKey("i")) e.ID = o.Get("i", e.ID);
				if (_toStorage) AddEntityInStorage(e);
			}
		}
	}

	/// <summary>
	/// The number of citizens of a city.
	/// </summary>
	public class Population
	{
		public event Action OnValuesChanged;
		int value;

		public int Value
		{
			get { return value; }
			set
			{
				if (this.value == value) return;
				this.value = value;
				OnValuesChanged.Execute();
			}
		}
	}
}
