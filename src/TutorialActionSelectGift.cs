/*
 * Points the tutorial at a friend gift. If a gift from Sender already exists, it completes at
 * once; otherwise it spawns a gift and waits for the creation event.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;
using Mimenia.SDK.SocialPlatforms;

public class TutorialActionSelectGift : TutorialAction
{
    public const string Name = "CB/SelectGift";

    public string Sender = string.Empty;

    protected override void Begin()
    {
        Owner.UITargets.Clear();
        UnityEngine.GameObject gift = FriendReward.Instance.GetGift(Sender);

        if (gift != null)
        {
            Owner.UITargets.Add(gift);
            Complete();
        }
        else
        {
            FriendReward.OnGiftCreated += OnGiftCreated;
            FriendGift fg = new FriendGift() { Sender = SocialManager.james.FaceBookID };
            FriendReward.Instance.SpawnGifts(fg);
        }
    }

    protected override void End()
    {
        // Runs even when Begin completed without subscribing; removing a handler that was never
        // added leaves the event unchanged.
        FriendReward.OnGiftCreated -= OnGiftCreated;
    }

    private void OnGiftCreated(FriendGift _friendGift, UnityEngine.GameObject _gameObject)
    {
        // An empty Sender accepts the first gift created from anyone; otherwise only a gift from
        // that sender completes the step.
        if (string.IsNullOrEmpty(Sender) || _friendGift.Sender == Sender)
        {
            Owner.UITargets.Add(_gameObject);
            Complete();
        }
    }
}
