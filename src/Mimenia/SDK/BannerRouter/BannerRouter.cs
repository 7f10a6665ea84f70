using System.Collections.Generic;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Networking;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK.BannerRouter
{
	public enum RouterEvent
	{
		SEX,
		BDATE
	}

	/// <summary>
	/// Does what a banner asks when clicked: ACTION "gems"/"coins" opens the bank on that tab, "offer"
	/// shows the special offer. Profile events kept here choose banners.
	/// </summary>
	public static class BannerRouter
	{
		public static readonly Dictionary<RouterEvent, string> Events = new Dictionary<RouterEvent, string>();

		public static void SetEvent(RouterEvent _event, string _value)
		{
			Events[_event] = _value;
		}

		public static void click(LoadedFile _file)
		{
			if (_file == null) return;
			switch (_file.GetValue(FileParam.ACTION))
			{
				case "gems":
					UIBank.ShowGem(StatisticTag.BUY);
					break;
				case "coins":
					UIBank.ShowCoin(StatisticTag.BUY);
					break;
				case "offer":
					SpecialOffers.ShowOffer();
					break;
				default:
					Debug.LogWarning("Banner without action: " + _file.GetValue(FileParam.DESCR));
					break;
			}
		}
	}
}
