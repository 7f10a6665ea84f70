using System;

namespace Mimenia.SDK
{
	/// <summary>
	/// Interface events that objects outside the windows follow.
	/// </summary>
	public static class UIEventManager
	{
		/// <summary>
		/// A dragged recipe was let go.
		/// </summary>
		public static event Action onReciepeDragEnd;

		public static void ReciepeDragEnd()
		{
			if (onReciepeDragEnd != null)
				onReciepeDragEnd();
		}
	}
}
