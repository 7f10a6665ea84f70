using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Entities;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// The window of a producing entity: its recipes to drag onto entities to sow them, and the
	/// basket to drag onto entities to harvest them.
	/// </summary>
	public class UIFeedBase : WindowBase
	{
		public struct FeedUIResult
		{
			public Sprite HarvestSprite;
		}

		[SerializeField]
		protected GUIList items;
		[SerializeField]
		protected SowItemPrefab basket;

		protected ComponentJobQueueData targetJob;
		protected EntityBase target;
		protected bool IsDragging;
		protected float lastZoom = -1;
		private List<GameObject> hovered = new List<GameObject>();

		/// <summary>
		/// Lists the entity's recipes and shows the basket.
		/// </summary>
		public override bool Open(EntityBase _entity)
		{
			ComponentJobQueueData job = _entity != null ? _entity.GetData<ComponentJobQueueData>() : null;
			if (job == null || !Open())
				return false;
			target = _entity;
			targetJob = job;
			EntityCategory cat = _entity.EntityData.Category;
			items.Clear();
			int i = 0;
			foreach (ItemCraftData recipe in job.Settings.RecipeList)
				((SowItemPrefab)items.getElement(i++)).Init(recipe, cat);
			FeedUIResult info = new FeedUIResult();
			SetUIInfo(ref info);
			basket.Init(info.HarvestSprite, cat);
			items.gameObject.SetActive(true);
			basket.gameObject.SetActive(true);
			return true;
		}

		protected void HidePanelAndItems()
		{
			items.gameObject.SetActive(false);
			basket.gameObject.SetActive(false);
		}

		protected virtual void SetUIInfo(ref FeedUIResult _info)
		{
		}

		protected virtual void ReciepeDragEnd()
		{
			IsDragging = false;
		}

		protected virtual bool DragHandle(GameObject _object, int _reciepeId)
		{
			return false;
		}

		internal void ItemDragBegin()
		{
			IsDragging = true;
			hovered.Clear();
		}

		/// <summary>
		/// Hands on each object the pointer enters (not under it at the drag's last move) until one takes it.
		/// </summary>
		internal void ItemDrag(List<GameObject> _hovered, int _reciepeId)
		{
			foreach (GameObject go in _hovered)
			{
				if (!hovered.Contains(go) && DragHandle(go, _reciepeId))
					break;
			}
			hovered = new List<GameObject>(_hovered);
		}

		internal void ItemDragEnd()
		{
			UIEventManager.ReciepeDragEnd();
			ReciepeDragEnd();
		}
	}
}
