/*
 * Places collectible reward objects on the map and grants a random item pack when one is
 * collected. On the player's own farm it spawns one gift per friend who has a gift record. When
 * visiting another farm it places a single reward object, unless that visited player's id is
 * already in `collectInfo`. `OnLoad()` runs on collider activation but does its work only once per
 * player load, because `IsReady` is cleared there and set again only by the `OnLoad(player,
 * isFirst)` overload. The list of rewarded player ids is saved and is dropped once the date
 * changes.
 */
using Facebook.Unity;
using Mimenia.SDK;
using Mimenia.SDK.Config;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.SocialPlatforms;
using Pathfinding;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayerProxy = Mimenia.SDK.Player;

[PlayerStoredMainOnly]
public class FriendReward : PlayerStored
{
    public const string NameShort = "frew";
    public const string NameFull = "Friend Reward";

    [SerializeField]
    ClickerObject giftPrefab;

    [HideInInspector]
    public ClickerObject Prefab;

    [HideInInspector]
    public List<ItemPack> Packs;

    public string[] PictureLinks;

    /// <summary>
    /// Friend gifts on the map, keyed by sender id; `SpawnGifts` skips a sender already present, so
    /// each sender has at most one gift object.
    /// </summary>
    private Dictionary<string, ClickerObject> gifts = new Dictionary<string, ClickerObject>();

    /// <summary>
    /// Ids of visited players whose reward has been collected; `OnLoad()` checks this list before
    /// placing a visit reward, and `Serialize` persists it.
    /// </summary>
    private List<RewardInfo> collectInfo = new List<RewardInfo>();

    /// <summary>
    /// The single visit reward object currently on the map; both `OnLoad` overloads destroy it
    /// before anything new is placed.
    /// </summary>
    private ClickerObject existing;

    /// <summary>
    /// Starts true so the first collider activation can place a reward; afterwards only the
    /// player-loaded overload of `OnLoad` sets it back to true.
    /// </summary>
    private bool IsReady = true;

    public static FriendReward Instance { get; set; }

    public override bool CanSave()
    {
        return true;
    }

    private void Awake()
    {
        Instance = this;

        // Both `OnLoad` overloads share one name, and each event binds the overload that matches
        // its delegate signature.
        MapObject.OnAllCollidersActivated += this.OnLoad;
        PlayerProxy.OnAfterLoaded += this.OnLoad;
        SocialManager.SocialData.OnGlobalFriendUpdated += OnFriendChanged;
    }

    void OnDestroy()
    {
        MapObject.OnAllCollidersActivated -= this.OnLoad;
        PlayerProxy.OnAfterLoaded -= this.OnLoad;
        SocialManager.SocialData.OnGlobalFriendUpdated -= this.OnFriendChanged;
    }

    /// <summary>
    /// Destroys and forgets every friend gift; the visit reward in `existing` is left alone.
    /// </summary>
    public override void OnDeactivated()
    {
        base.OnDeactivated();
        foreach (var gift in gifts) {
            Destroy(gift.Value.gameObject);
        }

        gifts.Clear();
    }

    /// <summary>
    /// Returns false for a null or empty id, and true only when that id has no entry in
    /// `collectInfo`.
    /// </summary>
    public bool CanCollectReward(string _id)
    {
        if (string.IsNullOrEmpty(_id)) {
            return false;
        }

        return collectInfo.Find((RewardInfo t) => t.PlayerID == _id) == null;
    }

