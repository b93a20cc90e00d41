// Stand-in of the Unity engine (4.x API): physics, plainly. Not the engine itself: every collider is an
// axis-aligned box that follows its transform (its center moves with the transform, its size is scaled by
// lossyScale, it never rotates); rigidbodies fall and drift but nothing pushes anything apart: overlaps
// only send the trigger and collision messages, and a CharacterController only stands on boxes below it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		static int count;
		internal readonly int id = ++count;
		public bool enabled = true;
		public bool isTrigger;

		internal abstract Bounds LocalBox { get; }

		public Bounds bounds
		{
			get
			{
				Bounds b = LocalBox;
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))));
			}
		}

		// Unity's attached rigidbody, a CharacterController counting as one: the first on this object or a parent.
		internal Component Body()
		{
			for (Transform t = transform; t != null; t = t.parent)
				foreach (Component c in t.gameObject.components)
					if ((c is Rigidbody || c is CharacterController) && !c.isDestroyed) return c;
			return null;
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	// The box of its mesh's bounds; a unit box while it has no mesh.
	public sealed class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override Bounds LocalBox { get { return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one); } }
	}

	// Its box: center, 2 * radius wide and deep, height tall (at least 2 * radius), Unity's defaults.
	public sealed class CharacterController : Collider
	{
		const float Tolerance = 0.01f;
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		[field: NonSerialized] public bool isGrounded { get; private set; }

		internal override Bounds LocalBox { get { return new Bounds(center, new Vector3(2f * radius, Math.Max(height, 2f * radius), 2f * radius)); } }

		// Moves by motion, then stands on the highest non-trigger box top that the bottom went down to
		// (or rests on, within Tolerance) from at or above it, among the boxes it overlaps horizontally.
		public void Move(Vector3 motion)
		{
			float bottom = bounds.min.y;
			transform.position += motion;
			Bounds b = bounds;
			float ground = float.NegativeInfinity;
			foreach (Collider c in Physics.Colliders())
			{
				if (c.isTrigger || c.Body() == this) continue;
				Bounds o = c.bounds;
				if (b.min.x < o.max.x && o.min.x < b.max.x && b.min.z < o.max.z && o.min.z < b.max.z
					&& b.min.y <= o.max.y + Tolerance && bottom >= o.max.y - Tolerance && o.max.y > ground)
					ground = o.max.y;
			}
			isGrounded = ground > float.NegativeInfinity;
			if (isGrounded) transform.position += new Vector3(0f, ground - b.min.y, 0f);
		}
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		[NonSerialized] Vector3? moveTo;

		public Vector3 position { get { return transform.position; } }

		public void MovePosition(Vector3 position) { moveTo = position; }

		// Force mode Force over Unity's default fixed step (0.02 s) on a mass of 1, falling off linearly to
		// nothing at explosionRadius, pushing away from explosionPosition.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 away = position - explosionPosition;
			if (away.magnitude < explosionRadius) velocity += away.normalized * explosionForce * (1f - away.magnitude / explosionRadius) * 0.02f;
		}

		internal void Step(float dt)
		{
			if (isKinematic && !moveTo.HasValue) return;
			Vector3 p = moveTo ?? transform.position;
			moveTo = null;
			if (!isKinematic)
			{
				if (useGravity) velocity += new Vector3(0f, -9.81f, 0f) * dt;
				p += velocity * dt;
			}
			transform.position = p;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
	}

	public sealed class Collision
	{
		public ContactPoint[] contacts { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();
		static readonly HashSet<long> ignored = new HashSet<long>();

		// Enabled colliders on active objects, in scene order.
		internal static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Runtime.objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider && ((Collider)c).enabled && !c.isDestroyed) list.Add((Collider)c);
			return list;
		}

		static long Key(Collider a, Collider b) { return ((long)Math.Min(a.id, b.id) << 32) | (uint)Math.Max(a.id, b.id); }

		public static void IgnoreCollision(Collider collider1, Collider collider2) { ignored.Add(Key(collider1, collider2)); }

		internal static void Clear()
		{
			touching.Clear();
			ignored.Clear();
		}

		// Moves the rigidbodies, then sends enter messages for pairs that began to overlap and trigger
		// exits for pairs that stopped (or lost a side), for pairs where one side has a body.
		internal static void Simulate()
		{
			foreach (GameObject go in Runtime.objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Rigidbody && !c.isDestroyed) ((Rigidbody)c).Step(Time.deltaTime);
			List<Collider> all = Colliders();
			Bounds[] boxes = all.ConvertAll(c => c.bounds).ToArray();
			Component[] bodies = all.ConvertAll(c => c.Body()).ToArray();
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			List<Collider[]> entered = new List<Collider[]>(), exited = new List<Collider[]>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					long key = Key(all[i], all[j]);
					if (ReferenceEquals(bodies[i], bodies[j]) || ignored.Contains(key) || !Overlap(boxes[i], boxes[j])) continue;
					now[key] = new Collider[] { all[i], all[j] };
					if (!touching.ContainsKey(key)) entered.Add(now[key]);
				}
			foreach (KeyValuePair<long, Collider[]> pair in touching)
				if (!now.ContainsKey(pair.Key)) exited.Add(pair.Value);
			touching = now;
			foreach (Collider[] p in exited)
				if (p[0].isTrigger || p[1].isTrigger) Send(p, "OnTriggerExit", p[1], p[0]);
			foreach (Collider[] p in entered)
			{
				if (p[0].isTrigger || p[1].isTrigger)
					Send(p, "OnTriggerEnter", p[1], p[0]);
				else
				{
					Bounds a = p[0].bounds, b = p[1].bounds;
					Vector3 lo = new Vector3(Math.Max(a.min.x, b.min.x), Math.Max(a.min.y, b.min.y), Math.Max(a.min.z, b.min.z));
					Vector3 hi = new Vector3(Math.Min(a.max.x, b.max.x), Math.Min(a.max.y, b.max.y), Math.Min(a.max.z, b.max.z));
					Collision c = new Collision { contacts = new ContactPoint[] { new ContactPoint { point = (lo + hi) * 0.5f } } };
					Send(p, "OnCollisionEnter", c, c);
				}
			}
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;
		}

		static void Send(Collider[] pair, string message, object toFirst, object toSecond)
		{
			pair[0].gameObject.SendMessage(message, toFirst, SendMessageOptions.DontRequireReceiver);
			pair[1].gameObject.SendMessage(message, toSecond, SendMessageOptions.DontRequireReceiver);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Cast(origin, direction, 0f, out hitInfo, distance, DefaultRaycastLayers);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(origin, direction, 0f, out hitInfo, distance, layerMask);
		}
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(ray.origin, ray.direction, radius, out hitInfo, distance, layerMask);
		}

		// The nearest box (grown by radius) that the ray enters from outside within distance; triggers count.
		// The hit point is the box's point nearest to where the ray (the sphere's centre) reaches it.
		static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			Vector3 d = direction.normalized;
			bool found = false;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				Vector3 lo = b.min - Vector3.one * radius, hi = b.max + Vector3.one * radius;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				if (!Slab(origin.x, d.x, lo.x, hi.x, ref near, ref far) || !Slab(origin.y, d.y, lo.y, hi.y, ref near, ref far)
					|| !Slab(origin.z, d.z, lo.z, hi.z, ref near, ref far) || near > far || near < 0f || near > distance
					|| (found && near >= hit.distance)) continue;
				found = true;
				hit = new RaycastHit { distance = near, point = Nearest(b, origin + d * near) };
			}
			return found;
		}

		static bool Slab(float o, float d, float lo, float hi, ref float near, ref float far)
		{
			if (Math.Abs(d) < 1e-9f) return o >= lo && o <= hi;
			float t1 = (lo - o) / d, t2 = (hi - o) / d;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return true;
		}

		static Vector3 Nearest(Bounds b, Vector3 p)
		{
			return new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y), Mathf.Clamp(p.z, b.min.z, b.max.z));
		}

		// The colliders whose box comes within radius of position; triggers count.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Colliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && (Nearest(c.bounds, position) - position).sqrMagnitude <= radius * radius) list.Add(c);
			return list.ToArray();
		}
	}
}
