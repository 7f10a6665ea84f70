using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// The port's desk: one BoatBox per request of the shown city's EntityPort, lined up from the box prefab. A tapped
	/// box pays its request's goods and completes it; the last one completed sends the ship.
	/// </summary>
	public class DeskShipController : MonoBehaviour
	{
		public static DeskShipController Instance;

		/// <summary>The reward of the first visit after the port's repair.</summary>
		public List<Item> FirstReward = new List<Item>();

		[SerializeField]
		BoatBox boxPrefab;
		[SerializeField]
		Vector3 boxOffset = new Vector3(1.5f, 0f, 0f);

		readonly List<BoatBox> boxes = new List<BoatBox>();
		EntityPort port;

		void Awake()
		{
			Instance = this;
			Player.OnAfterLoaded += OnLoaded;
		}

		void OnDestroy()
		{
			Player.OnAfterLoaded -= OnLoaded;
			Bind(null);
		}

		void OnLoaded(Player _player, bool _isFirst)
		{
			Bind(Player.Active.Entities.GetEntity<EntityPort>());
		}

		void Bind(EntityPort _port)
		{
			if (port != null)
			{
				port.OnGenerate -= Refresh;
				port.OnShipSend -= Refresh;
			}
			port = _port;
			if (port != null)
			{
				port.OnGenerate += Refresh;
				port.OnShipSend += Refresh;
			}
			Refresh();
		}

		void Refresh()
		{
			int count = port != null ? port.Requests.Length : 0;
			boxPrefab.gameObject.SetActive(false);
			for (int i = boxes.Count; i < count; i++)
			{
				BoatBox box = Instantiate(boxPrefab.gameObject).GetComponent<BoatBox>();
				box.transform.SetParent(boxPrefab.transform.parent, false);
				box.transform.position = boxPrefab.transform.position + boxOffset * i;
				boxes.Add(box);
			}
			for (int i = 0; i < boxes.Count; i++)
			{
				if (i < count)
					boxes[i].Init(this, port.Requests[i]);
				else
					boxes[i].gameObject.SetActive(false);
			}
		}

		public BoatBox GetBox(EntityRailway.Request _request)
		{
			return boxes.Find(b => b.Request == _request && b.gameObject.activeSelf);
		}

		/// <summary>Pays the box's goods (the payment refuses without them) and completes its request.</summary>
		internal void Pay(BoatBox _box)
		{
			EntityRailway.Request request = _box.Request;
			if (port == null || request == null || request.IsComplete || !Player.Active.IsCurrent())
				return;
			Payment.Pay(request.Item, StatisticTag.QUEST, () =>
			{
				request.IsComplete = true;
				port.TrySendShip();
			}, null, _box.gameObject);
		}
	}
}
