using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// A building that must be repaired (for its data's Price) before it works; a tap on it unrepaired repairs it.
	/// </summary>
	public class EntityRepairable : EntityBase
	{
		[SerializeField]
		protected bool repaired;

		public bool IsRepaired
		{
			get { return repaired; }
		}

		public ComponentJobQueueData Job
		{
			get { return GetData<ComponentJobQueueData>(); }
		}

		protected override void Init()
		{
			base.Init();
			GetData<ComponentMapObjectData>().OnSelectFirst += _isCurrent =>
			{
				if (!_isCurrent || repaired) return false;
				TryRepair();
				return true;
			};
		}

		/// <summary>Pays the price (or not, when forced) and repairs; true when it was repaired now.</summary>
		public virtual bool TryRepair(bool _forced = false)
		{
			if (repaired) return false;
			if (_forced) repaired = true;
			else Payment.Pay(ItemLight.AsItems(EntityData.Price), StatisticTag.BUY, () => repaired = true, null, ViewGameObject);
			if (repaired) EntityBuilder.RaiseBuilt(this);
			return repaired;
		}

		public override JsonObject Serialize()
		{
			JsonObject r = base.Serialize();
			r["rp"] = repaired;
			return r;
		}

		public override void Deserialize(JsonObject _data)
		{
			base.Deserialize(_data);
			repaired = _data.Get("rp", repaired);
		}
	}

	/// <summary>
	/// Raises OnGlobalBuilt when an entity is built: placed in a loaded city, or repaired.
	/// </summary>
	public class EntityBuilder : EntityBase
	{
		public static event Action<EntityBase, bool> OnGlobalBuilt;

		internal static void RaiseBuilt(EntityBase _entity)
		{
			if (OnGlobalBuilt != null) OnGlobalBuilt(_entity, true);
		}
	}

	/// <summary>
	/// Makes goods with its job queue; a tap harvests, shows the running job or opens the sowing window.
	/// </summary>
	public class EntityProducer : EntityBase
	{
		public ComponentJobQueueData jobs
		{
			get { return GetData<ComponentJobQueueData>(); }
		}

		protected override void Init()
		{
			base.Init();
			GetData<ComponentMapObjectData>().OnSelectFirst += OnSelect;
		}

		bool OnSelect(bool _isCurrent)
		{
			if (!_isCurrent) return false;
			if (jobs.GotDrop())
			{
				if (!jobs.ClaimDropAll()) UIExtendStorageInterface.Show();
			}
			else if (jobs.GotJob()) GUIManager.Instance.OpenWindow<UIProgressInterface>(this);
			else GUIManager.Instance.OpenWindow<SowOrHarwestInterface>(this);
			return true;
		}
	}

	/// <summary>
	/// An animal in a pen: Feed starts its first recipe (free); a tap collects what it made.
	/// </summary>
	public class EntityAnimal : EntityBase
	{
		protected override void Init()
		{
			base.Init();
			GetData<ComponentMapObjectData>().OnSelectFirst += _isCurrent =>
			{
				var q = GetData<ComponentJobQueueData>();
				if (!_isCurrent || q == null || !q.GotDrop()) return false;
				if (!q.ClaimDropAll()) UIExtendStorageInterface.Show();
				return true;
			};
		}

		public void Feed()
		{
			var q = GetData<ComponentJobQueueData>();
			foreach (ItemCraftData recipe in q.Settings.RecipeList)
			{
				q.AddJob(recipe.Item.Data);
				break;
			}
			GetData<ComponentAnimatorData>().SwitchToState("Eat");
		}
	}

	/// <summary>
	/// A pen: its Units are the animals standing on it.
	/// </summary>
	public class EntityAviary : EntityBase
	{
		public List<EntityAnimal> Units
		{
			get
			{
				Vector3 p = ViewObjectPosition, s = GetData<ComponentMapObjectData>().MapSize * 0.5f;
				return Player.Entities.GetEntities<EntityAnimal>().FindAll(a =>
				{
					Vector3 d = a.ViewObjectPosition - p;
					return Mathf.Abs(d.x) <= s.x && Mathf.Abs(d.z) <= s.z;
				});
			}
		}
	}

	/// <summary>
	/// Garbage on the map: a tap clears it (for its data's Price).
	/// </summary>
	public class EntityGarbage : EntityBase
	{
		public static event Action<EntityGarbage> OnRemoved;

		protected override void Init()
		{
			base.Init();
			GetData<ComponentMapObjectData>().OnSelectFirst += _isCurrent =>
			{
				if (!_isCurrent) return false;
				Remove();
				return true;
			};
		}

		public void Remove()
		{
			Payment.Pay(ItemLight.AsItems(EntityData.Price), StatisticTag.BUY, () =>
			{
				Destroy();
				if (OnRemoved != null) OnRemoved(this);
			}, null, ViewGameObject);
		}
	}

	/// <summary>
	/// Shows the item a citizen was fed with.
	/// </summary>
	public class FeedItem : MonoBehaviour
	{
		public SpriteRenderer Icon;
		[NonSerialized]
		public Item Item;

		public void Init(Item _item)
		{
			Item = _item;
			if (Icon && _item.Data != null) Icon.sprite = _item.Data.icon;
		}
	}

	/// <summary>
	/// A walking citizen: its view's Unit walks it to a Target (chosen by TargetMatch) near the target's entrance;
	/// there it takes a quest (MakeQuest), which a tap pays and completes (rewards into the storage).
	/// </summary>
	public class EntityCitizen : EntityBase
	{
		public event Action<EntityCitizen, QuestInfo> OnSold;

		public EntityBase Target { get; set; }
		[NonSerialized]
		public EntityBase targetPrevious;
		[NonSerialized]
		public Coroutine timer;
		[NonSerialized]
		public long nextTimer;
		[NonSerialized]
		public Unit unit;
		[NonSerialized]
		public QuestInfo Quest;
		[NonSerialized]
		public EntityState CurrentEntityState;
		[Id(typeof(TaskDatabase))]
		[SerializeField]
		int questTask = 3;
		bool waitStop;

		protected override void Init()
		{
			base.Init();
			GetData<ComponentMapObjectData>().OnSelectFirst += OnSelect;
		}

		bool OnSelect(bool _isCurrent)
		{
			if (!_isCurrent || Quest == null) return false;
			QuestInfo quest = Quest;
			Payment.Pay(quest.tasks[0].Item, StatisticTag.QUEST, () =>
			{
				if (Quest == quest) CompleteQuest(true);
			}, null, ViewGameObject);
			return true;
		}

		protected override void OnViewEnable()
		{
			base.OnViewEnable();
			unit = ViewObject.GetComponentInChildren<Unit>();
			if (unit != null) unit.OnStop += UnitStopped;
			Start();
			MoveStart();
		}

		protected override void OnViewDisable()
		{
			base.OnViewDisable();
			if (unit != null) unit.OnStop -= UnitStopped;
			waitStop = false;
		}

		/// <summary>Sets the citizen out afresh when its view appears.</summary>
		public virtual void Start()
		{
			Target = null;
			targetPrevious = null;
			CurrentEntityState = EntityState.IDLE;
		}

		void UnitStopped(Unit _unit)
		{
			if (!waitStop) return;
			waitStop = false;
			if (Target != null) targetPrevious = Target;
			OnStop(_unit);
		}

		/// <summary>OnStop is called when the current walk ends.</summary>
		public void ApplyOnStop()
		{
			waitStop = true;
		}

		public void MoveStop()
		{
			waitStop = false;
			if (unit != null) unit.Stop();
			CurrentEntityState = EntityState.IDLE;
		}

		public void MoveStart()
		{
			StartMoving(Target);
		}

		protected virtual void OnStop(Unit _unit)
		{
			TakeQuest();
			PlayHello("Hello");
		}

		protected virtual void StartMoving(EntityBase _target = null)
		{
			Target = _target ?? FindTarget();
			if (Target == null || unit == null)
			{
				CurrentEntityState = EntityState.IDLE;
				return;
			}
			CurrentEntityState = EntityState.WALK;
			ApplyOnStop();
			unit.Move(GetPositionNearTarget(Target.GetData<ComponentMapObjectData>().Settings));
		}

		EntityBase FindTarget()
		{
			List<EntityBase> found = Player.Entities.GetEntities(e => e != this && TargetMatch(e));
			if (found.Count > 1) found.Remove(targetPrevious);
			return found.Count > 0 ? found.GetRandom() : null;
		}

		protected virtual bool TargetMatch(EntityBase _entityBase)
		{
			return !(_entityBase is EntityCitizen);
		}

		protected virtual Vector3 GetPositionNearTarget(ComponentMapObjectSettings _settings)
		{
			return Target.ViewObjectPosition + _settings.EntrancePosition;
		}

		public void TakeQuest()
		{
			if (CanTakeQuest()) Quest = MakeQuest();
		}

		protected virtual bool CanTakeQuest()
		{
			return Quest == null && Player.IsCurrent();
		}

		protected virtual QuestInfo MakeQuest()
		{
			TaskData task = TaskDatabase.instance[questTask];
			return task != null ? Player.CitizenQuests.GenerateQuestMulti(task, 1)[0] : null;
		}

		public void TryRejectQuest()
		{
			if (Quest != null) CompleteQuest(false);
		}

		/// <summary>Ends the quest; a completed one gives its rewards and raises OnSold.</summary>
		protected virtual void CompleteQuest(bool _isComplete)
		{
			QuestInfo quest = Quest;
			Quest = null;
			if (!_isComplete || quest == null) return;
			Player.Items.AddItems(quest.rewards, ViewGameObject, StatisticTag.QUEST, ProcessMethod.NoCheck);
			if (OnSold != null) OnSold(this, quest);
		}

		public void PlayHello(string _animName)
		{
			if (ViewObject && ViewObject.isActiveAndEnabled) ViewObject.StartCoroutine(Hello(_animName));
		}

		protected virtual IEnumerator Hello(string _animName)
		{
			MoveStop();
			unit.appearance.TriggerState(_animName);
			yield return null;
			yield return new WaitForSeconds(unit.appearance.CurrentAnimationTimeLeft());
			MoveStart();
		}
	}
}
