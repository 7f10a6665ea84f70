using UnityEngine;
using Mimenia.SDK.Entities;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// An element of a GUIList.
	/// </summary>
	public class GUIItem : MonoBehaviour
	{
	}

	/// <summary>
	/// An element of a PooledScrollPanel: it is given its data and rebuilds itself when shown.
	/// </summary>
	public interface IPooledScrollPanelItem
	{
		object Data { get; set; }
		void OnShow();
		void OnHide();
		GameObject gameObject { get; }
		Transform transform { get; }
	}

	/// <summary>
	/// Something a dragged item can be dropped on.
	/// </summary>
	public interface IDropTarget
	{
		GameObject GetTarget();
		Animator GetAnimator();
		string GetAnimatorDropTriggerName();
	}

	/// <summary>
	/// A window that works on some entities.
	/// </summary>
	public interface ITargetedWindow
	{
		EntityBase[] GetTargets();
	}
}
