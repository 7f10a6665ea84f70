/*
 * Exercises the port's ship voyage and the tourist plane through a loaded test scene, acting as a
 * player would: map taps, desk box taps, window buttons, and clock jumps followed by simulated
 * frames. Each test begins with Load, directly or through RepairedPort, and the tests share the
 * static Player.Current, the clock offset and the GUI windows. Reload saves before it loads, so it
 * checks that the state built so far survives a save. After a reload, any entity reference taken
 * earlier belongs to the old player and has to be fetched again.
 */
using System;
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

public class PortTests
{
	/// <summary>
	/// Simulates a tap by invoking the entity's map-object select handler; ports, planes and
	/// tourists all go through it here.
	/// </summary>
	static void Tap(EntityBase e) { e.GetData<ComponentMapObjectData>().OnObjectSelect(); }

	static void Reload()
	{
		// Saving first means the load reads the state just built, not an older file.
		Player.Current.Save();
		Load(Application.persistentDataPath);
	}

	/// <summary>The starting city; a tap repairs the port, a second takes the first reward, requests follow.</summary>
	static EntityPort RepairedPort()
	{
		var port = Load().Entities.GetEntity<EntityPort>();
		Tap(port);
		Tap(port);
		// The 25 frames let the follow-up requests appear, because callers read port.Requests
		// straight away.
		Scene.Frames(25);
		return port;
	}

	static void FillBoxes(EntityPort port)
	{
		// A box fills only if storage holds enough of its goods; ShipRules shows that nothing
		// fills after goods are removed.
		foreach (var r in port.Requests) DeskShipController.Instance.GetBox(r).OnTap();
	}

	[Fact]
	public void J08_ShipVoyage()
	{
		var port = RepairedPort();
		Player p = Player.Current;
		Assert.True(port.IsRepaired);
		Assert.Equal(550, p.Items.Coins.Count); // 500 - 100 for the repair + 150 of the first reward
		Assert.Equal(3, port.Requests.Length);
		Assert.Equal(new[] { 10, 11 }, port.Requests.Take(2).Select(r => r.Item.id));
		// One City and one Reward level give the 0.9 voyage factor checked below and the 1.25
		// experience factor checked after unloading.
		port.Job.Settings.TryUpgrade(ComponentJobQueue.UpgradeType.City, null);
		port.Job.Settings.TryUpgrade(ComponentJobQueue.UpgradeType.Reward, null);
		p.Items.AddItem(port.Requests[2].Item, null, StatisticTag.QUEST, ProcessMethod.NoCheck); // the made box's goods
		int goods = p.Items.GoodsCount;
		FillBoxes(port);
		Assert.All(port.Requests, r => Assert.True(r.IsComplete));
		// Filling the boxes takes exactly the requested counts out of storage.
		Assert.Equal(goods - port.Requests.Sum(r => r.Item.Count), p.Items.GoodsCount);
		Assert.False(port.Ship.available);
		Assert.InRange(port.NextArriveTime - Clocks.time, 107, 108); // min(60 + 1 * 60, 18000) * 0.9 (the clock is real time)

		// Jumping 109 seconds passes the 107 to 108 second voyage, so the following frames let the
		// ship arrive.
		Clocks.Offset += 109;
		Scene.Frames(250);
		Assert.True(port.Ship.available);
		// This fills storage to capacity, so the next tap has no room for the rewards: it opens
		// the extend-storage window and grants no experience.
		p.Items.AddItem(new Item(10, p.Items.Capacity - p.Items.GoodsCount), null, StatisticTag.QUEST, ProcessMethod.NoCheck);
		int exp = p.Items.ItemCount(3), coins = p.Items.ItemCount(1);
		Tap(port);
		Assert.True(GUIManager.Instance.GetWindow<UIExtendStorageInterface>().IsOpened);
		Assert.Equal(exp, p.Items.ItemCount(3));

		// Freeing ten slots lets the second tap land the rewards.
		p.Items.RemoveItems(new[] { new Item(10, 10) }, null, StatisticTag.QUEST);
		Tap(port);
		int rewardExp = port.Requests.Sum(r => r.Rewards.Where(i => i.id == 3).Sum(i => i.Count));
		// Reward experience is scaled by 1.25 and rounded, e.g. 40 becomes 50; coins are not
		// scaled.
		Assert.Equal(exp + Mathf.RoundToInt(rewardExp * 1.25f), p.Items.ItemCount(3));
		Assert.Equal(coins + port.Requests.Sum(r => r.Rewards.Where(i => i.id == 1).Sum(i => i.Count)), p.Items.ItemCount(1));
		Assert.Equal(2, p.Items.ItemCount(13));
		Scene.Frames(25);
		// Within 25 frames, three new unfilled requests replace the completed ones.
		Assert.Equal(3, port.Requests.Count(r => !r.IsComplete));
		Assert.DoesNotContain(Debug.Logs, l => l.StartsWith("Error"));

		UnityEngine.Object.Destroy(DeskShipController.Instance.gameObject); // nothing follows the send now
		Scene.Frame();
		// Marking the requests complete directly shows that TrySendShip sends the ship without the
		// desk.
		foreach (var r in port.Requests) r.IsComplete = true;
		Assert.True(port.TrySendShip());
		Assert.False(port.Ship.available);
	}

