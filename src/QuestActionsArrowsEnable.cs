/*
 * Shows or hides the floating GUI for the root script, then completes at once.
 */
using Mimenia.SDK.Tutorial;

public class QuestActionsArrowsEnable : TutorialAction
{
    #region Const

    public const string Name = "Misc/ArrowsEnable";

    #endregion

    #region Public members

    public bool IsVisible = true;
    #endregion

    #region Override methods

    protected override void Begin()
    {
        FloatingGUI.SetVisible(Root, IsVisible);
        Complete();
    }
    #endregion
}
