using System;
using UnityEngine;
using Mimenia.SDK.Entities;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// Per-window flags: a secondary window opens over the others without closing them; a window
	/// with HideQuests hides the active quest list while open.
	/// </summary>
	[Flags]
	public enum WindowSettings
	{
		None = 0,
		Secondary = 1,
		HideQuests = 2
	}

	public static class WindowSettingsHelper
	{
		public static bool IsSecondary(WindowSettings _settings)
		{
			return (_settings & WindowSettings.Secondary) != 0;
		}

		public static bool HideQuests(WindowSettings _settings)
		{
			return (_settings & WindowSettings.HideQuests) != 0;
		}
	}

	/// <summary>
	/// A window: a child object of the GUIManager, active only while open.
	/// </summary>
	public class WindowBase : MonoBehaviour
	{
		[SerializeField]
		protected WindowSettings settings = WindowSettings.HideQuests;
		public float AnimationTime = 0.3f;
		[NonSerialized]
		public bool isLoading;

		public event Action OnThisClosed;

		public bool IsOpened { get; private set; }
		public WindowSettings Settings { get { return settings; } }

		protected virtual void Awake()
		{
		}

		/// <summary>
		/// False when already open or refused by TryOpen. A primary window closes the other open
		/// windows first.
		/// </summary>
		public bool Open()
		{
			if (IsOpened || !TryOpen())
				return false;
			IsOpened = true;
			GUIManager.Instance.Opening(this);
			gameObject.SetActive(true);
			OnOpen();
			GUIManager.Instance.Opened(this);
			return true;
		}

		public virtual bool Open(EntityBase _entity)
		{
			return Open();
		}

		public void Close(bool _animate = true)
		{
			if (!IsOpened || !TryClose())
				return;
			OnClose();
			IsOpened = false;
			gameObject.SetActive(false);
			if (OnThisClosed != null)
				OnThisClosed();
			GUIManager.Instance.Closed(this);
		}

		public static T Open<T>() where T : WindowBase
		{
			T window = GUIManager.Instance.GetWindow<T>();
			window.Open();
			return window;
		}

		public static void Close<T>() where T : WindowBase
		{
			GUIManager.Instance.GetWindow<T>().Close();
		}

		/// <summary>
		/// The window or window element of that type among the GUIManager's children.
		/// </summary>
		public static T GetElement<T>() where T : Component
		{
			return GUIManager.Instance.GetComponentInChildren<T>(true);
		}

		protected virtual bool TryOpen()
		{
			return true;
		}

		protected virtual bool TryClose()
		{
			return true;
		}

		public virtual void OnOpen()
		{
		}

		public virtual void OnClose()
		{
		}
	}
}