	[Fact]
	public void ShipRules_PaymentSaveSpeedUpAndLevel()
	{
		var port = RepairedPort();
		Player p = Player.Current;
		// Too few goods remain for any request, so no box fills.
		p.Items.RemoveItems(new[] { new Item(10, 6), new Item(11, 4) }, null, StatisticTag.QUEST);
		FillBoxes(port);
		Assert.All(port.Requests, r => Assert.False(r.IsComplete));
		p.Items.AddItem(new Item(10, 9), null, StatisticTag.QUEST, ProcessMethod.NoCheck);
		p.Items.AddItem(new Item(11, 4), null, StatisticTag.QUEST, ProcessMethod.NoCheck);
		p.Items.AddItem(port.Requests[2].Item, null, StatisticTag.QUEST, ProcessMethod.NoCheck);
		FillBoxes(port);
		// While the ship is away, exactly one push message is scheduled, timed at arrival.
		Assert.Equal(port.NextArriveTime, port.PushMessage().Single().Time);

		long arrive = port.NextArriveTime;
		// After the reload, completion, send count and arrival time must come back from the save.
		Reload();
		port = Player.Current.Entities.GetEntity<EntityPort>();
		Assert.Equal(3, port.Requests.Count(r => r.IsComplete));
		Assert.Equal(1, port.SendCount);
		Assert.Equal(arrive, port.NextArriveTime);
		Assert.False(port.Ship.available);

		// A tap while the ship is out opens the speed-up window; paying one gem there brings the
		// ship in and clears its push message.
		Tap(port);
		var window = GUIManager.Instance.GetWindow<UISpeedUpPort>();
		Assert.True(window.IsOpened);
		int gems = Player.Current.Items.Gems.Count;
		F<Button>(window, "nowButton").onClick.Invoke();
		Assert.Equal(gems - 1, Player.Current.Items.Gems.Count);
		Assert.True(port.Ship.available);
		Assert.Null(port.PushMessage());

		// A port level above the player's level blocks the tap and shows a floating text instead.
		port.Level = 9;
		Tap(port);
		Assert.Equal("Level 9 needed", SoaringText.instance.GetComponentInChildren<Text>(true).text);
	}

