/*
 * Clears the completion flag of every premade quest in Data for the current player's citizen
 * quests, then finishes the step; Data must be assigned.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;

public class TutorialActionResetPremades : TutorialAction
{
    public const string Name = "Misc/ResetPremades";

    public TaskData Data;

    protected override void Begin()
    {
        foreach (var m in Data.PremadeQuests)
            Player.Current.CitizenQuests.ResetCompletionFlag(m.ComplexID);

        Complete();
    }
}
