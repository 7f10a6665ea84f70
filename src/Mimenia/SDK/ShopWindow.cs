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
		[SerializeField]
		private Button closeButton;

		public EntityCategory Category { get; private set; }

		public static void Show(EntityCategory _category)
		{
			ShopWindow window = GUIManager.Instance.GetWindow<ShopWindow>();
			window.Category = _category;
			window.Open();
			window.titleText.text = _category.ToString().Localize();
		}

		public override void OnOpen()
		{
			closeButton.onClick.AddListener(() => Close());
		}

		public override void OnClose()
		{
			closeButton.onClick.RemoveAllListeners();
		}
	}
}
