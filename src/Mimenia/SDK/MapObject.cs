using System;
using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// An entity's presence on the map (what is dragged); data is the map object data of the entity whose view it is on.
	/// </summary>
	public class MapObject : MonoBehaviour
	{
		public static event Action OnAllCollidersActivated;

		ComponentMapObjectData cached;

		public ComponentMapObjectData data
		{
			get
			{
				EntityView view = cached == null ? GetComponentInParent<EntityView>() : null;
				if (view != null && view.Entity != null)
					cached = view.Entity.GetData<ComponentMapObjectData>();
				return cached;
			}
		}

		internal static void AllCollidersActivated()
		{
			if (OnAllCollidersActivated != null)
				OnAllCollidersActivated();
		}
	}
}
