using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestScene;

public class RailwayTests
{
	static Player P { get { return Player.Current; } }
	static EntityTrain T(int i) { return P.Entities.GetEntities<EntityTrain>()[i]; }
	/// <summary>
	/// The click is passed a null event; the buttons here do not read it.
	/// </summary>
	static void Click(Component w, string button) { Child<Button>(w, button).OnPointerClick(null); }
	static void Tap(object o) { ((IClickable)o).OnTap(); }
	static void Take(int id, int count) { P.Items.RemoveItems(new[] { new Item(id, count) }, null, StatisticTag.BUY); }
	/// <summary>The goods a wagon's bubble asks: its icon and the count after the owned ones.</summary>
	static string Asked(Carriage w)
	{
		var b = w.GetComponentInChildren<BoatBubble>();
		// Only the part after '/' is kept, so "4/5" reads as x5, the total asked.
		return b.GetComponentInChildren<Image>(true).sprite.name + " x" + b.GetComponentInChildren<Text>(true).text.Split('/').Last();
	}


	/// <summary>Completes every request of the bought trains, takes the rewards and lets them leave.</summary>
	static void SendAll()
	{
		foreach (EntityTrain t in P.Entities.GetEntities<EntityTrain>().Where(t => t.IsBought))
		{
			// Requests are marked complete directly, so no goods are spent; the 250 frames let the
			// trains leave.
			foreach (var r in t.Requests) r.IsComplete = true;
			t.TakeRewards();
		}
		Scene.Frames(250);
	}

	[Fact]
	public void J04_FillTheTrain()
	{
		Load();
		EntityTrain t = T(0);
		var wagons = t.Train.Carriages;
		Assert.Equal(new[] { "wheat x2", "corn x5" }, wagons.Select(Asked));

		Tap(wagons[0]);
		// The wagon takes its 2 wheat, leaving 4.
		Assert.Equal(4, P.Items.ItemCount(10));
		Assert.True(t.Requests[0].IsComplete);

		Tap(wagons[1]); // 4 corn of 5: refused
		Assert.Equal(4, P.Items.ItemCount(11));
		Assert.False(t.Requests[1].IsComplete);
		Tap(t.Train); // not all complete: no rewards
		Assert.Equal(500, P.Items.Coins.Count);

		P.Items.AddItem(11, 1, null, StatisticTag.QUEST, ProcessMethod.NoCheck, DisplayType.Normal);
		Assert.Equal("5/5", F<Text>(wagons[1].GetComponentInChildren<BoatBubble>(), "countText").text); // the second storage change
		Tap(wagons[1]); // friends were asked for it: the owner confirms
		Click(GUIManager.Instance.GetWindow<UIConfirmAction>(), "okButton");
		Assert.Equal(0, P.Items.ItemCount(11));
		Assert.True(t.IsAllCompleted());

		Tap(t.Train);
		// The train's reward brings coins from 500 to 570.
		Assert.Equal(570, P.Items.Coins.Count);
		long arrival = t.NextArriveTime;
		// A one-second range allows for a clock tick between sending and reading.
		Assert.InRange(arrival - Clocks.time, 299, 300);
		Scene.Frames(250);
		Assert.False(t.Train.available);
		Assert.False(t.IsAllCompleted());

		string dir = Application.persistentDataPath;
		var asked = t.Requests.Select(r => r.Item.name + " x" + r.Item.Count).ToArray();
		P.Save();
		Load(dir);
		t = T(0);
		// The arrival time and the asked goods must survive the save and load.
		Assert.Equal(arrival, t.NextArriveTime);
		Assert.Equal(asked, t.Requests.Select(r => r.Item.name + " x" + r.Item.Count));

		// Moving the clock by the 300 seconds left brings the train back.
		Clocks.Offset += 300;
		Scene.Frames(250);
		Assert.True(t.Train.available);
		Assert.Equal(asked, t.Train.Carriages.Select(Asked));
		Assert.DoesNotContain(Debug.Logs, l => l.StartsWith("Error"));
	}

