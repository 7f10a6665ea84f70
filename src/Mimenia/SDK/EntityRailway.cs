using System;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Something on the map that reacts to a tap itself (the game's input calls OnTap).
	/// </summary>
	public interface IClickable
	{
		void OnTap();
	}

	/// <summary>
	/// The railway: open from its Level on; its trains are the city's EntityTrain entities.
	/// </summary>
	public class EntityRailway : EntityBase
	{
		[SerializeField]
		int Level = 1;

		public bool IsAvailible
		{
			get { return Level <= Player.level; }
		}

		public EntityTrain[] Trains
		{
			get { return Player.Entities.GetEntities<EntityTrain>().ToArray(); }
		}

		/// <summary>
		/// One request of a train wagon (or a ship box): the goods asked (Item), the rewards, and whether it is done.
		/// </summary>
		public class Request
		{
			public Item Item { get; set; }
			public bool IsComplete { get; set; }
			public Item[] Rewards = new Item[0];
			public QuestInfo BaseQuest;

			public Request()
			{
			}

			public Request(QuestInfo _quest)
			{
				BaseQuest = _quest;
				if (_quest.tasks.Count > 0) Item = _quest.tasks[0].Item;
				Rewards = _quest.rewards.ToArray();
			}

			public Request(JsonObject _data) : this(new QuestInfo(_data.Get("q", new JsonObject())))
			{
				IsComplete = _data.Get("c", false);
				if (!_data.ContainsKey("q")) BaseQuest = null;
			}

			public JsonObject Serialize()
			{
				var r = new JsonObject();
				if (BaseQuest != null) r["q"] = BaseQuest.Serialize();
				r["c"] = IsComplete;
				return r;
			}
		}
	}

	/// <summary>
	/// The city's name sign; a tap opens the renaming window.
	/// </summary>
	public class EntityCityBillboard : EntityBase
	{
		public event Action<string> OnNameChanged;
		string cityName;

		public bool IsDefaultName
		{
			get { return string.IsNullOrEmpty(cityName); }
		}

		protected override void Init()
		{
			base.Init();
			GetData<ComponentMapObjectData>().OnSelectFirst += _isCurrent =>
			{
				if (!_isCurrent) return false;
				BillboardInterface.Show();
				return true;
			};
		}

		protected override void OnViewEnable()
		{
			base.OnViewEnable();
			ShowName();
		}

		public void SetCityName(string _name)
		{
			cityName = _name;
			ShowName();
			if (OnNameChanged != null) OnNameChanged(_name);
		}

		void ShowName()
		{
			var text = GetViewComponentInChildren<UnityEngine.UI.Text>();
			if (text) text.text = IsDefaultName ? Language.Get("city_name") : cityName;
		}

		public override JsonObject Serialize()
		{
			JsonObject r = base.Serialize();
			if (!IsDefaultName) r["n"] = cityName;
			return r;
		}

		public override void Deserialize(JsonObject _data)
		{
			base.Deserialize(_data);
			cityName = _data.Get("n", cityName);
			ShowName();
		}
	}
}
