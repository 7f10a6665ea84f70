using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK.Quests
{
	[Serializable]
	public class AchievementLevel
	{
		[Tooltip("Прогресс, нужный для этого уровня")]
		public int Goal;
		public Item reward;
		public int ExpReward;
	}

	/// <summary>
	/// Counts the items the player gets with one statistic tag (of one item, or any); each level reached
	/// gives its reward once taken.
	/// </summary>
	[Serializable]
	public class Achievement
	{
		public string name;
		public StatisticTag Tag;
		[Tooltip("Учитываемый товар; пусто - любой")]
		public ItemData Item;
		public List<AchievementLevel> levels = new List<AchievementLevel>();

		[NonSerialized]
		public int progress;
		[NonSerialized]
		public int level;

		public int maxProgress
		{
			get { return levels.Count == 0 ? 0 : levels[Mathf.Min(level, levels.Count - 1)].Goal; }
		}

		public bool done
		{
			get { return progress >= maxProgress; }
		}

		public bool RewardDone
		{
			get { return level >= levels.Count; }
		}

		/// <summary>
		/// Items got or paid (e.g. goods loaded into wagons) under the tag both count.
		/// </summary>
		internal void Count(int _id, int _delta, StatisticTag _tag)
		{
			if (_tag == Tag && (Item == null || Item.id == _id))
				progress += Mathf.Abs(_delta);
		}

		/// <summary>
		/// Takes the reached level's reward and experience and moves to the next level.
		/// </summary>
		public void GetReward()
		{
			if (RewardDone || !done) return;
			AchievementLevel l = levels[level];
			PlayerItems items = Player.Current.Items;
			items.AddItem(l.reward, null, StatisticTag.QUEST, ProcessMethod.NoCheck);
			items.AddItem(items.Experience.id, l.ExpReward, null, StatisticTag.QUEST, ProcessMethod.InstantSpend, DisplayType.Normal);
			level++;
		}

		/// <summary>
		/// Rewards waiting come first, finished achievements last; otherwise the data's order.
		/// </summary>
		public static int compare(Achievement _a, Achievement _b)
		{
			int r = Rank(_a).CompareTo(Rank(_b));
			if (r != 0 || AchievementManager.Instance == null) return r;
			List<Achievement> all = AchievementManager.Instance.Achivements;
			return all.IndexOf(_a).CompareTo(all.IndexOf(_b));
		}

		private static int Rank(Achievement _a)
		{
			return _a.RewardDone ? 2 : _a.done ? 0 : 1;
		}
	}
}
