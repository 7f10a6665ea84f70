/*
 * Scrolls the friends window to its start. If the friend with the given FBID is found, that
 * friend's icon becomes the only UI target. The step completes either way.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using Mimenia.SDK.SocialPlatforms;

public class TutorialActionSelectFriend : TutorialAction
{
    public const string Name = "CB/SelectFriend";

    public string FBID = "James";

    protected override void Begin()
    {
		UIFriendsInterface window = GUIManager.Instance.GetWindow<UIFriendsInterface>();
		FriendsIcon friend = window.GetFriend(FBID);
		window.ScrollToBegin();
		if (friend != null)
		{
    		Owner.UITargets.Clear();
    		Owner.UITargets.Add(friend.gameObject);
		}
		Complete();
	}
}
