using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mimenia.SDK;
using Mimenia.SDK.Config;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.IAP;
using Mimenia.SDK.SocialPlatforms;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Road;
using UnityEngine;

/// <summary>
/// The host's part: builds in code the objects the game's scene would hold, the views the entities use,
/// and runs frames.
/// </summary>
public static class Scene
{
	// Element types of the GUI lists and scroll panels, as their prefabs would hold them.
	static readonly Dictionary<string, Type> listElements = new Dictionary<string, Type>
	{
		{ "rewardsItem", typeof(ItemPrefab) }, { "questItem", typeof(QuestLine) }, { "questGuiList", typeof(UiActiveQuestButton) },
		{ "gemsItems", typeof(BankItem) }, { "coinsItems", typeof(BankItem) }, { "rewardItems", typeof(ClickableItemPrefab) },
		{ "UpdateList", typeof(UIUpgradeInterfaceButton) }, { "achievementsPool", typeof(AchievementLine) }, { "items", typeof(SowItemPrefab) },
		{ "priceList", typeof(ItemPrefab) }, { "components", typeof(ItemPrefab) }, { "itemsList", typeof(ItemPrefab) }, { "friendsList", typeof(FriendsIcon) },
	};

	// Holds the prefab assets: active themselves (as their copies are), outside the running scene.
	static GameObject assets;

