// Stand-in for the engine's physics (UnityEngine): plain axis-aligned box colliders, a character
// controller, rigidbodies and the trigger and collision messages. Not a physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Step moves each rigidbody by its velocity one axis at a time, y then x then z, and Sweep
	/// stops it at the nearest solid box. SendContacts then compares the pairs touching now with
	/// those from the last step to send the Enter and Exit messages.
	/// </summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		internal bool IsLive { get { return enabled && !_destroyed && _gameObject.IsLiveActive; } }
		// A body moves by itself: a rigidbody on the object or above it, or a character controller.
		internal bool IsBody { get { return this is CharacterController || Physics.BodyOf(this) != null; } }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			if (!enabled || !_gameObject.IsLiveActive) return false;
			Bounds b = bounds;
			float tmin = 0, tmax = distance;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] mn = { b.min.x, b.min.y, b.min.z }, mx = { b.max.x, b.max.y, b.max.z };
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < mn[i] || o[i] > mx[i]) return false; continue; }
				float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax) return false;
			}
			// Only point is filled in here, where Unity's RaycastHit also gives the collider,
			// normal and distance.
			hitInfo = new RaycastHit { point = ray.GetPoint(tmin) };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		/// <summary>
		/// Always zero with no setter here, where Unity's BoxCollider.center can be set.
		/// </summary>
		public Vector3 center { get; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds {
			get {
				Vector3 s = size; s.Scale(transform.lossyScale);
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public sealed class CharacterController : Collider
	{
		public float height { get; set; } = 2;
		public float radius { get; set; } = 0.5f;
		public Vector3 center { get; set; }
		public bool isGrounded { get; internal set; }
		public override Bounds bounds { get { return new Bounds(transform.position + center, new Vector3(radius * 2, height, radius * 2)); } }
		// Moves axis by axis (y, x, z), stopping at the first solid collider on the way; each one
		// stopped at gets OnControllerColliderHit sent to this object.
		public CollisionFlags Move(Vector3 motion) {
			CollisionFlags flags = CollisionFlags.None;
			var hits = new List<ControllerColliderHit>();
			List<Collider> solids = Physics.SolidsFor(this);
			foreach (int axis in new[] { 1, 0, 2 }) {
				float m = Physics.At(motion, axis);
				if (m == 0) continue;
				Collider hit;
				transform.position += Physics.On(axis, Physics.Sweep(bounds, axis, m, solids, out hit));
				if (hit == null) continue;
				flags |= axis == 1 ? (m < 0 ? CollisionFlags.Below : CollisionFlags.Above) : CollisionFlags.Sides;
				Vector3 normal = Physics.On(axis, -Math.Sign(m));
				// The real controller keeps a skin (0.08 by default) off what it touches: the contact lies that far out.
				Vector3 point = bounds.center + Physics.On(axis, Math.Sign(m) * (Physics.At(bounds.extents, axis) + 0.08f));
				hits.Add(new ControllerColliderHit { collider = hit, point = point, normal = normal, moveDirection = motion.normalized });
			}
			isGrounded = (flags & CollisionFlags.Below) != 0;
			foreach (ControllerColliderHit h in hits) Engine.Send(_gameObject, "OnControllerColliderHit", new object[] { h });
			return flags;
		}
	}

	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public bool useGravity { get; set; } = true;
		[NonSerialized] internal Vector3 _acceleration;
		[NonSerialized] internal Vector3? _moveTo;
		public void AddForce(Vector3 force, ForceMode mode) { _acceleration += force; }
		// Taken at the next fixed step.
		public void MovePosition(Vector3 position) { _moveTo = position; }
	}

	public enum ForceMode { Acceleration = 5 }

	public class Collision
	{
		/// <summary>
		/// Only the other object is given here, where Unity's Collision also carries contact points
		/// and relative velocity.
		/// </summary>
		public GameObject gameObject { get; internal set; }
	}

	public class ControllerColliderHit
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Vector3 moveDirection { get; internal set; }
	}

	public sealed class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		const float Skin = 1e-4f, Touch = 0.01f, Friction = 0.4f;
		static readonly HashSet<Tuple<Collider, Collider>> _ignored = new HashSet<Tuple<Collider, Collider>>();
		// Pairs touching after the last step: (a, b, is a trigger contact).
		static HashSet<Tuple<Collider, Collider, bool>> _contacts = new HashSet<Tuple<Collider, Collider, bool>>();
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) {
			var key = Tuple.Create(collider1, collider2);
			if (ignore) { _ignored.Add(key); _ignored.Add(Tuple.Create(collider2, collider1)); }
			else { _ignored.Remove(key); _ignored.Remove(Tuple.Create(collider2, collider1)); }
		}
		internal static bool Ignored(Collider a, Collider b) { return _ignored.Contains(Tuple.Create(a, b)); }
		internal static void ResetState() { _ignored.Clear(); _contacts.Clear(); gravity = new Vector3(0, -9.81f, 0); }

		internal static Rigidbody BodyOf(Collider c) {
			for (Transform t = c.transform; t != null; t = t._parent) {
				Rigidbody r = t._gameObject.GetComponent<Rigidbody>();
				if (r != null) return r;
			}
			return null;
		}
		static IEnumerable<Collider> LiveColliders() { return Engine.LiveObjects().OfType<Collider>().Where(c => c.IsLive).ToList(); }
		// The solid colliders a mover stops at: not triggers, not ignored, not part of the mover.
		internal static List<Collider> SolidsFor(Collider mover) {
			GameObject root = mover._gameObject.Root;
			return LiveColliders().Where(c => !c.isTrigger && c._gameObject.Root != root && !Ignored(mover, c)).ToList();
		}
		internal static float At(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
		internal static Vector3 On(int axis, float d) { return new Vector3(axis == 0 ? d : 0, axis == 1 ? d : 0, axis == 2 ? d : 0); }
		static bool Overlap(Bounds a, Bounds b, int axis, float tolerance) {
			return At(a.min, axis) < At(b.max, axis) + tolerance && At(a.max, axis) > At(b.min, axis) - tolerance;
		}
		// How far a box can go along one axis before it meets a solid collider (the nearest one hit).
		// A box whose bottom is already inside the top half of a collider below (one that rose into
		// it) goes at least back onto its top, which stops it only when it was moving down.
		internal static float Sweep(Bounds a, int axis, float d, List<Collider> solids, out Collider hit) {
			hit = null;
			foreach (Collider c in solids) {
				Bounds b = c.bounds;
				bool across = true;
				for (int o = 0; o < 3; o++) if (o != axis && !Overlap(a, b, o, -Skin)) across = false;
				if (!across) continue;
				float aMin = At(a.min, axis), aMax = At(a.max, axis), bMin = At(b.min, axis), bMax = At(b.max, axis);
				if (d > 0 && bMin >= aMax - Skin) {
					float allowed = Math.Max(0, bMin - aMax);
					if (allowed < d) { d = allowed; hit = c; }
				} else if (d < 0 && bMax <= aMin + Skin) {
					float allowed = Math.Min(0, bMax - aMin);
					if (allowed > d) { d = allowed; hit = c; }
				} else if (axis == 1 && aMin >= b.center.y && aMin < bMax && bMax - aMin > d) {
					if (d < 0) hit = c;
					d = bMax - aMin;
				}
			}
			return d;
		}

		// One fixed step: rigidbodies, then trigger and collision messages.
		internal static void Step(float dt) {
			foreach (Rigidbody r in Engine.LiveObjects().OfType<Rigidbody>().ToList()) {
				if (r._moveTo.HasValue) { r.transform.position = r._moveTo.Value; r._moveTo = null; }
				Vector3 v = r.velocity + ((r.useGravity ? gravity : Vector3.zero) + r._acceleration) * dt;
				r._acceleration = Vector3.zero;
				Collider own = r._gameObject.GetComponent<Collider>();
				if (own != null && own.IsLive && !own.isTrigger) {
					List<Collider> solids = SolidsFor(own);
					foreach (int axis in new[] { 1, 0, 2 }) {
						if (At(v, axis) == 0) continue;
						Collider hit;
						r.transform.position += On(axis, Sweep(own.bounds, axis, At(v, axis) * dt, solids, out hit));
						if (hit == null) continue;
						v -= On(axis, At(v, axis));
						// Resting on something: friction (a plain 0.4) slows the sliding.
						if (axis == 1 && hit != null && r.transform.position.y >= hit.bounds.center.y) {
							Vector3 slide = new Vector3(v.x, 0, v.z);
							float left = Math.Max(0, slide.magnitude - Friction * gravity.magnitude * dt);
							v = slide.magnitude > 0 ? slide * (left / slide.magnitude) : v;
						}
					}
				} else r.transform.position += v * dt;
				r.velocity = v;
			}
			SendContacts();
		}

		static void SendContacts() {
			List<Collider> all = LiveColliders().ToList();
			var now = new HashSet<Tuple<Collider, Collider, bool>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i], b = all[j];
					if (a._gameObject.Root == b._gameObject.Root) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (trigger ? !(a.IsBody || b.IsBody) : (BodyOf(a) == null && BodyOf(b) == null) || Ignored(a, b)) continue;
					Bounds ba = a.bounds, bb = b.bounds;
					float tolerance = trigger ? -Skin : Touch;
					if (Overlap(ba, bb, 0, tolerance) && Overlap(ba, bb, 1, tolerance) && Overlap(ba, bb, 2, tolerance))
						now.Add(Tuple.Create(a, b, trigger));
				}
			var before = _contacts;
			_contacts = now;
			foreach (var p in now.Where(p => !before.Contains(p)).ToList()) Contact(p, "Enter");
			foreach (var p in before.Where(p => !now.Contains(p)).ToList())
				if (p.Item1.IsLive && p.Item2.IsLive) Contact(p, "Exit");
		}

		static void Contact(Tuple<Collider, Collider, bool> p, string what) {
			Collider a = p.Item1, b = p.Item2;
			if (p.Item3) {
				Engine.Send(a._gameObject, "OnTrigger" + what, new object[] { b });
				if (b.IsLive) Engine.Send(b._gameObject, "OnTrigger" + what, new object[] { a });
			} else {
				Engine.Send(a._gameObject, "OnCollision" + what, new object[] { new Collision { gameObject = b._gameObject } });
				if (b.IsLive) Engine.Send(b._gameObject, "OnCollision" + what, new object[] { new Collision { gameObject = a._gameObject } });
			}
		}
	}
}
