/*
 * Completes when the festival starts. If ExecuteIfAlreadyStarted is set and a festival is already
 * active, it completes at once. Otherwise it listens for the start event until End unsubscribes
 * it.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;

public class TutorialConditionFestivalStart : TutorialCondition
{
    public const string Name = "Conditions/FestivalStart";

    public bool ExecuteIfAlreadyStarted = false;

    protected override void Begin()
    {
        if (ExecuteIfAlreadyStarted && Player.Current.Quests.IsFestivalActive())
        {
            Complete();
            return;
        }

        CBQuestManager.OnFestivalStart += OnFest;
    }
    protected override void End()
    {
        CBQuestManager.OnFestivalStart -= OnFest;
    }
    private void OnFest()
    {
        Complete();
    }
}