	/// <summary>
	/// Builds the scene (active objects awake, as a loaded scene would), the saves kept in the given folder.
	/// </summary>
	public static void Build(string dataPath)
	{
		Application.persistentDataPath = dataPath;
		DataManager.Load(true);
		assets = new GameObject("Assets");
		assets.SetActive(false);
		RegisterViews();

		Make<Time>("Time");
		Make<GameCamera>("Camera");
		Make<Map>("Map");
		Make<AreaManager>("Areas");
		Make<TheRoad>("Road");
		Make<Path>("Path");
		Make<FireBaseSettings>("FireBase");
		Make<AchievementManager>("Achievements");
		Make<CharacterPrefabs>("Characters", go => Child(go, "Default"));
		Make<SoaringText>("SoaringText");
		Make<UIMainInterface>("MainInterface");
		Make<DeskShipController>("Desk", go => JsonUtility.FromJsonOverwrite(DataManager.Raw["deskShip"].ToString(), go.GetComponent<DeskShipController>()));
		Make<TouristSpawner>("Tourists", go => Set(go.GetComponent<TouristSpawner>(), "mobs", Enumerable.Repeat(DataManager.entities["tourist"], 3).ToArray()));
		// The bundle's settings for Google Play and for Amazon.
		Make<BundleManager>("Bundles", go => go.GetComponent<BundleManager>().bundleList.AddRange(new[] {
			new BundleManager.BundleDataSpecs { bundle = CurrentBundle.identifier, MarketAppID = CurrentBundle.identifier, ForumLink = "https://facebook.com/citygame",
				PostImage = "https://game.example/post.png", FBAppLink = "https://apps.facebook.com/citygame", Email = "support@game.example" },
			new BundleManager.BundleDataSpecs { bundle = CurrentBundle.identifier, platform = PlatformTypes.AMAZON, MarketAppID = CurrentBundle.identifier, Email = "amazon@game.example" } }));
		Make<IAPFBWrapper>("Store");
		Make<SpecialOffers>("Offers", go => JsonUtility.FromJsonOverwrite(DataManager.Raw["offers"].ToString(), go.GetComponent<SpecialOffers>()));
		Make<UIActiveQuest>("ActiveQuests");
		// The default clicker, registered in the "clickers" pool; one group of it, spawned by an area over the
		// unlocked areas.
		Make<ClickerManager>("Clickers", go =>
		{
			var clickers = go.GetComponent<ClickerManager>();
			clickers.DefaultObject.transform.SetParent(assets.transform, false);
			PoolManager.Pools.Create("clickers").Add(clickers.DefaultObject.transform);
			var group = new ClickerManager.PrefabGroup { Index = 1, Clickers = { new ClickerManager.ClickerObjectInfo() } };
			clickers.Groups.Add(group);
			var area = Child(go, "Area").AddComponent<ClickerArea>();
			Set(area, "owner", clickers);
			area.MaxCount = 4;
			area.Groups.Add(new ClickerArea.ClickerGroup(area, group, null));
		});
		// Clears the ground by the road's end on a new version, keeping the road's last point and the path's end;
		// a building moved to storage shows the arrows.
		Make<VCFreeArea>("FreeArea", go =>
		{
			var area = go.GetComponent<VCFreeArea>();
			go.transform.position = new Vector3(5.5f, 0, 0.5f);
			area.Collider.size = new Vector3(7, 2, 11);
			area.EntitiesToIgnore = new ushort[0];
			area.RoadsToIgnore.Add(new Vector3(5, 0, -2));
			area.PathToIgnore.Add(new Vector3(9, 0, 6));
			area.LaunchOnTrigger = ScriptableObject.CreateInstance<Mimenia.SDK.Tutorial.Tutorial>();
			area.LaunchOnTrigger.Steps.Add(new QuestActionsArrowsEnable());
		});
		Make<BannerButton>("Banner");
		Make<GUIManager>("GUI", go =>
		{
			foreach (Type t in typeof(Train).Assembly.GetTypes().Where(t => typeof(WindowBase).IsAssignableFrom(t) && !t.IsAbstract))
			{
				GameObject w = Child(go, t.Name);
				w.SetActive(false);
				Fill(w.AddComponent(t), 3);
			}
			((Sprite[])Get(go.GetComponentInChildren<UIBank>(true), "badges"))[0] = null; // a bundle without promo shows no badge
			Set(go.GetComponentInChildren<UIFriendsInterface>(true), "jamesTexture", new Texture2D(64, 64)); // James's picture: blank art
			// The training animations (in the enum's order): sowing shows a score and a countdown, harvesting
			// ends with an animation event; the Facebook quests window holds three stages.
			var training = go.GetComponentInChildren<UITraningAnimation>(true);
			var anims = Enum.GetValues(typeof(TraningAnimationEnum)).Cast<TraningAnimationEnum>().Select(st =>
				new UITraningAnimation.TraningAnimation { State = st, Animator = Child(training.gameObject, st.ToString()).AddComponent<Animator>() }).ToArray();
			Set(training, "animatorList", anims);
			Fill(anims[0].Animator.gameObject.AddComponent<TextAnimation>(), 1);
			Fill(anims[0].Animator.gameObject.AddComponent<TimerInAnimation>(), 1);
			anims[1].Animator.gameObject.AddComponent<AnimationEventPasser>();
			for (int i = 1; i <= 3; i++)
			{
				var stage = Child(go.GetComponentInChildren<UISuperFriendly>(true).gameObject, "Stage" + i).AddComponent<UISuperFriendlyButton>();
				stage.FBType = i;
				Fill(stage, 1);
			}
			JsonUtility.FromJsonOverwrite(DataManager.Raw["touristsTimer"].ToString(), go.GetComponentInChildren<UITouristsTimerWindow>(true));
		});
		Make<Mimenia.SDK.Player>("Player", go =>
		{
			Fill(go.AddComponent<SocialManager>(), 2);
			var reward = go.AddComponent<FriendReward>();
			Fill(reward, 2);
			JsonUtility.FromJsonOverwrite(DataManager.Raw["friendReward"].ToString(), reward);
			Fill(((ClickerObject)Get(reward, "giftPrefab")).gameObject.AddComponent<FriendIcon>(), 2);
			foreach (Component prefab in new[] { (Component)Get(reward, "giftPrefab"), reward.Prefab })
			{
				prefab.transform.SetParent(assets.transform, false);
				prefab.gameObject.SetActive(true);
			}
			Fill(go.AddComponent<FBAuth>(), 2);
		});
		// The scene's first frame (Start of its objects), before the game loads the player.
		Frame(0);
	}

