/*
 * Request types. QuestTask pairs an item id with a count. QuestInfo holds the goods asked for and
 * the reward items, and is built empty, copied from item lists, or read from the JSON that
 * Serialize writes.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;

namespace Mimenia.SDK.Quests
{
	public enum QuestType
	{
		Citizen,
		Train,
		Ship,
		Tourist
	}

	public enum QuestRewardVisibility
	{
		Normal
	}

	[Serializable]
	public class QuestTask
	{
		public int itemID;
		public int itemCount;

		public QuestTask() { }

		public QuestTask(int _itemID, int _itemCount)
		{
			itemID = _itemID;
			itemCount = _itemCount;
		}

		public Item Item
		{
			// Each read builds a new Item, so changing it leaves the task unchanged.
			get { return new Item(itemID, itemCount); }
		}
	}

	/// <summary>
	/// A request: the goods asked for (tasks) and what fulfilling it gives (rewards).
	/// </summary>
	[Serializable]
	public class QuestInfo
	{
		public List<QuestTask> tasks = new List<QuestTask>();
		public List<Item> rewards = new List<Item>();

		public QuestInfo() { }

		public QuestInfo(IEnumerable<Item> _tasks, IEnumerable<Item> _rewards)
		{
			// Each item is copied into a new task or Item, so later changes to the source items
			// don't reach this request.
			foreach (Item item in _tasks)
				tasks.Add(new QuestTask(item.id, item.Count));
			foreach (Item item in _rewards)
				rewards.Add(new Item(item.id, item.Count));
		}

		public QuestInfo(JsonObject _data)
		{
			// A missing "t" or "r" gives no tasks or rewards, and a missing "i" or "c" reads as 0.
			foreach (JsonObject t in _data.Get("t", new JsonArray()))
				tasks.Add(new QuestTask(t.Get("i", 0), t.Get("c", 0)));
			foreach (JsonObject r in _data.Get("r", new JsonArray()))
				rewards.Add(new Item(r.Get("i", 0), r.Get("c", 0)));
		}

		public JsonObject Serialize()
		{
			JsonArray t = new JsonArray(), r = new JsonArray();
			foreach (QuestTask task in tasks)
				t.Add(new JsonObject { { "i", task.itemID }, { "c", task.itemCount } });
			foreach (Item item in rewards)
				r.Add(new JsonObject { { "i", item.id }, { "c", item.Count } });
			return new JsonObject { { "t", t }, { "r", r } };
		}
	}
}
