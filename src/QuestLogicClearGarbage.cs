/*
 * Quest that asks the player to remove a share of the clickable garbage on the map. The objective
 * counts clickable garbage once when generated and stores the target and progress under short JSON
 * keys. The logic counts each garbage removal while the quest runs and completes when progress
 * reaches the target.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using UnityEngine;

[Serializable]
public class QuestLogicClearGarbage_Objective : Objective
{
    [Range(0.0f, 1.0f)]
    [Tooltip("Коэффициент, показывающий процент мусора, который необходимо удалить")]
    public float Koef;

    [NonSerialized]
    public int GarbageCount;

    [NonSerialized]
    public int Progress;

    public override void OnGenerate()
    {
        int garbage = 0;
        foreach (var item in Player.Current.Entities.GetEntities())
        {
            if (item is EntityGarbage && item.GetData<ComponentMapObjectData>().IsClickable)
            {
                garbage++;
            }
        }

        // Rounds to nearest with halves to even: Koef 0.25 of 10 pieces gives 2.5, stored as 2.
        GarbageCount = Mathf.RoundToInt(Koef * garbage);
    }

    public override JsonObject Serialize()
    {
        JsonObject json = base.Serialize();

        json["p"] = Progress;
        json["t"] = GarbageCount;

        return json;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        Progress = _data.Get("p", 0);
        // A save without a target key gets a target of 1.
        GarbageCount = _data.Get("t", 1);
    }
}

public class QuestLogicClearGarbage : QuestLogic<QuestLogicClearGarbage_Objective>
{
    #region Const

    public const string Name = "Quests/ClearGarbage";
    public const string Description = "Очистить определенный процент мусора на карте";

    #endregion

    public ItemFloat[] RewardPerClick;

    protected override void OnQuestBegin()
    {
        base.OnQuestBegin();
        // Subscribed only while the quest runs; OnEnd removes the handler.
        EntityGarbage.OnRemoved += OnRemoved;
    }

    public override bool ShouldAbandon()
    {
        // Quests that would need fewer than 3 removals are abandoned.
        return Obj.GarbageCount < 3;
    }

    protected override void OnStart()
    {
        // Completes at once when restored progress already meets the target.
        if (Obj.Progress >= Obj.GarbageCount)
            Complete();
    }

    protected override void OnEnd()
    {
        EntityGarbage.OnRemoved -= OnRemoved;
    }

    private void OnRemoved(EntityGarbage _entityGarbage)
    {
        // Every garbage removal counts, whether or not that piece was clickable when the target
        // was set.
        Obj.Progress++;
        onProgressUpdate.Execute();

        if (Obj.Progress >= Obj.GarbageCount)
            Complete();
    }

    public override int GetCost()
    {
        // Two per piece, so 4 pieces cost 8; the bonus reward converts RewardPerClick by this
        // cost.
        return Obj.GarbageCount * 2;
    }

    public override Item[] GetBonusReward()
    {
        return ItemHelper.Convert(RewardPerClick, GetCost());
    }

    public override QuestActions.Objective GetObjectivesInfo()
    {
        return new QuestActions.Objective(this, Language.Get("QuestClearGarbage") + " x " + Obj.GarbageCount, Language.Get("QuestClearGarbage_hint"),
            Icons.basket.GetSprite(), Obj.Progress, Obj.GarbageCount);
    }

    public override void Show()
    {
        // Highlights the same kind of garbage that OnGenerate counts: pieces clickable now.
        ShowObject(Player.Current.Entities.GetEntities(e => e is EntityGarbage && e.GetData<ComponentMapObjectData>().IsClickable));
    }
}
