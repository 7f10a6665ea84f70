using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;

namespace Mimenia.SDK
{
	/// <summary>
	/// The building shop, opened on one category.
	/// </summary>
	public class ShopWindow : WindowBase
	{
		[SerializeField]
		private Text titleText;

		public static void Show(EntityCategory _category)
		{
			ShopWindow window = GUIManager.Instance.GetWindow<ShopWindow>();
			window.Open();
			window.titleText.text = _category.ToString().Localize();
		}
	}
}
