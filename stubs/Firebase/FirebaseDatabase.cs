// Stand-in of the Firebase Realtime Database SDK (Firebase.Database), not Firebase itself: one JSON tree kept in memory
// for the whole process. Writes complete at once; ChildAdded/ChildChanged/ChildRemoved on a path fire for its direct
// children whenever a write through any reference adds, changes or removes them (ChildAdded also fires for the children
// already there when a handler is added, as the real SDK does). Containers are stored as dictionaries; a container whose
// keys are 0..n-1 reads back as a List<object>. Numbers read back as long or double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.Database
{
	public class FirebaseDatabase
	{
		public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

		public DatabaseReference RootReference { get { return new DatabaseReference(new string[0]); } }

		/// <summary>Host hook: empties the tree and drops every listener.</summary>
		public static void ResetForTests()
		{
			lock (Store.Lock)
			{
				Store.Root = new Dictionary<string, object>();
				Store.Listeners.Clear();
			}
		}
	}

	public class DatabaseError
	{
	}

	public class ChildChangedEventArgs : EventArgs
	{
		public ChildChangedEventArgs(DataSnapshot snapshot) { Snapshot = snapshot; }
		public DataSnapshot Snapshot { get; private set; }
		public DatabaseError DatabaseError { get { return null; } }
	}

	public class DatabaseReference
	{
		readonly string[] path;

		internal DatabaseReference(string[] _path) { path = _path; }

		public string Key { get { return path.Length == 0 ? null : path[path.Length - 1]; } }

		public DatabaseReference Child(string pathString)
		{
			return new DatabaseReference(path.Concat(Store.Split(pathString)).ToArray());
		}

		public Task SetValueAsync(object value)
		{
			Store.Write(path, Store.Normalize(value));
			return Task.CompletedTask;
		}

		public Task SetRawJsonValueAsync(string json)
		{
			Store.Write(path, string.IsNullOrEmpty(json) ? null : Store.Normalize(Store.FromJson(JsonDocument.Parse(json).RootElement)));
			return Task.CompletedTask;
		}

		public Task RemoveValueAsync()
		{
			Store.Write(path, null);
			return Task.CompletedTask;
		}

		public Task<DataSnapshot> GetValueAsync()
		{
			lock (Store.Lock)
			{
				// The returned task has already completed and holds a copy of the node taken now,
				// whereas a read in the real SDK completes later, once the value arrives.
				return Task.FromResult(new DataSnapshot(Key, Store.Copy(Store.Get(path))));
			}
		}

		public event EventHandler<ChildChangedEventArgs> ChildAdded
		{
			add
			{
				lock (Store.Lock)
				{
					Store.For(path).Added += value;
					if (Store.Copy(Store.Get(path)) is Dictionary<string, object> node)
					{
						foreach (string k in Store.Sorted(node.Keys)) value(this, new ChildChangedEventArgs(new DataSnapshot(k, node[k])));
					}
				}
			}
			remove { lock (Store.Lock) Store.For(path).Added -= value; }
		}

		public event EventHandler<ChildChangedEventArgs> ChildChanged
		{
			add { lock (Store.Lock) Store.For(path).Changed += value; }
			remove { lock (Store.Lock) Store.For(path).Changed -= value; }
		}

		public event EventHandler<ChildChangedEventArgs> ChildRemoved
		{
			add { lock (Store.Lock) Store.For(path).Removed += value; }
			remove { lock (Store.Lock) Store.For(path).Removed -= value; }
		}
	}

	public class DataSnapshot
	{
		readonly object node;

		internal DataSnapshot(string key, object _node) { Key = key; node = _node; }

		public string Key { get; private set; }
		public bool Exists { get { return node != null; } }
		public object Value { get { return Store.Plain(node); } }
		public bool HasChildren { get { return node is Dictionary<string, object> d && d.Count > 0; } }

		public IEnumerable<DataSnapshot> Children
		{
			get
			{
				var d = node as Dictionary<string, object>;
				return d == null ? new DataSnapshot[0] : Store.Sorted(d.Keys).Select(k => new DataSnapshot(k, d[k])).ToList();
			}
		}

		public DataSnapshot Child(string path)
		{
			string[] p = Store.Split(path);
			return new DataSnapshot(p[p.Length - 1], Store.Get(node, p));
		}

		public bool HasChild(string path) { return Store.Get(node, Store.Split(path)) != null; }

		public string GetRawJsonValue() { return node == null ? null : Store.Json(Store.Plain(node)); }
	}

	/// <summary>The tree and its listeners.</summary>
	static class Store
	{
		internal class Handlers
		{
			public EventHandler<ChildChangedEventArgs> Added, Changed, Removed;
		}

		internal static readonly object Lock = new object();
		internal static Dictionary<string, object> Root = new Dictionary<string, object>();
		internal static readonly Dictionary<string, Handlers> Listeners = new Dictionary<string, Handlers>();

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		internal static string Json(object value) { return JsonSerializer.Serialize(value, options); }

		internal static string[] Split(string path)
		{
			return (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
		}

		internal static Handlers For(string[] path)
		{
			string key = string.Join("/", path);
			if (!Listeners.TryGetValue(key, out Handlers h)) Listeners[key] = h = new Handlers();
			return h;
		}

		internal static object Get(string[] path) { return Get(Root.Count == 0 ? null : Root, path); }

		internal static object Get(object node, string[] path)
		{
			foreach (string s in path)
			{
				if (!(node is Dictionary<string, object> d) || !d.TryGetValue(s, out node)) return null;
			}
			return node;
		}

		/// <summary>Sets (or removes, for null) the value at path and raises the listeners whose children changed.</summary>
		internal static void Write(string[] path, object value)
		{
			lock (Lock)
			{
				var watched = new List<KeyValuePair<string[], Dictionary<string, object>>>();
				foreach (string key in Listeners.Keys)
				{
					string[] l = Split(key);
					int n = Math.Min(l.Length, path.Length);
					if (l.Take(n).SequenceEqual(path.Take(n))) watched.Add(new KeyValuePair<string[], Dictionary<string, object>>(l, ChildrenOf(l)));
				}
				Set(path, value);
				foreach (var w in watched)
				{
					Handlers h = Listeners[string.Join("/", w.Key)];
					var source = new DatabaseReference(w.Key);
					Dictionary<string, object> before = w.Value, after = ChildrenOf(w.Key);
					foreach (string k in Sorted(before.Keys.Union(after.Keys)).ToList())
					{
						bool was = before.TryGetValue(k, out object b), now = after.TryGetValue(k, out object a);
						EventHandler<ChildChangedEventArgs> e = !was ? h.Added : !now ? h.Removed
							: Store.Json(Plain(a)) != Store.Json(Plain(b)) ? h.Changed : null;
						if (e != null) e(source, new ChildChangedEventArgs(new DataSnapshot(k, now ? a : b)));
					}
				}
			}
		}

		static Dictionary<string, object> ChildrenOf(string[] path)
		{
			var d = Get(path) as Dictionary<string, object>;
			return d == null ? new Dictionary<string, object>() : d.ToDictionary(p => p.Key, p => Copy(p.Value));
		}

		static void Set(string[] path, object value)
		{
			if (path.Length == 0)
			{
				Root = value as Dictionary<string, object> ?? new Dictionary<string, object>();
				return;
			}
			var chain = new List<Dictionary<string, object>> { Root };
			for (int i = 0; i < path.Length - 1; i++)
			{
				var d = chain[i];
				if (!(d.TryGetValue(path[i], out object next) && next is Dictionary<string, object> nd))
				{
					if (value == null) return;
					d[path[i]] = nd = new Dictionary<string, object>();
				}
				chain.Add(nd);
			}
			if (value != null)
			{
				chain[path.Length - 1][path[path.Length - 1]] = value;
				return;
			}
			chain[path.Length - 1].Remove(path[path.Length - 1]);
			for (int i = path.Length - 1; i > 0 && chain[i].Count == 0; i--) chain[i - 1].Remove(path[i - 1]);
		}

		/// <summary>Turns a value given to SetValueAsync into a tree node: dictionaries, leaves (string, long, double, bool) or null.</summary>
		internal static object Normalize(object v)
		{
			if (v == null || v is string || v is bool) return v;
			if (v is IDictionary map)
			{
				var d = new Dictionary<string, object>();
				foreach (DictionaryEntry e in map)
				{
					object c = Normalize(e.Value);
					if (c != null) d[e.Key.ToString()] = c;
				}
				return d.Count == 0 ? null : d;
			}
			if (v is IEnumerable list)
			{
				var d = new Dictionary<string, object>();
				int i = 0;
				foreach (object o in list)
				{
					object c = Normalize(o);
					if (c != null) d[i.ToString()] = c;
					i++;
				}
				return d.Count == 0 ? null : d;
			}
			// Any other number is rounded to a whole long here, so 1.5f is stored as 2. The real
			// SDK keeps fractional float values.
			return v is double ? v : Convert.ToInt64(v);
		}

		/// <summary>Parsed JSON as plain values, for Normalize.</summary>
		internal static object FromJson(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(FromJson).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		internal static object Copy(object node)
		{
			return node is Dictionary<string, object> d ? d.ToDictionary(p => p.Key, p => Copy(p.Value)) : node;
		}

		/// <summary>The node as the SDK hands it out: Dictionary&lt;string, object&gt;, List&lt;object&gt; for keys 0..n-1, or a leaf.</summary>
		internal static object Plain(object node)
		{
			if (!(node is Dictionary<string, object> d)) return node;
			List<string> keys = Sorted(d.Keys).ToList();
			bool isList = true;
			// Only keys that are exactly 0..n-1 make a list here. The real SDK also returns a list
			// when more than half of the indexes up to the largest key are present, so keys "0"
			// and "2" give a list there but a dictionary here.
			for (int i = 0; i < keys.Count && isList; i++) isList = keys[i] == i.ToString();
			if (isList) return keys.Select(k => Plain(d[k])).ToList();
			return keys.ToDictionary(k => k, k => Plain(d[k]));
		}

		/// <summary>Firebase key order: integer keys by value first, then the others by text.</summary>
		internal static IEnumerable<string> Sorted(IEnumerable<string> keys)
		{
			return keys.OrderBy(k => long.TryParse(k, out long _) ? 0 : 1).ThenBy(k => long.TryParse(k, out long n) ? n : 0).ThenBy(k => k, StringComparer.Ordinal);
		}
	}
}
