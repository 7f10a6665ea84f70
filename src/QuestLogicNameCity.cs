/*
 * Completes a quest once the city billboard no longer has its default name. OnStart caches the
 * billboard and completes at once if it is already renamed or missing; otherwise it listens for
 * name changes. OnEnd unsubscribes only when a billboard was found.
 */
using UnityEngine;

using Mimenia.SDK;
using Mimenia.SDK.Entities;

public class QuestLogicNameCity : QuestLogic
{
    public const string Name = "Quests/NameCity";
    public const string Description = "Требуется переименовать город для засчитывания задания";

    private EntityCityBillboard billboard;

    protected override void OnStart()
    {
        billboard = Player.Current.Entities.GetEntity<EntityCityBillboard>();

        if (IsConditionsComplete())
        {
            Complete();
            return;
        }

        // With no billboard there is nothing to rename, so the quest completes instead of waiting.
        if (billboard == null)
        {
            Complete();
            return;
        }

        billboard.OnNameChanged += CheckNameChanged;
    }
	
    protected override void OnEnd()
    {
		if (billboard != null)
		{
			billboard.OnNameChanged -= CheckNameChanged;
		}
    }

    private bool IsConditionsComplete() { return billboard != null && !billboard.IsDefaultName; }

    private void CheckNameChanged(string _name)
    {
        onProgressUpdate.Execute();

        if (IsConditionsComplete())
        {
            Complete();
        }
    }

    public override QuestActions.Objective GetObjectivesInfo()
    {
        return new QuestActions.Objective(this, "QuestNameCity".Localize(), IsConditionsComplete());
    }

    public override void Show()
    {
        // Looks the billboard up by its string key instead of using the cached field.
        ShowObject(Player.Current.Entities.GetEntity("Billboard"), true);
    }
}
