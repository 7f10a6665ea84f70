using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;

namespace Mimenia.SDK.Plugins
{
	/// <summary>
	/// Pays a price from the own storage: all of it and onOk, or nothing and onFail. Missing gems or coins
	/// open the bank on that tab; missing goods on a help target with no request yet ask friends for them.
	/// </summary>
	public static class Payment
	{
		public static void Pay(List<Item> _price, StatisticTag _tag, Action _onOk, Action _onFail, GameObject _source)
		{
			Pay(_price, _tag, _onOk, _onFail, _source, null, RequestState.None);
		}

		public static void Pay(Item _price, StatisticTag _tag, Action _onOk, Action _onFail, GameObject _source)
		{
			Pay(new List<Item> { _price }, _tag, _onOk, _onFail, _source, null, RequestState.None);
		}

		public static void Pay(Item _price, StatisticTag _tag, Action _onOk, Action _onFail, GameObject _source, IFriendHelpTarget _helpTarget, QuestInfo _quest, RequestState _state)
		{
			Pay(new List<Item> { _price }, _tag, _onOk, _onFail, _source, _helpTarget, _state);
		}

		static void Pay(List<Item> _price, StatisticTag _tag, Action _onOk, Action _onFail, GameObject _source, IFriendHelpTarget _helpTarget, RequestState _state)
		{
			PlayerItems storage = Player.Current.Items;
			var price = new List<Item>();
			foreach (var i in _price) PlayerItems.AddItemsToListWithoutDuplicates(i, price);
			List<Item> missing = price.FindAll(i => !storage.CanRemoveItem(i));
			if (missing.Count == 0)
			{
				storage.RemoveItems(price, _source, _tag);
				_onOk.Execute();
				return;
			}

			if (missing.Exists(i => i.id == PlayerItems.GemsId)) UIBank.ShowGem(_tag);
			else if (missing.Exists(i => i.id == PlayerItems.CoinsId)) UIBank.ShowCoin(_tag);
			else if (_helpTarget != null && _state == RequestState.None)
			{
				var items = new JsonArray();
				foreach (var i in price)
				{
					var o = new JsonObject();
					o["i"] = i.id;
					o["c"] = i.Count;
					items.Add(o);
				}
				FBAuth.SetGiftRequest(_helpTarget.GetID(), items);
			}
			_onFail.Execute();
		}
	}
}
