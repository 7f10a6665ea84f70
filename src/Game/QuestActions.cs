using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// One stage of a quest: a tutorial whose QuestLogic steps are the objectives; when its steps are done
/// the order moves to the next stage.
/// </summary>
public class QuestActions : Tutorial
{
	public QuestActionsOrder Orders;
	public List<Item> Rewards = new List<Item>();

	/// <summary>
	/// One row of the quest window.
	/// </summary>
	public class Objective
	{
		private readonly QuestLogic logic;

		public Sprite Icon;
		public string Text;
		public bool IsComplete;
		public int Progress;
		public int MaxProgress;

		public Objective(QuestLogic _logic, string _text, bool _complete)
		{
			logic = _logic;
			Text = _text;
			// A step already done (e.g. a finished quest loaded from a save) counts whatever the logic reports.
			IsComplete = _complete || _logic.IsComplete;
			Progress = IsComplete ? 1 : 0;
			MaxProgress = 1;
		}

		public Objective(QuestLogic _logic, string _text, string _hint, Sprite _icon, int _progress, int _max)
		{
			logic = _logic;
			Text = _text;
			Icon = _icon;
			Progress = _progress;
			MaxProgress = _max;
			IsComplete = _logic.IsComplete || _progress >= _max;
		}

		public void Show()
		{
			logic.Show();
		}

		/// <summary>
		/// Price of skipping what is left: the logic's cost times _koef, scaled by the remaining share.
		/// </summary>
		public int ScalePrice(int _koef)
		{
			float left = MaxProgress > 0 ? (float)(MaxProgress - Progress) / MaxProgress : 1f;
			return Mathf.CeilToInt(_koef * Mathf.Max(1, logic.GetCost()) * Mathf.Clamp01(left));
		}
	}

	internal IEnumerable<QuestLogic> Logics
	{
		get
		{
			foreach (TutorialAction step in Steps)
				if (step is QuestLogic)
					yield return (QuestLogic)step;
		}
	}

	public IEnumerable<Objective> GetObjectives()
	{
		foreach (QuestLogic logic in Logics)
		{
			Objective obj = logic.GetObjectivesInfo();
			if (obj != null)
				yield return obj;
		}
	}

	/// <summary>
	/// The stage's rewards plus every logic's bonus, same items merged.
	/// </summary>
	public IList<Item> GetReward()
	{
		List<Item[]> all = new List<Item[]> { Rewards.ToArray() };
		foreach (QuestLogic logic in Logics)
			all.Add(logic.GetBonusReward());
		return CBQuestManager.Merge(all);
	}

	protected override void Finished()
	{
		base.Finished();
		if (Orders != null)
			Orders.StageComplete(this);
	}
}
