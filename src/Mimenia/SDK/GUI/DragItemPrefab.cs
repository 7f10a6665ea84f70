using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Mimenia.SDK.Entities;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// An item of a feed window that is dragged onto the map: the objects under the pointer during
	/// the drag are offered to the window; at the end the drop target under the pointer is found.
	/// </summary>
	public class DragItemPrefab : GUIItem, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
	{
		[SerializeField]
		protected Image image;
		[SerializeField]
		protected Text needLevelText;
		[SerializeField]
		protected Text countText;

		protected EntityCategory category;
		protected int myId;
		protected bool showHint = true;
		protected bool isDrug;
		public bool Active = true;

		private Vector3 startPosition;

		/// <summary>
		/// The target of the last drop, null when it fell on no IDropTarget.
		/// </summary>
		public GameObject DropTarget { get; private set; }

		protected void SetStartPosition()
		{
			startPosition = image.transform.localPosition;
		}

		protected void Discolor(bool _active)
		{
			image.material = _active ? null : Materials.Get(MaterialType.Grayscale);
		}

		protected virtual void ShowHint()
		{
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!Active)
				return;
			isDrug = true;
			UIFeedBase feed = GetComponentInParent<UIFeedBase>();
			if (feed != null)
				feed.ItemDragBegin();
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!isDrug)
				return;
			image.transform.position = eventData.position;
			UIFeedBase feed = GetComponentInParent<UIFeedBase>();
			if (feed != null)
				feed.ItemDrag(eventData.hovered, myId);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (!isDrug)
				return;
			isDrug = false;
			DropTarget = null;
			foreach (GameObject go in eventData.hovered)
			{
				IDropTarget target = go.GetComponent<IDropTarget>();
				if (target == null)
					continue;
				DropTarget = target.GetTarget();
				if (target.GetAnimator() != null)
					target.GetAnimator().SetTrigger(target.GetAnimatorDropTriggerName());
				break;
			}
			image.transform.localPosition = startPosition;
			UIFeedBase feed = GetComponentInParent<UIFeedBase>();
			if (feed != null)
				feed.ItemDragEnd();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}
	}
}