	[Fact]
	public void J09_Tourists()
	{
		var plane = Load().Entities.GetEntity<EntityPortPlane>();
		// Arrival is scheduled so that the local hour 30 seconds after it is 9.
		Assert.Equal(9, DateTime.Now.AddSeconds(plane.SecondsTillArrival + 30).Hour);
		Clocks.Offset += plane.SecondsTillArrival + 1;
		// The 0.3-second frame step lets the landing finish within 150 frames.
		Scene.Frames(150, 0.3f);
		Assert.True(plane.Airplane.available);
		Assert.InRange(plane.SecondsTillDeparture, 590, 600);
		Reload(); // landed: the plane makes its tourists again
		Scene.Frames(150, 0.3f);
		Player p = Player.Current;
		plane = p.Entities.GetEntity<EntityPortPlane>();
		var tourists = p.Entities.GetEntities<EntityTourist>().ToList();
		Assert.Equal(2, tourists.Count);
		var asking = tourists.Where(t => t.Quest != null).ToList();
		Assert.NotEmpty(asking);
		Assert.All(asking, t => Assert.Equal(10, t.Quest.tasks.Single().Item.id));

		int wheat = p.Items.ItemCount(10);
		// Each asking tourist takes one item 10 and sets its next timer to 60 + 5 × level seconds,
		// e.g. 64 to 65 at level 1.
		foreach (var t in tourists) Tap(t);
		Assert.Equal(wheat - asking.Count, p.Items.ItemCount(10));
		Assert.Contains(p.Entities.GetEntities<EntityAnimal>(), a => a.GetData<ComponentJobQueueData>().GotJob());
		Assert.All(asking, t => Assert.InRange(t.nextTimer - Clocks.time, 59 + 5 * p.level, 60 + 5 * p.level));

		// Once departure time passes, the tourists are removed and a new arrival is scheduled.
		Clocks.Offset += plane.SecondsTillDeparture + 1;
		Scene.Frames(150, 0.3f);
		Assert.Empty(p.Entities.GetEntities<EntityTourist>());
		Assert.False(plane.Airplane.available);
		Assert.True(plane.SecondsTillArrival > 0);
		((ClickerArea)UnityEngine.Object.FindObjectOfType(typeof(ClickerArea))).gameObject.SetActive(false); // its clickers aside
		var reward = (ClickerObject)UnityEngine.Object.FindObjectOfType(typeof(ClickerObject));
		int coins = p.Items.ItemCount(1);
		reward.OnTap();
		// The departure reward pays 5 coins per player level.
		Assert.Equal(coins + 5 * p.level, p.Items.ItemCount(1));
		Assert.DoesNotContain(Debug.Logs, l => l.StartsWith("Error"));
	}

	[Fact]
	public void PlaneRules_TimerWindowSaveAndMessages()
	{
		Player p = Load();
		var plane = p.Entities.GetEntity<EntityPortPlane>();
		var window = GUIManager.Instance.GetWindow<UITouristsTimerWindow>();
		Assert.True(window.Open(plane));
		Assert.Equal("Tourists arrive in", F<Text>(window, "arriveText").text);
		Assert.Equal(Clocks.SecToTime(plane.SecondsTillArrival), F<Text>(window, "timeText").text);
		int gems = p.Items.Gems.Count;
		// Paying 5 gems skips the wait; the window closes and landing starts at once.
		F<Button>(window, "couseNowButton").onClick.Invoke();
		Assert.Equal(gems - 5, p.Items.Gems.Count);
		Assert.False(window.IsOpened);
		Assert.True(window.Open(plane)); // while landing: no time set yet
		Assert.Equal("Tourists leave in", F<Text>(window, "arriveText").text);
		Assert.False(F<Button>(window, "couseNowButton").gameObject.activeSelf);
		Scene.Frames(150, 0.3f);
		Assert.True(plane.Airplane.available);
		Assert.Equal(2, p.Entities.GetEntities<EntityTourist>().Count);
		// Either second is accepted because the countdown may tick between the text update and
		// this read.
		Assert.Contains(F<Text>(window, "timeText").text, new[] { Clocks.SecToTime(plane.SecondsTillDeparture), Clocks.SecToTime(plane.SecondsTillDeparture + 1) });
		var saved = plane.Serialize();
		Assert.True(new[] { "a", "d", "l", "r" }.All(saved.ContainsKey));
		var messages = plane.PushMessage();
		// On the ground the plane schedules two messages, a later arrival and its departure.
		Assert.Equal(2, messages.Length);
		Assert.Equal(plane.DepartureTime, messages[1].Time);
		Assert.True(messages[0].Time > Clocks.time);
	}
}
