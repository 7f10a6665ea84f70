/*
 * Tests farm sowing and harvesting, the progress and upgrade windows, queue saving, clicker
 * spawning, and a range of view components. The UI is driven by synthetic pointer events sent
 * straight to handlers, and time moves by adding to Clocks.Offset and running Scene.Frames. Small
 * GameObjects are built by hand, often kept inactive while components are added and configured
 * through Scene.Fill or JsonUtility, and then activated. Most tests start with Load; J13_Gradients
 * needs only a VertexHelper and two components.
 */
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static TestScene;

public class ProductionTests
{
	static void Click(Button b)
	{
		// The click goes straight to the button with no raycast; Unity's Button still checks that
		// it is active and interactable before running onClick.
		b.OnPointerClick(new PointerEventData());
	}

	// Drags the item over the objects (moving twice) and lets it go there.
	static void Drag(DragItemPrefab item, params GameObject[] over)
	{
		// One event object is used for every call, so its hovered list stands for what lies under
		// the pointer for the whole drag.
		var e = new PointerEventData();
		e.hovered.AddRange(over);
		item.OnBeginDrag(e);
		item.OnDrag(e);
		item.OnDrag(e);
		item.OnEndDrag(e);
	}

	static SowItemPrefab[] OpenFarm(EntityProducer farm)
	{
		// Selecting the farm opens the sow-or-harvest window; its items come back in hierarchy
		// order, which the tests index as wheat, corn and basket.
		farm.GetData<ComponentMapObjectData>().OnObjectSelect();
		return GUIManager.Instance.GetWindow<SowOrHarwestInterface>().GetComponentsInChildren<SowItemPrefab>();
	}

	static GameObject Make(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		// With worldPositionStays false the child keeps a zero local offset; a null parent leaves
		// the object at the scene root.
		go.transform.SetParent(parent, false);
		return go;
	}

	[Fact]
	public void J30_SowAndHarvest()
	{
		Player p = Load();
		EntityProducer farm = p.Entities.GetEntity<EntityProducer>();
		SowItemPrefab[] items = OpenFarm(farm);
		var w = GUIManager.Instance.GetWindow<SowOrHarwestInterface>();
		SowItemPrefab wheat = items[0], corn = items[1], basket = items[2];
		// Storage starts with six wheat, and corn needs level 2, so corn is shown inactive.
		Assert.Equal("6", F<Text>(wheat, "countText").text);
		Assert.Equal("lv2", F<Text>(corn, "needLevelText").text);
		Assert.False(corn.Active);
		wheat.OnPointerUp(new PointerEventData());
		Assert.Equal(wheat.receipeCraftData.Item.name.CapitalLocalize(), F<Text>(GUIManager.Instance.GetWindow<UIReceipeHint>(), "titleText").text);
		// Dropping wheat on the farm sows it: storage goes from 6 to 5, the window closes and a
		// job for item 10 starts.
		Drag(wheat, farm.ViewGameObject);
		Assert.False(w.IsOpened);
		Assert.Equal(5, p.Items.ItemCount(10));
		Assert.Equal(10, farm.jobs.GetCurrentJob().ID);
		Clocks.Offset += 60;
		Scene.Frames(11);
		Assert.True(farm.jobs.GotDrop());
		w.Open(farm);
		// Harvesting with the basket adds the crop to storage, 5 to 7, and clears the drop.
		Drag(basket, farm.ViewGameObject);
		Assert.Equal(7, p.Items.ItemCount(10));
		Assert.False(farm.jobs.GotDrop());

		wheat.Init(ItemDatabase.instance[12].Recipe, EntityCategory.Animal); // milk (level 3) from wheat (level 1)
		Assert.Equal("lv3", F<Text>(wheat, "needLevelText").text);
		Assert.False(wheat.Active);
	}

