using System;

namespace Mimenia.SDK.Tools
{
	public enum Easing
	{
		linear,
		easeOutElastic
	}

	public static class EasingExtensions
	{
		/// <summary>
		/// The eased value for progress t in 0..1.
		/// </summary>
		public static float Evaluate(this Easing _easing, float t)
		{
			if (_easing == Easing.easeOutElastic && t > 0f && t < 1f)
				return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
			return t;
		}
	}
}
