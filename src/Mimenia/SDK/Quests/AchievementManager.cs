/*
 * Reads the achievement list from the data and adds to its progress on every item update of the
 * current player. It also saves and loads each achievement's progress and level by name through
 * the player data subscriptions. Updates, saves and loads for any other player are ignored.
 */
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// The achievements (data key "achievements"), counted from the own city's item updates and saved
	/// with the player.
	/// </summary>
	public class AchievementManager : MonoBehaviour
	{
		public static AchievementManager Instance;

		public List<Achievement> Achivements = new List<Achievement>();
		[Tooltip("Уровень игрока, с которого доступны достижения")]
		public int AppearLevel = 1;

		private void Awake()
		{
			Instance = this;
			DataSections.Read("achievements", this);
			PlayerItems.ItemsUpdatedEventGlobal += OnItemsUpdated;
			PlayerData.SerializationSubscribe("achievements", Save, Load);
		}

		private void OnDestroy()
		{
			PlayerItems.ItemsUpdatedEventGlobal -= OnItemsUpdated;
		}

		private void OnItemsUpdated(Player _player, int _id, int _delta, StatisticTag _tag)
		{
			if (!_player.IsCurrent()) return;
			foreach (Achievement a in Achivements)
				a.Count(_id, _delta, _tag);
		}

		private JsonObject Save(Player _player)
		{
			// Any player but the current one gets null.
			if (!_player.IsCurrent()) return null;
			JsonObject data = new JsonObject();
			foreach (Achievement a in Achivements)
				data[a.name] = new JsonObject { { "p", a.progress }, { "l", a.level } };
			return data;
		}

		private void Load(Player _player, JsonObject _data)
		{
			if (!_player.IsCurrent()) return;
			foreach (Achievement a in Achivements)
			{
				// A missing save, or a name absent from it, resets that achievement to progress 0,
				// level 0.
				JsonObject state = _data == null ? null : _data[a.name] as JsonObject;
				a.progress = state == null ? 0 : state.Get("p", 0);
				a.level = state == null ? 0 : state.Get("l", 0);
			}
		}
	}
}
