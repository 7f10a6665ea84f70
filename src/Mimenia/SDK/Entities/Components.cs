using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// The map object component of an entity kind (its data is ComponentMapObjectData).
	/// </summary>
	public class ComponentMapObject
	{
	}

	[Serializable]
	public class ComponentMapObjectSettings
	{
		public Vector3 MapSize = Vector3.one;
		public Vector3 EntrancePosition;
	}

	/// <summary>
	/// An entity's place on the map. A tap (OnObjectSelect) goes to the OnSelectFirst handlers in turn until
	/// one returns true; each is told whether the city is the player's own.
	/// </summary>
	public class ComponentMapObjectData
	{
		public readonly EntityBase Entity;
		public readonly ComponentMapObjectSettings Settings;
		public bool IsClickable = true;
		public event Func<bool, bool> OnSelectFirst;

		public ComponentMapObjectData(EntityBase _entity, ComponentMapObjectSettings _settings)
		{
			Entity = _entity;
			Settings = _settings;
		}

		public Vector3 MapSize
		{
			get { return Settings.MapSize; }
		}

		public void OnObjectSelect()
		{
			if (!IsClickable || OnSelectFirst == null) return;
			bool current = Entity.Player == null || Entity.Player.IsCurrent();
			foreach (Func<bool, bool> handler in OnSelectFirst.GetInvocationList())
				if (handler(current)) return;
		}
	}

	/// <summary>
	/// Plays states on the animator of the entity's view.
	/// </summary>
	public class ComponentAnimatorData
	{
		public readonly EntityBase Entity;

		public ComponentAnimatorData(EntityBase _entity)
		{
			Entity = _entity;
		}

		public void SwitchToState(string _state)
		{
			var animator = Entity.GetViewComponentInChildren<Animator>();
			if (animator) animator.Play(_state);
		}
	}

	/// <summary>
	/// The job queue component (shared): the upgrade types and their icons.
	/// </summary>
	public class ComponentJobQueue
	{
		public enum UpgradeType
		{
			City,
			Reward
		}

		public static readonly ComponentJobQueue Instance = new ComponentJobQueue();

		public Sprite[] UpgradeIcons = { DataManager.GetSprite("upgrade_City"), DataManager.GetSprite("upgrade_Reward") };
	}

	/// <summary>
	/// A job queue's recipes and upgrades. UpgradeSettings[type] is how many levels that upgrade type has (0: not
	/// offered); each level changes its factor by UpgradeFactors[type]; the n-th upgrade costs n times UpgradePrice.
	/// Types are upgraded in rounds: only a type at the lowest level among the offered ones can go up.
	/// </summary>
	[Serializable]
	public class ComponentJobQueueSettings
	{
		public int QueueSize = 1;
		public List<ItemCraftData> Recipes = new List<ItemCraftData>();
		public Sprite CollectorImage;
		public bool AllowUpgrades;
		public int[] UpgradeSettings = new int[0];
		public float[] UpgradeFactors = new float[0];
		public List<Item> UpgradePrice = new List<Item>();
		[NonSerialized]
		int[] levels;

		internal int[] Levels
		{
			get { return levels ?? (levels = new int[UpgradeSettings.Length]); }
		}

		internal ComponentJobQueueSettings Copy()
		{
			var s = (ComponentJobQueueSettings)MemberwiseClone();
			s.levels = null;
			return s;
		}

		public IEnumerable<ItemCraftData> RecipeList
		{
			get { return Recipes; }
		}

		public ItemCraftData GetRecipe(ItemData _item)
		{
			return _item == null ? null : GetRecipe(_item.id);
		}

		public ItemCraftData GetRecipe(int _itemId)
		{
			return Recipes.Find(r => r.Item.id == _itemId);
		}

		public int GetUpgradeLevel()
		{
			int min = -1;
			for (int i = 0; i < UpgradeSettings.Length; i++)
				if (UpgradeSettings[i] != 0 && (min < 0 || Levels[i] < min)) min = Levels[i];
			return Mathf.Max(min, 0);
		}

		public int GetUpgradeLevel(ComponentJobQueue.UpgradeType _type)
		{
			return (int)_type < Levels.Length ? Levels[(int)_type] : 0;
		}

		public int GetNextUpgradeLevel(int _level, ComponentJobQueue.UpgradeType _type)
		{
			int i = (int)_type;
			return i < UpgradeSettings.Length && _level < UpgradeSettings[i] ? _level + 1 : -1;
		}

		public float GetUpgradeKoef(int _level, ComponentJobQueue.UpgradeType _type)
		{
			int i = (int)_type;
			return 1f + (i < UpgradeFactors.Length ? UpgradeFactors[i] * _level : 0f);
		}

		public float GetUpgradeKoef(ComponentJobQueue.UpgradeType _type)
		{
			return GetUpgradeKoef(GetUpgradeLevel(_type), _type);
		}

		public int GetUpgradesDone()
		{
			int n = 0;
			foreach (int l in Levels) n += l;
			return n;
		}

		/// <summary>The price of the next upgrade; null when every type is at its last level.</summary>
		public List<Item> GetUpgradePrice()
		{
			bool any = false;
			for (int i = 0; i < UpgradeSettings.Length; i++)
				any |= Levels[i] < UpgradeSettings[i];
			if (!any) return null;
			int n = GetUpgradesDone() + 1;
			return UpgradePrice.ConvertAll(p => new Item(p.id, p.Count * n));
		}

		public void TryUpgrade(ComponentJobQueue.UpgradeType _type, GameObject _source)
		{
			int level = GetUpgradeLevel(_type);
			List<Item> price = GetUpgradePrice();
			if (!AllowUpgrades || price == null || level != GetUpgradeLevel() || GetNextUpgradeLevel(level, _type) < 0) return;
			Payment.Pay(price, StatisticTag.BUY, () => Levels[(int)_type]++, null, _source);
		}
	}

	/// <summary>
	/// One job of a queue: its recipe and, once started, the Clocks time it ends.
	/// </summary>
	public class EntityJob
	{
		public readonly ItemCraftData Recipe;
		public long End;

		public EntityJob(ItemCraftData _recipe)
		{
			Recipe = _recipe;
		}

		public int ID
		{
			get { return Recipe.Item.id; }
		}

		public int Length
		{
			get { return Recipe.Duration; }
		}

		/// <summary>Seconds left.</summary>
		public int Timer
		{
			get { return End == 0 ? Length : (int)Math.Max(0L, End - Clocks.time); }
		}

		public Item AsItem
		{
			get { return new Item(Recipe.Item.id, Recipe.Item.Count); }
		}
	}

	/// <summary>
	/// An entity's production queue: jobs run one after another in Clocks time (worked out on every access, and
	/// each second while the view is on, raising OnProduceUpdate); a finished job leaves its item as a drop.
	/// </summary>
	public class ComponentJobQueueData
	{
		public readonly EntityBase Entity;
		public readonly ComponentJobQueueSettings Settings;
		public event Action<ComponentJobQueueData, EntityJob> OnProduceUpdate, OnProduceBegin, OnProduceFinish;

		readonly Queue<EntityJob> jobs = new Queue<EntityJob>();
		readonly List<Item> drops = new List<Item>();
		Coroutine ticker;
		EntityView tickerHost;

		public ComponentJobQueueData(EntityBase _entity, ComponentJobQueueSettings _settings)
		{
			Entity = _entity;
			Settings = _settings.Copy();
		}

		public ComponentJobQueue Owner
		{
			get { return ComponentJobQueue.Instance; }
		}

		public Queue<EntityJob> GetJobs()
		{
			Refresh();
			return jobs;
		}

		public int GetQueueSlots()
		{
			return Settings.QueueSize;
		}

		public bool GotDrop()
		{
			Refresh();
			return drops.Count > 0;
		}

		public bool GotJob()
		{
			Refresh();
			return jobs.Count > 0;
		}

		public EntityJob GetCurrentJob()
		{
			Refresh();
			return jobs.Count > 0 ? jobs.Peek() : null;
		}

		public void AddJob(ItemData _item)
		{
			ItemCraftData recipe = Settings.GetRecipe(_item);
			if (recipe == null) return;
			Refresh();
			var job = new EntityJob(recipe);
			jobs.Enqueue(job);
			if (jobs.Count > 1) return;
			job.End = Clocks.time + job.Length;
			if (OnProduceBegin != null) OnProduceBegin(this, job);
			Tick();
		}

		/// <summary>Puts every drop into the storage; false (and nothing taken) when the storage can't hold them.</summary>
		public bool ClaimDropAll()
		{
			Refresh();
			if (drops.Count == 0) return true;
			PlayerItems items = Entity.Player.Items;
			if (!items.CanAddItems(drops)) return false;
			items.AddItems(new List<Item>(drops), Entity.ViewGameObject, StatisticTag.HARVEST, ProcessMethod.NoCheck, DisplayType.Drop);
			drops.Clear();
			return true;
		}

		/// <summary>Finishes the current job at once for gems (GamePricing); false when there is none or it is refused.</summary>
		public bool SpeedUp()
		{
			EntityJob job = GetCurrentJob();
			if (job == null) return false;
			bool ok = false;
			Payment.Pay(new Item(PlayerItems.GemsId, GamePricing.SpeedUpPrice(this)), StatisticTag.RECIPE_SPEEDUP, () =>
			{
				ok = true;
				job.End = Clocks.time;
				Refresh();
			}, null, Entity.ViewGameObject);
			return ok;
		}

		void Refresh()
		{
			while (jobs.Count > 0 && jobs.Peek().End <= Clocks.time)
			{
				EntityJob done = jobs.Dequeue();
				drops.Add(done.AsItem);
				if (jobs.Count > 0) jobs.Peek().End = done.End + jobs.Peek().Length;
				if (OnProduceFinish != null) OnProduceFinish(this, done);
				if (jobs.Count > 0 && OnProduceBegin != null) OnProduceBegin(this, jobs.Peek());
			}
		}

		/// <summary>Runs the per-second update on the view while there are jobs.</summary>
		internal void Tick()
		{
			if (ticker != null && tickerHost) tickerHost.StopCoroutine(ticker);
			ticker = null;
			tickerHost = Entity.ViewObject;
			if (jobs.Count > 0 && tickerHost && tickerHost.isActiveAndEnabled) ticker = tickerHost.StartCoroutine(RTick());
		}

		IEnumerator RTick()
		{
			var wait = new WaitForSeconds(1);
			while (jobs.Count > 0)
			{
				yield return wait;
				Refresh();
				if (jobs.Count > 0 && OnProduceUpdate != null) OnProduceUpdate(this, jobs.Peek());
			}
			ticker = null;
		}

		public JsonObject Serialize()
		{
			var j = new JsonArray();
			foreach (var job in jobs) j.Add(new JsonObject { { "i", job.ID }, { "e", job.End } });
			var d = new JsonArray();
			foreach (var i in drops) d.Add(new JsonObject { { "i", i.id }, { "c", i.Count } });
			var u = new JsonArray();
			foreach (int l in Settings.Levels) u.Add(l);
			return new JsonObject { { "j", j }, { "d", d }, { "u", u } };
		}

		public void Deserialize(JsonObject _data)
		{
			jobs.Clear();
			drops.Clear();
			foreach (JsonObject o in _data.Get("j", new JsonArray()))
			{
				ItemCraftData recipe = Settings.GetRecipe(o.Get("i", 0));
				if (recipe != null) jobs.Enqueue(new EntityJob(recipe) { End = o.Get("e", 0L) });
			}
			foreach (JsonObject o in _data.Get("d", new JsonArray()))
				drops.Add(new Item(o.Get("i", 0), o.Get("c", 0)));
			JsonArray u = _data.Get("u", new JsonArray());
			for (int i = 0; i < u.Count && i < Settings.Levels.Length; i++)
				Settings.Levels[i] = JsonObject.Convert(u[i], 0);
			Tick();
		}
	}

	public static class _ComponentJobQueueDataHelper
	{
		/// <summary>
		/// Another entity of the same category and city with a job (making the same item when _sameJob).
		/// </summary>
		public static EntityBase GetNextByCategory(EntityBase _entity, bool _sameJob, int _jobId)
		{
			return _entity.Player.Entities.GetEntities().Find(e =>
			{
				if (e == _entity || e.EntityData.Category != _entity.EntityData.Category) return false;
				var q = e.GetData<ComponentJobQueueData>();
				return q != null && q.GotJob() && (!_sameJob || q.GetCurrentJob().ID == _jobId);
			});
		}
	}
}
