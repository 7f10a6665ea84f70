/*
 * Completes when a friend-request event of the chosen kind happens, on the player's side or the
 * friends' side as DidByPlayer selects. Begin records a baseline request count and checks the
 * current player and friend data. It subscribes to friend updates and applied gifts only if
 * nothing has completed yet. Later checks compare fresh counts with that baseline.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;
using Mimenia.SDK.SocialPlatforms;

public class TutorialConditionFriendEvent : TutorialCondition
{
    public const string Name = "Conditions/Friend Event";

    public bool DidByPlayer = true;
    public EventType Event = EventType.RequestComplete;
    public enum EventType
    {
        RequestSent,
        RequestComplete,
        RequestRemoved,
    }

    /// <summary>
    /// The sent-request count when the step began; it is the baseline for RequestRemoved and for
    /// RequestComplete on a non-current profile.
    /// </summary>
    private int startRequests = 0;

    protected override void Begin()
    {
        startRequests = GetRequestCount();
        CheckComplete(SocialManager.player, "gifts", ChangeState.None);
        // Returning as soon as one check completes skips the remaining friends and the
        // subscriptions.
        foreach (var friend in SocialManager.friends)
        {
            CheckComplete(friend, "gifts", ChangeState.None);
            if (IsComplete)
                return;
        }

        if (IsComplete)
            return;

        SocialManager.SocialData.OnGlobalFriendUpdated += CheckComplete;
        Carriage.OnApplyGift += OnGiftSent;
    }

    private void OnGiftSent(Carriage _carriage)
    {
        // An applied carriage gift is treated as a Change on the active friend's data, which
        // satisfies RequestComplete directly.
        CheckComplete(SocialManager.ActiveFriend, "gifts", ChangeState.Change);
    }

    private int GetRequestCount()
    {
        int result = 0;
        if (DidByPlayer)
        {
            if (SocialManager.player != null)
                result = SocialManager.player.FindGifts(IfSent).Count;

            // Offline requests are used only as a fallback when no sent gifts are found, so the
            // two sources are never added together. For example, 0 sent and 3 offline give 3,
            // while 2 sent give 2.
            if (result == 0)
                result += FireBaseSettings.Instance.OfflineRequests.Count;
        }
        else
        {
            foreach (var friend in SocialManager.friends)
                result += friend.FindGifts(IfSent).Count;

            if (result == 0)
                result += FireBaseSettings.Instance.Requests.ToList().FindAll(x => x != null && x.IsComplete).Count;
        }
        return result;
    }

    private bool IfSent(FriendGift _friendGift) { return _friendGift.State == RequestState.Sent; }

    private void CheckComplete(SocialManager.SocialData _socialData, string _key, ChangeState _state)
    {
        // Ignores keys other than "gifts" and data whose CurrentPlayer flag differs from
        // DidByPlayer; null data passes this filter.
        if (_key != "gifts" || (_socialData != null && _socialData.CurrentPlayer != DidByPlayer)) return;

        switch (Event)
        {
            case EventType.RequestSent:
                // RequestSent is met by an added entry, a positive request count on the data, or
                // any pending offline request.
                if (_state == ChangeState.Add || (_socialData != null && _socialData.reqCount > 0 || FireBaseSettings.Instance.OfflineRequests.Count > 0))
                {
                    Complete();
                }
                break;
            case EventType.RequestComplete:
                if (_state == ChangeState.Change || (_socialData != null 
                        && (_socialData.FindGift(t => t.State == RequestState.Sent)) != null
                    || (Player.Active.IsCurrent() && FireBaseSettings.Instance.HelpedCarriageIDs.Count > 0)
                    || (!Player.Active.IsCurrent() && GetRequestCount() > startRequests)))

                { 
                    Complete();
                }
                break;
            case EventType.RequestRemoved:
                // RequestRemoved is met by an explicit removal or by the count falling below the
                // baseline; for example, 3 at start and 2 now.
                if (_state == ChangeState.Remove || GetRequestCount() < startRequests)
                {
                    Complete();
                }
                break;
        }
    }

    protected override void End()
    {
        SocialManager.SocialData.OnGlobalFriendUpdated -= CheckComplete;
        Carriage.OnApplyGift -= OnGiftSent;
    }
}
