/*
 * Shows tourists' arrival or departure countdown for an EntityPortPlane. While an arrival is
 * pending it offers a paid speed-up using the serialized speedUpPrice; otherwise the button is
 * hidden and the departure text is shown. A coroutine refreshes the time each second and closes
 * the window when it runs out.
 */
using System.Collections;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Items;

public class UITouristsTimerWindow : Mimenia.SDK.GUI.WindowBase
{
	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private Button couseNowButton;

	[SerializeField]
	private Text timeText;

	[SerializeField]
	private Text speedUpPriceText;

	[SerializeField]
	private Item speedUpPrice;

	[SerializeField]
	private Text arriveText;

	[SerializeField]
	private string arrive_tag = "tourists_will_arrive";

	[SerializeField]
	private string depart_tag = "tourists_will_depart";

	EntityPortPlane entityPortPlane;

	private void CouseBoatNow()
	{
		// The speed-up applies only if the plane is still pending and has an arrival time; the
		// window closes either way.
		if (!entityPortPlane.Airplane.available && entityPortPlane.ArriveTime > 0)
		{
			entityPortPlane.SpeedUp();
		}

		Close();
	}

	private IEnumerator UpdateTimer()
	{
		// With neither time set (the plane landing after a speed-up) it waits a frame.
		while (this.enabled)
		{
			// Arrival takes priority: departure time is shown only when no arrival time is set.
			if (entityPortPlane.ArriveTime > 0)
			{
				timeText.text = Clocks.SecToTime(entityPortPlane.SecondsTillArrival);
				if (entityPortPlane.SecondsTillArrival <= 0) Close();
				yield return new WaitForSeconds(1f);
			}
			else
			if (entityPortPlane.DepartureTime > 0)
			{
				timeText.text = Clocks.SecToTime(entityPortPlane.SecondsTillDeparture);
				if (entityPortPlane.SecondsTillDeparture <= 0) Close();
				yield return new WaitForSeconds(1f);
			}
			else
				yield return null;
		}
	}

	public override bool Open(Mimenia.SDK.Entities.EntityBase _entity)
	{
		entityPortPlane = _entity as EntityPortPlane;
		if (entityPortPlane == null) return false;

		Open();

		closeButton.onClick.AddListener(() => Close());

		// The mode is chosen once at opening, so the button stays as it was even if the plane
		// lands while the window is open.
		if (entityPortPlane.ArriveTime > 0)
		{
			couseNowButton.gameObject.SetActive(true);
			couseNowButton.onClick.AddListener(() =>
		{
			// Payment runs CouseBoatNow only on success, passing the entity's view object to the
			// payment call.
			Payment.Pay(speedUpPrice, StatisticTag.SPEED_UP, CouseBoatNow, null, entityPortPlane.ViewGameObject);
		});
			arriveText.text = arrive_tag.Localize();

			speedUpPriceText.text = speedUpPrice.Count.ToString();
		}
		else
		{
			couseNowButton.gameObject.SetActive(false);
			arriveText.text = depart_tag.Localize();
		}

		StartCoroutine(UpdateTimer());
		return true;
	}

	public override void OnClose()
	{
		base.OnClose();
		// Removes the listeners Open added, so reopening doesn't stack handlers.
		couseNowButton.onClick.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();
	}
}
