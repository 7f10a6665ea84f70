using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// A cargo box on the port's desk, one a request; a tap pays the goods it asks.
	/// </summary>
	public class BoatBox : MonoBehaviour, IClickable
	{
		DeskShipController desk;

		public EntityRailway.Request Request { get; private set; }

		public void Init(DeskShipController _desk, EntityRailway.Request _request)
		{
			desk = _desk;
			Request = _request;
			gameObject.SetActive(true);
		}

		public void OnTap()
		{
			desk.Pay(this);
		}
	}
}
