using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	public enum EntityState
	{
		IDLE,
		WALK
	}

	/// <summary>
	/// The entity keeps its behaviour (OnViewEnable/OnViewDisable) in a friend's city too.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class EntityFriendKeepBehaviourAttribute : Attribute
	{
	}

	/// <summary>
	/// A view component told which entity it shows.
	/// </summary>
	public interface IEntityView
	{
		void Init(EntityBase _entity, EntityData _data);
	}

	/// <summary>
	/// The component on an entity's view object that links it to its entity.
	/// </summary>
	public class EntityView : MonoBehaviour
	{
		[NonSerialized]
		public EntityBase Entity;
		[NonSerialized]
		internal bool ready;

		void OnEnable()
		{
			if (ready) Entity.ViewEnabled(this);
		}

		void OnDisable()
		{
			if (ready) Entity.ViewDisabled(this);
		}
	}

	/// <summary>
	/// An entity of a city: made by Create from its data (the class named by EntityData.ClassName), with its
	/// component data (map object, animator, job queue) and its view (a copy of EntityData.ViewPrefab).
	/// </summary>
	public class EntityBase
	{
		public static event Action<EntityView, bool> OnEntityVisibility;

		static GameObject root;

		public Mimenia.SDK.Player Player { get; private set; }
		public ushort ID { get; internal set; }
		public EntityData EntityData { get; private set; }
		public EntityView ViewObject { get; private set; }

		readonly List<object> data = new List<object>();
		Vector3 position;
		Transform bubbleNode;
		bool destroyed;

		public static implicit operator bool(EntityBase _entity)
		{
			return !ReferenceEquals(_entity, null) && !_entity.destroyed;
		}

		/// <summary>A loaded entity gets its saved state (_saved) before its view is made.</summary>
		public static EntityBase Create(EntityData _data, Vector3 _position, PlayerEntities _contextPlayerEntity, JsonObject _saved = null)
		{
			var e = (EntityBase)Activator.CreateInstance(FindType(_data.ClassName));
			e.EntityData = _data;
			e.Player = _contextPlayerEntity.Player;
			e.position = _position;
			ushort id = 1;
			foreach (var o in _contextPlayerEntity.GetEntities()) if (o.ID >= id) id = (ushort)(o.ID + 1);
			foreach (var o in _contextPlayerEntity.Storage) if (o.ID >= id) id = (ushort)(o.ID + 1);
			e.ID = id;
			string fields = _data.GetFields();
			if (fields.Length > 0) JsonUtility.FromJsonOverwrite(fields, e);
			e.data.Add(new ComponentMapObjectData(e, _data.MapObject ?? new ComponentMapObjectSettings()));
			e.data.Add(new ComponentAnimatorData(e));
			if (_data.JobQueue != null) e.data.Add(new ComponentJobQueueData(e, _data.JobQueue));
			_contextPlayerEntity.Add(e);
			e.Init();
			if (_saved != null) e.Deserialize(_saved);
			e.CreateView();
			if (e.Player != null && e.Player.Loaded) EntityBuilder.RaiseBuilt(e);
			return e;
		}

		static Type FindType(string _name)
		{
			foreach (var t in typeof(EntityBase).Assembly.GetTypes())
				if (t.Name == _name && typeof(EntityBase).IsAssignableFrom(t)) return t;
			Debug.LogError("No entity class " + _name);
			return typeof(EntityBase);
		}

		/// <summary>Makes the view: a copy of the data's prefab (or an empty object) under the entities' root.</summary>
		internal void CreateView()
		{
			if (!root) root = new GameObject("Entities");
			GameObject go = EntityData.ViewPrefab ? (GameObject)UnityEngine.Object.Instantiate(EntityData.ViewPrefab) : new GameObject();
			go.name = EntityData.name + "_" + ID;
			go.SetActive(false);
			go.transform.SetParent(root.transform, false);
			go.transform.position = position;
			ViewObject = go.GetComponent<EntityView>() ?? go.AddComponent<EntityView>();
			ViewObject.Entity = this;
			foreach (var v in go.GetComponentsInChildren<IEntityView>(true)) v.Init(this, EntityData);
			go.SetActive(true);
			ViewObject.ready = true;
			ViewEnabled(ViewObject);
		}

		bool KeepsBehaviour
		{
			get { return Player == null || Player.IsCurrent() || Attribute.IsDefined(GetType(), typeof(EntityFriendKeepBehaviourAttribute)); }
		}

		internal void ViewEnabled(EntityView _view)
		{
			if (KeepsBehaviour) OnViewEnable();
			var q = GetData<ComponentJobQueueData>();
			if (q != null) q.Tick();
			if (OnEntityVisibility != null) OnEntityVisibility(_view, true);
		}

		internal void ViewDisabled(EntityView _view)
		{
			if (KeepsBehaviour) OnViewDisable();
			if (OnEntityVisibility != null) OnEntityVisibility(_view, false);
		}

		public GameObject ViewGameObject
		{
			get { return ViewObject ? ViewObject.gameObject : null; }
		}

		public Transform ViewObjectTransform
		{
			get { return ViewObject ? ViewObject.transform : null; }
		}

		public Vector3 ViewObjectPosition
		{
			get { return ViewObject ? ViewObject.transform.localPosition : position; }
		}

		public Vector3 ViewObjectWorldPosition
		{
			get { return ViewObject ? ViewObject.transform.position : position; }
		}

		/// <summary>The child of the view that carries its bubbles (made on first use).</summary>
		public Transform BubbleNode
		{
			get
			{
				if (!ViewObject) return null;
				if (!bubbleNode)
				{
					foreach (var t in ViewObject.GetComponentsInChildren<Transform>(true))
						if (t.name == "BubbleNode") bubbleNode = t;
					if (!bubbleNode)
					{
						bubbleNode = new GameObject("BubbleNode").transform;
						bubbleNode.SetParent(ViewObject.transform, false);
					}
				}
				return bubbleNode;
			}
		}

		public T GetData<T>() where T : class
		{
			foreach (var d in data)
				if (d is T) return (T)d;
			return null;
		}

		public T GetViewComponentInChildren<T>()
		{
			return ViewObject ? ViewObject.GetComponentInChildren<T>() : default(T);
		}

		/// <summary>Removes the view (the entity stays).</summary>
		public void ViewObjectDestroy()
		{
			if (!ViewObject) return;
			position = ViewObjectPosition;
			UnityEngine.Object.Destroy(ViewObject.gameObject);
			ViewObject = null;
			bubbleNode = null;
		}

		/// <summary>Takes the entity out of its city; _isClearing is set when the whole city is being replaced.</summary>
		public virtual void Destroy(bool _isClearing = false, bool _removeViewObject = true)
		{
			destroyed = true;
			if (Player != null) Player.Entities.Remove(this);
			if (_removeViewObject) ViewObjectDestroy();
		}

		protected virtual void Init()
		{
		}

		protected virtual void OnViewEnable()
		{
		}

		protected virtual void OnViewDisable()
		{
		}

		public virtual JsonObject Serialize()
		{
			var r = new JsonObject();
			var q = GetData<ComponentJobQueueData>();
			if (q != null) r["q"] = q.Serialize();
			return r;
		}

		public virtual void Deserialize(JsonObject _data)
		{
			var q = GetData<ComponentJobQueueData>();
			JsonObject j = _data.Get<JsonObject>("q", null);
			if (q != null && j != null) q.Deserialize(j);
		}
	}
}
