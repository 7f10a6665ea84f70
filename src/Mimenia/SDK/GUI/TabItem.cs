using System;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// A tab button: icon, localised label, background sprite and a selected state; a click passes
	/// its index on.
	/// </summary>
	public class TabItem : MonoBehaviour
	{
		public Image tabImage;
		[SerializeField]
		private Image iconImage;
		[SerializeField]
		private Text label;
		[SerializeField]
		private Button button;
		[SerializeField]
		private GameObject selectedMark;

		private int index;
		private Action<int> onClick;

		public void Init(Sprite _icon, string _name, Sprite _tabSprite, bool _selected, int _index, Action<int> _onClick)
		{
			iconImage.sprite = _icon;
			label.text = _name.Localize();
			tabImage.sprite = _tabSprite;
			selectedMark.SetActive(_selected);
			index = _index;
			onClick = _onClick;
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(OnClick);
		}

		public void OnClick()
		{
			if (onClick != null)
				onClick(index);
		}
	}
}
