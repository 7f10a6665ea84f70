using System.IO;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Road;
using Mimenia.SDK.SocialPlatforms;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestScene;

public class QuestTests
{
	static Player P => Player.Current;

	static T W<T>() where T : WindowBase => GUIManager.Instance.GetWindow<T>();

	/// <summary>
	/// Returns the current order of the named quest from any quest line, or null when no line has
	/// it current. Tests use null both for a quest not yet started and for one whose reward was
	/// taken.
	/// </summary>
	static QuestActionsOrder Q(string n) => P.Quests.AllQuests.SelectMany(l => l.GetCurrents()).FirstOrDefault(o => o.OwnerQuest.name == n);

	static void Reload()
	{
		// Saving before loading makes the reload a real round trip through the save, so later
		// asserts check what persisted.
		P.Save();
		Player.Load();
		Scene.Frames(3);
	}

	static void Rename(string name)
	{
		P.Entities.GetEntity<EntityCityBillboard>().GetData<ComponentMapObjectData>().OnObjectSelect();
		F<InputField>(W<BillboardInterface>(), "inputField").text = name;
		F<Button>(W<BillboardInterface>(), "okButton").onClick.Invoke();
	}

	/// <summary>
	/// Buttons with no quest order are skipped, so Single() on this list asserts exactly one active
	/// quest.
	/// </summary>
	static UiActiveQuestButton[] QuestButtons() =>
		F<GUIList>(UIActiveQuest.instance, "questGuiList").GetComponentsInChildren<UiActiveQuestButton>().Where(b => b.QuestActionsOrder != null).ToArray();

	/// <summary>
	/// First throws once every step is complete, so a finished tutorial is checked with IsComplete
	/// instead.
	/// </summary>
	static TutorialAction Current(Tutorial t) => t.Steps.First(s => !s.IsComplete);

	static Tutorial Run(params TutorialAction[] steps)
	{
		var t = ScriptableObject.CreateInstance<Tutorial>();
		t.name = "test";
		t.Steps.AddRange(steps);
		// Begin runs at once, so the asserts right after Run already see the steps up to the first
		// unmet condition.
		t.Begin();
		return t;
	}

	[Fact]
	public void J01_RenameTheCity()
	{
		Load();
		var billboard = P.Entities.GetEntity<EntityCityBillboard>();
		string named = null;
		billboard.OnNameChanged += n => named = n;
		// TryGetValue leaves before at 0 when the counter does not exist yet, so the +1 check
		// holds on a fresh save.
		Statistics.Counts.TryGetValue("city_renamed", out int before);
		Assert.NotNull(Q("NameCity"));

		Rename("Oakvale");

		Assert.Equal("Oakvale", named);
		Assert.Equal("Oakvale", billboard.GetViewComponentInChildren<Text>().text);
		Assert.False(W<BillboardInterface>().IsOpened);
		Assert.Equal(before + 1, Statistics.Counts["city_renamed"]);
		Assert.True(P.Quests.IsComplete(DataManager.quests.Find("NameCity") as QuestData));
	}

