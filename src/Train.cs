/*
 * Moves the train along Bezier paths and keeps one Carriage per request of its EntityTrain owner.
 * Init binds the owner so regenerated requests rebuild the wagons. Player load positions the
 * train: at the main path start, or on the locked path when the railway is unavailable. SendTrain
 * and SummonTrain start a trip, and PathBegin and PathDone switch smoke, animation, wagon
 * colliders and availability. The owner sees one wagon per request; a visitor sees as many as
 * CarriageCount reports.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Collections;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Sequire;
using PlayerItem = Mimenia.SDK.Items.Item;

public class Train : Vehicle, IEventSystemHandler, IEntityView, IClickable
{
	public const string locale_key = "train";
	[NonSerialized]
	public EntityTrain Owner;
	[NonSerialized]
	public List<Carriage> Carriages = new List<Carriage>();  //Список грузовых вагонов

	private readonly Vector3 wagonOffset = new Vector3(-2, 0, 0);    //Смещение грузовых вагонов друг от друга 

	[SerializeField]
	private Carriage wagonPrefab;
	public Animator myAnimator;
	[SerializeField]
	private BezierPath path2;
	[SerializeField]
	private BezierPath pathSpeedUp;
	[SerializeField]
	private BezierPath pathLocked;
	[SerializeField]
	private ParticleSystem smokeAnim;

	[SerializeField]
	[Tooltip("Обычная скорость")]
	private float defaultSpeed = 1f;

	[Tooltip("Скорость при возвращении за кристаллы")]
	[SerializeField]
	private float speedUpSpeed = 0.5f;

	public override bool unlocked {
		get {
			return Owner != null && Owner.IsBought;
		}
	}
	private long cooldown {
		get {
			return Owner.NextArriveTime;
		}
	}

	public void Init(EntityBase _base, EntityData _data) {
		Owner = _base as EntityTrain;
		if (Owner != null) {
			Owner.OnGenerate += UpdateWagons;
		}
	}

	/// <summary>
	/// The override has an empty body, so the base Vehicle start-up does not run for trains.
	/// </summary>
	protected override void Start() { }

	private void OnLoad(Player p, bool isFirst) {
		if (Owner == null) return;
		ToggleWiggle(false);
		UpdateWagons();
		LoadCarriages();
		if (Owner.EntityRailway.IsAvailible) {
			// On an available railway, a train that is locked or still on cooldown is placed at
			// the start of the main path.
			if (!unlocked || cooldown > 0) {
				transform.position = this.path[0];
			}
		} else {
			transform.position = pathLocked[0];
			IsGoingBack = true;
			Set(pathLocked.nodes);
			return;
		}
	}

	/// <summary>
	/// Grows or shrinks the wagon list to the needed count, then gives each wagon a request.
	/// Indices beyond the request array, or null entries, get an empty request.
	/// </summary>
	public void UpdateWagons() {
		// увеличить
		int needCount = Player.Active.IsCurrent() ? Owner.Requests.Length : Owner.CarriageCount.Right;
		if (Carriages.Count < needCount) {
			for (int i = Carriages.Count; i < needCount; i++) {
				Carriage wagon = Instantiate(wagonPrefab.gameObject).GetComponent<Carriage>();
				wagon.Train = this;
				wagon.Index = i;
				Transform wagonTransform = wagon.transform;
				wagonTransform.SetParent(wagonPrefab.transform.parent, false);
				// Each wagon is shifted by -2 on X per index, so index 3 sits 6 units left of the
				// template.
				wagonTransform.position = wagonPrefab.transform.position + wagonOffset * i;
				wagon.gameObject.SetActive(true);
				Carriages.Add(wagon);

				if (Player.Active.IsCurrent()) {
					wagon.OnComplete += Owner.OnComplete;
				}
			}
		} else {
			// уменьшить
			while (Carriages.Count > needCount) {
				Destroy(Carriages.Last().gameObject);
				Carriages.Remove(Carriages.Last());
			}
		}

		// обновить группу
		for (int i = Carriages.Count - 1; i >= 0; i--) {
			Carriage wagon = Carriages[i];
			EntityRailway.Request req;
			if (i < Owner.Requests.Length) {
				req = Owner.Requests[i] ?? new EntityRailway.Request();
			} else {
				req = new EntityRailway.Request();
			}
			wagon.Init(req);
		}

	}

	public override void OnReturn() {
		base.OnReturn();
		AudioController.Play(locale_key, transform);
	}


	protected override void Awake() {
		base.Awake();
		Player.OnAfterLoaded += OnLoad;
		// The template stays hidden; the copies made in UpdateWagons are the visible wagons.
		wagonPrefab.gameObject.SetActive(false);
		Carriages = new List<Carriage>();
	}

	protected void OnDestroy() {
		Player.OnAfterLoaded -= OnLoad;
		if (Owner != null) {
			Owner.OnGenerate -= UpdateWagons;
			Owner.Unsuscribe();
		}
	}

	/// <summary>
	/// Only an arrived (available), unlocked train can leave. The callback is added to onReturn,
	/// and the trip runs the reverse path or the main path backwards.
	/// </summary>
	public void SendTrain(Vehicle.EventHandler onReturn = null, bool speedUp = false) {
		if (!available || !unlocked) return;
		IsGoingBack = true;
		onReturnOnce = onReturn;
		if (onReturnOnce != null) {
			this.onReturn += onReturnOnce;
		}
		speed = speedUp ? speedUpSpeed : defaultSpeed;
		Set(reversePath != null ? reversePath.nodes : path.reverseNodes);
	}

	public void SetDefaultPosition() {
		transform.position = pathSpeedUp[0];
	}

	/// <summary>
	/// Only a train that is away and unlocked can be called back. It starts from the speed-up path
	/// or from path2, depending on speedUp.
	/// </summary>
	public void SummonTrain(Vehicle.EventHandler onReturn = null, bool speedUp = false) {
		if (available || !unlocked) return;
		IsGoingBack = false;
		if (onReturn != null) {
			onReturnOnce = onReturn;
			this.onReturn += onReturnOnce;
		}
		iTween.Stop(gameObject);
		smokeAnim.Stop();
		speed = speedUp ? speedUpSpeed : defaultSpeed;
		transform.position = speedUp ? pathSpeedUp[0] : path2[0];
		Set(speedUp ? pathSpeedUp.nodes : path2.nodes);
	}

	protected override void PathDone() {
		myAnimator.CrossFade("Off", 0);
		// A finished outbound trip leaves the train unavailable; a finished return makes it
		// available and re-enables tapping.
		available = !IsGoingBack;
		if (available) {
			SetCarriegesCollider(true);
			collider.enabled = true;
		}
		OnReturn();
		smokeAnim.Stop();
	}

	protected override void PathBegin() {
		base.PathBegin();
		smokeAnim.Play();
		myAnimator.CrossFade("On", 0);
		SetCarriegesCollider(false);
	}

	/// <summary>
	/// Enabling colliders means arrival and disabling means departure; Go acts only on departure.
	/// </summary>
	private void SetCarriegesCollider(bool enable) {
		foreach (Carriage c in Carriages) {
			c.MyCollider.enabled = enable;
			c.Go(!enable);
		}
	}

	/// <summary>
	/// Pairs wagons with requests in order. With 3 wagons and 2 requests, wagons 0 and 1 get
	/// requests, and wagon 2 is cleared for the owner or given an empty request for a visitor. A
	/// locked train only clears its wagons.
	/// </summary>
	public void InitCarriages() {
		if (!unlocked) {
			foreach (Carriage c in Carriages) {
				c.Clear();
			}
			return;
		}

		int i = 0;
		int count = Carriages.Count;
		foreach (var req in Owner.Requests) {
			if (i < count) {
				Carriages[i].Init(req);
				i++;
			}
		}

		if (i < count) {
			for (; i < count; i++) {
				if (Players.ActiveOrLoading.IsCurrent()) {
					Carriages[i].Clear();
				} else {
					Carriages[i].Init(new EntityRailway.Request());
				}
			}
		}
	}

	private void LoadCarriages() {
		int taskCount = Owner.TaskCount;
		// Nothing is reinitialised when the wagon count already matches the task count.
		if (Carriages == null || Carriages.Count == taskCount)
			return;
		InitCarriages();
	}

	public void OnTap() {
		if (Owner != null) {
			Owner.TakeRewards();
		}
	}
}
