using System;

namespace Mimenia.SDK.Tools
{
	/// <summary>
	/// The game clock in whole seconds: real UTC Unix time plus an Offset that the host or tests may move.
	/// </summary>
	public static class Clocks
	{
		public static long Offset;

		public static long UnixTime
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}

		public static long time
		{
			get { return UnixTime + Offset; }
		}

		/// <summary>
		/// "1:05:09" for an hour or more, "05:09" below; negative counts as 0.
		/// </summary>
		public static string SecToTime(this int _seconds)
		{
			int s = Math.Max(0, _seconds);
			if (s >= 3600) return string.Format("{0}:{1:00}:{2:00}", s / 3600, s / 60 % 60, s % 60);
			return string.Format("{0:00}:{1:00}", s / 60, s % 60);
		}

		public static string SecToTime(this float _seconds)
		{
			return ((int)Math.Ceiling(_seconds)).SecToTime();
		}
	}
}