	[Fact]
	public void SowingNeedsSeedsAndRoomInTheQueueAndHarvestNeedsRoomInStorage()
	{
		Player p = Load();
		EntityProducer farm = p.Entities.GetEntity<EntityProducer>();
		// With no seeds, dropping on the farm starts no job.
		p.Items.Get(10).Count = 0;
		Drag(OpenFarm(farm)[0], farm.ViewGameObject);
		Assert.False(farm.jobs.GotJob());
		p.Items.Get(10).Count = 3;
		var w = GUIManager.Instance.GetWindow<SowOrHarwestInterface>();
		// Three sowings with three seeds give only two jobs and use only two seeds, so the third
		// drop is refused for lack of queue room.
		for (int i = 0; i < 3; i++)
		{
			w.Open(farm);
			Drag(w.GetComponentsInChildren<SowItemPrefab>()[0], farm.ViewGameObject);
		}
		Assert.Equal(2, farm.jobs.GetJobs().Count);
		Assert.Equal(1, p.Items.ItemCount(10));
		// After 120 seconds both jobs are done; the harvest brings 4 wheat (1 to 5), so room for 3
		// is one short.
		Clocks.Offset += 120;
		p.Items.Capacity = p.Items.GoodsCount + 3;
		w.Open(farm);
		Drag(w.GetComponentsInChildren<SowItemPrefab>()[2], farm.ViewGameObject);
		// A harvest that does not fit opens the extend-storage window and moves nothing.
		Assert.True(GUIManager.Instance.GetWindow<UIExtendStorageInterface>().IsOpened);
		Assert.Equal(1, p.Items.ItemCount(10));
		p.Items.Capacity += 1;
		w.Open(farm);
		Drag(w.GetComponentsInChildren<SowItemPrefab>()[2], farm.ViewGameObject);
		Assert.Equal(5, p.Items.ItemCount(10));
		Assert.False(farm.jobs.GotDrop());
	}

	[Fact]
	public void J36_JobProgress()
	{
		Player p = Load();
		EntityProducer farm = p.Entities.GetEntity<EntityProducer>();
		// The job is added directly, and zero gems makes the first speed-up fail.
		farm.jobs.AddJob(ItemDatabase.instance[10]);
		p.Items.Gems.Count = 0;
		farm.GetData<ComponentMapObjectData>().OnObjectSelect();
		var w = GUIManager.Instance.GetWindow<UIProgressInterface>();
		Assert.True(w.IsOpened);
		Assert.Equal("Wheat", F<Text>(w, "titleText").text);
		Assert.Equal("1", F<Text>(w, "priceText").text);
		Clocks.Offset += 30;
		Scene.Frames(11);
		// Either value is accepted because the countdown may have moved one second during the
		// frames.
		Assert.Contains(F<Text>(w, "timeText").text, new[] { "00:30", "00:29" });
		Click(F<Button>(w, "speedUpButton"));
		// Without gems, speed-up opens the bank and leaves the job running.
		Assert.True(GUIManager.Instance.GetWindow<UIBank>().IsOpened);
		Assert.True(farm.jobs.GotJob());
		p.Items.Gems.Count = 5;
		farm.GetData<ComponentMapObjectData>().OnObjectSelect();
		Click(F<Button>(w, "speedUpButton"));
		Assert.False(w.IsOpened);
		// With gems, speed-up costs one, closes the window and finishes the job at once.
		Assert.Equal(4, p.Items.Gems.Count);
		Assert.True(farm.jobs.GotDrop());
	}

	[Fact]
	public void ProgressWindowCountsDownABareFinishTimeAndCloses()
	{
		Load();
		var w = GUIManager.Instance.GetWindow<UIProgressInterface>();
		// A finish time already in the past makes Open refuse and return false.
		Assert.False(w.Open(Clocks.time - 1, 60));
		bool sped = false;
		Assert.True(w.Open(Clocks.time + 1200, 2400, "Boat", () => sped = true));
		Assert.Equal("Boat", F<Text>(w, "titleText").text);
		Assert.Equal("2", F<Text>(w, "priceText").text);
		// 1200 seconds left of 2400 puts the slider at half.
		Assert.InRange(F<MainSlider>(w, "slider").value, 0.49f, 0.51f);
		Clocks.Offset += 1200;
		Scene.Frames(11);
		// Reaching the finish time closes the window without calling the speed-up callback.
		Assert.False(w.IsOpened);
		Assert.False(sped);

		EntityProducer farm = Player.Current.Entities.GetEntity<EntityProducer>();
		farm.jobs.AddJob(ItemDatabase.instance[10]);
		Assert.True(w.Open(Clocks.time + 20, 60, "Boat"));
		Assert.True(w.Open(farm)); // the farm's queue in the open window: the boat's countdown stops
		Clocks.Offset += 25;
		Scene.Frames(11);
		Assert.True(w.IsOpened);
		Assert.Equal("Wheat", F<Text>(w, "titleText").text);
		// The farm's 60-second wheat job, 25 seconds in, shows 35 seconds left.
		Assert.Contains(F<Text>(w, "timeText").text, new[] { "00:35", "00:34" });
	}

