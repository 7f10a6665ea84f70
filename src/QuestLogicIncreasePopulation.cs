/*
 * Tracks a quest that completes once the current player's population reaches a target; the start
 * and target values are held on the objective object Obj. OnStart subscribes Check to population
 * changes and OnOwnerEnd removes it, so the two must pair up. The gap between target and start
 * drives the cost, the bonus reward, the abandon test and the maximum of the progress bar.
 */
using UnityEngine;

using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.UI.Icons;
using Mimenia.SDK.Items;

public class QuestLogicIncreasePopulation : QuestLogic<QuestLogicIncreasePopulation_Objective>
{
    public const string Name = "Quests/IncreasePopulation";
    public const string Description = "Поднять население на определенный уровень относительно текущих значений";

    [Tooltip("Награда за квест за каждого нового жителя")]
    public ItemFloat[] RewardPerMan;

	[Tooltip("Если население тербуется поднять ниже, чем на данное значение - квест отменяется")]
	public int AbandonTreshold = 10;

	public override int GetCost()
	{
		// The number of new residents required; for example, a start of 40 and a target of 65 give
		// 25.
		return Obj.TargetPopulation - Obj.StartPopulation;
	}
	
    public override Item[] GetBonusReward()
    {
        return ItemHelper.Convert(RewardPerMan, GetCost());
    }

	public override bool ShouldAbandon()
	{
		return (Obj.TargetPopulation - Obj.StartPopulation < AbandonTreshold);
	}

    protected override void OnStart()
    {
        Player.Current.Population.OnValuesChanged += Check;
    }

    protected override void OnOwnerEnd()
    {
        Player.Current.Population.OnValuesChanged -= Check;
    }

    private void Check()
    {
        onProgressUpdate.Execute();

        // Uses >=, so a single change that jumps past the target still completes the quest.
        if (Player.Current.Population.Value >= Obj.TargetPopulation)
        {
             Complete();
        }
    }

    public override QuestActions.Objective GetObjectivesInfo()
    {
        return new QuestActions.Objective(this, Language.Get("QuestIncreasePopulation", Obj.TargetPopulation.ToString()), Language.Get("QuestIncreasePopulation_hint"), Icons.people.GetSprite(),
            Mathf.Max(0, Player.Current.Population.Value - Obj.StartPopulation), Obj.TargetPopulation - Obj.StartPopulation);
    }

    public override void Show()
    {
        ShopWindow.Show(EntityCategory.CityDecoration);
    }
}
