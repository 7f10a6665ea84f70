/*
 * Money objective whose target is sized from what the player's producers make of a given currency,
 * with progress, target and click count kept in JSON.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;

[Serializable]
public class ObjectiveMoney : Objective
{
    [NonSerialized]
    public int Progress;

    public int Required { get; private set; }

    public int ClickCount { get; private set; }

    [Tooltip("Коэфициент для расчета необходимого количества денег. 1.0 означает ровно столько, сколько игрок получает дохода со всех своих зданий")]
    public float Koef = 1f;

    public void Generate(ItemData _currencyType)
    {
        List<EntityProducer> producers = Player.Current.Entities.GetEntities<EntityProducer>();
        int total = 0;
        int count = 0;
        foreach (EntityProducer producer in producers)
        {
            ItemCraftData recipe = producer.jobs.Settings.GetRecipe(_currencyType);
            if (recipe == null) continue;
            total += recipe.Item.Count;
            count++;
        }
        
        Progress = 0;
        // Sums the currency output of each producer with a recipe for it, scales by Koef and
        // rounds up to the next hundred: 250 with Koef 1 gives ceil(2.5) * 100 = 300; ClickCount
        // is the number of such producers times Koef, rounded up.
        Required = Mathf.CeilToInt(total * Koef * 0.01f) * 100;
        ClickCount = Mathf.CeilToInt(count * Koef);
    }

    public override JsonObject Serialize()
    {
        JsonObject json = base.Serialize();

        json["p"] = Progress;
        json["m"] = Required;
        json["c"] = ClickCount;

        return json;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        Required = _data.Get("m", 0);
        Progress = _data.Get("p", 0);
        // A missing or non-positive click count is rebuilt from the count of all producers, not
        // only those with a recipe for the currency.
        ClickCount = _data.Get("c", -1);

        if (ClickCount <= 0)
        {
            ClickCount = Mathf.CeilToInt(Player.Current.Entities.GetEntities<EntityProducer>().Count * Koef);
        }
    }
}
