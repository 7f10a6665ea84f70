using System;
using UnityEngine;

namespace Mimenia.SDK.Items
{
	/// <summary>
	/// An amount of one kind of item (data: {"id": 10, "count": 3}).
	/// </summary>
	[Serializable]
	public class Item
	{
		public int id;
		[SerializeField]
		int count;

		public Item() { }

		public Item(int _id, int _count = 0)
		{
			id = _id;
			count = _count;
		}

		public Item(ItemData _data, int _count) : this(_data.id, _count) { }

		public int Count
		{
			get { return count; }
			set { count = value; }
		}

		public ItemData Data
		{
			get { return ItemDatabase.instance == null ? null : ItemDatabase.instance[id]; }
		}

		public string name
		{
			get
			{
				var d = Data;
				return d != null ? d.name : id.ToString();
			}
		}

		public static Item operator +(Item a, Item b)
		{
			return new Item(a.id, a.count + b.count);
		}
	}

	[Serializable]
	public class ItemLight
	{
		public int id;
		public int count;

		public Item AsItem
		{
			get { return new Item(id, count); }
		}

		public static System.Collections.Generic.List<Item> AsItems(ItemLight[] _items)
		{
			var list = new System.Collections.Generic.List<Item>();
			foreach (var i in _items) list.Add(i.AsItem);
			return list;
		}
	}

	/// <summary>
	/// An item amount per unit of something (e.g. per click or per citizen).
	/// </summary>
	[Serializable]
	public class ItemFloat
	{
		public int id;
		public float count;
	}

	public static class ItemHelper
	{
		/// <summary>
		/// Each amount times the multiplier, rounded.
		/// </summary>
		public static Item[] Convert(ItemFloat[] _items, int _multiplier)
		{
			if (_items == null) return new Item[0];
			var r = new Item[_items.Length];
			for (int i = 0; i < _items.Length; i++)
				r[i] = new Item(_items[i].id, Mathf.RoundToInt(_items[i].count * _multiplier));
			return r;
		}
	}

	/// <summary>
	/// How items are added: NoCheck ignores the storage capacity, Reject adds nothing when the storage
	/// cannot take them all, InstantSpend credits them at once and ignores capacity (experience).
	/// </summary>
	public enum ProcessMethod
	{
		NoCheck,
		Reject,
		InstantSpend
	}

	public enum DisplayType
	{
		Normal,
		Drop
	}
}
