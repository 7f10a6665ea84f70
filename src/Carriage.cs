/*
 * Drives one wagon of a train: it shows the resource request assigned by Train.UpdateWagons and
 * plays the wagon animations, and it pays for the request on tap. It also tracks the friend-help
 * state of that request. Init stores the request and calls UpdateState, which resolves a
 * FriendGift into requestResult and hands it to StateChanged or SetDefaultState. Those two methods
 * switch the icons and the state objects. The requestResult field is read through friendHelps
 * (state Sent) and hasRequest (state Request). It decides whether a tap goes to Pay and which
 * branch Pay and CompleteRequest take. Social events call UpdateState again; item changes refresh
 * the bubble while it is open.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;
using Mimenia.SDK.Items;
using Mimenia.SDK.Utils;
using Mimenia.SDK;
using Mimenia.SDK.Quests;
using Mimenia.SDK.SocialPlatforms;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;
using PlayerItem = Mimenia.SDK.Items.Item;
using UnityEngine.UI;
using Mimenia.SDK.Sequire;

public class Carriage : MonoBehaviour, IEventSystemHandler, IClickable, IFriendHelpTarget {
	public int Index { get; set; }
	public Animator MyAnimator;
	private Collider myCollider;
	public Collider MyCollider { get { return myCollider; } set { myCollider = value; } }

	[NonSerialized]
	public EntityRailway.Request TargetRequest;
	public Action<EntityRailway.Request> OnComplete;

	[SerializeField]
	private GameObject imageGold;
	[SerializeField]
	private BoatBubble bubble;
	[SerializeField]
	private RawImage friendIcon;
	[SerializeField]
	private GameObject defaultIcon;

	/// <summary>
	/// False only while the request bubble is open; Init uses it to play the puff and clear the
	/// bubble before reinitialising.
	/// </summary>
	private bool _closed = true;

	private const string CloseAnimName = "Vagon_closed_all";
	private const string OpenAnimName = "Vagon_open_all";
	private const string GoAnimName = "Vagon_on";
	private const string StopAnimName = "Vagon_open_baze";
	private const string GotovAnimName = "vagon_gotov";

	private const string CompleteRequestTag = "spend_resources";

	private Train train;
	public Train Train { get { return train; } set { train = value; } }

	/// <summary>
	/// These subscriptions are removed in OnDestroy, so a destroyed wagon is not reached by social
	/// events.
	/// </summary>
	private void Awake() {
		train = GetComponentInParent<Train>();
		MyCollider = GetComponent<Collider>();
		SocialManager.SocialData.OnGlobalFriendUpdated += OnFriendsChanged;
		SocialManager.OnFriendsLoaded += SocialManager_OnFriendsLoaded;
	}

	protected void OnDestroy() {
		PlayerItems.ItemsUpdatedEventGlobal -= ItemUpdate;
		SocialManager.SocialData.OnGlobalFriendUpdated -= OnFriendsChanged;
		SocialManager.OnFriendsLoaded -= SocialManager_OnFriendsLoaded;
	}

	void SocialManager_OnFriendsLoaded(List<SocialManager.SocialData> pData) {
		UpdateState();
	}

	/// <summary>
	/// Train.SetCarriegesCollider passes true when the train starts moving and false when it
	/// arrives, so only departure changes anything here.
	/// </summary>
	public void Go(bool isGoing) {
		if (!isGoing) return;
		Clear();
		MyAnimator.CrossFade(GoAnimName, 0);
	}


	/// <summary>
	/// Clear unsubscribes ItemUpdate, so every caller subscribes again afterwards, which leaves
	/// exactly one subscription.
	/// </summary>
	private void RefreshBubbleView() {
		Clear();
		PlayerItem resultItem = TargetRequest.Item;
		bubble.Init(resultItem, friendHelps);
	}

	/// <summary>
	/// The handler re-adds itself after each refresh because RefreshBubbleView removes it; with no
	/// request left, it stays unsubscribed.
	/// </summary>
	private void ItemUpdate(Player p, int pid, int pcount, StatisticTag pStatisticTag) {
		if (TargetRequest == null) {
			PlayerItems.ItemsUpdatedEventGlobal -= ItemUpdate;
			return;
		}
		RefreshBubbleView();
		PlayerItems.ItemsUpdatedEventGlobal += ItemUpdate;
	}

	public void Clear() {
		PlayerItems.ItemsUpdatedEventGlobal -= ItemUpdate;
		bubble.Active = false;
	}


	void IClickable.OnTap() {
		// A visitor can act only on a wagon with an open friend request; the owner can always tap.
		if (!Player.Active.IsCurrent() && !hasRequest) return;
		if (TargetRequest != null && TargetRequest.Item != null) {
			if(!TargetRequest.IsComplete || hasRequest)
				Pay();
		} else {
			if (!Player.Active.IsCurrent()) return;
			// With no request item, an owner tap collects the train rewards and a visitor tap does
			// nothing.
			train.Owner.TakeRewards();
		}
	}

	public void TakeReward() {
		MyAnimator.CrossFade(OpenAnimName, 0);
	}

	private void Pay() {
		// If a friend already helped (state Sent), the quest task items go to the current player
		// and the stored request is cleared. After ClearReq, hasRequest is false, so the flow
		// continues into CompleteRequest without the dialog.
		if (friendHelps) {
			ClearReq();
			foreach (var t in TargetRequest.BaseQuest.tasks) {
				Player.Current.Items.AddItem(t.itemID, t.itemCount, train.gameObject, StatisticTag.FRIEND_HELP_REWARD, ProcessMethod.Reject, DisplayType.Normal);
			}
			OnApplyGift.Execute(this);
		}
		// The confirmation dialog appears only when the owner still has an open friend request and
		// holds enough items to pay; every other case pays at once.
		if (Player.Active.IsCurrent() && hasRequest && Player.Current.Items.CanRemoveItem(TargetRequest.Item)) {
			UIConfirmAction confirm = WindowBase.Open<UIConfirmAction>();
			confirm.Init(CompleteRequest, null, CompleteRequestTag);
		} else
			CompleteRequest();
	}

	private void CompleteRequest() {
		if (TargetRequest == null) return;
		// Copied into a local so the payment callbacks keep the request even after TargetRequest
		// is set to null below.
		var request = TargetRequest;
		Payment.Pay(request.Item, StatisticTag.CRAFT_WAGOON, () => {
			request.IsComplete = true;
			// A visitor who pays helps the owner: the gift is sent for real friends only, not
			// bots, the visitor gets the train-help reward, and the local state becomes Sent.
			if (!Player.Active.IsCurrent()) {
				OnApplyGift.Execute(this);
				if (SocialManager.ActiveFriend != null && !SocialManager.ActiveFriend.isBot)
					FBAuth.ApplyGift(Player.Active.UserId, GetID());
				Player.Current.Items.AddItems(FireBaseSettings.TrainHelpReward.Rewards, gameObject, StatisticTag.FRIEND_REWARD, ProcessMethod.Reject);
				if(requestResult != null)
					requestResult.State = RequestState.Sent;
			} else {
				ClearReq();
			}

			if (OnComplete != null)
				OnComplete(request);

			// Init assigns TargetRequest again unless it returns early, so the null assignment
			// must come after it to leave the wagon without a request.
			Init(request);
			TargetRequest = null;
		}, () => {
			// The failure callback only refreshes the owner's view; a visitor's wagon is left
			// unchanged.
			if (Player.Active.IsCurrent())
				UpdateState();
		}, train == null ? null : train.gameObject, Player.Active.IsCurrent() && FireBaseSettings.Instance.PostIsBuilt? this : null, request.BaseQuest, requestResult != null ? requestResult.State : RequestState.None);
	}


	/// <summary>
	/// Picks the animation first, then binds the request. When all requests are done, the owner
	/// sees the gold image, and the request is not bound. Otherwise the request is stored, the
	/// friend state is resolved, and the wagon either opens its bubble (owner, request pending) or
	/// closes. A visitor viewing an open friend request is the exception, because StateChanged
	/// already opened that wagon.
	/// </summary>
	public void Init(EntityRailway.Request _request) {
		if (train.Owner.IsAllCompleted() && Player.Active.IsCurrent()) {
			if (this.Train.available) {
				MyAnimator.CrossFade(GotovAnimName, 0);
				imageGold.SetActive(true);
			}
		} else {
			imageGold.SetActive(false);
			if (this.Train.available && Player.Active.IsCurrent() && _request != null && !_request.IsComplete)
				MyAnimator.CrossFade(StopAnimName, 0);
		}

		if(!_closed) {
			ClickerObjectBase.PlayPuff(transform.position, "Puff");
			Clear();
		}

		// Returns early when the railway is unavailable, when there is no request, or when the
		// owner has finished every request.
		if (!this.Train.Owner.EntityRailway.IsAvailible || _request == null || (train.Owner.IsAllCompleted() && Player.Active.IsCurrent())) {
			return;
		}

		TargetRequest = _request;
		FireBaseSettings.Instance.CreateBotTrainGift(this);
		UpdateState();

		if (Player.Active.IsCurrent() && !TargetRequest.IsComplete) {
			if (!this.Train.available) return;
			if (TargetRequest.Item != null) {
				RefreshBubbleView();
				PlayerItems.ItemsUpdatedEventGlobal += ItemUpdate;
				_closed = false;
				MyAnimator.CrossFade(StopAnimName, 0);
			}
		} else {
			if(!Player.Active.IsCurrent() && hasRequest) {
				return;
			}
			MyAnimator.CrossFade(CloseAnimName, 0);
			_closed = true;
		}
	}

	/// <summary>
	/// Used when UpdateState found no FriendGift for this wagon; on a visitor's side this closes
	/// the wagon.
	/// </summary>
	private void SetDefaultState() {
		if (Player.Active.IsCurrent()) {
			if (friendHelps)
				bubble.ForcePlayAnimation();
		} else {
			MyAnimator.CrossFade(CloseAnimName, 0);
			Clear();
			_closed = true;
		}
	}

	/// <summary>
	/// A completed request is re-run through Init so the wagon shows its finished look; otherwise
	/// the wagon is just made visible.
	/// </summary>
	public void Load() {
		if (TargetRequest != null && TargetRequest.IsComplete) Init(TargetRequest);
		else gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public static Action<Carriage> OnApplyGift;

	public GameObject simpleState;
	public GameObject friendsState;
	public GameObject friendsDone;

	private FriendGift requestResult;

	/// <summary>
	/// Combines owner ID and wagon index, so owner ID 5 and index 2 give "5_2". This key links the
	/// wagon to gifts, offline requests and helped-wagon lists.
	/// </summary>
	public string GetID() {
		return train.Owner.ID + "_" + Index;
	}

	public bool HasFriendRequest() {

		FriendGift request = null;
		if(SocialManager.ActiveFriend != null) {
			request = SocialManager.ActiveFriend.FindGift(GetID());
		}
		return ( request != null && request.State == RequestState.Request ) || FireBaseSettings.Instance.OfflineRequests.Contains(GetID());
	}

	/// <summary>
	/// Resets the view to the plain state, then resolves requestResult. A gift found on the active
	/// friend replaces it; otherwise the previous value is kept. For the owner, an empty result
	/// becomes a new gift, marked Request if this ID is among the offline requests. Otherwise, if
	/// the ID is among the helped wagons, a Sent gift with the SocialManager.james sender is used.
	/// When visiting a bot, the bot's generated request is used.
	/// </summary>
	public void UpdateState() {
		simpleState.SetActive(true);
		friendsState.SetActive(false);
		friendsDone.SetActive(false);

		SocialManager.SocialData activeFriend = SocialManager.ActiveFriend;

		if (activeFriend != null) {
			FriendGift request = activeFriend.FindGift(GetID());
			if (request != null) {
				requestResult = request;
			}
		}

		if (TargetRequest != null) {
			if (Player.Active.IsCurrent()) {
				if (requestResult == null || requestResult.State == RequestState.None) {
					requestResult = new FriendGift();
					if (FireBaseSettings.Instance.OfflineRequests != null && FireBaseSettings.Instance.OfflineRequests.Find(x => x == GetID()) != null) {
						requestResult.State = RequestState.Request;
					}
				} else if (requestResult == null || requestResult.State != RequestState.Sent) {
					if (FireBaseSettings.Instance.HelpedCarriageIDs.Contains(GetID()))
						requestResult = new FriendGift() { Sender = SocialManager.james.FaceBookID, State = RequestState.Sent };
				}
			} else {
				if(activeFriend != null && activeFriend.isBot) {
					requestResult = FireBaseSettings.Instance.GetBotTrainRequest(this);
				}
			}
		}

		if (requestResult == null)
			SetDefaultState();
		else
			StateChanged(requestResult);
	}

	/// <summary>
	/// A visitor viewing an open request takes the first requested item as the wagon's item and
	/// opens the bubble. For the owner, Sent shows friendsState and friendsDone; Request shows
	/// friendsState only; None shows simpleState only.
	/// </summary>
	public void StateChanged(FriendGift pState) {

		requestResult = pState;

		// запрос на другом конце
		if (!Player.Active.IsCurrent() && requestResult.State == RequestState.Request && TargetRequest != null) {
			if (requestResult.Items != null) {
				TargetRequest.Item = requestResult.Items.First();
				if (this.Train.available && TargetRequest.Item != null) {
					RefreshBubbleView();
					PlayerItems.ItemsUpdatedEventGlobal += ItemUpdate;
					_closed = false;
					MyAnimator.CrossFade(OpenAnimName, 0);

				}
			}
		}

		if (Player.Active.IsCurrent()) {
			friendsState.SetActive(pState.State != RequestState.None);
			friendsDone.SetActive(pState.State == RequestState.Sent);
			simpleState.SetActive(pState.State == RequestState.None);
			// The default icon stays visible until the friend's photo finishes loading, and the
			// callback swaps it in.
			friendIcon.gameObject.SetActive(false);
			defaultIcon.gameObject.SetActive(true);
			if (pState.Sender != SocialManager.james.FaceBookID) {
				var friend = SocialManager.friends.Find(x => x.FaceBookID == pState.Sender);
				if (friend != null) {
					SocialManager.instance.LoadIcon(friend, delegate (Texture2D photo) {
						friendIcon.gameObject.SetActive(true);
						defaultIcon.gameObject.SetActive(false);
						friendIcon.texture = photo;
					});
				}
			} else {
				friendIcon.gameObject.SetActive(true);
				defaultIcon.gameObject.SetActive(false);
				friendIcon.texture = UIFriendsInterface.JamesTexture;
			}
			if (friendHelps)
				bubble.ForcePlayAnimation();
		} else {
			defaultIcon.gameObject.SetActive(true);
			friendIcon.gameObject.SetActive(false);
			// A visitor sees the plain state only while a help request is open.
			simpleState.SetActive(pState.State == RequestState.Request);
		}
	}

	private bool friendHelps {
		get {
			return requestResult != null && requestResult.State == RequestState.Sent;
		}
	}
	private bool hasRequest {
		get {
			return requestResult != null && requestResult.State == RequestState.Request;
		}
	}

	private void OnFriendsChanged(SocialManager.SocialData pFriend , string pKey,  ChangeState _state) {
		// A null friend means a global change; the view updates only for that or for the friend
		// being viewed, and only for the gifts key or an empty key.
		if (pFriend == null || (SocialManager.ActiveFriend != null && SocialManager.ActiveFriend.Equals(pFriend))) {
			if (string.IsNullOrEmpty(pKey) || pKey == "gifts") {
				UpdateState();
			}
		}
	}

	/// <summary>
	/// Removes this wagon's request from the offline list, the local result, the player's gifts and
	/// the server in turn.
	/// </summary>
	private void ClearReq() {
		FireBaseSettings.Instance.OfflineRequests.Remove(GetID());
		requestResult = null;
		if (SocialManager.player != null) {
			SocialManager.player.RemoveGift(GetID());
		}
		FBAuth.ClearRequest(GetID());
	}

}