	[Fact]
	public void J39_Upgrades()
	{
		Player p = Load();
		EntityPort port = p.Entities.GetEntity<EntityPort>();
		// An arrival 600 seconds ahead gives the speed-up window a countdown to open on.
		port.NextArriveTime = Clocks.time + 600;
		GUIManager gui = GUIManager.Instance;
		gui.OpenWindow<UISpeedUpPort>(port);
		var parent = gui.GetWindow<UISpeedUpPort>();
		var w = gui.GetWindow<UIUpgradeInterface>();
		// The upgrade interface is opened from inside the speed-up window, which makes that window
		// its parent.
		Click(F<Button>(F<UIUpgradeButton>(parent, "upgradeButton"), "button"));
		Assert.True(w.IsOpened);
		UIUpgradeInterfaceButton[] rows = w.UpdateList.GetComponentsInChildren<UIUpgradeInterfaceButton>();
		Assert.Equal(new[] { "-10%", "+25%" }, rows.Select(r => r.Text.text));
		Assert.Equal("1", w.UpdateLevel.text);
		Click(rows[1].UpdateButton);
		Click(F<Button>(gui.GetWindow<UIDialog>(), "blueButton"));
		// The reward upgrade costs 100 coins, 500 down to 400, and raises the shown level to 2.
		Assert.Equal(400, p.Items.Coins.Count);
		Assert.Equal(1, port.GetData<ComponentJobQueueData>().Settings.GetUpgradeLevel(ComponentJobQueue.UpgradeType.Reward));
		Assert.True(w.IsOpened);
		Assert.Equal("2", w.UpdateLevel.text);
		p.Items.Coins.Count = 150;
		// 150 coins does not buy the time upgrade here, so the bank opens and no coins are taken.
		Click(rows[0].UpdateButton);
		Click(F<Button>(gui.GetWindow<UIDialog>(), "blueButton"));
		Assert.Equal(150, p.Items.Coins.Count);
		Assert.True(gui.GetWindow<UIBank>().IsOpened);
		gui.GetWindow<UIBank>().Close();
		Assert.True(w.IsOpened);
		// Closing the child reopens its parent after a couple of frames.
		w.Close();
		Scene.Frames(2);
		Assert.True(parent.IsOpened);
		// The flag is static, and the finally block restores it so later tests still reopen
		// parents.
		GUIManager.DisableReopenParentWindow = true;
		try
		{
			w.Open(port, parent);
			w.Close();
			Scene.Frames(2);
			Assert.False(parent.IsOpened);
		}
		finally
		{
			GUIManager.DisableReopenParentWindow = false;
		}
	}

	[Fact]
	public void QueueAndUpgradesSurviveSaveAndLoad()
	{
		Player p = Load();
		EntityProducer farm = p.Entities.GetEntity<EntityProducer>();
		farm.jobs.AddJob(ItemDatabase.instance[10]);
		farm.jobs.AddJob(ItemDatabase.instance[11]);
		long end = farm.jobs.GetCurrentJob().End;
		p.Entities.GetEntity<EntityPort>().GetData<ComponentJobQueueData>().Settings.TryUpgrade(ComponentJobQueue.UpgradeType.City, null);
		p.Save();
		p = Load(Application.persistentDataPath);
		farm = p.Entities.GetEntity<EntityProducer>();
		Assert.Equal(end, farm.jobs.GetCurrentJob().End);
		// Wheat ends after 60 seconds, and the second job then ends 120 seconds after the first,
		// so the queue timing is rebuilt from the save.
		Clocks.Offset += 60;
		Assert.True(farm.jobs.GotDrop());
		Assert.Equal(end + 120, farm.jobs.GetCurrentJob().End);
		Assert.Equal(1, p.Entities.GetEntity<EntityPort>().GetData<ComponentJobQueueData>().Settings.GetUpgradeLevel(ComponentJobQueue.UpgradeType.City));
		// 500 less the 100-coin City upgrade, which was also restored.
		Assert.Equal(400, p.Items.Coins.Count);
	}

