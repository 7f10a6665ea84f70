using System.Collections.Generic;
using Mimenia.SDK;

/// <summary>
/// The quests of the data file (key "quests").
/// </summary>
public class QuestDatabase : Database
{
	public IEnumerable<QuestData> All
	{
		get
		{
			foreach (DatabaseEntry e in entries)
				if (e is QuestData)
					yield return (QuestData)e;
		}
	}

	public QuestData Get(string _name)
	{
		return entries.Find(e => e.name == _name) as QuestData;
	}
}
