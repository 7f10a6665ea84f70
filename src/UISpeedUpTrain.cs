/*
 * Shows a railway's speed-up window. Open takes only an EntityRailway, finds the pending train
 * that arrives last, merges the request rewards of all pending trains into a GUIList and wires the
 * buttons. A coroutine then shows that train's countdown and a summed price every second and
 * closes the window once it arrives. Paying speeds up each bought pending train, and OnClose
 * removes the rewards and listeners that Open added.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.UI;

public class UISpeedUpTrain : WindowWithMob
{
	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private Button couseNowButton;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text descriptionText;

	[SerializeField]
	private Text timeText;

	[SerializeField]
	private Text speedUpPriceText;

	[SerializeField]
	protected GUIList rewardItems; //список items для requests

	[SerializeField]
	protected UIUpgradeButton upgradeButton;


	private const string title_locale = "train";
	private const string description_locale = "train_speed_up";
	private const string reward_locale = "train_reward {0}";

	EntityRailway entityRailway;
	EntityTrain fartherTrain;

	private IEnumerator UpdateTimer()
	{
		while (this.enabled)
		{
			timeText.text = Clocks.SecToTime(fartherTrain.SecondsTillArrival);

			// The displayed price adds SpeedUpPrice for each bought train's NextArriveTime;
			// unbought trains add nothing.
			int price = 0;
			for (int i = 0; i < entityRailway.Trains.Length; i++)
			{
				if (!entityRailway.Trains[i].IsBought)
					continue;

				price += GamePricing.SpeedUpPrice(entityRailway.Trains[i].NextArriveTime);
			}

			speedUpPriceText.text = price.ToString();

			// Closes once the last train is due; the loop itself runs until the component is
			// disabled.
			if (fartherTrain.SecondsTillArrival <= 0) Close();
			yield return new WaitForSeconds(1f);
		}
	}

	public override bool Open(Mimenia.SDK.Entities.EntityBase _entity)
	{
		entityRailway = _entity as EntityRailway;
		if (entityRailway == null) return false;

		Open();

		// Open adds listeners each time it runs and OnClose removes them all, so they don't pile
		// up across openings.
		closeButton.onClick.AddListener(() => Close());

		titleText.text = Language.Get(title_locale);
		descriptionText.text = Language.Get(description_locale);

		List<Item> rewards = new List<Item>();
		fartherTrain = null;

		foreach (var _train in entityRailway.Trains)
		{
			// Trains that are already available or have no arrival time are skipped, so they
			// neither set fartherTrain nor add rewards.
			if (_train.Train.available || _train.NextArriveTime == 0)
				continue;

			// Keeps the latest arrival of this open's railway.
			if ((fartherTrain == null || fartherTrain.NextArriveTime < _train.NextArriveTime))
				fartherTrain = _train;

			List<Item[]> _rewards = new List<Item[]>();

			foreach (var item in _train.Requests)
			{
				if (item != null)
					_rewards.Add(item.Rewards);
			}

			// Each train's rewards join one shared list, and items already in it are not added
			// again.
			PlayerItems.AddItemsToListWithoutDuplicates(Player.Current.Quests.Rewards(_rewards), rewards);
		}

		var count = 0;
		foreach (var item in rewards)
		{
			// Rewards fill elements 0, 1, 2 and on in order; OnClose clears them.
			var itemObject = rewardItems.getElement(count++) as ClickableItemPrefab;

			itemObject.Init(item.id, item.Count.ToString());
		}

		couseNowButton.onClick.AddListener(() =>
							{
								// Charge is for the farthest train only, while CouseTrainsNow speeds
								// up every pending train.
								Payment.Pay(new Item(Player.Current.Items.Gems.id, GamePricing.SpeedUpPrice(fartherTrain.NextArriveTime)), StatisticTag.SPEED_UP, CouseTrainsNow, null, fartherTrain.ViewGameObject);
							});

		upgradeButton.Init(_entity, this);

		ShowMob();
		StartCoroutine(UpdateTimer());
		return true;
	}

	public override void OnClose()
	{
		base.OnClose();
		rewardItems.Clear();
		couseNowButton.onClick.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();
	}

	private void CouseTrainsNow()
	{
		foreach (var _train in entityRailway.Trains)
		{
			// Only trains that are bought, not yet available and still have an arrival time are
			// sped up.
			if (_train.IsBought && !_train.Train.available && _train.NextArriveTime > 0)
				_train.SpeedUp();
		}

		Close();
	}
}
