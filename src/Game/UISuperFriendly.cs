using Mimenia.SDK.GUI;

/// <summary>
/// The Facebook quests window: its buttons (children) are the stages; QuestStage is the last
/// stage done (kept in the own city's save), and a click on a stage not yet reached marks it done.
/// </summary>
public class UISuperFriendly : WindowBase
{
	public static int QuestStage;

	public override void OnOpen()
	{
		foreach (UISuperFriendlyButton button in GetComponentsInChildren<UISuperFriendlyButton>(true))
			button.Init(OnStage);
	}

	private void OnStage(int _stage)
	{
		QuestStage = _stage;
		OnOpen();
	}
}
