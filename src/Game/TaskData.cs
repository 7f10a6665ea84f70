using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;

/// <summary>
/// How requests of one kind are made: what they ask for (TaskList), what they reward (RewardList) and the
/// quests made in advance that are handed out first (PremadeQuests).
/// </summary>
[Serializable]
public class TaskData : DatabaseEntry
{
	public QuestType Category;
	public ItemList TaskList = new ItemList();
	public ItemList RewardList = new ItemList();
	public List<PremadeQuest> PremadeQuests = new List<PremadeQuest>();
}

[Serializable]
public class ItemList
{
	public List<ItemData> items = new List<ItemData>();

	public List<ItemData> GetItems()
	{
		return items;
	}
}

[Serializable]
public class PremadeQuest
{
	public string ComplexID;
	public List<Item> Tasks = new List<Item>();
	public List<Item> Rewards = new List<Item>();
}
