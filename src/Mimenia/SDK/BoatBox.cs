using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// A cargo box on the port's desk: shows the goods its request asks and whether it is done; a tap pays them.
	/// </summary>
	public class BoatBox : MonoBehaviour, IClickable
	{
		public SpriteRenderer Icon;
		public GameObject DoneMark;

		DeskShipController desk;

		public EntityRailway.Request Request { get; private set; }

		public void Init(DeskShipController _desk, EntityRailway.Request _request)
		{
			desk = _desk;
			Request = _request;
			if (Icon != null && _request.Item != null)
				Icon.sprite = _request.Item.Data.icon;
			if (DoneMark != null)
				DoneMark.SetActive(_request.IsComplete);
			gameObject.SetActive(true);
		}

		public void OnTap()
		{
			desk.Pay(this);
		}
	}
}
