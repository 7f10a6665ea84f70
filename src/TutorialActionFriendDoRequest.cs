/*
 * Adds each pending offline request to the helped-carriage ID list, refreshing gifts after each
 * one. It then has the social player receive gifts when one exists, and finishes the step.
 */
using Mimenia.SDK.Tutorial;
using Mimenia.SDK.SocialPlatforms;


public class TutorialActionFriendDoRequest : TutorialAction
{
    public const string Name = "CB/FriendDoRequest";

    protected override void Begin()
    {
        foreach (var req in FireBaseSettings.Instance.OfflineRequests)
        {
            FireBaseSettings.Instance.HelpedCarriageIDs.Add(req);
            SocialManager.SocialData.ForceRefreshGifts();
        }

        if (SocialManager.player != null)
            SocialManager.player.RecieveGifts();

        Complete();
    }
}
