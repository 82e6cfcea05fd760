// Stand-in for UnityEngine (Unity's engine): frame loop, life cycle, coroutines, Invoke, Instantiate, scenes, run headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator it;
		internal object wait;
		internal int fr;
		internal double due;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float s;
		public WaitForSeconds(float seconds) { s = seconds; }
	}

	internal class Timer
	{
		internal double due;
		internal Object owner;
		internal string key;
		internal Action act;
		internal bool off;
	}

	// The driver: the start steps frames of 0.02 s with Step().
	public static class Frames
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal static List<Coroutine> cos = new List<Coroutine>();
		internal static List<Timer> timers = new List<Timer>();
		internal static List<Object> doomed = new List<Object>();
		internal static int frame;
		static Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
		const double Eps = 1e-6;

		// What the start's touches destroyed between frames goes first, as Unity ends it in the touch's own frame.
		static void Purge()
		{
			for (Object[] d; (d = doomed.ToArray()).Length > 0;)
			{
				doomed.Clear();
				Array.ForEach(d, Kill);
			}
		}

		public static void Step()
		{
			frame++;
			Purge();
			// No scene content is built here: unkept root objects are destroyed and only
			// sceneLoaded is raised, while Unity first creates the new scene's objects.
			var scene = SceneManager.pending;
			if (scene != null)
			{
				SceneManager.pending = null;
				foreach (var g in all.ToArray())
					if (!g.dead && g.tr.par is null && !g.keep)
						Kill(g);
				SceneManager.Loaded(scene);
			}
			for (bool any = true; any;)
			{
				any = false;
				foreach (var c in all.ToArray().SelectMany(g => g.comps.ToArray()))
				{
					if (c.dead || !c.go.activeInHierarchy)
						continue;
					if (!c.awoken)
						any = Wake(c);
					if (c is MonoBehaviour m && !m.started && m.enabled && c.go.activeInHierarchy && (any = m.started = true) && Call(m, "Start") is IEnumerator e)
						m.StartCoroutine(e);
				}
			}
			// FixedUpdate and the physics step run exactly once per frame here; Unity runs them
			// zero or more times a frame by fixedDeltaTime.
			if (Time.timeScale > 0)
			{
				Each("FixedUpdate");
				Physics2D.Step(Time.deltaTime);
			}
			Each("Update");
			foreach (var c in cos.ToArray())
				if (!c.done && (c.wait is Coroutine k ? k.done : frame > c.fr && (!(c.wait is WaitForSeconds) || Time.t + Eps >= c.due)))
					Advance(c);
			cos.RemoveAll(c => c.done);
			foreach (var x in timers.ToArray())
				if (!x.off && Time.t + Eps >= x.due)
				{
					x.off = true;
					if (x.owner)
						x.act();
				}
			timers.RemoveAll(x => x.off);
			DG.Tweening.DOTween.ManualUpdate(Time.deltaTime, 0.02f);
			Purge();
			Input.EndFrame();
			Time.t += Time.deltaTime;
			Time.u += 0.02;
		}

		// Destroys everything at once (no messages) and clears all engine state.
		public static void Reset()
		{
			foreach (var o in all.SelectMany(g => g.comps.Append<Object>(g)))
				o.dead = true;
			all.Clear();
			cos.Clear();
			timers.Clear();
			doomed.Clear();
			SceneManager.Clear();
			Physics2D.Clear();
			Input.Clear();
			Time.t = Time.u = 0;
			Time.timeScale = 1;
			frame = 0;
		}

		static void Each(string msg)
		{
			foreach (var c in all.ToArray().SelectMany(g => g.comps.ToArray()))
				if (c is MonoBehaviour m && m.started && m.enabled && c.go.activeInHierarchy)
					Call(m, msg);
		}

		// Calls a message by name on any access level; errors are logged as Unity does.
		internal static object Call(Component c, string n, object arg = null)
		{
			if (!(c is MonoBehaviour) || c.dead)
				return null;
			var t = c.GetType();
			if (!cache.TryGetValue((t, n), out var mi))
			{
				for (var x = t; mi == null && x != typeof(MonoBehaviour); x = x.BaseType)
					mi = Array.Find(x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
						m => m.Name == n && m.GetParameters().Length <= 1);
				cache[(t, n)] = mi;
			}
			try
			{
				return mi?.Invoke(c, mi.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (Exception e)
			{
				Fail(e);
				return null;
			}
		}

		static void Fail(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			Debug.Log(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
		}

		internal static void Advance(Coroutine c)
		{
			try
			{
				c.done = c.owner.dead || !c.it.MoveNext() || c.done;
			}
			catch (Exception e)
			{
				Fail(e);
				c.done = true;
			}
			if (c.done)
				return;
			object y = c.it.Current;
			c.fr = frame;
			if (y is WaitForSeconds w)
				c.due = Time.t + w.s;
			else if (y is IEnumerator e)
				y = c.owner.StartCoroutine(e);
			c.wait = y;
		}

		internal static void After(float delay, Object owner, string key, Action act)
			=> timers.Add(new Timer { due = Time.t + delay, owner = owner, key = key, act = act });

		internal static void Cancel(Object owner, string key)
		{
			foreach (var x in timers)
				if (ReferenceEquals(x.owner, owner) && x.key != null && (key == null || x.key == key))
					x.off = true;
		}

		internal static List<GameObject> Tree(GameObject g, bool inactive, List<GameObject> r = null)
		{
			(r ??= new List<GameObject>()).Add(g);
			foreach (var k in g.tr.kids)
				if (inactive || k.go.act)
					Tree(k.go, inactive, r);
			return r;
		}

		internal static bool Wake(Component c)
		{
			c.awoken = true;
			Call(c, "Awake");
			if (c is Behaviour b && b.enabled && c.go.activeInHierarchy)
				Call(c, "OnEnable");
			return true;
		}

		internal static void Toggle(GameObject g, bool on)
		{
			foreach (var x in Tree(g, false))
				foreach (var c in x.comps.ToArray())
				{
					if (on)
					{
						if (!x.activeInHierarchy)
							break;
						if (!c.awoken)
							Wake(c);
						else if (c is Behaviour b && b.enabled)
							Call(c, "OnEnable");
						continue;
					}
					if (c.awoken && c is Behaviour d && d.enabled)
						Call(c, "OnDisable");
					foreach (var k in cos)
						k.done |= ReferenceEquals(k.owner, c);
				}
		}

		static void Kill(Object o)
		{
			if (o.dead)
				return;
			if (o is GameObject g)
			{
				var list = Tree(g, true);
				foreach (var c in list.SelectMany(x => x.comps.ToArray()).Where(c => c.awoken))
				{
					if (c is Behaviour b && b.enabled && c.go.activeInHierarchy)
						Call(c, "OnDisable");
					Call(c, "OnDestroy");
				}
				g.tr.par?.kids.Remove(g.tr);
				foreach (var x in list.SelectMany(x => x.comps.Append<Object>(x)))
					x.dead = true;
				all.RemoveAll(x => x.dead);
			}
			else if (o is Component c)
			{
				// Silently ignored here; Unity also refuses to destroy a Transform but logs an
				// error.
				if (c is Transform)
					return;
				if (c.awoken)
					Call(c, "OnDestroy");
				c.dead = true;
				c.go.comps.Remove(c);
			}
			else
				o.dead = true;
		}

		// Instantiate: a deep copy of the tree; serialized fields copied, references into the tree re-pointed.
		internal static Object Clone(Object o, Transform parent, Vector3? pos, Quaternion? rot)
		{
			var src = o as GameObject ?? (o as Component)?.go;
			if (src is null)
				return o;
			var map = new Dictionary<Object, Object>();
			var root = Copy(src, map);
			root.nm = src.nm + "(Clone)";
			foreach (var kv in map.ToArray())
				if (kv.Key is Component c && !(c is Transform))
					for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
						foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (Serialized(f))
								f.SetValue(kv.Value, Map(f.GetValue(c), map));
			var rt = root.tr;
			rt.SetParent(parent, false);
			if (pos != null)
			{
				rt.position = pos.Value;
				rt.rotation = rot.Value;
			}
			if (root.activeInHierarchy)
				Toggle(root, true);
			return map[o];
		}

		static GameObject Copy(GameObject s, Dictionary<Object, Object> map)
		{
			var g = new GameObject(s.nm) { tag = s.tag, layer = s.layer, act = s.act };
			map[s] = g;
			map[s.tr] = g.tr;
			g.tr.lp = s.tr.lp;
			g.tr.ls = s.tr.ls;
			g.tr.lr = s.tr.lr;
			foreach (var c in s.comps.Skip(1))
			{
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.comps.Add(n);
				map[c] = n;
			}
			foreach (var k in s.tr.kids)
			{
				var kg = Copy(k.go, map);
				kg.tr.par = g.tr;
				g.tr.kids.Add(kg.tr);
			}
			return g;
		}

		// Unity's rule (public fields of serializable kinds); others keep the constructor's value.
		static bool Serialized(FieldInfo f)
		{
			var t = f.FieldType;
			if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(t))
				return false;
			// Private fields of game code are never copied here; Unity also copies those marked
			// SerializeField.
			if (!f.IsPublic && f.DeclaringType.Assembly != typeof(Object).Assembly)
				return false;
			return t.IsValueType || t == typeof(string) || t.IsArray || typeof(Object).IsAssignableFrom(t)
				|| (t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>) : t.IsClass && t.IsSerializable);
		}

		static object Map(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o)
				return map.TryGetValue(o, out var n) ? n : o;
			// Plain serializable class instances stay shared with the original here, where Unity
			// gives the clone its own copies.
			if (!(v is Array || v is IList && v.GetType().IsGenericType))
				return v;
			var r = v is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(v.GetType(), v);
			for (int i = 0; i < r.Count; i++)
				r[i] = Map(r[i], map);
			return r;
		}
	}

	public static class Time
	{
		internal static double t, u;
		public static float timeScale = 1f;
		/// <summary>
		/// A fixed 0.02 s frame times timeScale; Unity measures the real frame time.
		/// </summary>
		public static float deltaTime => 0.02f * timeScale;
		public static float time => (float)t;
		public static float unscaledTime => (float)u;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static bool h, down;
		static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static void SetMouse(bool held)
		{
			down |= held && !h;
			h = held;
		}
		public static void PressKey(KeyCode k) => keys.Add(k);
		/// <summary>
		/// Only button 0 is tracked here; Unity also reports the other mouse buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButton(int button) => button == 0 && h;
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		internal static void EndFrame()
		{
			down = false;
			keys.Clear();
		}
		internal static void Clear()
		{
			EndFrame();
			h = false;
		}
	}

	public static class Debug
	{
		public static List<string> logLines = new List<string>();
		/// <summary>
		/// Messages only go to logLines here; Unity writes them to the console.
		/// </summary>
		public static void Log(object message) => logLines.Add(message == null ? "Null" : message.ToString());
	}

	public enum RuntimePlatform { IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		/// <summary>
		/// Settable, defaulting to Android here; Unity's is read-only and reports the running
		/// platform.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		/// <summary>
		/// Quit and OpenURL only log a line here instead of acting.
		/// </summary>
		public static void Quit() => Debug.Log("Application.Quit");
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			// Looks under a scene root named Resources, not in assets, so it returns live scene
			// objects, or null without that root.
			var r = Frames.all.FirstOrDefault(g => g.tr.par is null && g.nm == "Resources")?.tr.Find(path);
			return r is null ? null : r.go as T ?? r.GetComponent<T>();
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		internal static string pending;
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static void LoadScene(string sceneName) => pending = sceneName;
		internal static void Loaded(string n)
		{
			sceneLoaded?.Invoke(new Scene { name = n }, LoadSceneMode.Single);
		}
		internal static void Clear()
		{
			sceneLoaded = null;
			pending = null;
		}
	}
}
