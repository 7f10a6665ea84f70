using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Entities;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// Holds the windows (its children, found by type), knows which are open and runs queued actions
	/// once no primary window is open.
	/// </summary>
	public class GUIManager : MonoBehaviour
	{
		public enum SpriteMode
		{
			Normal,
			Additive
		}

		public static GUIManager Instance;
		/// <summary>
		/// When set, a window opened from another one does not reopen it on close.
		/// </summary>
		public static bool DisableReopenParentWindow;

		public static event Action<WindowBase> OnWindowOpened;
		public static event Action<WindowBase> OnWindowClosed;

		private readonly List<WindowBase> opened = new List<WindowBase>();
		private readonly Queue<Action> queue = new Queue<Action>();

		void Awake()
		{
			Instance = this;
		}

		public static void ToggleSpriteMode(Image[] _images, SpriteMode _mode)
		{
			foreach (Image image in _images)
			{
				if (image != null)
					image.material = _mode == SpriteMode.Additive ? Materials.Get(MaterialType.Additive) : null;
			}
		}

		public T GetWindow<T>() where T : WindowBase
		{
			return GetComponentInChildren<T>(true);
		}

		public bool OpenWindow<T>(EntityBase _entity) where T : WindowBase
		{
			return GetWindow<T>().Open(_entity);
		}

		/// <summary>
		/// Opens the window now when no primary window is open, else after the open ones close.
		/// </summary>
		public void OpenWindowQueued<T>(EntityBase _entity) where T : WindowBase
		{
			CallInQueue(() => OpenWindow<T>(_entity));
		}

		public void CallInQueue(Action _action)
		{
			if (AnyWindowsOpened(true, false))
				queue.Enqueue(_action);
			else
				_action();
		}

		/// <summary>
		/// Whether a window is open; secondary windows are skipped with _skipSecondary, windows that
		/// leave the quest list shown with _onlyHidingQuests.
		/// </summary>
		public bool AnyWindowsOpened(bool _skipSecondary, bool _onlyHidingQuests)
		{
			foreach (WindowBase w in opened)
			{
				if (_skipSecondary && WindowSettingsHelper.IsSecondary(w.Settings))
					continue;
				if (_onlyHidingQuests && !WindowSettingsHelper.HideQuests(w.Settings))
					continue;
				return true;
			}
			return false;
		}

		public void CloseAllWindows(bool _animate)
		{
			foreach (WindowBase w in opened.ToArray())
				w.Close(_animate);
		}

		/// <summary>
		/// A primary window closes every other open window.
		/// </summary>
		internal void Opening(WindowBase _window)
		{
			opened.Add(_window);
			if (WindowSettingsHelper.IsSecondary(_window.Settings))
				return;
			foreach (WindowBase w in opened.ToArray())
			{
				if (w != _window)
					w.Close(false);
			}
		}

		internal void Opened(WindowBase _window)
		{
			if (OnWindowOpened != null)
				OnWindowOpened(_window);
		}

		internal void Closed(WindowBase _window)
		{
			opened.Remove(_window);
			if (OnWindowClosed != null)
				OnWindowClosed(_window);
			while (queue.Count > 0 && !AnyWindowsOpened(true, false))
				queue.Dequeue()();
		}
	}
}
