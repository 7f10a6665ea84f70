using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Makes a player's requests (citizens', ship's): premade quests first, each once until its flag is
	/// reset, then random goods the player can make at its level, sized by the task category's formulas.
	/// </summary>
	public class PlayerQuests
	{
		private readonly HashSet<string> completed = new HashSet<string>();

		public void ResetCompletionFlag(string _complexID)
		{
			completed.Remove(_complexID);
		}

		public List<QuestInfo> GenerateQuestMulti(TaskData _data, int _count)
		{
			List<QuestInfo> result = new List<QuestInfo>();
			foreach (PremadeQuest premade in _data.PremadeQuests)
			{
				if (result.Count >= _count) break;
				if (!completed.Add(premade.ComplexID)) continue;
				result.Add(new QuestInfo(premade.Tasks, premade.Rewards));
			}
			while (result.Count < _count)
				result.Add(Generate(_data));
			return result;
		}

		private static QuestInfo Generate(TaskData _data)
		{
			int level = Player.Current.level;
			List<ItemData> goods = _data.TaskList.GetItems().FindAll(i => i.Recipe == null || i.Recipe.Level <= level);
			if (goods.Count == 0)
				goods = _data.TaskList.GetItems();
			ItemData item = goods.GetRandom();

			TaskDatabase.CategorySettings settings = TaskDatabase.instance.Settings.Find(s => s.Category == _data.Category);
			Expression.Arg[] args =
			{
				new Expression.Arg("L", level), new Expression.Arg("R", Random.value),
				new Expression.Arg("l", item.Recipe != null ? item.Recipe.Level : 1),
				new Expression.Arg("P", item.Price), new Expression.Arg("E", item.Experience),
				new Expression.Arg("S", 1), new Expression.Arg("SF", 1), new Expression.Arg("PF", 0)
			};
			// One position worth the whole order: PF is the order's price.
			args[7] = new Expression.Arg("PF", settings.TaskPrice.Evaluate(args));
			int count = Mathf.Max(1, settings.TaskItemCount.EvaluateToInt(args));

			QuestInfo quest = new QuestInfo();
			quest.tasks.Add(new QuestTask(item.id, count));
			List<Expression.Arg> rewardArgs = new List<Expression.Arg>(args) { new Expression.Arg("C", count) };
			foreach (TaskDatabase.CurrencyReward reward in settings.CurrencyRewards)
				quest.rewards.Add(new Item(reward.Type.id, reward.PriceFormula.EvaluateToInt(rewardArgs.ToArray())));
			return quest;
		}

		public JsonObject Serialize()
		{
			JsonArray flags = new JsonArray();
			foreach (string id in completed)
				flags.Add(id);
			return new JsonObject { { "c", flags } };
		}

		public void Deserialize(JsonObject _data)
		{
			completed.Clear();
			foreach (object id in _data.Get("c", new JsonArray()))
				completed.Add(id.ToString());
		}
	}

	/// <summary>
	/// Makes a one-item request for a given item (e.g. a tourist asking for an animal's food).
	/// </summary>
	public static class MainGenerator
	{
		public static QuestInfo Generate(ItemData _item)
		{
			QuestInfo quest = new QuestInfo();
			quest.tasks.Add(new QuestTask(_item.id, 1));
			quest.rewards.Add(new Item(PlayerItems.CoinsId, _item.Price));
			quest.rewards.Add(new Item(PlayerItems.ExperienceId, _item.Experience));
			return quest;
		}
	}
}