	[Fact]
	public void J05_BuyATrain()
	{
		Load();
		EntityTrain t = T(1);
		t.GetData<ComponentMapObjectData>().OnObjectSelect();
		var w = GUIManager.Instance.GetWindow<UIBuyTrain>();
		Assert.True(w.IsOpened);
		Assert.Equal("200", Child<Text>(w.GetComponentsInChildren<ItemPrefab>().Single(), "countText").text);
		Click(w, "okButton");
		// The train costs 200 coins: 500 to 300.
		Assert.Equal(300, P.Items.Coins.Count);
		Assert.True(t.Train.unlocked);
		Scene.Frames(250);
		Assert.True(t.Train.available);
		Assert.Equal(2, t.Train.Carriages.Count(c => c.GetComponentInChildren<BoatBubble>() != null));
	}

	[Fact]
	public void J06_SpeedUpTrains()
	{
		Load();
		T(1).Unlock();
		Scene.Frames(250);
		SendAll();
		// The expected price is the sum over both trains, taken from their arrival times before
		// the window opens.
		int price = GamePricing.SpeedUpPrice(T(0).NextArriveTime) + GamePricing.SpeedUpPrice(T(1).NextArriveTime);
		var w = GUIManager.Instance.GetWindow<UISpeedUpTrain>();
		w.Open(P.Entities.GetEntity<EntityRailway>());
		Assert.Equal(price.ToString(), Child<Text>(w, "speedUpPriceText").text);
		// The timer reads 10:00, or a little less if a second has passed.
		Assert.Matches("^(10:00|09:5)", Child<Text>(w, "timeText").text);
		var rewards = T(0).Requests.Concat(T(1).Requests).SelectMany(r => r.Rewards).GroupBy(i => i.id).Select(g => g.Sum(i => i.Count).ToString());
		Assert.Equal(rewards, w.GetComponentsInChildren<ClickableItemPrefab>().Select(i => Child<Text>(i, "countText").text));

		Click(w, "couseNowButton");
		Assert.Equal(20 - GamePricing.SpeedUpPrice(Clocks.time + 600), P.Items.Gems.Count);
		Assert.False(w.IsOpened);
		Scene.Frames(450); // gems bring them back at speedUpSpeed
		Assert.True(T(0).Train.available && T(1).Train.available);

		SendAll();
		w.Open(P.Entities.GetEntity<EntityRailway>());
		w.Close();
		P.Save();
		Player.Load(); // the city's railway and trains made anew; the later train back first
		Scene.Frames(5);
		T(1).SpeedUp();
		Scene.Frames(450);
		w.Open(P.Entities.GetEntity<EntityRailway>());
		Scene.Frame();
		Assert.True(w.IsOpened);
		Assert.Equal(Clocks.SecToTime(T(0).SecondsTillArrival), Child<Text>(w, "timeText").text);
	}

	[Fact]
	public void RailwayPaymentsRefusedWithoutCoinsOrGems()
	{
		Load();
		// This leaves 50 coins, below the 200 the train costs, so buying is refused and the bank
		// opens.
		Take(1, 450);
		T(1).GetData<ComponentMapObjectData>().OnObjectSelect();
		Click(GUIManager.Instance.GetWindow<UIBuyTrain>(), "okButton");
		Assert.False(T(1).Train.unlocked);
		Assert.Equal(50, P.Items.Coins.Count);
		Assert.True(GUIManager.Instance.GetWindow<UIBank>().IsOpened);
		GUIManager.Instance.GetWindow<UIBank>().Close();

		SendAll();
		// This takes all 20 gems, so the speed-up is refused and the arrival time stays the same.
		Take(2, 20);
		long arrival = T(0).NextArriveTime;
		var w = GUIManager.Instance.GetWindow<UISpeedUpTrain>();
		w.Open(P.Entities.GetEntity<EntityRailway>());
		Click(w, "couseNowButton");
		Assert.Equal(arrival, T(0).NextArriveTime);
		Assert.True(GUIManager.Instance.GetWindow<UIBank>().IsOpened);
	}
}