	[Fact]
	public void J28_QuestLogics()
	{
		Load();
		// No garbage: a goal under three abandons the garbage quest.
		Assert.Null(Q("ClearGarbage"));
		for (int i = 0; i < 7; i++)
			EntityBase.Create(DataManager.entities["garbage"], new Vector3(-10 - 2 * i, 0, -10), P.Entities);
		// The quest appears only after this reload, so it is set up from the saved garbage.
		Reload();
		var garbage = Q("ClearGarbage");
		Assert.Equal(4, garbage.Active.GetObjectives().Single().MaxProgress);
		garbage.Active.GetObjectives().Single().Show();
		// Show moves the camera onto a garbage: its view position plus the camera's view offset
		// matches the camera position within 1e-6 squared.
		Assert.Contains(P.Entities.GetEntities<EntityGarbage>(), g => (g.ViewObjectTransform.position + GameCamera.instance.ViewOffset - GameCamera.instance.transform.position).sqrMagnitude < 1e-6f);
		P.Entities.GetEntity<EntityGarbage>().GetData<ComponentMapObjectData>().OnObjectSelect();
		// Selecting one garbage clears it, so 7 pieces become 6, and it costs 10 of item 1 (500 to
		// 490).
		Assert.Equal(6, P.Entities.GetEntities<EntityGarbage>().Count);
		Assert.Equal(490, P.Items.ItemCount(1));
		Reload();
		Assert.Equal(1, Q("ClearGarbage").Active.GetObjectives().Single().Progress);
		// Removing pieces directly also counts: 1 + 3 reaches the goal of 4.
		foreach (var g in P.Entities.GetEntities<EntityGarbage>().Take(3))
			g.Remove();
		Assert.True(P.Quests.IsComplete(DataManager.quests.Find("ClearGarbage") as QuestData));
		Assert.True(Q("ClearGarbage").IsFinished);

		// NameCity done and level 2 start the population quest: from 0 to at least 10 citizens.
		Rename("Oakvale");
		P.Items.AddItem(PlayerItems.ExperienceId, 1, null, StatisticTag.QUEST, ProcessMethod.NoCheck, DisplayType.Normal);
		var pop = Q("IncreasePopulation");
		Assert.Equal(10, pop.Active.GetObjectives().Single().MaxProgress);
		pop.Active.GetObjectives().Single().Show();
		Assert.Equal(EntityCategory.CityDecoration.ToString().Localize(), F<Text>(W<ShopWindow>(), "titleText").text);
		// The goal is inclusive: 9 of 10 leaves the quest open and 10 finishes it.
		P.Population.Value = 9;
		Assert.False(pop.IsFinished);
		P.Population.Value = 10;
		Assert.True(pop.IsFinished);
	}

