using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine;

namespace Mimenia.SDK.SocialPlatforms
{
	public enum RequestState
	{
		None = 0,
		Request = 1,
		Sent = 2
	}

	public enum ChangeState
	{
		None,
		Add,
		Remove,
		Change,
		Loaded,
		LocalChange
	}

	/// <summary>
	/// Something friends can be asked to help with (a wagon); its ID keys the gift records.
	/// </summary>
	public interface IFriendHelpTarget
	{
		string GetID();
		bool HasFriendRequest();
		void StateChanged(FriendGift _state);
	}

	public static class FriendRewardExtensions
	{
		/// <summary>
		/// Packs whose goods the player can already make (by level); all packs when none fits.
		/// </summary>
		public static List<FriendReward.ItemPack> GetAvailablePacks(this List<FriendReward.ItemPack> _packs)
		{
			int level = Player.Current.level;
			List<FriendReward.ItemPack> result = _packs.FindAll(p => p.Rewards.TrueForAll(i => i.Data == null || i.Data.Recipe == null || i.Data.Recipe.Level <= level));
			return result.Count > 0 ? result : _packs;
		}
	}

	/// <summary>
	/// Local side of the friends' database: help requests made without a database record, helps received,
	/// and the bot friend James, whose wagons ask for help and who answers the player's requests.
	/// </summary>
	public class FireBaseSettings : MonoBehaviour
	{
		[Serializable]
		public class HelpReward
		{
			public List<Item> Rewards = new List<Item>();
		}

		[Serializable]
		private class Settings
		{
			public HelpReward TrainHelpReward = new HelpReward();
			public bool BotHasGift;
		}

		public static FireBaseSettings Instance;

		/// <summary>
		/// What a friend gets for filling a wagon of another player.
		/// </summary>
		public static HelpReward TrainHelpReward = new HelpReward();

		public List<string> OfflineRequests = new List<string>();
		public List<string> HelpedCarriageIDs = new List<string>();
		/// <summary>
		/// The bot's wagon requests the player was shown while visiting it.
		/// </summary>
		public List<EntityRailway.Request> Requests = new List<EntityRailway.Request>();
		[Tooltip("Игрок уже отправил боту подарок с почты")]
		public bool BotHasGift;

		public bool PostIsBuilt
		{
			get { return Player.Current != null && Player.Current.Entities.GetEntity<EntityPost>() != null; }
		}

		private void Awake()
		{
			Instance = this;
			Settings settings = new Settings();
			if (DataSections.Read("fireBaseSettings", settings))
			{
				TrainHelpReward = settings.TrainHelpReward;
				BotHasGift = settings.BotHasGift;
			}
		}

		private static bool VisitingBot
		{
			get { return !Player.Active.IsCurrent() && SocialManager.ActiveFriend != null && SocialManager.ActiveFriend.isBot; }
		}

		/// <summary>
		/// On the bot's city the wagon's request becomes one the bot asks help for; at home the bot answers
		/// the wagon's offline help request when the wagon is next set up, and the wagons look again at their
		/// help. Helps whose request is gone are forgotten.
		/// </summary>
		public void CreateBotTrainGift(Carriage _carriage)
		{
			if (VisitingBot)
			{
				if (_carriage.TargetRequest != null && !Requests.Contains(_carriage.TargetRequest))
					Requests.Add(_carriage.TargetRequest);
				return;
			}
			string id = _carriage.GetID();
			HelpedCarriageIDs.RemoveAll(h => !OfflineRequests.Contains(h));
			if (Player.Active.IsCurrent() && OfflineRequests.Contains(id) && !HelpedCarriageIDs.Contains(id))
			{
				HelpedCarriageIDs.Add(id);
				SocialManager.SocialData.ForceRefreshGifts();
			}
		}

		/// <summary>
		/// The bot's gift record for one of its wagons: asked while the request is open, sent once filled.
		/// </summary>
		public FriendGift GetBotTrainRequest(Carriage _carriage)
		{
			EntityRailway.Request request = _carriage.TargetRequest;
			if (request == null) return null;
			return new FriendGift
			{
				Id = _carriage.GetID(),
				Sender = SocialManager.james.FaceBookID,
				State = request.IsComplete ? RequestState.Sent : RequestState.Request,
				Items = new[] { request.Item }
			};
		}
	}
}