    void OnLoad()
    {
        // Off the current player, this handler unsubscribes itself so it stops reacting to later
        // collider activations.
        if (!Player.IsCurrent()) {
            MapObject.OnAllCollidersActivated -= OnLoad;
            return;
        }

        if (!IsReady) {
            return;
        }

        IsReady = false;

        if (existing != null) {
            Destroy(existing.gameObject);
            existing = null;
        }

        // On the player's own farm, friend gifts are shown instead of a visit reward.
        if (PlayerProxy.Active.IsCurrent()) {
            UpdateGifts();
            return;
        }

        // A reward was already collected for this visited player, so none is placed.
        RewardInfo existingRewards = collectInfo.Find((RewardInfo t) => t.PlayerID == PlayerProxy.Active.UserId);
        if (existingRewards != null) {
            return;
        }

        existing = Instantiate(Prefab.gameObject).GetComponent<ClickerObject>();
        existing.ClickableForOtherPlayer = true;
        Area area = AreaManager.instance.AreasUnlocked.GetRandom();

        // Candidate cells are free of map objects, have no safety zones, and have tag 0; when none
        // exist, a random point on the area border is used.
        List<GridNode> nodes = area.Nodes.FindAll((GridNode n) => n.mapObject == null && (n.SafetyZones == null || n.SafetyZones.Count == 0) && n.Tag == 0);
        if (nodes.Count > 0) {
            existing.transform.position = (Vector3)nodes.GetRandom().position;
        } else {
            existing.transform.position = area.ZoneBorder.GetRandomPoint();
        }

        // Collecting drops one random available pack at the object, records the visited id so
        // later loads skip it, and starts the delayed feed post.
        existing.OnCollectThis += () => {
            PlayerProxy.Current.Items.AddItems(Packs.GetAvailablePacks().GetRandom().Rewards, existing.gameObject, StatisticTag.FRIEND_REWARD, ProcessMethod.NoCheck, DisplayType.Drop);
            this.collectInfo.Add(new RewardInfo() {
                PlayerID = PlayerProxy.Active.UserId
            });
            StartCoroutine(PostMessage());
        };
    }

    private void OnFriendChanged(SocialManager.SocialData pData, string pKey, ChangeState _state)
    {
        if (!PlayerProxy.Active.IsCurrent()) {
            return;
        }

        // Only changes under the "gifts" key on the own farm trigger a refresh.
        if ("gifts".Equals(pKey)) {
            UpdateGifts();
        }
    }

    /// <summary>
    /// Looks up each friend's gift record by post tag; `SpawnGifts` ignores senders already on the
    /// map, so repeated calls add only new gifts.
    /// </summary>
    private void UpdateGifts()
    {
        if (SocialManager.player == null) {
            return;
        }

        for (int i = 0; i < SocialManager.friends.Count; i++) {
            var friend = SocialManager.friends[i];
            FriendGift friendGift = SocialManager.player.FindGift(FBAuth.GetPostTag(friend), false);
            if (friendGift != null) {
                this.SpawnGifts(friendGift);
            }
        }
    }

    public static event Action<FriendGift, GameObject> OnGiftCreated;

    public static event Action<FriendGift, GameObject> OnGiftTaken;

    /// <summary>
    /// With a null or empty sender this returns the first gift in dictionary enumeration order;
    /// otherwise it returns the gift for that sender, or null when there is none.
    /// </summary>
    public GameObject GetGift(string _sender = null)
    {
        foreach (var giftPair in gifts) {
            if (string.IsNullOrEmpty(_sender) || (giftPair.Key == _sender)) {
                return giftPair.Value.gameObject;
            }
        }

        return null;
    }

    public void SpawnGifts(FriendGift requestResult)
    {
        if (requestResult.Sender == null || gifts.ContainsKey(requestResult.Sender)) {
            return;
        }

        ClickerObject gift = Instantiate(giftPrefab.gameObject).GetComponent<ClickerObject>();

        // Bot friends get a fixed texture; other friends get their photo once the asynchronous
        // icon load calls back.
        FriendIcon icon = gift.GetComponent<FriendIcon>();
        if (icon != null) {
            SocialManager.SocialData playerData = SocialManager.friends.Find((SocialManager.SocialData x) => x.FaceBookID == requestResult.Sender);
            if (playerData != null) {
                if (playerData.isBot) {
                    icon.Init(UIFriendsInterface.JamesTexture);
                } else {
                    SocialManager.instance.LoadIcon(playerData, (Texture2D photo) => {
                        icon.Init(photo);
                    });
                }
            }
        }

        Area area = AreaManager.instance.AreasUnlocked.GetRandom();
        gift.transform.position = area.ZoneBorder.GetRandomPoint();

        gifts.Add(requestResult.Sender, gift);

        // On collect, the reward is granted, the platform request is cleared, and the sender is
        // removed from `gifts` so a later update may spawn a new gift from them.
        gift.OnCollectThis += () => {
            PlayerProxy.Current.Items.AddItems(Packs.GetAvailablePacks().GetRandom().Rewards, null, StatisticTag.FRIEND_REWARD, ProcessMethod.NoCheck, DisplayType.Drop);
            FBAuth.ClearRequest(FBAuth.GetPostTag(requestResult.Sender));
            // The local record goes too (as a wagon's does), else the next gifts update spawns it again.
            if (SocialManager.player != null) {
                SocialManager.player.RemoveGift(FBAuth.GetPostTag(requestResult.Sender));
            }
            gifts.Remove(requestResult.Sender);

            OnGiftTaken.Execute(requestResult, gift.gameObject);
        };

        // Raised after the gift is registered and positioned.
        OnGiftCreated.Execute(requestResult, gift.gameObject);
    }

