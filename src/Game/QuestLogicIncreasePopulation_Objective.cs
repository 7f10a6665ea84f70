/*
 * Sets a population goal from the current population when the objective is generated. The start
 * and target values are saved under short keys next to the base objective's data, so a loaded
 * quest keeps the goal it was given.
 */
using System;
using Mimenia.SDK;
using UnityEngine;

[Serializable]
public class QuestLogicIncreasePopulation_Objective : Objective
{
	[Tooltip("Доля текущего населения, на которую его требуется поднять")]
	public float Koef = 0.2f;

	[Tooltip("Минимальный прирост населения")]
	public int MinIncrease = 10;

	[NonSerialized]
	public int StartPopulation;

	[NonSerialized]
	public int TargetPopulation;

	public override void OnGenerate()
	{
		// The goal is fixed once here, so later population changes do not move it.
		StartPopulation = Player.Current.Population.Value;
		// With Koef 0.2 and 120 residents the goal is 144; small towns get at least MinIncrease more.
		TargetPopulation = StartPopulation + Mathf.Max(MinIncrease, Mathf.RoundToInt(StartPopulation * Koef));
	}

	public override JsonObject Serialize()
	{
		JsonObject json = base.Serialize();

		json["s"] = StartPopulation;
		json["t"] = TargetPopulation;

		return json;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		// A save without these keys loads 0 for both values.
		StartPopulation = _data.Get("s", 0);
		TargetPopulation = _data.Get("t", 0);
	}
}
