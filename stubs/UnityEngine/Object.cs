// Stand-in of the Unity engine (UnityEngine.Object, GameObject, Component, Transform), not Unity: a small headless replacement.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		internal static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool da = Dead(a), db = Dead(b);
			return da || db ? da && db : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent); }
		public static void Destroy(Object obj) { Host.Destroy(obj, false); }
		public static void DestroyImmediate(Object obj) { Host.Destroy(obj, true); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject g in Host.objects.ToArray())
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.comps)
					if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
			Host.Call(o, "Awake");
			Host.Call(o, "OnEnable");
			return o;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool active = true;
		readonly Transform t;
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			// Every GameObject here gets a RectTransform, while in Unity a new GameObject gets a
			// plain Transform unless a UI component needs the RectTransform.
			t = new RectTransform();
			t.go = this;
			comps.Add(t);
			Host.objects.Add(this);
		}

		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (t.p == null || t.p.go.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active != value) Host.ChangeActive(this, () => active = value);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return t;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			if (c is MonoBehaviour m && activeInHierarchy) Host.Wake(m);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in comps)
				if (c is T r) return r;
			return default(T);
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> res = new List<T>();
			Collect(this, includeInactive, res);
			return res.ToArray();
		}
		static void Collect<T>(GameObject g, bool inactive, List<T> res)
		{
			if (!inactive && !g.activeInHierarchy) return;
			foreach (Component c in g.comps)
				if (c is T r) res.Add(r);
			foreach (Transform ch in g.t.children.ToArray())
				Collect(ch.go, inactive, res);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform k = t; k != null; k = k.p)
				if (k.go.activeInHierarchy)
				{
					T r = k.go.GetComponent<T>();
					if (r != null) return r;
				}
			return default(T);
		}

		/// <summary>
		/// A message that no behaviour receives is dropped in silence here; Unity's SendMessage, by
		/// its default RequireReceiver option, logs an error in that case.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in comps.ToArray())
				if (c is MonoBehaviour m) Host.Message(m, methodName, value);
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool on = true;

		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (this is MonoBehaviour m && m.awoken && go != null && go.activeInHierarchy) Host.Call(m, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled { get { return on && go != null && go.activeInHierarchy; } }
	}

	public class Transform : Component
	{
		internal Transform p;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 lossyScale { get { return p == null ? ls : Vector3.Scale(p.lossyScale, ls); } }
		public Quaternion rotation
		{
			get { return p == null ? lr : p.rotation * lr; }
			set { lr = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
		}
		public Vector3 position
		{
			get { return p == null ? lp : p.TransformPoint(lp); }
			set { lp = p == null ? value : p.InverseTransformPoint(value); }
		}
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Transform parent { get { return p; } set { SetParent(value, true); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Vector3 TransformPoint(Vector3 v) { return position + rotation * Vector3.Scale(lossyScale, v); }
		public Vector3 InverseTransformPoint(Vector3 v) { return Div(Quaternion.Inverse(rotation) * (v - position), lossyScale); }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }

		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if ((object)parent == p) return;
			Vector3 wp = position, wl = lossyScale;
			Quaternion wr = rotation;
			Host.ChangeActive(go, () =>
			{
				p?.children.Remove(this);
				p = parent;
				p?.children.Add(this);
			});
			if (!worldPositionStays) return;
			position = wp;
			rotation = wr;
			ls = p == null ? wl : Div(wl, p.lossyScale);
		}
		public void Translate(Vector3 translation) { position += rotation * translation; }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}
}
