/*
 * Fills the one UIDialog window found under GUIManager with a title, a text, a price row and at
 * most one blue and one red button, wiring each button to Press. Press closes the dialog before it
 * runs the chosen action. The close button is wired to the ButtonInfo that carries the OnClose
 * mark.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Items;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// A question with a title, a text, a price and buttons. A button closes the dialog and then
	/// runs its action; closing by the close button runs the action of the button marked _onClose.
	/// </summary>
	public class UIDialog : WindowBase
	{
		public enum ButtonType
		{
			Blue,
			Red
		}

		public class ButtonInfo
		{
			public string Text;
			public Action Action;
			public ButtonType Type;
			public bool OnClose;

			public ButtonInfo(string _text, Action _action, ButtonType _type, bool _onClose = false)
			{
				Text = _text;
				Action = _action;
				Type = _type;
				OnClose = _onClose;
			}
		}

		[SerializeField]
		private Text titleText;
		[SerializeField]
		private Text messageText;
		[SerializeField]
		private GUIList priceList;
		[SerializeField]
		private Button blueButton;
		[SerializeField]
		private Button redButton;
		[SerializeField]
		private Button closeButton;

		public static void Show(string _title, string _text, List<Item> _price, ButtonInfo[] _buttons)
		{
			UIDialog dialog = GUIManager.Instance.GetWindow<UIDialog>();
			dialog.Open();
			dialog.titleText.text = _title;
			dialog.messageText.text = _text;
			dialog.priceList.Clear();
			// A null price list leaves the row empty; each entry shows its item id and its count
			// as text.
			for (int i = 0; _price != null && i < _price.Count; i++)
			{
				((ItemPrefab)dialog.priceList.getElement(i)).Init(_price[i].id, _price[i].Count.ToString());
			}
			// Both buttons start hidden, so only the types named in _buttons appear; two infos of
			// the same type share one button, and the later one's label and action win because its
			// listeners are reset.
			dialog.blueButton.gameObject.SetActive(false);
			dialog.redButton.gameObject.SetActive(false);
			foreach (ButtonInfo info in _buttons)
			{
				Button button = info.Type == ButtonType.Blue ? dialog.blueButton : dialog.redButton;
				button.gameObject.SetActive(true);
				Text label = button.GetComponentInChildren<Text>();
				if (label != null)
					label.text = info.Text;
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() => dialog.Press(info));
			}
			dialog.closeButton.onClick.RemoveAllListeners();
			// Array.Find takes the first info marked OnClose; when none is marked, onClose is null
			// and the close button only closes the dialog.
			ButtonInfo onClose = Array.Find(_buttons, b => b.OnClose);
			dialog.closeButton.onClick.AddListener(() => dialog.Press(onClose));
		}

		private void Press(ButtonInfo _button)
		{
			Close();
			if (_button != null && _button.Action != null)
				_button.Action();
		}
	}
}