	[Fact]
	public void J43_ClickerArea()
	{
		Load();
		var area = (ClickerArea)Object.FindObjectOfType(typeof(ClickerArea));
		ClickerManager.PrefabGroup group = area.Groups[0].Group;
		// After 100 frames the area holds MaxCount clickers, each counted in the group's usages
		// and each more than 1 unit from every other.
		Scene.Frames(100);
		ClickerObject[] spawned = area.GetComponentsInChildren<ClickerObject>();
		Assert.Equal(area.MaxCount, spawned.Length);
		Assert.Equal(area.MaxCount, group.Usages);
		Assert.All(spawned, a => Assert.All(spawned, b => Assert.True(a == b || (a.transform.position - b.transform.position).sqrMagnitude > 1f)));
		spawned[0].OnTap();
		Scene.Frame();
		Assert.Equal(area.MaxCount - 1, area.Count);
		Assert.Equal(area.MaxCount - 1, group.Usages);
		// Activate refills the area at once, without waiting for frames.
		area.Activate();
		Assert.Equal(area.MaxCount, area.Count);
		area.Clear();
		area.Activate();
		Scene.Frames(100);
		Assert.Equal(area.MaxCount, area.Count);

		var empty = Object.Instantiate(area.gameObject).GetComponent<ClickerArea>();
		group.Clickers.Clear(); // a group with no clickers: nothing to spawn, and the game goes on
		empty.Activate();
		// The frames run on a task with a 10-second limit, so an endless spawn attempt on an empty
		// group fails the test instead of hanging it.
		Assert.True(System.Threading.Tasks.Task.Run(() => Scene.Frames(50)).Wait(10000));
		Assert.Equal(0, empty.Count);
	}

	[Fact]
	public void J16_Bubbles()
	{
		Player p = Load();
		Transform node = p.Entities.GetEntity<EntityProducer>().BubbleNode;
		GameObject group = Make("bonus", node);
		group.AddComponent<BubbleGroup>();
		GameObject go = Make("bubbles", group.transform);
		// Awake waits for activation, so the components are added while inactive and filled by
		// Scene.Fill first.
		go.SetActive(false);
		var icon = go.AddComponent<IconCountBubble>();
		var item = go.AddComponent<ReceiptBubble>();
		var progress = go.AddComponent<ProgressBubble>();
		foreach (Component c in new Component[] { icon, item, progress }) Scene.Fill(c, 1);
		go.SetActive(true);
		int taps = 0;
		icon.Set(ItemDatabase.instance[10], 10, () => taps++);
		// Six wheat held of the ten asked.
		Assert.Equal("6/10", F<Text>(icon, "textCount").text);
		Assert.Equal("ClickIcoAnim", F<Animation>(icon, "anim").CurrentClip);
		icon.OnTap();
		Assert.Equal(1, taps);
		progress.Set(0.4f, null);
		Assert.Equal(0.4f, progress.curPorgress);
		item.Set(0.25f);
		Assert.Equal("+25%", F<Text>(item, "textMesh").text);
		item.SetReciept(3, null);
		Assert.Equal("-3", F<Text>(item, "textMesh").text);
		UIEventManager.ReciepeDragEnd();
		Scene.Frame();
		// Ending a recipe drag destroys the bubble group; Unity's == reports a destroyed object as
		// null.
		Assert.True(group == null);
	}

	[Fact]
	public void J03_BlackoutTransition()
	{
		Load();
		GameObject go = new GameObject("Blackout");
		var alpha = go.AddComponent<CanvasGroup>();
		go.AddComponent<BlackoutScreenTransition>();
		bool swapped = false;
		BlackoutScreenTransition.instance.StartTransition(() => swapped = true);
		Scene.Frames(10);
		// Ten frames in, the screen is partly faded and the swap callback has not yet run.
		Assert.InRange(alpha.alpha, 0.3f, 0.5f);
		Assert.False(swapped);
		Scene.Frames(20);
		Assert.True(swapped);
		Assert.True(BlackoutScreenTransition.instance.done);
		Scene.Frames(20);
		Assert.Equal(0f, alpha.alpha);
		// After fading back out, alpha returns to zero and the object deactivates itself.
		Assert.False(go.activeSelf);

		int swaps = 0;
		BlackoutScreenTransition.instance.StartTransition(() => swaps++);
		Scene.Frames(10);
		BlackoutScreenTransition.instance.StartTransition(() => swaps += 10); // the first stops before its swap
		Scene.Frames(60);
		// Only the second callback ran, so the restarted transition dropped the first swap.
		Assert.Equal(10, swaps);
		Assert.False(go.activeSelf);
	}

