using System.Collections.Generic;

namespace Mimenia.SDK.Plugins
{
	/// <summary>
	/// Why items came or went, for the statistics.
	/// </summary>
	public enum StatisticTag
	{
		BUY,
		CRAFT_WAGOON,
		FRIEND_HELP_REWARD,
		FRIEND_REWARD,
		HARVEST,
		QUEST,
		RECIPE,
		RECIPE_SPEEDUP,
		SOW_CRAFT,
		SPEED_UP
	}

	/// <summary>
	/// Game statistics: counted events and the user properties sent to analytics.
	/// </summary>
	public static class Statistics
	{
		public static readonly Dictionary<string, int> Counts = new Dictionary<string, int>();

		public static void CityRenamed()
		{
			int c;
			Counts.TryGetValue("city_renamed", out c);
			Counts["city_renamed"] = c + 1;
		}

		public static void SetGender(string _gender)
		{
			Firebase.Analytics.FirebaseAnalytics.SetUserProperty("gender", _gender);
		}

		public static void SetBDate(string _bdate)
		{
			Firebase.Analytics.FirebaseAnalytics.SetUserProperty("bdate", _bdate);
		}
	}
}
