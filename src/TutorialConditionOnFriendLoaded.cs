/*
 * Completes when a loaded profile matches FBID. It checks the active player at once, then checks
 * each profile after it finishes loading.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;

public class TutorialConditionOnFriendLoaded : TutorialCondition
{
    public const string Name = "Conditions/Profile Loaded";

    [UnityEngine.Tooltip("FBID загружаемого профиля. Пустой если не важно, Player для игрока, Friend для любого друга")]
    public string FBID = string.Empty;

    protected override void Begin()
    {
        if (CheckProfile(Player.Active))
        {
            Complete();
            return;
        }

        Player.OnAfterLoaded += WaitForLoad;
    }

    protected override void End()
    {
        Player.OnAfterLoaded -= WaitForLoad;
    }

    private void WaitForLoad(Player _player, bool _isFirst)
    {
        if (CheckProfile(_player))
        {
            Complete();
        }
    }

    private bool CheckProfile(Player _player)
    {
        // A profile that has not finished loading never matches, whatever FBID holds.
        if (!_player.Loaded)
            return false;

        // "Player" matches only the current player's own profile, and "Friend" matches any other
        // profile. An empty string matches any loaded profile, and any other value matches a
        // profile whose UserId equals it.
        switch (FBID)
        {
            case "Player":
                return _player.IsCurrent();
            case "Friend":
                return !_player.IsCurrent();
            case "":
                return true;
            default:
                return _player.UserId == FBID;
        }
    }
}