	[Fact]
	public void J13_Gradients()
	{
		var vh = new VertexHelper();
		foreach (float y in new[] { 0f, 100f, 50f })
			vh.AddVert(new UIVertex { position = new Vector3(y, y, 0) });
		Make("text").AddComponent<global::Gradient>().ModifyMesh(vh);
		var v = new UIVertex();
		vh.PopulateUIVertex(ref v, 0);
		Assert.Equal((Color32)Color.black, v.color);
		vh.PopulateUIVertex(ref v, 1);
		Assert.Equal((Color32)Color.white, v.color);
		vh.PopulateUIVertex(ref v, 2);
		Assert.InRange(v.color.r, (byte)126, (byte)129);
		var g2 = Make("text2").AddComponent<Gradient2>();
		// Horizontal with a 0.5 offset: the x = 50 vertex turns black and x = 100 comes out about
		// half grey.
		g2.GradientType = Gradient2.Type.Horizontal;
		g2.Offset = 0.5f;
		g2.ModifyMesh(vh);
		vh.PopulateUIVertex(ref v, 2);
		Assert.Equal((Color32)Color.black, v.color);
		vh.PopulateUIVertex(ref v, 1);
		Assert.InRange(v.color.r, (byte)126, (byte)129);
	}

	[Fact]
	public void J15_UnitName()
	{
		Load();
		GameObject go = Make("example");
		go.SetActive(false);
		go.AddComponent<IdPropertyExample>().id = 2;
		go.SetActive(true);
		Scene.Frame();
		// On activation, id 2 is resolved and "farmer", the name J31 reads for unit 2, is logged.
		Assert.Contains("farmer", Debug.Logs);
	}

	[Fact]
	public void J25_Present()
	{
		Load();
		GameObject go = Make("present");
		go.SetActive(false);
		GameObject top = Make("top", go.transform);
		top.transform.localPosition = Vector3.up;
		var box = go.AddComponent<Present>();
		box.Top = top.transform;
		go.SetActive(true);
		Scene.Frames(2);
		// Once enabled, the present rises above its starting height.
		Assert.True(go.transform.localPosition.y > 0.1f);
		box.OpenUp();
		Scene.Frames(2);
		// OpenUp squashes the box, then hides the top and sends a lid particle upward that later
		// destroys itself.
		Assert.True(go.transform.localScale.y < 0.9f);
		Scene.Frames(4);
		Assert.False(top.activeSelf);
		var lid = (ObjectParticle)Object.FindObjectOfType(typeof(ObjectParticle));
		float y = lid.transform.position.y;
		Scene.Frames(3);
		Assert.True(lid.transform.position.y > y + 0.5f);
		Scene.Frames(25);
		Assert.True(lid == null);
	}

	[Fact]
	public void J31_Databases()
	{
		Load();
		TaskDatabase tasks = TaskDatabase.instance;
		Assert.Equal("ship", tasks[2].name);
		Assert.Equal(new[] { "train" }, tasks.GetByCategory(QuestType.Train).Select(t => t.name));
		Assert.Equal(new[] { "ship", "tourist" }, tasks.GetByCategory(QuestType.Ship, QuestType.Tourist).Select(t => t.name));
		Assert.Equal(new[] { "ship" }, tasks.GetProducers(ItemDatabase.instance[2]).Select(t => t.name));
		Assert.Equal("farmer", UnitDatabase.instance[2].name);
		// A unit id with no entry gives null instead of throwing.
		Assert.Null(UnitDatabase.instance[9]);
	}

	[Fact]
	public void J33_Time()
	{
		Load();
		Scene.Frame(0.25f);
		// Frame's argument sets both scaled and unscaled delta time.
		Assert.Equal(0.25f, Time.deltaTime);
		Assert.Equal(0.25f, Time.unscaledDeltaTime);
	}

