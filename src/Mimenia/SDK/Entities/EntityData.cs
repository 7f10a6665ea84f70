using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	public enum EntityCategory
	{
		None,
		Animal,
		CityDecoration,
		Clicker,
		Factory,
		Farm,
		Garbage,
		Yard,
		Special
	}

	/// <summary>
	/// A kind of entity (data key "entities"): the class made for it, its category, price and component settings.
	/// The entry's "fields" object holds values for the entity class's own serialized fields. ViewPrefab is
	/// registered by the host (an inactive GameObject copied for each entity).
	/// </summary>
	[Serializable]
	public class EntityData : DatabaseEntry
	{
		public string ClassName = "EntityBase";
		public EntityCategory Category;
		public ItemLight[] Price = new ItemLight[0];
		public ComponentMapObjectSettings MapObject;
		public ComponentJobQueueSettings JobQueue;
		[NonSerialized]
		public GameObject ViewPrefab;
		[NonSerialized]
		string fields;

		/// <summary>JSON for the entity's fields: the data entry's "fields".</summary>
		internal string GetFields()
		{
			if (fields == null)
			{
				fields = string.Empty;
				if (DataManager.Raw != null)
					foreach (object o in DataManager.Raw.Get("entities", new JsonArray()))
					{
						var j = o as JsonObject;
						JsonObject f = j != null && j.Get("name", string.Empty) == name ? j.Get<JsonObject>("fields", null) : null;
						if (f != null) fields = f.ToJson();
					}
			}
			return fields;
		}
	}

	public class EntityDatabase : Database
	{
		public EntityData this[string _name]
		{
			get { return Find(_name) as EntityData; }
		}
	}

	/// <summary>
	/// A recipe: the item made (with its count), the goods it takes, the level it needs and how long it takes.
	/// </summary>
	[Serializable]
	public class ItemCraftData
	{
		public int Level = 1;
		public Item Item = new Item();
		public List<Item> Components = new List<Item>();
		public int Duration = 60;
	}
}
