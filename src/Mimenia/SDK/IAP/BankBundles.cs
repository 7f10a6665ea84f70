using System;
using System.Collections.Generic;

namespace Mimenia.SDK.IAP
{
	public enum bankPromoIcons
	{
		None = 0,
		BEST,
		HIT,
		HOT,
		NEW
	}

	/// <summary>
	/// The bundles sold for real money (data key "bank"), and how much the player has paid so far (kept in
	/// the own city's save).
	/// </summary>
	public static class BankBundles
	{
		[Serializable]
		private class Section
		{
			public List<VirtualGood> list = new List<VirtualGood>();
		}

		private static List<VirtualGood> _list;

		public static int BuySum;

		public static List<VirtualGood> list
		{
			get
			{
				if (_list == null)
				{
					Section section = new Section();
					DataSections.Read("bank", section);
					_list = section.list;
				}
				return _list;
			}
		}

		/// <summary>
		/// By the bundle's tag, with or without the store suffix (the bundle identifier).
		/// </summary>
		public static VirtualGood getByTag(string _tag)
		{
			return list.Find(g => g._tag == _tag || g.tag == _tag);
		}
	}

	public static class Bank
	{
		public static void Buy(VirtualGood _good)
		{
			if (_good == null || !_good.canPurchase) return;
			IAPWrapper.Purchase(_good.tag);
		}
	}
}
