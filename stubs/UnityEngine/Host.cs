// Stand-in of the Unity engine (player loop, MonoBehaviour messages, coroutines, Time, Debug, Application, WWW), not Unity.
// The class Host is no Unity API: it is the hook by which the headless host (or a test) runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Not a Unity API: the headless scene (live GameObjects) and the frame loop.</summary>
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pending = new List<Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>One frame: advances Time, runs pending Start, Update, coroutine steps, then pending destroys.</summary>
		public static void Frame(float deltaTime)
		{
			if (Time.captureFramerate > 0) deltaTime = 1f / Time.captureFramerate;
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.unscaledTime += deltaTime;
			// Here realtimeSinceStartup grows by the delta each frame is given, while in Unity it
			// follows the real clock whatever the frames report.
			Time.realtimeSinceStartup += deltaTime;
			Time.deltaTime = Math.Min(deltaTime, Time.maximumDeltaTime) * Time.timeScale;
			Time.smoothDeltaTime = Time.frameCount == 1 ? Time.deltaTime : Time.smoothDeltaTime + (Time.deltaTime - Time.smoothDeltaTime) * 0.2f;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
				foreach (Component c in g.comps)
					if (c is MonoBehaviour m) all.Add(m);
			foreach (MonoBehaviour m in all)
				if (!m.started && !m.destroyed && m.isActiveAndEnabled)
				{
					m.started = true;
					Call(m, "Start");
				}
			// Only Start and Update reach the behaviours in this stub; Unity also sends
			// FixedUpdate, LateUpdate and other per-frame messages, which are never called here.
			foreach (MonoBehaviour m in all)
				if (m.started && !m.destroyed && m.isActiveAndEnabled) Call(m, "Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
				else if (c.Ready) c.Step();
			}
			coroutines.RemoveAll(c => c.done);
			while (pending.Count > 0)
			{
				Object[] now = pending.ToArray();
				pending.Clear();
				foreach (Object o in now) Kill(o);
			}
		}

		/// <summary>Destroys every object at once, drops coroutines and resets Time and Debug.Logs.</summary>
		public static void Clear()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.p == null) Kill(g);
			pending.Clear();
			objects.Clear();
			coroutines.Clear();
			Time.Reset();
			Debug.Logs.Clear();
		}

		internal static void Destroy(Object o, bool immediate)
		{
			if (Object.Dead(o)) return;
			if (immediate) Kill(o);
			else if (!pending.Contains(o)) pending.Add(o);
		}

		static void Kill(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				List<GameObject> list = new List<GameObject>();
				Subtree(g, list);
				foreach (GameObject k in list)
				{
					bool act = k.activeInHierarchy;
					foreach (Component c in k.comps.ToArray())
						if (c is MonoBehaviour m && m.awoken && act && m.on) Call(m, "OnDisable");
				}
				foreach (GameObject k in list)
					foreach (Component c in k.comps.ToArray())
						if (c is MonoBehaviour m)
						{
							StopAll(m);
							if (m.awoken) Call(m, "OnDestroy");
						}
				g.transform.p?.children.Remove(g.transform);
				g.transform.p = null;
				foreach (GameObject k in list)
				{
					k.destroyed = true;
					foreach (Component c in k.comps) c.destroyed = true;
					objects.Remove(k);
				}
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour m)
				{
					if (m.awoken && m.on && m.go.activeInHierarchy) Call(m, "OnDisable");
					StopAll(m);
					if (m.awoken) Call(m, "OnDestroy");
				}
				c.go.comps.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		internal static void Subtree(GameObject g, List<GameObject> list)
		{
			list.Add(g);
			foreach (Transform c in g.transform.children) Subtree(c.go, list);
		}

		/// <summary>Applies a change that may alter activeInHierarchy of g's subtree and sends Awake/OnEnable/OnDisable.</summary>
		internal static void ChangeActive(GameObject g, Action change)
		{
			List<GameObject> list = new List<GameObject>();
			Subtree(g, list);
			bool[] was = list.ConvertAll(k => k.activeInHierarchy).ToArray();
			change();
			for (int i = 0; i < list.Count; i++)
			{
				bool now = list[i].activeInHierarchy;
				if (now == was[i] || list[i].destroyed) continue;
				foreach (Component c in list[i].comps.ToArray())
				{
					if (!(c is MonoBehaviour m) || m.destroyed) continue;
					if (now) Wake(m);
					else
					{
						if (m.awoken && m.on) Call(m, "OnDisable");
						StopAll(m);
					}
				}
			}
		}

		internal static void Wake(MonoBehaviour m)
		{
			if (!m.awoken)
			{
				m.awoken = true;
				Call(m, "Awake");
			}
			if (m.on && !m.destroyed && m.go.activeInHierarchy) Call(m, "OnEnable");
		}

		static MethodInfo Find(Type t, string name, int argc)
		{
			if (methods.TryGetValue((t, name, argc), out MethodInfo r)) return r;
			for (Type k = t; k != null && !Ser.Engine(k); k = k.BaseType)
			{
				foreach (MethodInfo mi in k.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (mi.Name == name && mi.GetParameters().Length == argc && !mi.IsGenericMethodDefinition)
					{
						r = mi;
						break;
					}
				if (r != null) break;
			}
			return methods[(t, name, argc)] = r;
		}

		internal static void Call(object target, string name)
		{
			MethodInfo mi = Find(target.GetType(), name, 0);
			if (mi != null) Invoke(target, mi, null);
		}

		internal static void Message(MonoBehaviour m, string name, object arg)
		{
			MethodInfo mi = Find(m.GetType(), name, 1);
			if (mi != null) Invoke(m, mi, new object[] { arg });
			else if ((mi = Find(m.GetType(), name, 0)) != null) Invoke(m, mi, null);
		}

		static void Invoke(object target, MethodInfo mi, object[] args)
		{
			try { mi.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
		}

		internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator routine)
		{
			if (!m.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + m.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = m, root = routine };
			c.stack.Push(routine);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour m, IEnumerator routine, Coroutine co)
		{
			foreach (Coroutine c in coroutines)
				if (ReferenceEquals(c.owner, m) && (routine == null && co == null || c.root == routine && routine != null || c == co)) c.done = true;
		}

		static void StopAll(MonoBehaviour m) { StopCoroutine(m, null, null); }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public void StopCoroutine(IEnumerator routine) { if (routine != null) Host.StopCoroutine(this, routine, null); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) Host.StopCoroutine(this, null, routine); }
		public void StopAllCoroutines() { Host.StopCoroutine(this, null, null); }
		public static void print(object message) { Debug.Log(message); }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		int frame;
		float until;
		Func<bool> wait;

		internal bool Ready { get { return Time.frameCount >= frame && Time.time >= until && (wait == null || wait()); } }

		internal void Step()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
					done = true;
					return;
				}
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator e2)
				{
					stack.Push(e2);
					continue;
				}
				// Any yielded value other than those handled here, WaitForEndOfFrame included,
				// resumes on the next frame after Update; in Unity WaitForEndOfFrame resumes at
				// the end of the same frame.
				frame = Time.frameCount + 1;
				until = y is WaitForSeconds w ? Time.time + w.seconds : 0;
				wait = null;
				if (y is Coroutine c) wait = () => c.done;
				return;
			}
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static int captureFramerate { get; set; }

		internal static void Reset()
		{
			time = deltaTime = smoothDeltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0;
			frameCount = captureFramerate = 0;
			timeScale = 1f;
			maximumDeltaTime = 1f / 3f;
		}
	}

	public static class Debug
	{
		/// <summary>Host extra (not Unity): the messages logged, warnings prefixed "Warning: ", errors "Error: ".</summary>
		public static readonly List<string> Logs = new List<string>();

		static void Write(string s)
		{
			Console.Out.WriteLine(s);
			lock (Logs)
			{
				Logs.Add(s);
			}
		}
		public static void Log(object message) { Write(message + ""); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
	}

	public static class Application
	{
		static string path;

		/// <summary>Settable (host extra): defaults to a folder under the temp folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (path == null)
				{
					path = Path.Combine(Path.GetTempPath(), "unity-standin-data");
					Directory.CreateDirectory(path);
				}
				return path;
			}
			set { path = value; }
		}
	}

	/// <summary>Reads file:// addresses only (no network here); done at once.</summary>
	public class WWW
	{
		readonly byte[] bytes;

		public WWW(string url)
		{
			string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : null;
			if (File.Exists(path)) bytes = File.ReadAllBytes(path);
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				if (bytes != null) t.LoadImage(bytes);
				return t;
			}
		}
	}
}
