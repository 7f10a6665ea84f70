using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Tools;

namespace Mimenia.SDK
{
	/// <summary>
	/// The main screen's panel; it shows the special offer button with the offer's time left.
	/// </summary>
	public class UIMainInterface : MonoBehaviour
	{
		public static UIMainInterface MainInterface;

		public Button offerButton;
		public Text offerTimeText;

		void Awake()
		{
			MainInterface = this;
		}

		public void UpdateOfferTime(long _secondsLeft)
		{
			offerTimeText.text = ((int)_secondsLeft).SecToTime();
		}

		public void RefreshOfferButton(bool _show)
		{
			offerButton.gameObject.SetActive(_show);
		}
	}
}
