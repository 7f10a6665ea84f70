/*
 * Runs xUnit scenarios on the game's social side: login and friend lists, photos, gift records,
 * likes, wagon help, visit rewards and the post office. Each test starts with Start, which builds
 * the scene (from a save when given a path), sets the clock to noon, can seed the database with
 * raw JSON, signs in as u1 and loads the player. Db, Gift and Value write and read database paths
 * directly, Visit and Home move between cities through the friends window, and Tap acts on a
 * clickable component. The event handlers and clock offset that Start touches are static, so each
 * later Start in a test resets them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Facebook.Unity;
using Firebase.Database;
using Firebase.Messaging;
using Mimenia.SDK;
using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.SocialPlatforms;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestScene;
using Social = Mimenia.SDK.SocialPlatforms.SocialManager;

/// <summary>
/// Friends: Facebook login and friends, the database (Firebase stand-in) kept in sync, visits, help on wagons,
/// gifts, visit rewards, the post office and likes. Database continuations run off the main thread: tests wait.
/// </summary>
public class FriendsTests
{
	/// <summary>
	/// The sign-in profile: J21 finds its name as the player name, its gender in the banner router
	/// SEX event and its birthday in the analytics bdate property.
	/// </summary>
	const string Me = "{\"id\":\"u1\",\"name\":\"Ann\",\"gender\":\"female\",\"birthday\":\"01/02/1990\"}";
	/// <summary>
	/// Two friends, f1 Bob and f2 Cid; J21 appends a third keyed uid instead of id and still
	/// expects f3 to be read.
	/// </summary>
	static readonly string[] Friends = { "{\"id\":\"f1\",\"name\":\"Bob\"}", "{\"id\":\"f2\",\"name\":\"Cid\"}" };

	/// <summary>
	/// The scene and the own city (from the save in _path), the server keeping _db; signed in as u1 with two
	/// friends, it waits until the database follows the own record.
	/// </summary>
	static void Start(bool _signedIn = true, string _path = null, string _db = null)
	{
		Build(_path);
		// For a non-negative time of 100000 the shift is (100000 + 43200) % 86400 = 56800, which
		// brings the time back to 43200 past a multiple of 86400; the shift is always under one
		// day and backward.
		Clocks.Offset -= (Clocks.time + 43200) % 86400; // noon: "the same day" holds for the whole test
		// _db is the raw JSON of the whole tree, as Dump returns it, written before sign-in and
		// loading; the returned task is not awaited.
		if (_db != null) Db("").SetRawJsonValueAsync(_db);
		if (_signedIn) FacebookStandIn.SignIn("u1", "token", Me, Friends);
		bool followed = false;
		// The |= keeps the flag set once the own level update came, even when updates for other
		// keys or friends follow.
		Action<Social.SocialData, string, ChangeState> seen = (d, k, s) => followed |= d == Social.player && k == "level";
		// Subscribed before Player.Load so an update raised while loading is not missed.
		Social.SocialData.OnGlobalFriendUpdated += seen;
		Player.Load();
		// Signed out, no update is expected, so the condition holds at once.
		Wait(() => followed || !_signedIn);
		// The event is static, so leaving the handler attached would keep it firing during later
		// Start calls.
		Social.SocialData.OnGlobalFriendUpdated -= seen;
	}

	static void Wait(Func<bool> _done)
	{
		// Up to 300 rounds of 5 ms sleep and one scene frame, about 1.5 s plus frame time; the
		// condition is checked before each round, so one already true costs no frame.
		for (int i = 0; i < 300 && !_done(); i++)
		{
			Thread.Sleep(5);
			Scene.Frame();
		}
		// A condition still false after the last round fails the test instead of hanging it.
		Assert.True(_done());
	}

	static DatabaseReference Db(string _path) { return FirebaseDatabase.DefaultInstance.RootReference.Child(_path); }

	/// <summary>
	/// Blocks on the read's Result; a missing path gives null, as J12 and J23 assert, and stored
	/// numbers come back as long (2L, 1L).
	/// </summary>
	static object Value(string _path) { return Db(_path).GetValueAsync().Result.Value; }

	/// <summary>
	/// Used by J11 to carry the whole server across a restart through Start's _db.
	/// </summary>
	static string Dump() { return Db("").GetValueAsync().Result.GetRawJsonValue(); }

	static void Gift(string _user, string _key, string _sender, int _state, string _more = "")
	{
		// The entity is the key itself and the date is fixed at 1; _more must begin with a comma.
		// Gift("f1", "2_1", "f2", 2) writes {"entity":"2_1","sender":"f2","date":1,"state":2}.
		Db("users/" + _user + "/gifts/" + _key).SetRawJsonValueAsync("{\"entity\":\"" + _key + "\",\"sender\":\"" + _sender + "\",\"date\":1,\"state\":" + _state + _more + "}");
	}

	/// <summary>
	/// Gives null when no friend has that id.
	/// </summary>
	static Social.SocialData Friend(string _id) { return Social.friends.Find(f => f.FaceBookID == _id); }

	/// <summary>
	/// The tests read item 1 as the coin count.
	/// </summary>
	static int Count(int _id) { return Player.Current.Items.ItemCount(_id); }

	static Player Visit(string _id)
	{
		UIFriendsInterface ui = GUIManager.Instance.GetWindow<UIFriendsInterface>();
		ui.Open();
		ui.GetFriend(_id).OnClick();
		// Three frames let the switch to the friend's city finish; Player.Active is then the
		// visited city, while Player.Current stays the own player, whose items the tests keep
		// spending during a visit.
		Scene.Frames(3);
		return Player.Active;
	}

	static void Home()
	{
		Players.GoHome();
		Scene.Frames(3);
	}

	/// <summary>A friend's photo in the cache.</summary>
	static void Photo(string _id)
	{
		var t = new Texture2D(50, 50);
		// 2500 = 50 × 50 pixels, each opaque white.
		t.SetPixels(Enumerable.Repeat(Color.white, 2500).ToArray());
		Directory.CreateDirectory(Social.basePath);
		File.WriteAllBytes(Social.basePath + "/" + _id + ".png", t.EncodeToPNG());
	}

	/// <summary>
	/// The tests read its keys as sender ids, such as James and f1.
	/// </summary>
	static Dictionary<string, ClickerObject> Gifts() { return F<Dictionary<string, ClickerObject>>(FriendReward.Instance, "gifts"); }

	static ClickerObject VisitReward()
	{
		ClickerObject r = F<ClickerObject>(FriendReward.Instance, "existing");
		// Turns an object whose bool conversion is false into a real null, so Assert.Null works on
		// a reward that is gone.
		return r ? r : null;
	}

	/// <summary>
	/// A component that is not IClickable throws an invalid cast here.
	/// </summary>
	static void Tap(Component _c) { ((IClickable)_c).OnTap(); }

	/// <summary>The own city put on the server as _id's, by the game's save while signed in as _id.</summary>
	static void SaveAs(string _id)
	{
		// Both sign-ins use the same profile and friends; only the id changes, so the own city
		// also stands as _id's city on the server and a visit to _id shows it.
		FacebookStandIn.SignIn(_id, "token", Me, Friends);
		Player.Current.Save();
		FacebookStandIn.SignIn("u1", "token", Me, Friends);
	}

	[Fact]
	public void J21_FacebookLoginAndFriends()
	{
		Start(false);
		bool? login = null;
		Action<bool> logged = b => login = b;
		Social.OnLogin += logged;
		Social.AppRequest();
		// Signed out, AppRequest reports a failed login, sends no request and leaves James as the
		// only friend.
		Assert.False(login);
		Assert.Empty(FacebookStandIn.AppRequests);
		Assert.Equal(new[] { "James" }, Social.friends.Select(f => f.FaceBookID));

		FacebookStandIn.SignIn("u1", "token", Me, Friends.Append("{\"uid\":\"f3\",\"name\":\"Dee\"}").ToArray());
		// After logging out, the next AppRequest is expected to log in and load James plus three
		// friends, f3 included although its entry uses uid.
		FB.LogOut();
		List<Social.SocialData> loaded = null;
		Action<List<Social.SocialData>> friends = l => loaded = l;
		Social.OnFriendsLoaded += friends;
		Social.AppRequest();
		Social.OnLogin -= logged;
		Social.OnFriendsLoaded -= friends;
		Assert.True(login);
		Assert.Equal(new[] { "James", "f1", "f2", "f3" }, loaded.Select(f => f.FaceBookID));
		Assert.Equal("Cid", Friend("f2").name);
		Assert.Equal("Dee", Friend("f3").name);
		Assert.Equal("Ann", Social.player.name);
		Assert.Equal("female", BannerRouter.Events[RouterEvent.SEX]);
		Assert.Equal("01/02/1990", Firebase.Analytics.FirebaseAnalytics.UserProperties["bdate"]);

		// Signed in, AppRequest sends the help request as AppRequests[0], and FriendSelector sends
		// the invite as [1], limited to non-users and at most 5 recipients.
		Social.AppRequest();
		Social.FriendSelector("Invite", "Come and play", 5);
		Assert.Equal("Please Help!", FacebookStandIn.AppRequests[0].Message);
		Assert.Equal(new object[] { "app_non_users" }, FacebookStandIn.AppRequests[1].Filters);
		Assert.Equal(5, FacebookStandIn.AppRequests[1].MaxRecipients);
		Social.FacebookPostLevelUp(4);
		Assert.Equal("I reached level 4!", FacebookStandIn.ShareLinks.Single());
		FacebookStandIn.ShareRefusals = 2; // refused, and refused again after the permission login: given up
		Social.FacebookPostLevelUp(5);
		Assert.Single(FacebookStandIn.ShareLinks);
		// One refusal only: the share after the permission login goes through, giving a second
		// link.
		FacebookStandIn.ShareRefusals = 1;
		Social.FacebookPostLevelUp(5);
		Assert.Equal(2, FacebookStandIn.ShareLinks.Count);

		Player.Current.Save();
		// Restarted from the save without a new sign-in, the friend list and the player name come
		// back from it.
		Start(false, Application.persistentDataPath);
		Assert.Equal(new[] { "James", "f1", "f2", "f3" }, Social.friends.Select(f => f.FaceBookID));
		Assert.Equal("Ann", Social.player.name);
	}

	[Fact]
	public void J22_FriendPhotos()
	{
		Start();
		Photo("f1");
		UIFriendsInterface ui = GUIManager.Instance.GetWindow<UIFriendsInterface>();
		ui.Open();
		Texture2D second = null;
		// A second LoadIcon while the window loads the same photo gets no callback within eight
		// frames.
		Social.instance.LoadIcon(Friend("f1"), t => second = t);
		Scene.Frames(8);
		Texture2D photo = Friend("f1").photoLoaded;
		Assert.Same(photo, ui.GetFriend("f1").GetComponentInChildren<RawImage>(true).texture);
		Assert.Null(second);
		Color[] pixels = photo.GetPixels();
		// Every written pixel is opaque, yet pixel 0, a corner, must come out transparent and
		// pixel 1275 (25 * 50 + 25, the centre) opaque.
		Assert.Equal(0f, pixels[0].a);
		Assert.Equal(1f, pixels[25 * 50 + 25].a);

		Photo("u1"); // the own photo cached too: each friend keeps its own
		FB.LogOut();
		Social.AppRequest();
		// After a fresh login each friend's photo path must end in its own id, not in u1.
		Assert.All(new[] { "f1", "f2" }, id => Assert.Equal(id + ".png", Path.GetFileName(Friend(id).photo)));
	}

	[Fact]
	public void J19_SignInAndSync()
	{
		Start();
		Assert.Equal(new[] { "James", "f1", "f2" }, Social.friends.Select(f => f.FaceBookID));
		Assert.Equal("u1", Value("users/u1/id"));
		Assert.Equal(Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser.UserId, Value("users/u1/bid"));
		// Asserted right after the write with no Wait, so this update is expected before the call
		// returns.
		Db("users/f1/level").SetValueAsync(7);
		Assert.Equal(7, Friend("f1").level);
		Db("users/u1/likes/like_f2").SetValueAsync("+");
		Assert.Contains("like_f2", Social.player.likes);
		// Adding 5 of item 3 with NoCheck is expected to raise the level to 2, which reaches
		// users/u1/level as a long.
		Player.Current.Items.AddItem(3, 5, null, StatisticTag.QUEST, Mimenia.SDK.Items.ProcessMethod.NoCheck, Mimenia.SDK.Items.DisplayType.Normal);
		Assert.Equal(2L, Value("users/u1/level"));
		FirebaseMessaging.RaiseTokenReceived("device1");
		// The token write happens off the main thread, hence the Wait.
		Wait(() => "device1".Equals(Value("users/u1/tokens")));
		FirebaseMessaging.RaiseMessageReceived("Your friend helped you");
		// A pushed message is shown as the soaring text.
		Assert.Equal("Your friend helped you", SoaringText.instance.GetComponentInChildren<Text>(true).text);

		// A lost record is written again when the device token comes.
		Db("users/u1").RemoveValueAsync();
		FirebaseMessaging.RaiseTokenReceived("device2");
		Wait(() => "u1".Equals(Value("users/u1/id")) && "device2".Equals(Value("users/u1/tokens")));
	}

	[Fact]
	public void J23_GiftRecords()
	{
		Start();
		Social.SocialData bob = Friend("f1");
		// Replaces f1's whole record: two gifts in state 1 make reqCount 2, and 2_0 carries one
		// item written as i (id 10) and c (count 2).
		Db("users/f1").SetRawJsonValueAsync("{\"id\":\"f1\",\"level\":5,\"likes\":{\"like_f2\":\"+\"},\"gifts\":{"
			+ "\"2_0\":{\"entity\":\"2_0\",\"sender\":\"\",\"date\":1,\"state\":1,\"items\":[{\"i\":10,\"c\":2}]},"
			+ "\"2_1\":{\"entity\":\"2_1\",\"sender\":\"\",\"date\":1,\"state\":1}}}");
		Assert.Equal(5, bob.level);
		Assert.Contains("like_f2", bob.likes);
		Assert.Equal(2, bob.reqCount);
		Assert.Equal(10, bob.FindGift("2_0").Items.Single().id);
		Assert.Equal(2, bob.FindGift("2_0").Items.Single().Count);
		// Moving 2_1 to state 2, read as Sent, lowers reqCount to 1, so only state-1 gifts are
		// counted.
		Gift("f1", "2_1", "f2", 2);
		Assert.Equal(1, bob.reqCount);
		Assert.Equal("f2", bob.FindGift("2_1").Sender);
		Assert.Equal(RequestState.Sent, bob.FindGift("2_1").State);
		Db("users/f1/gifts/2_0").RemoveValueAsync();
		Assert.Null(bob.FindGift("2_0"));
		Assert.Equal(0, bob.reqCount);
	}

	[Fact]
	public void J20_Likes()
	{
		Start();
		Visit("f1");
		// Liking while visiting f1 writes like_u1 into f1's record and adds u1 to f1's likes.
		FBAuth.SetLike();
		Assert.Contains("u1", Friend("f1").likes);
		Assert.Equal("+", Value("users/f1/likes/like_u1"));
		bool? liked = null;
		// GetLike answers asynchronously: true for u1, whose like was just written, false for f2.
		FBAuth.GetLike("u1", b => liked = b);
		Wait(() => liked == true);
		FBAuth.GetLike("f2", b => liked = b);
		Wait(() => liked == false);
	}

	[Fact]
	public void J07_FriendsHelpAWagon()
	{
		Start();
		Photo("f1");
		EntityTrain train = Player.Current.Entities.GetEntity<EntityTrain>();
		Carriage own = train.Train.Carriages[0];
		string id = own.GetID();
		int item = own.TargetRequest.Item.id;
		// The own city is also saved as f1's, so visiting f1 shows this same train.
		SaveAs("f1");
		Player.Current.Items.Get(item).Count = 0;
		// With none of the asked item, tapping the own wagon asks friends: a state-1 gift under
		// the wagon id appears and friendsState shows.
		Tap(own);
		Assert.Equal(1L, Value("users/u1/gifts/" + id + "/state"));
		Assert.True(own.friendsState.activeSelf);

		// f1's request for that wagon asks 2 of item 10.
		Gift("f1", id, "", 1, ",\"items\":[{\"i\":10,\"c\":2}]");
		Carriage wagon = Visit("f1").Entities.GetEntity<EntityTrain>().Train.Carriages[0];
		Player.Current.Items.Get(10).Count = 5;
		int coins = Count(1);
		// With 5 of item 10, helping pays 2 (5 to 3) and earns 50 coins; f1's record then turns to
		// state 2 with u1 as sender.
		Tap(wagon);
		Assert.Equal(3, Count(10));
		Assert.Equal(coins + 50, Count(1));
		Wait(() => 2L.Equals(Value("users/f1/gifts/" + id + "/state")));
		Assert.Equal("u1", Value("users/f1/gifts/" + id + "/sender"));
		// James' wagon is helped the same way: item 10 goes from 3 to 1 and another 50 coins come.
		Tap(Visit("James").Entities.GetEntity<EntityTrain>().Train.Carriages[0]);
		Assert.Equal(1, Count(10));
		Assert.Equal(coins + 100, Count(1));

		Home();
		// f1's answer to the own request (state 2, sender f1) shows friendsDone with f1's photo
		// after eight frames.
		Gift("u1", id, "f1", 2);
		Scene.Frames(8);
		own = train.Train.Carriages[0];
		Assert.True(own.friendsDone.activeSelf);
		Assert.Same(Friend("f1").photoLoaded, own.GetComponentInChildren<RawImage>(true).texture);
		Player.Current.Items.Get(item).Count = 0;
		// Even with none of the item, tapping completes the request, leaves the count at 0 and
		// deletes the gift record.
		Tap(own);
		Assert.True(train.Requests[0].IsComplete);
		Assert.Equal(0, Count(item));
		Assert.Null(Value("users/u1/gifts/" + id));
	}

	[Fact]
	public void J11_VisitReward()
	{
		Start();
		Visit("f1");
		ClickerObject reward = VisitReward();
		// The reward must stand on a node of the first unlocked area with no map object, within
		// 0.001 units (a squared distance under 1e-6).
		Assert.Contains(AreaManager.instance.AreasUnlocked[0].Nodes, n => ((Vector3)n.position - reward.transform.position).sqrMagnitude < 1e-6f && n.mapObject == null);
		int coins = Count(1);
		// Taking it gives 30 coins and one feed share naming f1.
		Tap(reward);
		Scene.Frames(25);
		Assert.Equal(coins + 30, Count(1));
		Assert.Equal("f1", FacebookStandIn.FeedShares.Single());
		Home();
		// A second visit to f1 the same day shows no reward, while f2 still has one.
		Visit("f1");
		Assert.Null(VisitReward());
		Visit("f2");
		Assert.NotNull(VisitReward());
		Home();
		Player.Current.Save();

		string path = Application.persistentDataPath, db = Dump();
		// Restarted from the save and the dumped database, f1 still shows none that day.
		Start(true, path, db);
		Visit("f1");
		Assert.Null(VisitReward());
		Home();
		// One day later (86400 s) f1 has a reward again; once taken and saved, a restart the same
		// day shows none.
		Clocks.Offset += 86400;
		Start(false, path);
		Visit("f1");
		Tap(VisitReward());
		Scene.Frames(25);
		Home();
		Player.Current.Save();
		Start(false, path);
		Visit("f1");
		Assert.Null(VisitReward());
	}

	[Fact]
	public void J12_GiftsFromFriends()
	{
		Start();
		Photo("f1");
		// Post gifts are keyed post_ plus the sender id, in state 1.
		Gift("u1", "post_f1", "f1", 1);
		Gift("u1", "post_James", "James", 1);
		Scene.Frames(8);
		// Sorted ordinally so the expected order is fixed.
		Assert.Equal(new[] { "James", "f1" }, Gifts().Keys.OrderBy(k => k, StringComparer.Ordinal));
		// James' gift shows the class texture, f1's shows f1's loaded photo.
		Assert.Same(Assert.IsType<Texture2D>(UIFriendsInterface.JamesTexture), Gifts()["James"].GetComponentInChildren<RawImage>(true).texture);
		Assert.Same(Friend("f1").photoLoaded, Gifts()["f1"].GetComponentInChildren<RawImage>(true).texture);
		int coins = Count(1);
		// Taking f1's gift gives 30 coins and deletes its record.
		Tap(Gifts()["f1"]);
		Assert.Equal(coins + 30, Count(1));
		Assert.Null(Value("users/u1/gifts/post_f1"));
		// After a visit and the way back, only James' gift remains; the taken one does not come
		// back.
		Visit("f2");
		Home();
		Assert.Equal(new[] { "James" }, Gifts().Keys);
	}

	[Fact]
	public void J10_PostOffice()
	{
		Start(false);
		EntityPost post = Player.Current.Entities.GetEntity<EntityPost>();
		// The post starts with 3 of item 4.
		Assert.Equal(3, Count(4));
		// Spending one leaves one bubble on the post; with BotHasGift set, spending another
		// removes it.
		Player.Current.Items.RemoveItems(new[] { new Mimenia.SDK.Items.Item(4, 1) }, null, StatisticTag.QUEST);
		Assert.Equal(1, post.BubbleNode.childCount);
		FireBaseSettings.Instance.BotHasGift = true;
		Player.Current.Items.RemoveItems(new[] { new Mimenia.SDK.Items.Item(4, 1) }, null, StatisticTag.QUEST);
		Assert.Equal(0, post.BubbleNode.childCount);
		Player.Current.Save();

		string path = Application.persistentDataPath;
		// Restarted the same day, the count of 1 and the bubble are kept.
		Start(false, path);
		Assert.Equal(1, Count(4));
		Assert.Equal(1, Player.Current.Entities.GetEntity<EntityPost>().BubbleNode.childCount);
		// The next day item 4 is back at 3.
		Clocks.Offset += 86400;
		Start(false, path);
		Assert.Equal(3, Count(4));
		Player.Current.Items.Get(4).Count = 2;
		Player.Current.Save();
		Start(false, path);
		// A count of 2 saved the same day stays 2, so the refill comes once per day.
		Assert.Equal(2, Count(4));
	}

	[Fact]
	public void OfflineHelpRequestIsAnsweredByJames()
	{
		Start(false);
		EntityTrain train = Player.Current.Entities.GetEntity<EntityTrain>();
		Carriage own = train.Train.Carriages[0];
		int item = own.TargetRequest.Item.id;
		Player.Current.Items.Get(item).Count = 0;
		// Signed out, the request is kept as an offline request under the wagon id, shown as asked
		// but not yet done.
		Tap(own);
		Assert.Equal(new[] { own.GetID() }, FireBaseSettings.Instance.OfflineRequests);
		Assert.True(own.friendsState.activeSelf);
		Assert.False(own.friendsDone.activeSelf);
		// A visit to James and the way back answer it: the wagon shows done with James' texture.
		Visit("James");
		Home();
		own = train.Train.Carriages[0];
		Assert.True(own.friendsDone.activeSelf);
		Assert.Same(UIFriendsInterface.JamesTexture, own.GetComponentInChildren<RawImage>(true).texture);
		// Tapping then completes the request and clears the offline list.
		Tap(own);
		Assert.True(train.Requests[0].IsComplete);
		Assert.Empty(FireBaseSettings.Instance.OfflineRequests);
	}

	[Fact]
	public void VisitorCannotPayWithoutRequestOrGoods()
	{
		Start();
		SaveAs("f2");
		List<Carriage> wagons = Player.Current.Entities.GetEntity<EntityTrain>().Train.Carriages;
		string id = wagons[0].GetID();
		Mimenia.SDK.Items.Item asked = wagons[1].TargetRequest.Item;
		// f2's request for wagon 0 asks the item of wagon 1, one more than wagon 1 asks, while the
		// own stock is set to exactly wagon 1's count.
		Gift("f2", id, "", 1, ",\"items\":[{\"i\":" + asked.id + ",\"c\":" + (asked.Count + 1) + "}]");
		wagons = Visit("f2").Entities.GetEntity<EntityTrain>().Train.Carriages;
		Player.Current.Items.Get(asked.id).Count = asked.Count;
		int coins = Count(1);
		// Neither tap pays: wagon 0 lacks one of the goods and wagon 1 has no request on f2's
		// record, so counts, coins and state 1 stay.
		Tap(wagons[0]);
		Tap(wagons[1]);
		Scene.Frames(3);
		Assert.Equal(new[] { asked.Count, coins }, new[] { Count(asked.id), Count(1) });
		Assert.Equal(1L, Value("users/f2/gifts/" + id + "/state"));
		Assert.False(wagons[0].TargetRequest.IsComplete);
	}

	[Fact]
	public void PostBubbleWaitsForEveryFriendsGift()
	{
		Start();
		EntityPost post = Player.Current.Entities.GetEntity<EntityPost>();
		FireBaseSettings.Instance.BotHasGift = true;
		// Only f1 holds a post gift from u1, so the bubble stays after spending.
		Gift("f1", "post_u1", "u1", 1);
		Player.Current.Items.RemoveItems(new[] { new Mimenia.SDK.Items.Item(4, 1) }, null, StatisticTag.QUEST);
		Assert.Equal(1, post.BubbleNode.childCount);
		// Once f2 holds one too, spending removes the bubble.
		Gift("f2", "post_u1", "u1", 1);
		Player.Current.Items.RemoveItems(new[] { new Mimenia.SDK.Items.Item(4, 1) }, null, StatisticTag.QUEST);
		Assert.Equal(0, post.BubbleNode.childCount);
	}
}
