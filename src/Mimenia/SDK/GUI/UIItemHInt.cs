using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Items;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// A hint over the other windows: an item's icon, name and the count owned.
	/// </summary>
	public class UIItemHInt : WindowBase
	{
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Text nameText;
		[SerializeField]
		private Text countText;
		[SerializeField]
		private Button closeButton;

		public void Init(Item _item)
		{
			settings = WindowSettings.Secondary;
			Open();
			icon.sprite = _item.Data.icon;
			nameText.text = _item.name.CapitalLocalize();
			countText.text = Player.Current.Items.ItemCount(_item.id).ToString();
			closeButton.onClick.RemoveAllListeners();
			closeButton.onClick.AddListener(() => Close(false));
		}
	}
}
