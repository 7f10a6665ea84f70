using System;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// Asks to confirm an action: the question is the localised tag; OK or cancel closes the
	/// window and runs the matching action.
	/// </summary>
	public class UIConfirmAction : WindowBase
	{
		[SerializeField]
		private Text questionText;
		[SerializeField]
		private Button okButton;
		[SerializeField]
		private Button cancelButton;

		public void Init(Action _ok, Action _cancel, string _tag)
		{
			questionText.text = _tag.Localize();
			okButton.onClick.RemoveAllListeners();
			cancelButton.onClick.RemoveAllListeners();
			okButton.onClick.AddListener(() => Answer(_ok));
			cancelButton.onClick.AddListener(() => Answer(_cancel));
		}

		private void Answer(Action _action)
		{
			Close();
			if (_action != null)
				_action();
		}
	}
}
