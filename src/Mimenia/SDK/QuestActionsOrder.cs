/*
 * Turns a quest's data into one QuestActions per stage, each with its own copies of the stage's
 * steps, and walks them in order. The first stage is Active from the start. StageComplete makes
 * the next stage Active and begins it; after the last stage, it marks the order finished and hands
 * it to the manager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// A running quest: its stages (Acts) one after another; Active is the current stage, null once the
	/// quest is rewarded or dropped.
	/// </summary>
	public class QuestActionsOrder
	{
		public QuestData OwnerQuest;
		public bool GotSavedata;
		public List<QuestActions> Acts = new List<QuestActions>();

		public QuestActions Active { get; internal set; }
		public bool IsFinished { get; internal set; }

		internal readonly CBQuestManager Manager;

		internal QuestActionsOrder(QuestData _quest, CBQuestManager _manager)
		{
			OwnerQuest = _quest;
			Manager = _manager;
			foreach (QuestData.Stage stage in _quest.Stages)
			{
				QuestActions act = ScriptableObject.CreateInstance<QuestActions>();
				act.name = _quest.name + "/" + Acts.Count;
				act.Orders = this;
				act.Rewards = stage.Rewards;
				foreach (var step in stage.Steps)
					act.Steps.Add(step.Clone());
				act.Bind(0);
				Acts.Add(act);
			}
			Active = Acts.Count > 0 ? Acts[0] : null;
		}

		internal IEnumerable<QuestLogic> Logics
		{
			get
			{
				foreach (QuestActions act in Acts)
					foreach (QuestLogic logic in act.Logics)
						yield return logic;
			}
		}

		internal void StageComplete(QuestActions _stage)
		{
			// A stage missing from Acts gives -1, so the first stage becomes Active again.
			int i = Acts.IndexOf(_stage);
			if (i + 1 < Acts.Count)
			{
				Active = Acts[i + 1];
				Active.Begin();
				return;
			}
			IsFinished = true;
			Manager.OrderFinished(this);
		}
	}
}
