/*
 * Tutorial step that opens the quest window with its root's orders, restricts the camera to UI
 * while open, and completes when the window closes.
 */
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;

public class QuestActionQuestWindow : TutorialAction
{
    #region Constants

    public const string Name = "Windows/ShowQuestWindow";

    #endregion

    #region Private vars

    private QuestsInterface UI;

    #endregion

    protected override void Begin()
    {
        QuestActions qA = Root as QuestActions;

        // Without a quest script as root there are no orders to show, so the step completes at
        // once.
        if (qA == null)
        {
            UnityEngine.Debug.LogWarning("Cannot open quest window from normal tutorial.");
            Complete();
            return;
        }

        UI = GUIManager.Instance.GetWindow<QuestsInterface>();
        GameCamera.Allow(this, GameCamera.Restrictions.UI);
        UI.OnThisClosed += OnUIClose;
        QuestsInterface.Show(qA.Orders, false);
    }

    protected override void End()
    {
        // Lifts the camera restriction and drops the close handler so a later close cannot
        // complete this step again.
        GameCamera.Disallow(this);
        if (UI != null)
        {
            UI.OnThisClosed -= OnUIClose;
        }
    }

    #region Private members

    private void OnUIClose()
    {
        Complete();
    }

    #endregion
}
