using UnityEngine;

namespace Mimenia.SDK
{
	public enum Icons
	{
		people,
		basket
	}

	public static class IconsExtensions
	{
		/// <summary>
		/// The sprite named "icon_" + the icon's name.
		/// </summary>
		public static Sprite GetSprite(this Icons _icon)
		{
			return DataManager.GetSprite("icon_" + _icon);
		}
	}
}
