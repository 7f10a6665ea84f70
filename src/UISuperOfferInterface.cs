/*
 * Shows a special offer: Show stores the OfferType and opens, OnOpen fills in prices, amount,
 * discount and slider, and Update moves the slider every half second toward
 * SpecialOffers.offertime and closes at zero.
 */
using UnityEngine;
using Mimenia.SDK.GUI;
using UnityEngine.UI;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Tools;

public class UISuperOfferInterface : WindowBase
{
	[SerializeField]
	Button closeButton, buyNowButton;
	[SerializeField]
	Text timeText;
	[SerializeField]
	UITimeSlider slider;
	[SerializeField]
	Text saleValueText;
	[SerializeField]
	Text oldPrice, newPrice, salePercent;

	void BuyDiamondsNow()
	{
		if (myOffer != null && myOffer.myGood != null)
		{
			// Starts the store purchase by the good's tag; the window closes whatever the result.
			IAPWrapper.Purchase(myOffer.myGood.tag);
		}
		else
		{
			Debug.LogError("offer is null");
		}

		Close();
	}

	OfferType myOffer;

	public void Show(OfferType pOffer)
	{
		myOffer = pOffer;

		Open();
	}

	public override void OnOpen()
	{
		buyNowButton.onClick.AddListener(BuyDiamondsNow);
		closeButton.onClick.AddListener(() => Close());


		// The slider starts at the seconds left out of the full offerTime, for example 600 of
		// 3600.
		slider.SetWithoutAnimation(-(int)(Clocks.time - SpecialOffers.offertime), myOffer.offerTime);
		saleValueText.text = myOffer.myGood.amount.ToString();

		oldPrice.text = myOffer.baseGood.price;
		newPrice.text = myOffer.myGood.price;

		salePercent.text = "-" + myOffer.sale + "%";
		base.OnOpen();
	}

	public override void OnClose()
	{
		// The offer is cleared here, so Show must be called before each opening.
		myOffer = null;
		buyNowButton.onClick.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();
		base.OnClose();
	}

	void Update()
	{
		if (_tm > 0)
			_tm -= Time.deltaTime;
		else
		{ 
		_tm = 0.5f;

		// Seconds left are clamped to 0, so the slider never shows a negative value.
		long _time = SpecialOffers.offertime - Clocks.time;
		if (_time <= 0)
		{
					_time = 0;
					Close();
		}

			if (slider.isActiveAndEnabled)
				slider.Value = (int)(_time);
		}
	}

	float _tm = -1;
}
