// Stand-in for UnityEngine (Unity's engine): the least of Physics2D (axis-aligned boxes, gravity, landing, contacts), run headless.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// An unknown name gets a new layer here, 8 or one above the highest known, and keeps it for
	/// later calls. Unity's NameToLayer instead returns -1 for a name that is not defined.
	/// </summary>
	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents => size * 0.5f;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
	}

	public struct LayerMask
	{
		static Dictionary<string, int> names = new Dictionary<string, int> { ["Default"] = 0 };
		int m;
		public int value { get => m; set => m = value; }
		public static implicit operator int(LayerMask mask) => mask.m;
		public static implicit operator LayerMask(int i) => new LayerMask { m = i };
		public static int NameToLayer(string layerName)
		{
			if (!names.TryGetValue(layerName, out int l))
				names[layerName] = l = Math.Max(8, names.Values.Max() + 1);
			return l;
		}
		public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (a, n) => a | 1 << NameToLayer(n));
	}

	public enum RigidbodyType2D { Dynamic, Kinematic, Static }

	public class Rigidbody2D : Component
	{
		public RigidbodyType2D bodyType;
		public float gravityScale = 1;
		public Vector2 velocity;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
	}

	// Rotation is ignored: the box is offset and size times the (absolute) world scale.
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 p = transform.position, s = transform.lossyScale;
				return new Bounds(new Vector3(p.x + offset.x * s.x, p.y + offset.y * s.y, p.z), new Vector3(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y), 0));
			}
		}
	}

	public class Collision2D
	{
		public Collider2D collider;
		public Rigidbody2D rigidbody => collider.attachedRigidbody;
		public GameObject gameObject => rigidbody is object ? rigidbody.go : collider.go;
		public Transform transform => gameObject.tr;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public float distance;
		public Transform transform => collider is null ? null : collider.transform;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		static bool[,] ignore = new bool[32, 32];
		static List<(Collider2D a, Collider2D b, bool t)> contacts = new List<(Collider2D, Collider2D, bool)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) => Physics2D.ignore[layer1, layer2] = Physics2D.ignore[layer2, layer1] = ignore;
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignore[layer1, layer2];
		internal static void Clear()
		{
			ignore = new bool[32, 32];
			contacts.Clear();
		}

		static List<Collider2D> Live()
			=> Frames.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<Collider2D>()).Where(c => c.enabled).ToList();
		static bool In(int layer, int mask) => (1 << layer & mask) != 0;
		static bool Overlap(Bounds a, Bounds b, float e)
			=> a.min.x < b.max.x + e && b.min.x < a.max.x + e && a.min.y < b.max.y + e && b.min.y < a.max.y + e;

		// Nearest hit; a collider holding the origin inside it is skipped.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -5)
		{
			var d = direction.normalized;
			var hit = new RaycastHit2D();
			foreach (var c in Live())
			{
				var b = c.bounds;
				float lo = 0, hi = distance;
				if (!In(c.go.layer, layerMask) || origin.x > b.min.x && origin.x < b.max.x && origin.y > b.min.y && origin.y < b.max.y)
					continue;
				if (Slab(origin.x, d.x, b.min.x, b.max.x, ref lo, ref hi) && Slab(origin.y, d.y, b.min.y, b.max.y, ref lo, ref hi)
					&& (hit.collider is null || lo < hit.distance))
					hit = new RaycastHit2D { collider = c, distance = lo, point = origin + d * lo };
			}
			return hit;
		}

		static bool Slab(float o, float d, float min, float max, ref float lo, ref float hi)
		{
			if (Math.Abs(d) < 1e-9f)
				return o >= min && o <= max;
			float a = (min - o) / d, b = (max - o) / d;
			lo = Math.Max(lo, Math.Min(a, b));
			hi = Math.Min(hi, Math.Max(a, b));
			return lo <= hi;
		}

		/// <summary>
		/// The angle argument is ignored, so the query box stays axis-aligned. Unity rotates the
		/// box by angle degrees.
		/// </summary>
		public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = -5)
			=> Live().Where(c => In(c.go.layer, layerMask) && Overlap(c.bounds, new Bounds(point, size), 0)).ToArray();
		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = -5)
			=> OverlapBoxAll(point, size, angle, layerMask).FirstOrDefault();

		// One physics step: bodies move, Dynamic ones fall and land on tops; then contact messages.
		internal static void Step(float dt)
		{
			var cols = Live();
			foreach (var g in Frames.all.ToArray())
			{
				var rb = g.GetComponent<Rigidbody2D>();
				if (rb is null || rb.bodyType == RigidbodyType2D.Static || !g.activeInHierarchy)
					continue;
				bool dyn = rb.bodyType == RigidbodyType2D.Dynamic;
				// Gravity here is a fixed 9.81 downward times gravityScale. Unity uses the
				// settable Physics2D.gravity instead.
				if (dyn)
					rb.velocity.y -= 9.81f * rb.gravityScale * dt;
				var mine = cols.Where(c => !c.isTrigger && c.attachedRigidbody == rb).ToList();
				var before = mine.Select(c => c.bounds.min.y).ToList();
				g.tr.position += (Vector3)(rb.velocity * dt);
				if (!dyn || rb.velocity.y > 0)
					continue;
				float lift = float.NegativeInfinity;
				for (int i = 0; i < mine.Count; i++)
				{
					var nb = mine[i].bounds;
					foreach (var o in cols)
					{
						var orb = o.attachedRigidbody;
						var ob = o.bounds;
						if (o.isTrigger || orb is object && orb.bodyType == RigidbodyType2D.Dynamic || ignore[mine[i].go.layer, o.go.layer])
							continue;
						if (before[i] >= ob.max.y - 0.01f && nb.min.y < ob.max.y && nb.min.x < ob.max.x && ob.min.x < nb.max.x)
							lift = Math.Max(lift, ob.max.y - nb.min.y);
					}
				}
				if (lift > float.NegativeInfinity)
				{
					g.tr.position += new Vector3(0, lift, 0);
					rb.velocity.y = 0;
				}
			}
			Contacts();
		}

		// Touching = overlapping or within 0.01; pairs need a Rigidbody2D on one side (not the same one).
		static void Contacts()
		{
			var cols = Live();
			var rbs = cols.Select(c => c.attachedRigidbody).ToArray();
			var bs = cols.Select(c => c.bounds).ToArray();
			var now = new List<(Collider2D a, Collider2D b, bool t)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider2D a = cols[i], b = cols[j];
					if (rbs[i] == rbs[j] || ignore[a.go.layer, b.go.layer] || !Overlap(bs[i], bs[j], 0.01f))
						continue;
					if (a.id > b.id)
						(a, b) = (b, a);
					now.Add((a, b, a.isTrigger || b.isTrigger));
				}
			var was = contacts;
			contacts = now;
			foreach (var p in now)
				Send(p, was.Contains(p) ? "Stay" : "Enter");
			foreach (var p in was.Except(now))
				Send(p, "Exit");
		}

		static void Send((Collider2D a, Collider2D b, bool t) p, string phase)
		{
			string m = (p.t ? "OnTrigger" : "OnCollision") + phase + "2D";
			To(p.a, p.b, m, p.t);
			To(p.b, p.a, m, p.t);
		}

		// To the collider's object, and to its body's object when that is a parent.
		static void To(Collider2D me, Collider2D other, string m, bool trigger)
		{
			object arg = trigger ? other : new Collision2D { collider = other };
			foreach (var g in new[] { me.go, me.attachedRigidbody?.go }.Distinct())
				if (g is object && !g.dead)
					g.SendMessage(m, arg);
		}
	}
}
