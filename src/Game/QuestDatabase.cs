/// <summary>
/// The quests of the data file (key "quests").
/// </summary>
public class QuestDatabase : Database
{
}
