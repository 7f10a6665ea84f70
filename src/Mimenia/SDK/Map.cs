using System.Collections;
using Mimenia.SDK.Entities;
using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// The city map: knows the object being dragged; marks the area nodes under each shown entity (its map size on
	/// the ground) with its view; and once a city has loaded and its colliders are on (a frame later) tells the map
	/// objects so.
	/// </summary>
	public class Map : MonoBehaviour
	{
		public static Map instance;

		[System.NonSerialized]
		public MapObject CurrenltyDragged;

		void Awake()
		{
			instance = this;
			Player.OnAfterLoaded += OnLoaded;
			EntityBase.OnEntityVisibility += OnVisibility;
		}

		void OnDestroy()
		{
			Player.OnAfterLoaded -= OnLoaded;
			EntityBase.OnEntityVisibility -= OnVisibility;
		}

		void OnLoaded(Player _player, bool _isFirst)
		{
			StartCoroutine(ActivateColliders());
		}

		IEnumerator ActivateColliders()
		{
			yield return null;
			MapObject.AllCollidersActivated();
		}

		void OnVisibility(EntityView _view, bool _shown)
		{
			ComponentMapObjectData d = _view.Entity.GetData<ComponentMapObjectData>();
			if (d == null || AreaManager.instance == null)
				return;
			Vector3 c = _view.transform.position, half = d.MapSize * 0.5f;
			foreach (Area a in AreaManager.instance.AllAreas)
				foreach (GridNode n in a.Nodes)
				{
					Vector3 p = (Vector3)n.position;
					if (_shown && Mathf.Abs(p.x - c.x) < half.x && Mathf.Abs(p.z - c.z) < half.z)
						n.mapObject = _view;
					else if (!_shown && n.mapObject == (object)_view)
						n.mapObject = null;
				}
		}
	}
}
