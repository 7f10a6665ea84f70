/*
 * Completes when the festival ends. If ExecuteIfAlreadyEnded is set and no festival is active, it
 * completes at once. Otherwise it listens for the end event until End unsubscribes it.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;

public class TutorialConditionFestivalEnd : TutorialCondition
{
    public const string Name = "Conditions/FestivalEnd";

    public bool ExecuteIfAlreadyEnded = false;

    protected override void Begin()
    {
        if (ExecuteIfAlreadyEnded && !Player.Current.Quests.IsFestivalActive())
        {
            Complete();
            return;
        }

        CBQuestManager.OnFestivalEnd += OnFest;
    }
    protected override void End()
    {
        CBQuestManager.OnFestivalEnd -= OnFest;
    }
    private void OnFest()
    {
        Complete();
    }
}
