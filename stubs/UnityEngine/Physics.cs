// Stand-in for the engine's physics (UnityEngine): plain axis-aligned box colliders, a character
// controller, rigidbodies and the trigger and collision messages. Not a physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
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
			hitInfo = new RaycastHit { point = ray.GetPoint(tmin), distance = tmin, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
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
		public Vector3 velocity { get; internal set; }
		public bool isGrounded { get; internal set; }
		public override Bounds bounds { get { return new Bounds(transform.position + center, new Vector3(radius * 2, height, radius * 2)); } }
		public CollisionFlags Move(Vector3 motion) {
			transform.position += motion;
			return CollisionFlags.None;
		}
	}

	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public void AddForce(Vector3 force, ForceMode mode) { }
		public void MovePosition(Vector3 position) { transform.position = position; }
	}

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
		public Collider collider { get; internal set; }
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
		static readonly HashSet<Tuple<Collider, Collider>> _ignored = new HashSet<Tuple<Collider, Collider>>();
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) {
			var key = Tuple.Create(collider1, collider2);
			if (ignore) { _ignored.Add(key); _ignored.Add(Tuple.Create(collider2, collider1)); }
			else { _ignored.Remove(key); _ignored.Remove(Tuple.Create(collider2, collider1)); }
		}
		internal static bool Ignored(Collider a, Collider b) { return _ignored.Contains(Tuple.Create(a, b)); }
		internal static void ResetState() { _ignored.Clear(); gravity = new Vector3(0, -9.81f, 0); }
		// One fixed step: rigidbodies, then trigger and collision messages.
		internal static void Step(float dt) { }
	}
}