	[Fact]
	public void J26_QuestWindow()
	{
		Load();
		F<Button>(QuestButtons().Single(), "button").onClick.Invoke();
		var w = W<QuestsInterface>();
		Scene.Frames(5);
		Assert.True(w.IsOpened);
		Assert.Equal(Language.Get("quest_name_city"), F<Text>(w, "titleText").text);
		Assert.Equal(Language.Get("quest_name_city_info"), F<Text>(w, "descriptionText").text);
		var line = (QuestLine)F<GUIList>(w, "questItem")[0];
		Assert.Equal("Name your city", F<Text>(line, "itemDescription").text);
		Assert.Equal("0/1", F<Text>(line, "itemProgress").text);
		var rewards = F<GUIList>(w, "rewardsItem");
		// Rewards as id:count. The 100 of item 1 is why coins reach 600 after the reward is taken.
		Assert.Equal("1:100 3:10", string.Join(" ", Enumerable.Range(0, rewards.count).Select(i => (ItemPrefab)rewards[i]).Select(r => r.Id + ":" + F<Text>(r, "countText").text)));
		Assert.True(w.mobParent.transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal("Default", w.mobParent.transform.GetChild(0).name);

		// The info button jumps to the objective: the billboard is selected and its window opens.
		F<Button>(line, "infoButton").onClick.Invoke();
		Assert.False(w.IsOpened);
		Assert.True(W<BillboardInterface>().IsOpened);
		Rename("Oakvale");

		F<Button>(QuestButtons().Single(), "button").onClick.Invoke();
		Scene.Frames(5);
		// The same line object from the first opening now shows 1/1, so the reopened window reuses
		// its list items.
		Assert.Equal("1/1", F<Text>(line, "itemProgress").text);
		var take = F<Button>(w, "takeRewardButton");
		Assert.Equal(Language.Get("take_reward"), take.GetComponentInChildren<Text>().text);
		take.onClick.Invoke();
		Assert.False(w.IsOpened);
		Assert.Equal(600, P.Items.ItemCount(1));
		Assert.Null(Q("NameCity"));
		// The button leaves the active list only after a couple of frames, not at once.
		Scene.Frames(2);
		Assert.DoesNotContain(QuestButtons(), b => b.QuestActionsOrder.OwnerQuest.name == "NameCity");
	}

	[Fact]
	public void J27_ActiveQuests()
	{
		Load();
		var b = QuestButtons().Single();
		Assert.Same(Q("NameCity"), b.QuestActionsOrder);
		Assert.True(F<GameObject>(b, "newMark").activeSelf);
		var list = F<GUIList>(UIActiveQuest.instance, "questGuiList").gameObject;
		WindowBase.Open<ShopWindow>();
		Assert.False(list.activeSelf);
		W<ShopWindow>().Close();
		Assert.True(list.activeSelf);
		// Visiting a friend's city hides the list, and going home shows it again.
		Players.LoadFriend("James");
		Assert.False(list.activeSelf);
		Players.GoHome();
		Assert.True(list.activeSelf);

		Reload();
		Scene.Frames(5);
		// The new mark is shown only before the first reload.
		Assert.False(F<GameObject>(QuestButtons().Single(), "newMark").activeSelf);

		Object.DestroyImmediate(UIActiveQuest.instance); // the list's owner gone: nothing hides the list
		WindowBase.Open<ShopWindow>();
		Assert.True(list.activeSelf);
	}

	[Fact]
	public void J24_MoneyObjective()
	{
		Load();
		EntityBase.Create(DataManager.entities["house"], new Vector3(-20, 0, 4), P.Entities);
		var obj = new ObjectiveMoney();
		obj.Generate(DataManager.items[PlayerItems.CoinsId]);
		// One house of 150 coins, rounded up to whole hundreds; the farm makes no coins.
		Assert.Equal((200, 1), (obj.Required, obj.ClickCount));
		obj.Progress = 120;
		var loaded = new ObjectiveMoney();
		loaded.Deserialize(obj.Serialize());
		Assert.Equal((120, 200, 1), (loaded.Progress, loaded.Required, loaded.ClickCount));
		// An old save without a click count counts every producer.
		var old = obj.Serialize();
		// Dropping key "c" gives a save without a click count; the fallback then counts both
		// producers.
		old.Remove("c");
		loaded.Deserialize(old);
		Assert.Equal(2, loaded.ClickCount);
	}

	[Fact]
	public void J29_FestivalTutorialSteps()
	{
		Load();
		var ship = (TaskData)DataManager.tasks.Find("ship");
		P.CitizenQuests.GenerateQuestMulti(ship, 2);
		var fest = DataManager.quests.Find("Festival") as QuestData;
		var t = Run(new QuestActionsArrowsEnable(), new TutorialActionResetPremades { Data = ship }, new QuestActionQuestWindow(),
			new TutorialActionFestivalStart(), new TutorialConditionFestivalStart { ExecuteIfAlreadyStarted = true },
			new TutorialConditionQuestComplete { Quest = fest }, new TutorialConditionFestivalEnd());
		Assert.True(FloatingGUI.IsVisible(t));
		var premade = P.CitizenQuests.GenerateQuestMulti(ship, 1)[0];
		Assert.Equal((3, 40), (premade.tasks[0].itemCount, premade.rewards[0].Count));
		// The refused step only logs, and the tutorial keeps going: the festival still starts
		// after it.
		Assert.Contains("Cannot open quest window from normal tutorial.", string.Join("\n", Debug.Logs));
		Assert.True(P.Quests.IsFestivalActive());

		// The festival quest's own step shows its window; the tutorial waits for that quest.
		Assert.IsType<TutorialConditionQuestComplete>(Current(t));
		var w = W<QuestsInterface>();
		Scene.Frames(3);
		Assert.True(w.IsOpened);
		// The camera stays locked while the quest window is open and is freed when it closes.
		Assert.False(GameCamera.IsAllowed(null, false));
		// Opened by the step, the window's button closes it without taking the reward.
		F<Button>(w, "takeRewardButton").onClick.Invoke();
		// Gems stay at the starting 20 because the reward is not taken.
		Assert.Equal(20, P.Items.ItemCount(PlayerItems.GemsId));
		Assert.True(GameCamera.IsAllowed(null, false));
		Assert.True(P.Quests.IsComplete(fest));
		Assert.IsType<TutorialConditionFestivalEnd>(Current(t));

		// A day's worth of seconds on the clock is enough to end the festival.
		Clocks.Offset += 86400;
		Scene.Frames(1);
		Assert.True(t.IsComplete);
		Assert.False(FloatingGUI.IsVisible(t));
	}

	[Fact]
	public void J29_FriendTutorialSteps()
	{
		Load();
		// The request for wagon1 must exist before the friend is clicked so the click can help
		// that wagon.
		FBAuth.SetGiftRequest("wagon1", new JsonArray());
		var t = Run(new TutorialConditionFriendEvent { Event = TutorialConditionFriendEvent.EventType.RequestSent },
			new TutorialActionSelectFriend(), new TutorialConditionOnFriendLoaded { FBID = "Friend" },
			new TutorialActionFriendDoRequest(), new TutorialConditionOnFriendLoaded { FBID = "Player" },
			new TutorialConditionFriendEvent(), new TutorialActionSelectGift { Sender = "James" }, new TutorialConditionGiftTaken { Sender = "James" });
		var icon = t.UITargets.Single().GetComponent<FriendsIcon>();
		Assert.Equal("James", icon.Data.FaceBookID);
		icon.OnClick();
		Assert.Contains("wagon1", FireBaseSettings.Instance.HelpedCarriageIDs);
		Assert.IsType<TutorialConditionOnFriendLoaded>(Current(t));
		Players.GoHome();
		var gift = t.UITargets.Single();
		Assert.Same(FriendReward.Instance.GetGift("James"), gift);
		Assert.IsType<TutorialConditionGiftTaken>(Current(t));
		// A single pack of 30 coins makes the gift predictable: 500 + 30 = 530.
		FriendReward.Instance.Packs = new System.Collections.Generic.List<FriendReward.ItemPack> { new FriendReward.ItemPack { Rewards = { new Item(PlayerItems.CoinsId, 30) } } };
		gift.GetComponent<ClickerObject>().OnTap();
		Assert.True(t.IsComplete);
		Assert.Equal(530, P.Items.ItemCount(PlayerItems.CoinsId));
	}

	[Fact]
	public void J32_AnimationTexts()
	{
		Load();
		var w = W<UITraningAnimation>();
		w.PlayAnim(TraningAnimationEnum.TraningSow);
		var sow = F<UITraningAnimation.TraningAnimation[]>(w, "animatorList")[0].Animator.gameObject;
		var score = F<Text>(sow.GetComponent<TextAnimation>(), "scoreText");
		sow.SendMessage("InitText");
		Assert.Equal("20/40", score.text);
		sow.SendMessage("ChangeText");
		Assert.Equal("24/40", score.text);
		var time = F<Text>(sow.GetComponent<TimerInAnimation>(), "timeText");
		sow.SendMessage("StartTimer");
		Assert.Equal("03:00", time.text);
		Scene.Frames(25);
		Assert.Equal("02:58", time.text);
		w.Close();
		// Once the window closes the timer stops, so 20 more frames leave 02:58.
		Scene.Frames(20);
		Assert.Equal("02:58", time.text);
	}

	[Fact]
	public void J38_TrainingAnimation()
	{
		Load();
		var w = W<UITraningAnimation>();
		w.PlayAnim(TraningAnimationEnum.TraningSow);
		Assert.True(w.IsOpened);
		Assert.Equal(Language.Get("TraningSow"), F<Text>(w, "titleText").text);
		Assert.False(w.OkButton.enabled);
		w.Close();
		// Close is ignored until OK is enabled, which happens two frames later.
		Assert.True(w.IsOpened);
		Scene.Frames(2);
		Assert.True(w.OkButton.enabled);
		Assert.Equal("on", F<Animator>(w, "okAnimator").CurrentState);
		w.OkButton.onClick.Invoke();
		Assert.False(w.IsOpened);

		// An animation with an event passer enables OK on its event.
		w.PlayAnim(TraningAnimationEnum.TraningHarvest);
		var anim = F<UITraningAnimation.TraningAnimation[]>(w, "animatorList")[1].Animator;
		Assert.Equal("Anim", anim.CurrentState);
		Scene.Frames(5);
		Assert.False(w.OkButton.enabled);
		anim.GetComponent<AnimationEventPasser>().PassEvent();
		Assert.True(w.OkButton.enabled);
	}

	[Fact]
	public void J37_SuperFriendlyButton()
	{
		Load();
		UISuperFriendly.QuestStage = 1;
		var buttons = W<UISuperFriendly>().GetComponentsInChildren<UISuperFriendlyButton>(true);
		WindowBase.Open<UISuperFriendly>();
		Assert.Equal(Language.Get("FB_QUEST_2"), buttons[1].buttonText.text);
		Assert.Equal(new[] { true, false, false }, buttons.Select(b => b.doneFlag.gameObject.activeSelf));
		Assert.Equal(new[] { false, true, true }, buttons.Select(b => F<GameObject>(b, "reward").activeSelf));
		// Clicking an already done button leaves the stage at 1; clicking the third sets it to 3
		// and marks all done.
		buttons[0].button.onClick.Invoke();
		Assert.Equal(1, UISuperFriendly.QuestStage);
		buttons[2].button.onClick.Invoke();
		Assert.Equal(3, UISuperFriendly.QuestStage);
		Assert.All(buttons, b => Assert.True(b.doneFlag.gameObject.activeSelf));
		// Kept with the own city across a restart (statics lost).
		Player.Current.Save();
		UISuperFriendly.QuestStage = 0;
		Load(Application.persistentDataPath);
		Assert.Equal(3, UISuperFriendly.QuestStage);
	}

	[Fact]
	public void J34_Achievements()
	{
		Load();
		// Below level 3 the window refuses to open and shows a level hint instead.
		Assert.False(WindowBase.Open<UIAchievementInterface>().IsOpened);
		Assert.Equal(Language.Get("need_level", 3), SoaringText.instance.GetComponentInChildren<Text>(true).text);
		P.level = 3;
		P.Items.AddItem(10, 8, null, StatisticTag.HARVEST, ProcessMethod.NoCheck, DisplayType.Normal);
		P.Items.AddItem(11, 20, null, StatisticTag.CRAFT_WAGOON, ProcessMethod.NoCheck, DisplayType.Normal);
		var w = WindowBase.Open<UIAchievementInterface>();
		Scene.Frames(2);
		Assert.Equal("0/8", F<Text>(w, "doneCount").text);
		var pool = F<PooledScrollPanel>(w, "achievementsPool");
		var rows = Enumerable.Range(0, pool.count).Select(i => (AchievementLine)pool[i]).ToArray();
		Assert.Equal("ach_wagons ach_wheat ach_harvest", string.Join(" ", rows.Select(r => ((AchievementLine.Info)r.Data).Achievement.name)));
		Assert.Equal("8/50", F<Text>(rows[2], "scoreCount").text);
		var take = F<Button>(rows[0], "takeRewardButton");
		Assert.True(take.gameObject.activeSelf);
		Assert.False(F<Button>(rows[1], "takeRewardButton").gameObject.activeSelf);

		take.onClick.Invoke();
		// The wagons reward adds 200 coins (500 to 700) and 10 experience, and taking it closes
		// the window.
		Assert.Equal(700, P.Items.ItemCount(PlayerItems.CoinsId));
		Assert.Equal(10, P.Items.ItemCount(PlayerItems.ExperienceId));
		var medals = F<Image[]>(rows.Single(r => ((AchievementLine.Info)r.Data).Achievement.name == "ach_wagons"), "medals");
		Assert.Equal("medalsSprite0 medalsSprite3", medals[0].sprite.name + " " + medals[1].sprite.name);
		Assert.False(w.IsOpened);
		Reload();
		var wagons = AchievementManager.Instance.Achivements.Find(a => a.name == "ach_wagons");
		// Progress 20 and level 1 survive a reload after the reward.
		Assert.Equal((20, 1), (wagons.progress, wagons.level));
	}

	[Fact]
	public void J40_FreeArea()
	{
		Load();
		EntityBase.Create(DataManager.entities["garbage"], new Vector3(3, 0, 0), P.Entities);
		P.Save();
		var save = JsonObject.FromJson(File.ReadAllText(Player.SavePath));
		// A save with version 0 is loaded as an old one: its garbage is dropped, only the
		// billboard remains and the road and path are reset.
		save["version"] = new JsonObject { { "v", 0 } };
		File.WriteAllText(Player.SavePath, save.ToJson());
		var area = (VCFreeArea)Object.FindObjectOfType(typeof(VCFreeArea));

		Player.Load();
		Assert.Empty(P.Entities.GetEntities<EntityGarbage>());
		Assert.IsType<EntityCityBillboard>(P.Entities.Storage.Single());
		Assert.Equal("0,-2 1,-2 5,-2", string.Join(" ", TheRoad.Instance.Points.Values.Select(p => p.X + "," + p.Y).OrderBy(s => s)));
		Assert.Equal("9,6", string.Join(" ", Mimenia.SDK.Road.Path.Instance.Points.Values.Select(p => p.X + "," + p.Y)));
		// After loading, each trigger step must point back at its owning trigger.
		Assert.Same(area.LaunchOnTrigger, area.LaunchOnTrigger.Steps[0].Owner);
	}

	[Fact]
	public void FinishedQuestKeepsItsRewardAcrossLoad()
	{
		Load();
		Rename("Oakvale");
		Reload();
		var b = QuestButtons().Single();
		Assert.True(b.QuestActionsOrder.IsFinished);
		F<Button>(b, "button").onClick.Invoke();
		Scene.Frames(5);
		var w = W<QuestsInterface>();
		Assert.Equal("1/1", F<Text>((QuestLine)F<GUIList>(w, "questItem")[0], "itemProgress").text);
		F<Button>(w, "takeRewardButton").onClick.Invoke();
		Assert.Equal(600, P.Items.ItemCount(PlayerItems.CoinsId));
	}

	[Fact]
	public void FestivalSurvivesLoadAndDropsItsUnfinishedQuests()
	{
		// The event is static, so the handler is removed in finally to keep it from counting in
		// other tests.
		int ends = 0;
		System.Action onEnd = () => ends++;
		CBQuestManager.OnFestivalEnd += onEnd;
		try
		{
			// Ended with its quest's window still open: the quest is dropped and the camera freed.
			Load();
			P.Quests.StartFestival();
			Assert.True(W<QuestsInterface>().IsOpened);
			Clocks.Offset += 86400;
			Scene.Frames(2);
			Assert.Null(Q("Festival"));
			Assert.True(GameCamera.IsAllowed(null, false));

			// A finished festival quest stays; the festival outlives a load and ends once.
			Load();
			P.Quests.StartFestival();
			F<Button>(W<QuestsInterface>(), "closeButton").onClick.Invoke();
			Reload();
			Assert.True(P.Quests.IsFestivalActive());
			Clocks.Offset += 86400;
			Scene.Frames(2);
			// Two ends, one per festival: the reload in between neither ends the second festival
			// nor fires its end twice.
			Assert.Equal(2, ends);
			Assert.True(Q("Festival").IsFinished);
		}
		finally { CBQuestManager.OnFestivalEnd -= onEnd; }
	}
}
