// Stand-in for Unity's 2D physics (Physics2D, Rigidbody2D, colliders): plain integration and overlap tests, no rendering.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public enum ForceMode2D {
		Force,
		Impulse
	}

	public class Rigidbody2D : Component {
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public Vector2 velocity;
		public float angularVelocity;	// degrees per second
		public bool isKinematic;

		internal static readonly List<Rigidbody2D> all = new List<Rigidbody2D>();

		[NonSerialized] Vector2 force;
		[NonSerialized] float torque;

		public Rigidbody2D() {
			all.Add(this);
		}

		// Moment of inertia: the largest one among the colliders attached to this body, or the mass when it has none.
		public float inertia {
			get {
				float best = 0f;
				foreach (Collider2D c in Collider2D.all) {
					if (c == null || (object)c.gameObject == null || c.attachedRigidbody != this) {
						continue;
					}
					c.Refresh();
					best = Mathf.Max(best, c.Inertia(mass));
				}
				return best > 0f ? best : mass;
			}
		}

		public Vector2 position {
			get {
				Vector3 p = transform.position;
				return new Vector2(p.x, p.y);
			}
			set {
				Vector3 p = transform.position;
				transform.position = new Vector3(value.x, value.y, p.z);
			}
		}

		internal float inverseMass {
			get { return isKinematic ? 0f : 1f / Mathf.Max(mass, 0.0001f); }
		}

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) {
			if (mode == ForceMode2D.Impulse) {
				velocity += force * inverseMass;
			} else {
				this.force += force;
			}
		}

		public void AddForceAtPosition(Vector2 force, Vector2 position) {
			this.force += force;
			Vector2 arm = position - this.position;
			torque += arm.x * force.y - arm.y * force.x;
		}

		public void AddTorque(float torque) {
			this.torque += torque;
		}

		/// <summary>
		/// No gravity is added here, unlike Unity, which pulls dynamic bodies by Physics2D.gravity
		/// times their gravity scale; only the forces and torques queued since the last step change
		/// the motion.
		/// </summary>
		internal void Integrate(float dt) {
			velocity += force * (dt / Mathf.Max(mass, 0.0001f));
			if (torque != 0f) {
				angularVelocity += torque / inertia * dt * Mathf.Rad2Deg;
			}
			velocity *= 1f / (1f + drag * dt);
			angularVelocity *= 1f / (1f + angularDrag * dt);
			Vector3 p = transform.position;
			transform.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
			if (angularVelocity != 0f) {
				transform.Rotate(0f, 0f, angularVelocity * dt);
			}
			ClearForces();
		}

		internal void ClearForces() {
			force = new Vector2(0f, 0f);
			torque = 0f;
		}
	}

	public abstract class Collider2D : Behaviour {
		public bool isTrigger;

		internal static readonly List<Collider2D> all = new List<Collider2D>();

		// World shape, refreshed from the transform before each use.
		internal bool isBox;
		internal Vector2 centre;
		internal float worldRadius;
		internal Vector2 axisX, axisY;
		internal float extentX, extentY;

		protected Collider2D() {
			all.Add(this);
		}

		public Rigidbody2D attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody2D body = t.GetComponent<Rigidbody2D>();
					if (body != null) {
						return body;
					}
				}
				return null;
			}
		}

		internal abstract void Refresh();

		internal abstract float Inertia(float mass);
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;

		internal override void Refresh() {
			Vector3 scale = transform.lossyScale;
			isBox = false;
			centre = transform.position;
			worldRadius = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
		}

		internal override float Inertia(float mass) {
			return mass * worldRadius * worldRadius / 2f;
		}
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1f, 1f);

		internal override void Refresh() {
			Vector3 scale = transform.lossyScale;
			Vector3 right = transform.right;
			isBox = true;
			centre = transform.position;
			axisX = new Vector2(right.x, right.y);
			axisX = axisX.sqrMagnitude > 1e-12f ? axisX.normalized : new Vector2(1f, 0f);
			axisY = new Vector2(-axisX.y, axisX.x);
			extentX = Mathf.Abs(size.x * scale.x) / 2f;
			extentY = Mathf.Abs(size.y * scale.y) / 2f;
		}

		internal override float Inertia(float mass) {
			return mass * (extentX * extentX + extentY * extentY) / 3f;
		}
	}

	public class Collision2D {
		public Collider2D collider;
		public ContactPoint2D[] contacts;
		public Vector2 relativeVelocity;
	}

	public struct ContactPoint2D {
		public Vector2 normal;
		public Vector2 point;
	}

	public static class Physics2D {
		// An unordered pair of colliders, compared by reference.
		struct Pair : IEquatable<Pair> {
			public Collider2D a, b;

			public Pair(Collider2D a, Collider2D b) { this.a = a; this.b = b; }

			public bool Equals(Pair o) {
				return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
			}

			public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }

			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}

		class Contact {
			public Pair pair;
			public Rigidbody2D bodyA, bodyB;
			public Vector2 normal;	// from a toward b
			public float depth;
			public Vector2 point;
			public Vector2 velocityA, velocityB;
			public bool trigger;
		}

		static readonly HashSet<Pair> ignored = new HashSet<Pair>();
		static Dictionary<Pair, bool> touching = new Dictionary<Pair, bool>();	// pairs overlapping last step -> was a trigger pair

		public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true) {
			if (a == null || b == null) {
				return;
			}
			if (ignore) {
				ignored.Add(new Pair(a, b));
			} else {
				ignored.Remove(new Pair(a, b));
			}
		}

		internal static void Step(float dt) {
			Rigidbody2D.all.RemoveAll(body => body == null);
			Collider2D.all.RemoveAll(c => c == null);
			ignored.RemoveWhere(p => p.a == null || p.b == null);

			foreach (Rigidbody2D body in Rigidbody2D.all.ToArray()) {
				if ((object)body.gameObject == null) {
					continue;
				}
				// Kinematic bodies are not moved at all and their queued forces are dropped; in
				// Unity a kinematic body still moves by its velocity.
				if (body.isKinematic || !body.gameObject.activeInHierarchy) {
					body.ClearForces();
				} else {
					body.Integrate(dt);
				}
			}

			List<Collider2D> live = new List<Collider2D>();
			List<Rigidbody2D> bodies = new List<Rigidbody2D>();
			foreach (Collider2D c in Collider2D.all) {
				if ((object)c.gameObject == null || !c.enabled || !c.gameObject.activeInHierarchy) {
					continue;
				}
				Rigidbody2D body = c.attachedRigidbody;
				// Colliders on a kinematic body take no part in the overlap tests, so they raise
				// no contacts or messages; in Unity they still collide with dynamic bodies and
				// send events.
				if (body != null && body.isKinematic) {
					continue;
				}
				c.Refresh();
				live.Add(c);
				bodies.Add(body);
			}

			List<Contact> contacts = new List<Contact>();
			Dictionary<Pair, bool> now = new Dictionary<Pair, bool>();
			for (int i = 0; i < live.Count; i++) {
				for (int j = i + 1; j < live.Count; j++) {
					if (ReferenceEquals(bodies[i], bodies[j])) {
						continue;
					}
					Pair pair = new Pair(live[i], live[j]);
					Vector2 normal, point;
					float depth;
					if (ignored.Contains(pair) || !Overlap(live[i], live[j], out normal, out depth, out point)) {
						continue;
					}
					Contact k = new Contact();
					k.pair = pair;
					k.bodyA = bodies[i];
					k.bodyB = bodies[j];
					k.normal = normal;
					k.depth = depth;
					k.point = point;
					k.velocityA = k.bodyA != null ? k.bodyA.velocity : new Vector2(0f, 0f);
					k.velocityB = k.bodyB != null ? k.bodyB.velocity : new Vector2(0f, 0f);
					k.trigger = live[i].isTrigger || live[j].isTrigger;
					contacts.Add(k);
					now[pair] = k.trigger;
				}
			}

			foreach (Contact k in contacts) {
				if (!k.trigger) {
					Separate(k);
				}
			}

			Dictionary<Pair, bool> before = touching;
			touching = now;
			// Only trigger pairs get an exit message here; collision pairs that stop touching send
			// no OnCollisionExit2D, and no Stay messages are sent for either kind, whereas Unity
			// sends all of these.
			foreach (KeyValuePair<Pair, bool> entry in before) {
				if (entry.Value && !now.ContainsKey(entry.Key)) {
					Send(entry.Key.a, "OnTriggerExit2D", entry.Key.b);
					Send(entry.Key.b, "OnTriggerExit2D", entry.Key.a);
				}
			}
			foreach (Contact k in contacts) {
				if (before.ContainsKey(k.pair)) {
					continue;
				}
				if (k.trigger) {
					Send(k.pair.a, "OnTriggerEnter2D", k.pair.b);
					Send(k.pair.b, "OnTriggerEnter2D", k.pair.a);
				} else {
					Send(k.pair.a, "OnCollisionEnter2D", MakeCollision(k.pair.b, -k.normal, k.point, k.velocityA - k.velocityB));
					Send(k.pair.b, "OnCollisionEnter2D", MakeCollision(k.pair.a, k.normal, k.point, k.velocityB - k.velocityA));
				}
			}
		}

		static void Send(Collider2D receiver, string message, object arg) {
			GameObject go = receiver.gameObject;
			if (go != null) {
				go.SendMessage(message, arg);
			}
		}

		static Collision2D MakeCollision(Collider2D other, Vector2 normal, Vector2 point, Vector2 relativeVelocity) {
			Collision2D collision = new Collision2D();
			collision.collider = other;
			collision.contacts = new ContactPoint2D[1];
			collision.contacts[0].normal = normal;
			collision.contacts[0].point = point;
			collision.relativeVelocity = relativeVelocity;
			return collision;
		}

		// Pushes the bodies apart by the penetration depth and removes their approaching normal velocity.
		static void Separate(Contact k) {
			float inverseA = k.bodyA != null ? k.bodyA.inverseMass : 0f;
			float inverseB = k.bodyB != null ? k.bodyB.inverseMass : 0f;
			float total = inverseA + inverseB;
			if (total <= 0f) {
				return;
			}
			if (inverseA > 0f) {
				k.bodyA.position = k.bodyA.position - k.normal * (k.depth * inverseA / total);
			}
			if (inverseB > 0f) {
				k.bodyB.position = k.bodyB.position + k.normal * (k.depth * inverseB / total);
			}
			Vector2 va = k.bodyA != null ? k.bodyA.velocity : new Vector2(0f, 0f);
			Vector2 vb = k.bodyB != null ? k.bodyB.velocity : new Vector2(0f, 0f);
			float closing = Vector2.Dot(vb - va, k.normal);
			if (closing >= 0f) {
				return;
			}
			// Contacts have no friction or bounce here: only the approaching normal velocity is
			// removed, whereas Unity applies the friction and bounciness of the physics material,
			// with friction above zero by default.
			float impulse = -closing / total;
			if (inverseA > 0f) {
				k.bodyA.velocity = va - k.normal * (impulse * inverseA);
			}
			if (inverseB > 0f) {
				k.bodyB.velocity = vb + k.normal * (impulse * inverseB);
			}
		}

		// Overlap test; the normal points from a toward b.
		static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth, out Vector2 point) {
			if (!a.isBox && !b.isBox) {
				Vector2 d = b.centre - a.centre;
				float distance = d.magnitude;
				depth = a.worldRadius + b.worldRadius - distance;
				normal = distance > 1e-6f ? d / distance : new Vector2(0f, 1f);
				point = a.centre + normal * (a.worldRadius - depth / 2f);
				return depth > 0f;
			}
			if (a.isBox && !b.isBox) {
				return BoxCircle(a, b, out normal, out depth, out point);
			}
			if (!a.isBox) {
				bool hit = BoxCircle(b, a, out normal, out depth, out point);
				normal = -normal;
				return hit;
			}
			return BoxBox(a, b, out normal, out depth, out point);
		}

		// The normal points from the box toward the circle.
		static bool BoxCircle(Collider2D box, Collider2D circle, out Vector2 normal, out float depth, out Vector2 point) {
			Vector2 d = circle.centre - box.centre;
			float lx = Vector2.Dot(d, box.axisX);
			float ly = Vector2.Dot(d, box.axisY);
			if (Mathf.Abs(lx) <= box.extentX && Mathf.Abs(ly) <= box.extentY) {
				float inX = box.extentX - Mathf.Abs(lx);
				float inY = box.extentY - Mathf.Abs(ly);
				if (inX < inY) {
					normal = box.axisX * Mathf.Sign(lx);
					depth = circle.worldRadius + inX;
				} else {
					normal = box.axisY * Mathf.Sign(ly);
					depth = circle.worldRadius + inY;
				}
				point = circle.centre;
				return true;
			}
			Vector2 closest = box.centre + box.axisX * Mathf.Clamp(lx, -box.extentX, box.extentX) + box.axisY * Mathf.Clamp(ly, -box.extentY, box.extentY);
			Vector2 gap = circle.centre - closest;
			float distance = gap.magnitude;
			depth = circle.worldRadius - distance;
			normal = distance > 1e-6f ? gap / distance : box.axisY;
			point = closest;
			return depth > 0f;
		}

		// Separating axis test on the four box axes; the contact point is the mean of the corners inside the other box.
		static bool BoxBox(Collider2D a, Collider2D b, out Vector2 normal, out float depth, out Vector2 point) {
			Vector2 d = b.centre - a.centre;
			Vector2[] axes = { a.axisX, a.axisY, b.axisX, b.axisY };
			normal = new Vector2(0f, 1f);
			depth = float.MaxValue;
			point = a.centre + d / 2f;
			foreach (Vector2 axis in axes) {
				float reachA = a.extentX * Mathf.Abs(Vector2.Dot(a.axisX, axis)) + a.extentY * Mathf.Abs(Vector2.Dot(a.axisY, axis));
				float reachB = b.extentX * Mathf.Abs(Vector2.Dot(b.axisX, axis)) + b.extentY * Mathf.Abs(Vector2.Dot(b.axisY, axis));
				float along = Vector2.Dot(d, axis);
				float overlap = reachA + reachB - Mathf.Abs(along);
				if (overlap <= 0f) {
					return false;
				}
				if (overlap < depth) {
					depth = overlap;
					normal = along >= 0f ? axis : -axis;
				}
			}
			Vector2 sum = new Vector2(0f, 0f);
			int count = 0;
			AddCornersInside(a, b, ref sum, ref count);
			AddCornersInside(b, a, ref sum, ref count);
			if (count > 0) {
				point = sum / count;
			}
			return true;
		}

		static void AddCornersInside(Collider2D box, Collider2D other, ref Vector2 sum, ref int count) {
			for (int i = 0; i < 4; i++) {
				float sx = (i & 1) == 0 ? -1f : 1f;
				float sy = (i & 2) == 0 ? -1f : 1f;
				Vector2 corner = box.centre + box.axisX * (sx * box.extentX) + box.axisY * (sy * box.extentY);
				Vector2 d = corner - other.centre;
				if (Mathf.Abs(Vector2.Dot(d, other.axisX)) <= other.extentX + 1e-5f && Mathf.Abs(Vector2.Dot(d, other.axisY)) <= other.extentY + 1e-5f) {
					sum += corner;
					count++;
				}
			}
		}
	}
}
