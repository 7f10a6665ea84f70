using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;

namespace Mimenia.SDK
{
	/// <summary>
	/// An item's icon with a count text.
	/// </summary>
	public class ItemPrefab : GUIItem
	{
		public static Color GoodColor = Color.white;
		public static Color BadColor = new Color(1f, 0.3f, 0.3f, 1f);

		[SerializeField]
		protected Image icon;
		[SerializeField]
		protected Text countText;

		public int Id { get; private set; }

		public void Init(int _id, string _count)
		{
			Id = _id;
			icon.sprite = ItemDatabase.instance[_id].icon;
			countText.text = _count;
		}
	}

	/// <summary>
	/// An item icon that shows the item's hint when clicked.
	/// </summary>
	public class ClickableItemPrefab : ItemPrefab
	{
		[SerializeField]
		private Button button;

		void Awake()
		{
			button.onClick.AddListener(OnClick);
		}

		public void OnClick()
		{
			GUIManager.Instance.GetWindow<UIItemHInt>().Init(new Item(Id));
		}
	}
}
