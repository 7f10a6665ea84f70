using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// The player's quests: starts those the data makes available, runs their stages, grants rewards,
	/// and runs the festival during which festival quests are offered.
	/// </summary>
	public class CBQuestManager
	{
		public class QuestList
		{
			internal readonly List<QuestActionsOrder> Orders = new List<QuestActionsOrder>();

			public IEnumerable<QuestActionsOrder> GetCurrents()
			{
				return Orders.ToArray();
			}
		}

		public static event Action OnFestivalStart;
		public static event Action OnFestivalEnd;
		public static event Action<QuestActionsOrder> OnQuestComplete;
		public static event Action<QuestActionsOrder> OnQuestBegin;

		public readonly QuestList MainQuests = new QuestList();
		public readonly QuestList FestivalQuests = new QuestList();

		private readonly HashSet<string> done = new HashSet<string>();
		private long festivalEnd;
		private JsonArray saved;
		private bool running;

		public CBQuestManager()
		{
			Player.OnBeforeLoad += OnBeforeLoad;
			Player.OnAfterLoaded += OnLoaded;
			Player.OnLevelUp += OnLevelUp;
		}

		public IEnumerable<QuestList> AllQuests
		{
			get
			{
				yield return MainQuests;
				yield return FestivalQuests;
			}
		}

		public bool IsComplete(QuestData _quest)
		{
			return _quest != null && done.Contains(_quest.name);
		}

		#region Rewards

		internal static List<Item> Merge(IEnumerable<IEnumerable<Item>> _items)
		{
			List<Item> result = new List<Item>();
			foreach (IEnumerable<Item> part in _items)
				PlayerItems.AddItemsToListWithoutDuplicates(part, result);
			return result;
		}

		/// <summary>
		/// All the rewards in one list, same items summed.
		/// </summary>
		public List<Item> Rewards(List<Item[]> _rewards)
		{
			return Merge(_rewards);
		}

		/// <summary>
		/// Grants a finished quest's rewards (every stage's) and closes it.
		/// </summary>
		public void GetReward(QuestActionsOrder _order, GameObject _source)
		{
			if (_order == null || !_order.IsFinished || _order.Active == null) return;
			List<IList<Item>> all = new List<IList<Item>>();
			foreach (QuestActions act in _order.Acts)
				all.Add(act.GetReward());
			Player.Current.Items.AddItems(Merge(all), _source, StatisticTag.QUEST, ProcessMethod.NoCheck);
			Abort(_order);
			CheckNew();
		}

		#endregion

		#region Running quests

		private QuestList ListOf(QuestData _quest)
		{
			return _quest.Festival ? FestivalQuests : MainQuests;
		}

		private QuestActionsOrder Find(QuestData _quest)
		{
			return ListOf(_quest).Orders.Find(o => o.OwnerQuest == _quest);
		}

		/// <summary>
		/// Starts every quest whose level, previous quest and festival allow it.
		/// </summary>
		private void CheckNew()
		{
			if (!running) return;
			foreach (QuestData quest in DataManager.quests.entries)
			{
				if (done.Contains(quest.name) || Find(quest) != null) continue;
				if (quest.Level > Player.Current.level) continue;
				if (quest.After != null && !IsComplete(quest.After)) continue;
				if (quest.Festival && !IsFestivalActive()) continue;
				Start(new QuestActionsOrder(quest, this), 0, 0, false);
			}
		}

		private void Start(QuestActionsOrder _order, int _stage, int _step, bool _finished)
		{
			// Steps already done (a loaded quest) are marked first; only the others begin with the quest.
			for (int i = 0; i < _order.Acts.Count; i++)
				_order.Acts[i].Bind(i < _stage || _finished ? _order.Acts[i].Steps.Count : i == _stage ? _step : 0);
			foreach (QuestLogic logic in _order.Logics)
				if (!logic.IsComplete)
					logic.QuestBegin(_order.GotSavedata);

			// A new quest whose goal is too small is dropped (it is offered again later).
			if (!_order.GotSavedata)
			{
				foreach (QuestLogic logic in _order.Logics)
				{
					if (logic.ShouldAbandon())
					{
						Abort(_order);
						return;
					}
				}
			}

			ListOf(_order.OwnerQuest).Orders.Add(_order);
			OnQuestBegin.Execute(_order);

			if (_finished)
			{
				_order.IsFinished = true;
				_order.Active = _order.Acts[_order.Acts.Count - 1];
				return;
			}
			_order.Active = _order.Acts[_stage];
			_order.Active.BeginAt(_step);
		}

		internal void OrderFinished(QuestActionsOrder _order)
		{
			done.Add(_order.OwnerQuest.name);
			OnQuestComplete.Execute(_order);
			CheckNew();
		}

		/// <summary>
		/// Stops the quest's running step, releases every unfinished logic and removes the quest.
		/// </summary>
		private void Abort(QuestActionsOrder _order)
		{
			foreach (QuestActions act in _order.Acts)
				act.Stop();
			foreach (QuestLogic logic in _order.Logics)
				if (!logic.IsComplete)
					logic.Drop();
			ListOf(_order.OwnerQuest).Orders.Remove(_order);
			_order.Active = null;
		}

		/// <summary>
		/// A manager whose city is loaded again (or replaced by another own city) stops its quests.
		/// </summary>
		private void Shutdown()
		{
			Player.OnBeforeLoad -= OnBeforeLoad;
			Player.OnAfterLoaded -= OnLoaded;
			Player.OnLevelUp -= OnLevelUp;
			foreach (QuestList list in AllQuests)
				foreach (QuestActionsOrder order in list.GetCurrents())
					Abort(order);
			running = false;
		}

		private void OnBeforeLoad(Player _player, bool _isFirst)
		{
			if (_player.Quests == this)
				Shutdown();
		}

		private void OnLoaded(Player _player, bool _isFirst)
		{
			if (_player.Quests != this)
			{
				if (running && _player.IsCurrent())
					Shutdown();
				return;
			}
			// Friends' cities keep their quests as saved but do not run them.
			if (!_player.IsCurrent())
			{
				Shutdown();
				return;
			}
			if (running) return;
			running = true;
			if (saved != null)
			{
				foreach (JsonObject o in saved)
				{
					QuestData quest = DataManager.quests.Find(o.Get("n", string.Empty)) as QuestData;
					if (quest == null || Find(quest) != null) continue;
					QuestActionsOrder order = new QuestActionsOrder(quest, this) { GotSavedata = true };
					JsonArray states = o.Get<JsonArray>("o", null);
					int k = 0;
					foreach (QuestLogic logic in order.Logics)
					{
						JsonObject state = states != null && k < states.Count ? states[k] as JsonObject : null;
						if (state != null)
							logic.LoadState(state);
						k++;
					}
					Start(order, Mathf.Clamp(o.Get("s", 0), 0, order.Acts.Count - 1), o.Get("i", 0), o.Get("f", false));
				}
				saved = null;
			}
			if (festivalEnd > 0)
				Player.Current.StartCoroutine(WatchFestival());
			CheckNew();
		}

		private void OnLevelUp(Player _player)
		{
			if (_player.Quests == this)
				CheckNew();
		}

		#endregion

		#region Festival

		public void StartFestival()
		{
			festivalEnd = Clocks.time + DataManager.Raw.Get("festival", new JsonObject()).Get("Duration", 86400L);
			OnFestivalStart.Execute();
			CheckNew();
			Player.Current.StartCoroutine(WatchFestival());
		}

		/// <summary>
		/// A festival whose time has passed ends here: its unfinished quests are dropped.
		/// </summary>
		public bool IsFestivalActive()
		{
			if (festivalEnd > 0 && Clocks.time >= festivalEnd)
			{
				festivalEnd = 0;
				foreach (QuestActionsOrder order in FestivalQuests.GetCurrents())
					if (!order.IsFinished)
						Abort(order);
				OnFestivalEnd.Execute();
			}
			return festivalEnd > 0;
		}

		/// <summary>
		/// Ends the festival on time; a manager shut down (its city loaded again) stops watching.
		/// </summary>
		private IEnumerator WatchFestival()
		{
			while (running && IsFestivalActive())
				yield return null;
		}

		#endregion

		#region Save/Load

		public JsonObject Serialize()
		{
			JsonObject json = new JsonObject();
			JsonArray names = new JsonArray();
			foreach (string name in done)
				names.Add(name);
			json["done"] = names;
			json["fest"] = festivalEnd;

			JsonArray current = saved ?? new JsonArray();
			foreach (QuestList list in AllQuests)
			{
				foreach (QuestActionsOrder order in list.Orders)
				{
					JsonObject o = new JsonObject();
					o["n"] = order.OwnerQuest.name;
					o["s"] = Mathf.Max(0, order.Acts.IndexOf(order.Active));
					o["i"] = order.Active.StepIndex;
					o["f"] = order.IsFinished;
					JsonArray states = new JsonArray();
					foreach (QuestLogic logic in order.Logics)
						states.Add(logic.SaveState());
					o["o"] = states;
					current.Add(o);
				}
			}
			json["cur"] = current;
			return json;
		}

		public void Deserialize(JsonObject _data)
		{
			foreach (QuestList list in AllQuests)
				foreach (QuestActionsOrder order in list.GetCurrents())
					Abort(order);
			done.Clear();
			JsonArray names = _data.Get<JsonArray>("done", null);
			if (names != null)
				foreach (object name in names)
					done.Add(name.ToString());
			festivalEnd = _data.Get("fest", 0L);
			saved = _data.Get<JsonArray>("cur", null);
			running = false;
		}

		#endregion
	}
}