	[Fact]
	public void J41_ZoneBorders()
	{
		Load();
		GameObject go = Make("border");
		go.SetActive(false);
		var border = go.AddComponent<ZoneBorder>();
		Scene.Fill(border, 1);
		go.SetActive(true);
		GameObject line = F<Transform>(border, "trans").gameObject;
		border.enabled = false;
		Assert.False(line.activeSelf);
		border.enabled = true;
		Assert.True(line.activeSelf);
		var fence = Make("fence").AddComponent<ZoneBorderFence>();
		var pic = Make("pic", fence.transform).AddComponent<SpriteRenderer>();
		fence.FenceFront = DataManager.GetSprite("front");
		fence.FenceBack = DataManager.GetSprite("back");
		// A top fence uses the back sprite, returns its length of 1.5 and centres the picture at
		// half of it; a left fence uses the front sprite turned 90 degrees.
		Assert.Equal(1.5f, fence.Init(Side.Top));
		Assert.Equal("back", pic.sprite.name);
		Assert.Equal(new Vector3(0.75f, 0, 0), pic.transform.localPosition);
		fence.Init(Side.Left);
		Assert.Equal("front", pic.sprite.name);
		Assert.Equal(90f, pic.transform.localRotation.eulerAngles.y, 3);
		var sign = Make("sign").AddComponent<ZoneBorderBillboard>();
		var signPic = Make("pic", sign.transform).AddComponent<SpriteRenderer>();
		// JsonUtility fills the serialized fields; equal SizeMin and SizeMax make the returned
		// size exactly 2.
		JsonUtility.FromJsonOverwrite("{\"Variants\":[{\"Sprite\":\"sign\",\"RandomizeSide\":false,\"SizeMin\":2,\"SizeMax\":2}]}", sign);
		Assert.Equal(2f, sign.Init(Side.Right));
		Assert.True(signPic.transform.localPosition.magnitude < 0.3f); // x and z jittered by up to 0.2, y 0
		Assert.Equal("sign", signPic.sprite.name);
		var plane = Make("plane").AddComponent<ZoneBorderPlaneScaled>();
		plane.SetSize(new Vector3(1, 0, 2), new Vector3(5, 0, 8));
		// The size is the extent between the two corners on x and z, 5 - 1 and 8 - 2.
		Assert.Equal(new Vector2(4, 6), ((RectTransform)plane.transform).sizeDelta);
	}

	[Fact]
	public void J42_EnhancedButton()
	{
		Load();
		GameObject go = Make("button");
		go.SetActive(false);
		var image = go.AddComponent<Image>();
		var button = go.AddComponent<EnhancedButton>();
		JsonUtility.FromJsonOverwrite("{\"pressedColor\":{\"r\":1,\"g\":0,\"b\":0,\"a\":1},\"audioClip\":\"click\"}", button);
		go.SetActive(true);
		var e = new PointerEventData();
		e.hovered.Add(go);
		// Pressing scales the button to 0.9, tints it with pressedColor and plays the clip.
		button.OnPointerDown(e);
		Scene.Frames(2);
		Assert.Equal(0.9f, go.transform.localScale.x, 3);
		Assert.Equal(new Color(1, 0, 0, 1), image.color);
		Assert.Equal("click", AudioController.LastPlayed);
		e.hovered.Clear();
		// Releasing with nothing hovered restores the scale and colour and leaves no material set.
		button.OnPointerUp(e);
		Scene.Frames(2);
		Assert.Equal(1f, go.transform.localScale.x, 3);
		Assert.Equal(Color.white, image.color);
		Assert.Null(image.material);
	}

	[Fact]
	public void J44_ChangeAnimation()
	{
		Load();
		GameObject pen = Make("pen");
		pen.AddComponent<ChangeAnimation>();
		Animator a = Make("a", pen.transform).AddComponent<Animator>(), b = Make("b", pen.transform).AddComponent<Animator>();
		pen.SendMessage("ChangeAnimalAnimations", "Eat");
		Assert.Equal("Eat", b.CurrentState);
		pen.SendMessage("ChangeAnimalAnimationsWithDelay", "Walk");
		// The delayed change applies to the first animator at once and reaches the second only
		// after a few frames.
		Assert.Equal(new[] { "Walk", "Eat" }, new[] { a.CurrentState, b.CurrentState });
		Scene.Frames(4);
		Assert.Equal("Walk", b.CurrentState);
	}

	[Fact]
	public void J45_DropTarget()
	{
		Player p = Load();
		EntityProducer farm = p.Entities.GetEntity<EntityProducer>();
		SowItemPrefab wheat = OpenFarm(farm)[0];
		var target = Make("target").AddComponent<DropTargetSample>();
		// The drag passes over plain ground before the target, yet the target is still found, and
		// the farm receives no job.
		Drag(wheat, Make("ground"), target.gameObject);
		Assert.Same(target.gameObject, wheat.DropTarget);
		Assert.False(farm.jobs.GotJob());
	}
}
