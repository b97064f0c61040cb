// Stands in for Unity's 2D physics (UnityEngine): layers, box colliders, rigidbodies, queries and contact messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly List<string> Names = new() { "Default" };
		public int value;

		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new() { value = v };

		// Each new layer name gets the next free index.
		public static int NameToLayer(string layerName)
		{
			// A name not yet known is added instead of being rejected, unlike Unity, where
			// NameToLayer gives -1 for a layer that is not defined.
			if (!Names.Contains(layerName)) Names.Add(layerName);
			return Names.IndexOf(layerName);
		}

		public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));
	}

	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		internal Vector2 force;

		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) velocity += f / mass;
			else force += f;
		}

		/// <summary>
		/// The force is not turned into the body's local space here, unlike Unity, where
		/// AddRelativeForce applies it relative to the body's rotation.
		/// </summary>
		public void AddRelativeForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) => AddForce(f, mode);
	}

	// A box collider.
	public class Collider2D : Behaviour
	{
		public Vector2 size = new(1f, 1f);
		public Vector2 offset;
		public bool isTrigger;

		public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
		internal Vector2 center => (Vector2)transform.position + (Vector2)Vector3.Scale(offset, transform.lossyScale);
		internal Vector2 half
		{
			get
			{
				var s = transform.lossyScale;
				return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2f;
			}
		}
		internal Vector2 min => center - half;
		internal Vector2 max => center + half;

		internal bool Touches(Vector2 lo, Vector2 hi) =>
			min.x <= hi.x + Physics2D.Skin && lo.x <= max.x + Physics2D.Skin && min.y <= hi.y + Physics2D.Skin && lo.y <= max.y + Physics2D.Skin;
	}

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
	}

	public static class Physics2D
	{
		internal const float Skin = 1e-3f;
		public static Vector2 gravity = new(0f, -9.81f);
		private static readonly int[] Matrix = Enumerable.Repeat(-1, 32).ToArray();
		internal static HashSet<(Collider2D, Collider2D)> contacts = new();

		public static void SetLayerCollisionMask(int layer, int layerMask)
		{
			for (var i = 0; i < 32; i++) Set(layer, i, (layerMask & 1 << i) != 0);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) => Set(layer1, layer2, !ignore);

		private static void Set(int a, int b, bool collide)
		{
			if (collide) { Matrix[a] |= 1 << b; Matrix[b] |= 1 << a; }
			else { Matrix[a] &= ~(1 << b); Matrix[b] &= ~(1 << a); }
		}

		private static bool Collide(Collider2D a, Collider2D b) => (Matrix[a.gameObject.layer] & 1 << b.gameObject.layer) != 0;
		private static Collider2D[] Colliders(int mask = -1) =>
			Object.All<Collider2D>(false).Where(c => c.enabled && (mask & 1 << c.gameObject.layer) != 0).ToArray();

		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask) =>
			Colliders(layerMask).FirstOrDefault(c => c.Touches(Vector2.Min(pointA, pointB), Vector2.Max(pointA, pointB)));

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) => Circle(point, radius, layerMask).FirstOrDefault();

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
		{
			var found = Circle(point, radius, layerMask).Take(results.Length).ToArray();
			found.CopyTo(results, 0);
			return found.Length;
		}

		private static IEnumerable<Collider2D> Circle(Vector2 p, float r, int mask) =>
			Colliders(mask).Where(c => (p - Vector2.Max(c.min, Vector2.Min(p, c.max))).magnitude <= r + Skin);

		internal static void Simulate(float dt)
		{
			var colliders = Colliders();
			foreach (var body in Object.All<Rigidbody2D>(false))
			{
				body.velocity += (gravity * body.gravityScale + body.force / body.mass) * dt;
				body.force = Vector2.zero;
				body.transform.position += (Vector3)(body.velocity * dt);
				var own = body.GetComponent<Collider2D>();
				if (own == null || !own.enabled || own.isTrigger) continue;
				// Bodies are pushed out of colliders without a rigidbody, so two non-trigger
				// bodies pass through each other, unlike Unity, which keeps two colliding dynamic
				// bodies apart.
				foreach (var solid in colliders)
					if (solid != own && !solid.isTrigger && solid.attachedRigidbody == null && Collide(own, solid))
						PushOut(body, own, solid);
			}

			var now = new HashSet<(Collider2D, Collider2D)>();
			for (var i = 0; i < colliders.Length; i++)
			for (var j = i + 1; j < colliders.Length; j++)
			{
				var (a, b) = (colliders[i], colliders[j]);
				if ((a.attachedRigidbody != null || b.attachedRigidbody != null) && Collide(a, b) && a.Touches(b.min, b.max))
					now.Add((a, b));
			}
			foreach (var p in now) Contact(p, contacts.Contains(p) ? "Stay" : "Enter");
			foreach (var p in contacts.Where(p => !now.Contains(p))) Contact(p, "Exit");
			contacts = now;
		}

		// A body is pushed out of a solid collider along the shallower axis; its velocity toward it is zeroed, with friction.
		private static void PushOut(Rigidbody2D body, Collider2D own, Collider2D solid)
		{
			var dx = Math.Min(own.max.x, solid.max.x) - Math.Max(own.min.x, solid.min.x);
			var dy = Math.Min(own.max.y, solid.max.y) - Math.Max(own.min.y, solid.min.y);
			if (dx <= 0f || dy <= 0f) return;
			var v = body.velocity;
			if (dx < dy)
			{
				var dir = own.center.x < solid.center.x ? -1f : 1f;
				body.transform.position += new Vector3(dir * dx, 0f);
				if (v.x * dir < 0f) { v.y = Friction(v.y, v.x); v.x = 0f; }
			}
			else
			{
				var dir = own.center.y < solid.center.y ? -1f : 1f;
				body.transform.position += new Vector3(0f, dir * dy);
				if (v.y * dir < 0f) { v.x = Friction(v.x, v.y); v.y = 0f; }
			}
			body.velocity = v;
		}

		private static float Friction(float along, float into)
		{
			var f = 0.4f * Math.Abs(into);
			return Math.Abs(along) <= f ? 0f : along - Math.Sign(along) * f;
		}

		private static void Contact((Collider2D a, Collider2D b) p, string phase)
		{
			var trigger = p.a.isTrigger || p.b.isTrigger;
			Send(p.a, p.b, trigger, phase);
			Send(p.b, p.a, trigger, phase);
		}

		private static void Send(Collider2D to, Collider2D other, bool trigger, string phase)
		{
			if (!to.gameObject.activeInHierarchy) return;
			var arg = trigger ? (object)other : new Collision2D { gameObject = other.gameObject };
			foreach (var b in to.gameObject.components.OfType<MonoBehaviour>().Where(b => b.awake).ToArray())
				Messages.Send(b, (trigger ? "OnTrigger" : "OnCollision") + phase + "2D", arg);
		}
	}
}
