/*
 * Shows the storage-full window through GUIManager; the close button is hooked on each open and
 * unhooked on each close, so listeners never pile up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// Tells the player the storage is full.
	/// </summary>
	public class UIExtendStorageInterface : WindowBase
	{
		[SerializeField]
		private Button closeButton;

		public static void Show()
		{
			GUIManager.Instance.GetWindow<UIExtendStorageInterface>().Open();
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