    /// <summary>
    /// Waits two seconds, then shares a feed post to the visited player using a random entry of
    /// `PictureLinks`; the result callback does nothing.
    /// </summary>
    IEnumerator PostMessage()
    {
        yield return new WaitForSeconds(2);

        var linkPath = BundleManager.FBAppLink;

        FB.FeedShare(
            toId: PlayerProxy.Active.UserId, // User to share with
            link: new Uri(linkPath),         // App link for users
            linkName: Language.Get("friendRewardName"),
            linkCaption: Language.Get("friendRewardCaption"),
            linkDescription: Language.Get("friendRewardDescription"),
            picture: new Uri(PictureLinks.GetRandom()),
            mediaSource: null,
            callback: (_result) =>
            {
            });
    }

    /// <summary>
    /// Writes the raw graph result to the log.
    /// </summary>
    void PostResult(IGraphResult _result)
    {
        Debug.Log(_result.RawResult);
    }

    /// <summary>
    /// Runs after a player loads: it removes the old visit reward and re-arms `IsReady`, so the
    /// next collider activation can place a new one.
    /// </summary>
    private void OnLoad(PlayerProxy _player, bool _isFirst)
    {
        if (!Player.IsCurrent()) {
            PlayerProxy.OnAfterLoaded -= this.OnLoad;
            return;
        }

        if (existing != null) {
            Destroy(existing.gameObject);
            existing = null;
        }

        IsReady = true;

    }

    /// <summary>
    /// Returns null and empties the list when the date has changed or nothing was collected;
    /// otherwise, for example, two collected ids a and b give {"l":[{"id":a},{"id":b}]}.
    /// </summary>
    public override JsonObject Serialize()
    {
        if (Player.IsDateChangedNow || collectInfo.Count == 0) {
            collectInfo.Clear();
            return null;
        }

        JsonObject result = new JsonObject();
        JsonArray list = new JsonArray();

        foreach (var reward in collectInfo) {
            list.Add(reward.Serialize());
        }

        result["l"] = list;

        return result;
    }

    public override void Deserialize(JsonObject _data)
    {
        // Cleared first, so after a date change the list stays empty.
        this.collectInfo.Clear();

        if (Player.IsDateChanged) {
            return;
        }

        JsonArray list = _data.Get("l", (JsonArray)null);

        if (list != null) {
            foreach (JsonObject o in list) {
                this.collectInfo.Add(new RewardInfo(o));
            }
        }
    }

    #region inner

    [Serializable]
    public class ItemPack
    {
        public List<Item> Rewards = new List<Item>();
    }

    /// <summary>
    /// One rewarded visited player; `Serialize` yields null when the id is empty.
    /// </summary>
    private class RewardInfo : ISerializable<JsonObject>
    {
        public string PlayerID = string.Empty;

        public RewardInfo()
        {
        }

        public RewardInfo(JsonObject _data)
        {
            this.Deserialize(_data);
        }

        public JsonObject Serialize()
        {
            if (string.IsNullOrEmpty(PlayerID)) {
                return null;
            }

            JsonObject result = new JsonObject();
            result["id"] = this.PlayerID;
            return result;
        }

        public void Deserialize(JsonObject _data)
        {
            // A missing "id" key leaves `PlayerID` null.
            this.PlayerID = _data.Get("id", (string)null);
        }
    }

    #endregion
}
