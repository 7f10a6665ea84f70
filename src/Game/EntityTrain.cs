using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;

/// <summary>A train's wagon count as a visitor sees it (Right).</summary>
public struct IntPair
{
	public int Right;
}

/// <summary>
/// A train of the railway: once bought (for Price) it asks TaskCount requests made from its task on the player's
/// level, one a wagon. With all completed, its rewards go into the storage and it leaves; the next requests are
/// made when it is gone, and it comes back at NextArriveTime (Clocks time), or at once for gems (SpeedUp).
/// </summary>
[EntityFriendKeepBehaviour]
public class EntityTrain : EntityBase
{
	[Id(typeof(TaskDatabase))]
	[SerializeField]
	int requestGenerator = 1;
	[SerializeField]
	int taskCount = 3;
	[SerializeField]
	int cooldown = 300;
	[SerializeField]
	bool bought;

	[NonSerialized]
	public EntityRailway.Request[] Requests = new EntityRailway.Request[0];
	[NonSerialized]
	public long NextArriveTime;

	public event Action OnGenerate;

	Coroutine waitRoutine;
	bool fast;

	public Train Train { get; private set; }

	public bool IsBought
	{
		get { return bought; }
	}

	public int TaskCount
	{
		get { return taskCount; }
	}

	public ItemLight[] Price
	{
		get { return EntityData.Price; }
	}

	public EntityRailway EntityRailway
	{
		get { return Player.Entities.GetEntity<EntityRailway>(); }
	}

	public int SecondsTillArrival
	{
		get { return Mathf.Max(0, (int)(NextArriveTime - Clocks.time)); }
	}

	public IntPair CarriageCount
	{
		get { return new IntPair { Right = Requests.Length }; }
	}

	protected override void Init()
	{
		base.Init();
		Player.OnAfterLoaded += OnLoaded;
		GetData<ComponentMapObjectData>().OnSelectFirst += _isCurrent =>
		{
			if (!_isCurrent || bought) return false;
			GUIManager.Instance.OpenWindow<UIBuyTrain>(this);
			return true;
		};
	}

	void OnLoaded(Player _player, bool _isFirst)
	{
		if (_player != Player) return;
		Player.OnAfterLoaded -= OnLoaded;
		if (Player.IsCurrent() && bought && Requests.Length == 0 && NextArriveTime == 0) Generate();
	}

	public void Unsuscribe()
	{
		Player.OnAfterLoaded -= OnLoaded;
		StopWaitTimer();
	}

	public void Generate()
	{
		List<QuestInfo> quests = Player.CitizenQuests.GenerateQuestMulti(TaskDatabase.instance[requestGenerator], taskCount);
		Requests = new EntityRailway.Request[taskCount];
		for (int i = 0; i < taskCount; i++)
			Requests[i] = new EntityRailway.Request(quests[i]);
		if (OnGenerate != null) OnGenerate();
	}

	public void OnComplete(EntityRailway.Request _request)
	{
		if (IsAllCompleted() && Train) Train.InitCarriages();
	}

	public bool IsAllCompleted()
	{
		foreach (var r in Requests)
			if (!r.IsComplete) return false;
		return Requests.Length > 0;
	}

	/// <summary>With every request completed and the train in: the rewards into the storage, and it leaves.</summary>
	public void TakeRewards()
	{
		if (!bought || NextArriveTime > 0 || !IsAllCompleted() || Train && !Train.available) return;
		var rewards = new List<Item>();
		foreach (var r in Requests)
			PlayerItems.AddItemsToListWithoutDuplicates(r.Rewards, rewards);
		if (!Player.Items.CanAddItems(rewards))
		{
			UIExtendStorageInterface.Show();
			return;
		}
		Player.Items.AddItems(rewards, ViewGameObject, StatisticTag.QUEST, ProcessMethod.NoCheck, DisplayType.Drop);
		NextArriveTime = Clocks.time + cooldown;
		if (Train) Train.SendTrain(Generate);
		else Generate();
		StartWaitTimer();
	}

	public void Unlock()
	{
		if (bought) return;
		Payment.Pay(ItemLight.AsItems(Price), StatisticTag.BUY, () =>
		{
			bought = true;
			Generate();
			if (Train) Train.SummonTrain(Train.InitCarriages);
		}, null, ViewGameObject);
	}

	/// <summary>Brings the travelling train back now (fast).</summary>
	public void SpeedUp()
	{
		if (NextArriveTime == 0) return;
		NextArriveTime = Clocks.time;
		fast = true;
		StartWaitTimer();
	}

	void StartWaitTimer()
	{
		StopWaitTimer();
		if (NextArriveTime > 0 && ViewObject && ViewObject.isActiveAndEnabled) waitRoutine = ViewObject.StartCoroutine(RWaitForArrival());
	}

	void StopWaitTimer()
	{
		if (waitRoutine != null && ViewObject) ViewObject.StopCoroutine(waitRoutine);
		waitRoutine = null;
	}

	IEnumerator RWaitForArrival()
	{
		var wait = new WaitForSeconds(1);
		// Also waits for a train still on its way out.
		while (Clocks.time < NextArriveTime || Train && Train.IsGoingBack && Train.available)
			yield return wait;
		waitRoutine = null;
		NextArriveTime = 0;
		if (Train)
		{
			if (Train.available) Train.InitCarriages();
			else Train.SummonTrain(Train.InitCarriages, fast);
		}
		fast = false;
	}

	/// <summary>A bought train whose time has come stands in (available); a travelling one waits for its time.</summary>
	void Place()
	{
		if (NextArriveTime > 0 && NextArriveTime <= Clocks.time) NextArriveTime = 0;
		if (Train) Train.available = bought && NextArriveTime == 0;
		StartWaitTimer();
	}

	protected override void OnViewEnable()
	{
		base.OnViewEnable();
		Train = ViewObject.GetComponentInChildren<Train>();
		Place();
	}

	protected override void OnViewDisable()
	{
		base.OnViewDisable();
		StopWaitTimer();
	}

	public override JsonObject Serialize()
	{
		JsonObject r = base.Serialize();
		var t = new JsonArray(Requests.Length);
		foreach (var q in Requests) t.Add(q.Serialize());
		r["t"] = t;
		r["b"] = bought;
		if (NextArriveTime > 0) r["a"] = NextArriveTime;
		return r;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		bought = _data.Get("b", bought);
		NextArriveTime = _data.Get("a", 0L);
		JsonArray t = _data.Get<JsonArray>("t", null);
		if (t != null)
		{
			Requests = new EntityRailway.Request[t.Count];
			for (int i = 0; i < t.Count; i++)
				Requests[i] = new EntityRailway.Request((JsonObject)t[i]);
		}
		Place();
	}
}
