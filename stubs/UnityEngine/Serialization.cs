// Stand-in of the Unity engine (what Unity's serializer does for Instantiate and JsonUtility), not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	/// <summary>Unity's field rules: public or [SerializeField] instance fields, not [NonSerialized], static, const or readonly,
	/// of a type Unity can keep (also an abstract class type, for "$type" values). Fields of the engine's own types
	/// (this stand-in) are all kept.</summary>
	static class Ser
	{
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
		static readonly HashSet<Type> bases = new HashSet<Type> { typeof(object), typeof(ValueType), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };

		internal static bool Engine(Type t) { return t.Namespace == "UnityEngine" || t.Namespace != null && t.Namespace.StartsWith("UnityEngine."); }

		internal static FieldInfo[] Fields(Type t)
		{
			lock (cache)
			{
				if (cache.TryGetValue(t, out FieldInfo[] r)) return r;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type k = t; k != null && !bases.Contains(k); k = k.BaseType)
					foreach (FieldInfo f in k.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (Keep(f)) list.Add(f);
				return cache[t] = list.ToArray();
			}
		}

		static bool Keep(FieldInfo f)
		{
			if (f.IsNotSerialized) return false;
			if (Engine(f.DeclaringType)) return true;
			return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Kind(f.FieldType);
		}

		static bool Kind(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEvent).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Kind(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Kind(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer || t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return (t.Attributes & TypeAttributes.Serializable) != 0 || t.IsAbstract;
		}
	}

	/// <summary>Instantiate: copies a hierarchy, its components and their serialized fields.</summary>
	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent)
		{
			if (original is GameObject g) return CloneGo(g, parent);
			Component c = (Component)original;
			return CloneGo(c.gameObject, parent).comps[c.gameObject.comps.IndexOf(c)];
		}

		static GameObject CloneGo(GameObject src, Transform parent)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<(GameObject, GameObject)> pairs = new List<(GameObject, GameObject)>();
			GameObject root = Build(src, map, pairs);
			root.active = false;
			foreach ((GameObject a, GameObject b) in pairs)
				for (int i = 1; i < a.comps.Count; i++)
				{
					if (a.comps[i] is Behaviour ba) ((Behaviour)b.comps[i]).on = ba.on;
					Copy(a.comps[i], b.comps[i], map, 0);
				}
			root.name = src.name + "(Clone)";
			Transform t = root.transform, st = src.transform;
			if (parent != null)
			{
				t.p = parent;
				parent.children.Add(t);
			}
			else
			{
				t.lp = st.position;
				t.lr = st.rotation;
			}
			Host.ChangeActive(root, () => root.active = src.active);
			return root;
		}

		static GameObject Build(GameObject src, Dictionary<object, object> map, List<(GameObject, GameObject)> pairs)
		{
			GameObject g = new GameObject(src.name) { layer = src.layer, active = false };
			Transform t = g.transform, st = src.transform;
			map[src] = g;
			map[st] = t;
			pairs.Add((src, g));
			t.lp = st.lp;
			t.lr = st.lr;
			t.ls = st.ls;
			((RectTransform)t).sizeDelta = ((RectTransform)st).sizeDelta;
			for (int i = 1; i < src.comps.Count; i++)
			{
				Component c = (Component)Activator.CreateInstance(src.comps[i].GetType(), true);
				c.go = g;
				g.comps.Add(c);
				map[src.comps[i]] = c;
			}
			foreach (Transform ch in st.children)
			{
				GameObject cg = Build(ch.go, map, pairs);
				cg.transform.p = t;
				t.children.Add(cg.transform);
			}
			g.active = src.active;
			return g;
		}

		/// <summary>
		/// The depth count grows with each nested level but never ends the copy here, while Unity's
		/// serializer stops at ten levels of nested serializable classes.
		/// </summary>
		static void Copy(object from, object to, Dictionary<object, object> map, int depth)
		{
			if (from is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
			foreach (FieldInfo f in Ser.Fields(from.GetType()))
				f.SetValue(to, Value(f.GetValue(from), map, depth));
			if (to is ISerializationCallbackReceiver r2) r2.OnAfterDeserialize();
		}

		static object Value(object v, Dictionary<object, object> map, int depth)
		{
			// A null field stays null here, while Unity's serializer gives a null field of a plain
			// serializable class a new default instance.
			if (v == null) return null;
			if (v is Object u) return map.TryGetValue(u, out object n) ? n : u;
			if (v is UnityEvent) return Activator.CreateInstance(v.GetType(), true);
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (v is Array a)
			{
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(Value(a.GetValue(i), map, depth + 1), i);
				return c;
			}
			if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList c = (IList)Activator.CreateInstance(t);
				foreach (object x in l) c.Add(Value(x, map, depth + 1));
				return c;
			}
			if (t.IsValueType && Ser.Engine(t)) return v;
			object o = Activator.CreateInstance(t, true);
			Copy(v, o, map, depth + 1);
			return o;
		}
	}

	/// <summary>Unity's JsonUtility (reading only), with the game's rules: asset references are names resolved by
	/// ResolveAsset; an object value may carry "$type" (a simple class name) for a field of a base or abstract type.</summary>
	public static class JsonUtility
	{
		/// <summary>Host extra: resolves an asset reference (field type, name) to an object; set by the game's data loader.</summary>
		public static Func<Type, string, Object> ResolveAsset;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using (JsonDocument d = JsonDocument.Parse(json))
				Fill(d.RootElement, objectToOverwrite);
		}

		static void Fill(JsonElement e, object target)
		{
			foreach (FieldInfo f in Ser.Fields(target.GetType()))
				if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
		}

		static object Read(JsonElement v, Type t, object old)
		{
			if (typeof(Object).IsAssignableFrom(t)) return ResolveAsset(t, v.GetString());
			if (t == typeof(string)) return v.GetString();
			if (t == typeof(bool)) return v.GetBoolean();
			// Enums are read here from a JSON string by name, or from digits inside a string,
			// while Unity's JsonUtility writes and reads enums as plain numbers.
			if (t.IsEnum) return Enum.Parse(t, v.GetString());
			if (t.IsPrimitive) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
				foreach (JsonElement x in v.EnumerateArray()) list.Add(Read(x, et, null));
				if (!t.IsArray) return list;
				Array a = Array.CreateInstance(et, list.Count);
				list.CopyTo(a, 0);
				return a;
			}
			Type rt = t;
			if (v.TryGetProperty("$type", out JsonElement tn)) rt = FindType(tn.GetString());
			object o = old != null && old.GetType() == rt ? old : Activator.CreateInstance(rt, true);
			Fill(v, o);
			return o;
		}

		static Type FindType(string name)
		{
			lock (types)
			{
				if (!types.TryGetValue(name, out Type r))
					types[name] = r = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(t => t.Name == name);
				return r;
			}
		}
	}
}
