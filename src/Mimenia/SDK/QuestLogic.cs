using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Saved state of one quest objective; subclasses size their goal in OnGenerate.
	/// </summary>
	[Serializable]
	public class Objective
	{
		public virtual void OnGenerate() { }

		public virtual JsonObject Serialize()
		{
			return new JsonObject();
		}

		public virtual void Deserialize(JsonObject _data) { }

		internal Objective Clone()
		{
			return (Objective)MemberwiseClone();
		}
	}

	/// <summary>
	/// A quest step: OnQuestBegin when its quest starts, OnStart when the step is reached, OnEnd when it
	/// completes, OnOwnerEnd when its stage ends.
	/// </summary>
	[Serializable]
	public abstract class QuestLogic : TutorialAction
	{
		[NonSerialized]
		protected Action onProgressUpdate;

		/// <summary>
		/// True when the quest was restored from a save, so the objective is loaded instead of generated.
		/// </summary>
		[NonSerialized]
		internal bool Loaded;

		protected override void Begin()
		{
			OnStart();
		}

		protected override void End()
		{
			OnEnd();
		}

		internal override void OwnerEnded()
		{
			OnOwnerEnd();
		}

		internal void QuestBegin(bool _loaded)
		{
			Loaded = _loaded;
			OnQuestBegin();
		}

		internal void Drop()
		{
			OnEnd();
			OnOwnerEnd();
		}

		protected virtual void OnStart() { }
		protected virtual void OnEnd() { }
		protected virtual void OnOwnerEnd() { }
		protected virtual void OnQuestBegin() { }

		public virtual int GetCost()
		{
			return 0;
		}

		public virtual Item[] GetBonusReward()
		{
			return new Item[0];
		}

		public virtual bool ShouldAbandon()
		{
			return false;
		}

		public virtual QuestActions.Objective GetObjectivesInfo()
		{
			return null;
		}

		public virtual void Show() { }

		internal virtual JsonObject SaveState()
		{
			return null;
		}

		internal virtual void LoadState(JsonObject _data) { }

		/// <summary>
		/// Moves the camera to the entity; with _select the entity is also tapped (its window opens).
		/// </summary>
		protected void ShowObject(EntityBase _entity, bool _select)
		{
			if (_entity == null) return;
			GameCamera.instance.ShowObject(_entity.ViewObjectTransform, _entity.ViewGameObject);
			if (_select)
				_entity.GetData<ComponentMapObjectData>().OnObjectSelect();
		}

		protected void ShowObject(List<EntityBase> _entities)
		{
			if (_entities.Count > 0)
				ShowObject(_entities.GetRandom(), false);
		}
	}

	[Serializable]
	public abstract class QuestLogic<T> : QuestLogic where T : Objective
	{
		[SerializeField]
		protected T Obj;

		protected override void OnQuestBegin()
		{
			if (Obj == null)
				Obj = Activator.CreateInstance<T>();
			if (!Loaded)
				Obj.OnGenerate();
		}

		internal override TutorialAction Clone()
		{
			QuestLogic<T> copy = (QuestLogic<T>)base.Clone();
			copy.Obj = Obj == null ? Activator.CreateInstance<T>() : (T)Obj.Clone();
			return copy;
		}

		internal override JsonObject SaveState()
		{
			return Obj.Serialize();
		}

		internal override void LoadState(JsonObject _data)
		{
			if (Obj == null)
				Obj = Activator.CreateInstance<T>();
			Obj.Deserialize(_data);
		}
	}
}
