/*
 * Shows a port ship's countdown and its gem price to speed it up, refreshed each second by a
 * coroutine that closes the window once the ship arrives; paying speeds the port up and closes the
 * window.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// The countdown of the port's ship and its price in gems to bring it back now.
	/// </summary>
	public class UISpeedUpPort : WindowBase
	{
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private Button nowButton;
		[SerializeField]
		private Text timeText;
		[SerializeField]
		private Text priceText;
		[SerializeField]
		private UIUpgradeButton upgradeButton;

		private EntityPort port;

		public override bool Open(EntityBase _entity)
		{
			// A non-port entity returns false before Open runs, so no buttons are wired.
			port = _entity as EntityPort;
			if (port == null || !Open())
				return false;
			closeButton.onClick.AddListener(() => Close());
			nowButton.onClick.AddListener(() =>
			{
				// The price is computed again at click time, so it follows the current remaining
				// time.
				Payment.Pay(new Item(Player.Current.Items.Gems.id, GamePricing.SpeedUpPrice(port.NextArriveTime)), StatisticTag.SPEED_UP, () =>
				{
					port.SpeedUp();
					Close();
				}, null, port.ViewGameObject);
			});
			upgradeButton.Init(_entity, this);
			StartCoroutine(UpdateTimer());
			return true;
		}

		private IEnumerator UpdateTimer()
		{
			// When arrival is already due, the loop never runs and the window closes at once.
			while (port.SecondsTillArrival > 0)
			{
				timeText.text = port.SecondsTillArrival.SecToTime();
				priceText.text = GamePricing.SpeedUpPrice(port.NextArriveTime).ToString();
				yield return new WaitForSeconds(1f);
			}
			Close();
		}

		public override void OnClose()
		{
			closeButton.onClick.RemoveAllListeners();
			nowButton.onClick.RemoveAllListeners();
		}
	}
}
