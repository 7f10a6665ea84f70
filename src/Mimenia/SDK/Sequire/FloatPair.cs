/*
 * A serializable pair of float bounds, Min and Max.
 */
using System;

namespace Mimenia.SDK.Sequire
{
	[Serializable]
	public struct FloatPair
	{
		public float Min;
		public float Max;

		public FloatPair(float min, float max)
		{
			Min = min;
			Max = max;
		}
	}
}
