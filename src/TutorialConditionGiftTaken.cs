/*
 * Completes once the gift from Sender is taken, or immediately if no such gift exists when the
 * step begins. An empty Sender matches a taken gift from any sender.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;
using Mimenia.SDK.SocialPlatforms;

public class TutorialConditionGiftTaken : TutorialCondition
{
    public const string Name = "CB/Gift Taken";

    public string Sender = string.Empty;

    protected override void Begin()
    {
        if (FriendReward.Instance.GetGift(Sender) == null)
        {
            Complete();
            return;
        }

        FriendReward.OnGiftTaken += CheckTaken;
    }

    protected override void End()
    {
        FriendReward.OnGiftTaken -= CheckTaken;
    }

    private void CheckTaken(FriendGift _friendGift, UnityEngine.GameObject _gameObject)
    {
        if (string.IsNullOrEmpty(Sender) || _friendGift.Sender == Sender)
        {
            Complete();
        }
    }
}
