/*
 * Completes when Quest is finished. It completes at once if Quest is unset or, with
 * ExecuteIfAlreadyComplete, already complete. Otherwise, when ExecuteAfterComplete is set, it
 * waits for a completion event whose owning quest is Quest.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;

public class TutorialConditionQuestComplete : TutorialCondition
{
    public const string Name = "Conditions/OnQuestComplete";
    
    public QuestData Quest;
    public bool ExecuteIfAlreadyComplete = true;
    public bool ExecuteAfterComplete = true;

    protected override string Autoname() { return base.Autoname() + (Quest != null ? ": " + Quest.name : string.Empty); }

    protected override void Begin()
    {
        if (Quest == null)
        {
            Complete();
            return;
        }

        if (ExecuteIfAlreadyComplete && Player.Current.Quests.IsComplete(Quest))
        {
            Complete();
            return;
        }

        // With this flag false and the quest still pending, nothing subscribes and the condition
        // never completes by itself.
        if (ExecuteAfterComplete)
        {
            CBQuestManager.OnQuestComplete += CheckComplete;
        }
    }

    protected override void End()
    {
        CBQuestManager.OnQuestComplete -= CheckComplete;
    }

    private void CheckComplete(QuestActionsOrder _questActionsOrder)
    {
        if (_questActionsOrder.OwnerQuest == Quest)
        {
            Complete();
        }
    }
}
