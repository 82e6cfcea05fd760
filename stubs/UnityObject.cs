// Stand-in for UnityEngine (Unity's engine): object model (Object, GameObject, Component, MonoBehaviour, Transform), run headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class HideInInspector : Attribute { }

	public class Object
	{
		static int ids;
		internal int id = ++ids;
		internal bool dead;
		internal string nm;
		public string name
		{
			get => this is Component c ? c.go?.nm : nm;
			set { if (this is Component c) c.go.nm = value; else nm = value; }
		}
		static bool Alive(Object o) => !(o is null) && !o.dead;
		public static bool operator ==(Object a, Object b) { bool x = Alive(a), y = Alive(b); return x && y ? ReferenceEquals(a, b) : x == y; }
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => id;

		public static void Destroy(Object obj)
		{
			if (Alive(obj))
				Frames.doomed.Add(obj);
		}
		/// <summary>
		/// Marks the root of whatever object is given here; Unity accepts only root objects and
		/// warns for others.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.go;
			if (g is object)
				g.tr.root.go.keep = true;
		}
		public static T Instantiate<T>(T original) where T : Object => (T)Frames.Clone(original, null, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Frames.Clone(original, null, position, rotation);
		// Components on active objects (or active GameObjects), in creation order.
		public static T[] FindObjectsOfType<T>() where T : Object
			=> Frames.all.Where(g => g.activeInHierarchy).SelectMany(g => g is T t ? new[] { t } : g.comps.OfType<T>()).ToArray();
	}

	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool act = true, keep;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			nm = name;
			tr = new Transform { go = this, awoken = true };
			comps.Add(tr);
			Frames.all.Add(this);
		}
		public Transform transform => tr;
		public bool activeSelf => act;
		public bool activeInHierarchy => act && (tr.par is null || tr.par.go.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (act == value)
				return;
			bool was = activeInHierarchy;
			act = value;
			if (was != activeInHierarchy)
				Frames.Toggle(this, !was);
		}
		public bool CompareTag(string tag) => this.tag == tag;
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			if (activeInHierarchy)
				Frames.Wake(c);
			return c;
		}
		public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
			=> !includeInactive && !activeInHierarchy ? new T[0] : Frames.Tree(this, includeInactive).SelectMany(g => g.comps.OfType<T>()).ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T GetComponentInParent<T>() => comps.OfType<T>().Any() || tr.par is null ? GetComponent<T>() : tr.par.go.GetComponentInParent<T>();
		/// <summary>
		/// A name no component implements is silently ignored here; Unity's default reports an
		/// error that the message has no receiver.
		/// </summary>
		public void SendMessage(string methodName, object value = null) => Array.ForEach(comps.ToArray(), c => Frames.Call(c, methodName, value));
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;
		public GameObject gameObject => go;
		public Transform transform => go.tr;
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string tag) => go.tag == tag;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		bool en = true;
		public bool enabled
		{
			get => en;
			set
			{
				if (en == value)
					return;
				en = value;
				if (awoken && go.activeInHierarchy)
					Frames.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// Runs at once up to the first yield; later steps run in Frames.Step.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
			{
				Debug.Log("Coroutine couldn't be started: '" + name + "' is inactive");
				return null;
			}
			var c = new Coroutine { owner = this, it = routine };
			Frames.cos.Add(c);
			Frames.Advance(c);
			return c;
		}
		public void Invoke(string methodName, float time) => Frames.After(time, this, methodName, () => Frames.Call(this, methodName));
		public void CancelInvoke(string methodName) => Frames.Cancel(this, methodName);
	}

	// Children follow the parent's position and x/y scale; rotation does not move them.
	public class Transform : Component
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform par;
		internal List<Transform> kids = new List<Transform>();

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		/// <summary>
		/// The parent's z scale is never applied here, so z only adds up, unlike Unity, which
		/// scales all three axes.
		/// </summary>
		static Vector3 Mul(Vector3 a, Vector3 s, Vector3 b) => new Vector3(a.x * s.x + b.x, a.y * s.y + b.y, a.z + b.z);
		static float D(float a, float b) => b == 0 ? 0 : a / b;
		static Vector3 Div(Vector3 a, Vector3 s) => new Vector3(D(a.x, s.x), D(a.y, s.y), a.z);
		public Vector3 lossyScale => par is null ? ls : Mul(ls, par.lossyScale, Vector3.zero);
		public Vector3 position
		{
			get => par is null ? lp : Mul(lp, par.lossyScale, par.position);
			set => lp = par is null ? value : Div(value - par.position, par.lossyScale);
		}
		public Quaternion rotation
		{
			get => par is null ? lr : par.rotation * lr;
			set => lr = par is null ? value : Quaternion.Inverse(par.rotation) * value;
		}
		public Transform parent { get => par; set => SetParent(value); }
		public Transform root => par is null ? this : par.root;

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			for (var q = p; q is object; q = q.par)
				if (ReferenceEquals(q, this))
					return;
			bool was = go.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale;
			var wr = rotation;
			par?.kids.Remove(this);
			par = p;
			p?.kids.Add(this);
			if (worldPositionStays)
			{
				ls = Div(ws, p is null ? Vector3.one : p.lossyScale);
				position = wp;
				rotation = wr;
			}
			if (was != go.activeInHierarchy)
				Frames.Toggle(go, !was);
		}
		public Transform Find(string n)
		{
			var t = this;
			foreach (var s in n.Split('/'))
				if ((t = t.kids.Find(k => k.name == s)) is null)
					return null;
			return t;
		}
		/// <summary>
		/// Moves along world axes here; Unity's default moves along the object's own rotated axes.
		/// </summary>
		public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);
	}
}
