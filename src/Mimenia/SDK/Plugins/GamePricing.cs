using System;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tools;

namespace Mimenia.SDK.Plugins
{
	/// <summary>
	/// Gem prices of speed-ups: one gem per started 10 minutes left, none when no time is left.
	/// </summary>
	public static class GamePricing
	{
		const int SecondsPerGem = 600;

		public static event Action PriceCalculationModified;

		public static int SpeedUpPrice(long _finishTime)
		{
			return PriceOfSeconds(_finishTime - Clocks.time);
		}

		public static int SpeedUpPrice(ComponentJobQueueData _jobs)
		{
			EntityJob job = _jobs == null ? null : _jobs.GetCurrentJob();
			return job == null ? 0 : PriceOfSeconds(job.Timer);
		}

		static int PriceOfSeconds(long _seconds)
		{
			return _seconds <= 0 ? 0 : (int)((_seconds + SecondsPerGem - 1) / SecondsPerGem);
		}
	}
}
