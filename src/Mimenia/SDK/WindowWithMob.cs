using UnityEngine;
using Mimenia.SDK.GUI;

namespace Mimenia.SDK
{
	/// <summary>
	/// A window with a character model beside it.
	/// </summary>
	public class WindowWithMob : WindowBase
	{
		[SerializeField]
		protected GameObject mobParent;

		public void ShowMob()
		{
			mobParent.SetActive(true);
		}
	}
}
