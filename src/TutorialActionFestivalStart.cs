/*
 * Starts the festival for the current player and finishes the tutorial step at once.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;

public class TutorialActionFestivalStart : TutorialAction
{
    public const string Name = "CB/FestivalStart";

    protected override void Begin()
    {
        Player.Current.Quests.StartFestival();
        Complete();
    }
}
