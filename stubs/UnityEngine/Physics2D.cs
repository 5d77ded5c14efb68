// Stand-in for the Unity engine's 2D physics, plain: bodies moved each frame under gravity and
// forces, axis-aligned boxes, collision and trigger messages on both objects, push-out of dynamic
// bodies, layer ignores and a point raycast that returns the collider nearest the camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float gravityScale = 1f;
		public bool isKinematic;
		[NonSerialized] internal Vector2 force;

		/// <summary>
		/// The summed force is added to velocity as acceleration at the next Step with no mass,
		/// where Unity divides it by the body's mass (1 by default).
		/// </summary>
		public void AddForce(Vector2 f) { force += f; }
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
		public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
		internal virtual void Bounds(out Vector2 min, out Vector2 max) { min = max = transform.position; }
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;

		/// <summary>A collider added to an object takes the size of its sprite (pixels / 100).</summary>
		internal override void OnAdded() {
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			if (sr != null && sr.sprite != null) size = new Vector2(sr.sprite.rect.width / 100f, sr.sprite.rect.height / 100f);
		}

		internal override void Bounds(out Vector2 min, out Vector2 max) {
			Vector3 s = transform.lossyScale;
			Vector2 c = transform.position;
			Vector2 half = new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2f;
			min = c - half;
			max = c + half;
		}
	}

	public class Collision2D {
		public GameObject gameObject;
	}

	public struct RaycastHit2D {
		public Collider2D collider;
	}

	public struct LayerMask {
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Block" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public static class Physics2D {
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		const float Friction = 0.4f;
		static readonly HashSet<int> ignored = new HashSet<int>();
		static readonly HashSet<long> contacts = new HashSet<long>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
			foreach (int key in new[] { layer1 * 32 + layer2, layer2 * 32 + layer1 }) {
				if (ignore) ignored.Add(key); else ignored.Remove(key);
			}
		}

		internal static void Reset() {
			ignored.Clear();
			contacts.Clear();
		}

		static List<Collider2D> Colliders() {
			List<Collider2D> list = new List<Collider2D>();
			foreach (GameObject go in World.objects) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					Collider2D col = c as Collider2D;
					if (col != null && col.enabledFlag && !col.destroyed) list.Add(col);
				}
			}
			return list;
		}

		/// <summary>From a point: the collider under it nearest the camera (lowest z), triggers included.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) {
			RaycastHit2D hit = new RaycastHit2D();
			foreach (Collider2D col in Colliders()) {
				Vector2 min, max;
				col.Bounds(out min, out max);
				if (origin.x < min.x || origin.x > max.x || origin.y < min.y || origin.y > max.y) continue;
				if (hit.collider == null || col.transform.position.z < hit.collider.transform.position.z) hit.collider = col;
			}
			return hit;
		}

		internal static void Step(float dt) {
			if (dt <= 0f) return;
			foreach (GameObject go in World.objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
				if (rb == null) continue;
				if (!rb.isKinematic) rb.velocity += (gravity * rb.gravityScale + rb.force) * dt;
				rb.force = Vector2.zero;
				go.transform.position += (Vector3)(rb.velocity * dt);
			}
			List<Collider2D> cols = Colliders();
			HashSet<long> touching = new HashSet<long>();
			List<Action> messages = new List<Action>();
			for (int i = 0; i < cols.Count; i++) {
				for (int j = i + 1; j < cols.Count; j++) {
					Collider2D a = cols[i], b = cols[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (a.gameObject == b.gameObject || (ra == null && rb == null)) continue;
					if (ignored.Contains(a.gameObject.layer * 32 + b.gameObject.layer)) continue;
					Vector2 amin, amax, bmin, bmax;
					a.Bounds(out amin, out amax);
					b.Bounds(out bmin, out bmax);
					float ox = Math.Min(amax.x, bmax.x) - Math.Max(amin.x, bmin.x);
					float oy = Math.Min(amax.y, bmax.y) - Math.Max(amin.y, bmin.y);
					if (ox < -0.0001f || oy < -0.0001f) continue;
					long key = (long)a.id << 32 | (uint)b.id;
					touching.Add(key);
					bool fresh = !contacts.Contains(key);
					if (a.isTrigger || b.isTrigger) {
						if (fresh) messages.Add(() => { Send(a, b, "OnTriggerEnter2D", b); Send(b, a, "OnTriggerEnter2D", a); });
						continue;
					}
					if (ox > 0f && oy > 0f) {
						bool da = ra != null && !ra.isKinematic, db = rb != null && !rb.isKinematic;
						float share = da && db ? 0.5f : 1f;
						if (da) PushOut(ra, amin + amax, bmin + bmax, ox * share, oy * share, dt);
						if (db) PushOut(rb, bmin + bmax, amin + amax, ox * share, oy * share, dt);
					}
					string name = fresh ? "OnCollisionEnter2D" : "OnCollisionStay2D";
					messages.Add(() => {
						Send(a, b, name, new Collision2D { gameObject = b.gameObject });
						Send(b, a, name, new Collision2D { gameObject = a.gameObject });
					});
				}
			}
			// Exit messages go only to trigger pairs; neither OnCollisionExit2D nor
			// OnTriggerStay2D is ever sent here, while Unity sends both.
			foreach (long key in contacts.Where(k => !touching.Contains(k)).ToArray()) {
				Collider2D a = cols.FirstOrDefault(c => c.id == (int)(key >> 32)), b = cols.FirstOrDefault(c => c.id == (int)(uint)key);
				if (a != null && b != null && (a.isTrigger || b.isTrigger)) messages.Add(() => { Send(a, b, "OnTriggerExit2D", b); Send(b, a, "OnTriggerExit2D", a); });
			}
			contacts.Clear();
			contacts.UnionWith(touching);
			foreach (Action m in messages) m();
		}

		static void Send(Collider2D to, Collider2D other, string message, object arg) {
			if (!to.destroyed && !other.destroyed) to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Moves a dynamic body out along the shallower axis and stops it on that axis;
		/// resting on top, it slows under friction.</summary>
		static void PushOut(Rigidbody2D body, Vector2 twiceSelf, Vector2 twiceOther, float ox, float oy, float dt) {
			Transform t = body.transform;
			if (ox < oy) {
				float dir = twiceSelf.x < twiceOther.x ? -1f : 1f;
				t.position += new Vector3(dir * ox, 0f, 0f);
				if (body.velocity.x * dir < 0f) body.velocity.x = 0f;
				return;
			}
			float up = twiceSelf.y < twiceOther.y ? -1f : 1f;
			t.position += new Vector3(0f, up * oy, 0f);
			if (body.velocity.y * up < 0f) body.velocity.y = 0f;
			if (up > 0f) {
				float slow = Friction * -gravity.y * body.gravityScale * dt;
				body.velocity.x = Math.Abs(body.velocity.x) <= slow ? 0f : body.velocity.x - Math.Sign(body.velocity.x) * slow;
			}
		}
	}
}