	/// <summary>One frame of the given length (the engine's loop).</summary>
	public static void Frame(float dt = 0.1f)
	{
		Host.Frame(dt);
	}

	public static void Frames(int count, float dt = 0.1f)
	{
		for (int i = 0; i < count; i++) Host.Frame(dt);
	}

	/// <summary>The view prefabs of the entity kinds (kept inactive, as prefabs are).</summary>
	static void RegisterViews()
	{
		foreach (EntityData d in DataManager.entities.entries)
		{
			var go = new GameObject(d.name + "View");
			go.SetActive(false);
			switch (d.ClassName)
			{
				case "EntityTrain":
					var train = go.AddComponent<Train>();
					Fill(train, 3);
					train.reversePath.nodes.Reverse(); // leaves from the station
					go.GetComponentInChildren<Carriage>(true).gameObject.AddComponent<BoxCollider>(); // the wagon's tap area
					break;
				case "EntityCityBillboard": Child(go, "Name").AddComponent<UnityEngine.UI.Text>(); break;
				case "EntityPort": Fill(Child(go, "Ship").AddComponent<Steamship>(), 2); break;
				case "EntityPortPlane":
					var plane = Child(go, "Plane").AddComponent<Airplane>();
					Fill(plane, 2);
					plane.RewardPrefab.transform.SetParent(assets.transform, false);
					plane.RewardPrefab.gameObject.SetActive(true);
					break;
				case "EntityTourist":
					go.AddComponent<Unit>().appearance = go.AddComponent<UnitAppearance>();
					go.GetComponent<UnitAppearance>().IdleAnimationStates.Add(new UnitAppearance.IdleState { Value = "Idle" });
					break;
			}
			d.ViewPrefab = go;
		}
	}

	static void Make<T>(string name, Action<GameObject> build = null) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		Fill(go.AddComponent<T>(), 3);
		if (build != null) build(go);
		go.SetActive(true);
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static object Get(object target, string field)
	{
		return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// Gives each serialized engine-object field that is still empty what the prefab would hold: a child object
	/// with that component, a child object, sprites for a sprite list with no sprite, a path with two points.
	/// </summary>
	public static void Fill(Component c, int depth)
	{
		for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
				object value = f.GetValue(c);
				Type ft = f.FieldType;
				if (ft == typeof(Sprite[]) && (value == null || ((Sprite[])value).All(x => x == null)))
					f.SetValue(c, Enumerable.Range(0, 8).Select(i => DataManager.GetSprite(f.Name + i)).ToArray());
				if (value is Component[] list && depth > 0)
					for (int i = 0; i < list.Length; i++)
						if (list[i] == null) list[i] = Child(c.gameObject, f.Name + i).AddComponent(ft.GetElementType());
				if (value as UnityEngine.Object != null || !typeof(UnityEngine.Object).IsAssignableFrom(ft)) continue;
				if (ft == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
				else if (typeof(Component).IsAssignableFrom(ft) && depth > 0)
				{
					GameObject go = Child(c.gameObject, f.Name);
					if (f.Name.EndsWith("Prefab") || f.Name.EndsWith("prefab")) go.SetActive(false);
					Component made = go.AddComponent(ft);
					Fill(made, depth - 1);
					if (made is BezierPath) ((BezierPath)made).nodes.AddRange(new[] { c.transform.position + new Vector3(-20, 0, 0), c.transform.position });
					if (made is UnityEngine.UI.Button) { Child(go, "Label").AddComponent<UnityEngine.UI.Text>(); go.AddComponent<UnityEngine.UI.Image>(); }
					if ((made is GUIList || made is PooledScrollPanel) && listElements.TryGetValue(f.Name, out Type element))
					{
						GameObject template = Child(go, "Template");
						template.SetActive(false);
						Fill(template.AddComponent(element), depth - 1);
					}
					f.SetValue(c, made);
				}
			}
	}
}
