using System;
using System.Collections.Generic;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK.Items
{
	/// <summary>
	/// A player's storage: the count of each item id. Goods (ids from 10) share the storage Capacity;
	/// coins, gems, experience and letters do not count against it.
	/// </summary>
	public class PlayerItems
	{
		public const int CoinsId = 1, GemsId = 2, ExperienceId = 3, LettersId = 4, FirstGoodsId = 10;

		public static event Action<VirtualGood> OnGlobalPurchased;
		/// <summary>(player, item id, amount added (negative when taken), why)</summary>
		public static event Action<Player, int, int, StatisticTag> ItemsUpdatedEventGlobal;
		/// <summary>(item id, amount added, source object, display, the first of that item)</summary>
		public event Action<int, int, GameObject, DisplayType, bool> ItemUpdatedEventEnd;

		public int Capacity;

		readonly Player player;
		readonly Dictionary<int, Item> items = new Dictionary<int, Item>();

		public PlayerItems(Player _player)
		{
			player = _player;
		}

		public Item Coins { get { return Get(CoinsId); } }
		public Item Gems { get { return Get(GemsId); } }
		public Item Experience { get { return Get(ExperienceId); } }
		public Item Letters { get { return Get(LettersId); } }

		/// <summary>
		/// The stored item of that id (setting its Count changes the storage).
		/// </summary>
		public Item Get(int _id)
		{
			Item item;
			if (!items.TryGetValue(_id, out item)) items[_id] = item = new Item(_id, 0);
			return item;
		}

		public int ItemCount(int _id)
		{
			Item item;
			return items.TryGetValue(_id, out item) ? item.Count : 0;
		}

		public int GoodsCount
		{
			get
			{
				int n = 0;
				foreach (var i in items.Values)
					if (i.id >= FirstGoodsId) n += i.Count;
				return n;
			}
		}

		public bool CanAddItems(List<Item> _items)
		{
			int add = 0;
			foreach (var i in _items)
				if (i.id >= FirstGoodsId) add += i.Count;
			return add <= 0 || GoodsCount + add <= Capacity;
		}

		public bool CanRemoveItem(Item _item)
		{
			return ItemCount(_item.id) >= _item.Count;
		}

		public bool AddItem(Item _item, GameObject _source, StatisticTag _tag, ProcessMethod _method, DisplayType _display = DisplayType.Normal)
		{
			return AddItem(_item.id, _item.Count, _source, _tag, _method, _display);
		}

		public bool AddItem(int _id, int _count, GameObject _source, StatisticTag _tag, ProcessMethod _method, DisplayType _display)
		{
			return AddItems(new List<Item> { new Item(_id, _count) }, _source, _tag, _method, _display);
		}

		/// <summary>
		/// False (nothing added) when the method is Reject and the storage cannot take them.
		/// </summary>
		public bool AddItems(IEnumerable<Item> _items, GameObject _source, StatisticTag _tag, ProcessMethod _method, DisplayType _display = DisplayType.Normal)
		{
			var list = new List<Item>(_items);
			if (_method == ProcessMethod.Reject && !CanAddItems(list)) return false;
			foreach (var i in list) Change(i.id, i.Count, _source, _tag, _display);
			return true;
		}

		public void RemoveItems(IEnumerable<Item> _items, GameObject _source, StatisticTag _tag)
		{
			foreach (var i in _items) Change(i.id, -i.Count, _source, _tag, DisplayType.Normal);
		}

		void Change(int _id, int _delta, GameObject _source, StatisticTag _tag, DisplayType _display)
		{
			if (_delta == 0) return;
			Item item = Get(_id);
			bool first = item.Count <= 0 && _delta > 0;
			item.Count += _delta;
			if (_id == ExperienceId && _delta > 0) player.CheckLevel();
			if (ItemUpdatedEventEnd != null) ItemUpdatedEventEnd(_id, _delta, _source, _display, first);
			if (ItemsUpdatedEventGlobal != null) ItemsUpdatedEventGlobal(player, _id, _delta, _tag);
		}

		/// <summary>
		/// Credits a bought bundle (by its tag) to the own city, counts its price and raises OnGlobalPurchased.
		/// </summary>
		public static void purchase(string _tag)
		{
			VirtualGood good = BankBundles.getByTag(_tag);
			if (good == null)
			{
				Debug.LogError("Unknown bundle " + _tag);
				return;
			}
			Player.Current.Items.AddItem(good.id, good.amount, null, StatisticTag.BUY, ProcessMethod.NoCheck, DisplayType.Normal);
			BankBundles.BuySum += Mathf.RoundToInt(good._price);
			if (OnGlobalPurchased != null) OnGlobalPurchased(good);
		}

		/// <summary>
		/// Adds a copy of the item to the list, or its count to the list's item of the same id.
		/// </summary>
		public static void AddItemsToListWithoutDuplicates(Item _item, List<Item> _list)
		{
			if (_item == null) return;
			Item same = _list.Find(i => i.id == _item.id);
			if (same != null) same.Count += _item.Count;
			else _list.Add(new Item(_item.id, _item.Count));
		}

		public static void AddItemsToListWithoutDuplicates(IEnumerable<Item> _items, List<Item> _list)
		{
			if (_items == null) return;
			foreach (var i in _items) AddItemsToListWithoutDuplicates(i, _list);
		}

		public JsonObject Serialize()
		{
			var r = new JsonObject();
			foreach (var i in items.Values)
				if (i.Count != 0) r[i.id.ToString()] = i.Count;
			return r;
		}

		public void Deserialize(JsonObject _data)
		{
			items.Clear();
			if (_data == null) return;
			foreach (var p in _data)
				Get(int.Parse(p.Key)).Count = JsonObject.Convert(p.Value, 0);
		}
	}
}
