// Stand-in for the engine's physics (UnityEngine): axis-aligned boxes only. Colliders, the
// character controller's sliding move, rays and sphere sweeps, and trigger enter and exit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Every collider shape is reduced to an axis-aligned world box built from its local size and
	/// transform, so capsules and the character controller collide as boxes rather than as Unity's
	/// capsules; Move, the ray and sphere casts and the trigger step all test these boxes.
	/// </summary>
	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;

		/// <summary>The world box around the collider.</summary>
		public Bounds bounds { get { return Bounds.Transformed(LocalBounds(), transform.localToWorldMatrix); } }

		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBounds() { return new Bounds(Vector3.zero, size); }
	}

	public class CapsuleCollider : Collider
	{
		internal float radius = 0.5f;
		internal float height = 2f;
		internal override Bounds LocalBounds() { return new Bounds(Vector3.zero, new Vector3(2 * radius, Mathf.Max(height, 2 * radius), 2 * radius)); }
	}

	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		CollidedAbove = 2,
		Below = 4
	}

	public class ControllerColliderHit
	{
		public Collider collider;
		public Vector3 normal;
		public Vector3 moveDirection;
	}

	public class CharacterController : Collider
	{
		internal float radius = 0.5f;
		internal float height = 2f;
		public bool isGrounded { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }

		internal override Bounds LocalBounds() { return new Bounds(Vector3.zero, new Vector3(2 * radius, Mathf.Max(height, 2 * radius), 2 * radius)); }

		/// <summary>
		/// Moves axis by axis (x, y, z), stopping at the faces of the solid colliders in the way,
		/// and sends OnControllerColliderHit for each one met.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			// Unlike Unity's controller, this Move has no slope limit or step offset and does not
			// slide along slanted surfaces; it clips each axis in turn at the nearest box face.
			const float skin = 1e-4f;
			CollisionFlags flags = CollisionFlags.None;
			List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
			Bounds box = bounds;
			Vector3 moved = Vector3.zero;
			List<Collider> solids = Physics.Colliders(false);
			for(int axis = 0; axis < 3; axis++)
			{
				float delta = motion[axis];
				if(delta == 0)
					continue;
				Collider blocker = null;
				foreach(Collider other in solids)
				{
					if(ReferenceEquals(other.gameObject, gameObject))
						continue;
					Bounds ob = other.bounds;
					if(!Physics.Overlap(box, ob, axis, -skin))
						continue;
					if(delta > 0 && box.max[axis] <= ob.min[axis] + skin && box.max[axis] + delta > ob.min[axis])
					{
						delta = ob.min[axis] - box.max[axis];
						blocker = other;
					}
					else if(delta < 0 && box.min[axis] >= ob.max[axis] - skin && box.min[axis] + delta < ob.max[axis])
					{
						delta = ob.max[axis] - box.min[axis];
						blocker = other;
					}
				}
				Vector3 step = Vector3.zero;
				step[axis] = delta;
				box.center += step;
				moved += step;
				if(blocker != null)
				{
					Vector3 normal = Vector3.zero;
					normal[axis] = motion[axis] > 0 ? -1f : 1f;
					flags |= axis == 1 ? (motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above) : CollisionFlags.Sides;
					hits.Add(new ControllerColliderHit { collider = blocker, normal = normal, moveDirection = motion.normalized });
				}
			}
			transform.position += moved;
			collisionFlags = flags;
			isGrounded = (flags & CollisionFlags.Below) != 0;
			foreach(ControllerColliderHit hit in hits)
				SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
			return flags;
		}
	}

	/// <summary>
	/// Only collider and distance are filled here; Unity's hit also carries point, normal and more.
	/// </summary>
	public struct RaycastHit
	{
		public Collider collider;
		internal float distance;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Reset()
		{
			gravity = new Vector3(0, -9.81f, 0);
			touching.Clear();
		}

		/// <summary>The enabled colliders of active objects; triggers too when asked.</summary>
		internal static List<Collider> Colliders(bool withTriggers)
		{
			List<Collider> list = new List<Collider>();
			foreach(GameObject go in Host.objects)
				if(go.active && !go.destroyed)
					foreach(Component c in go.components)
					{
						Collider col = c as Collider;
						if(col != null && col.enabled && !col.destroyed && (withTriggers || !col.isTrigger))
							list.Add(col);
					}
			return list;
		}

		/// <summary>Whether the boxes overlap on every axis but the one skipped (-1: none), grown by margin.</summary>
		internal static bool Overlap(Bounds a, Bounds b, int skipAxis, float margin)
		{
			for(int i = 0; i < 3; i++)
				if(i != skipAxis && (a.min[i] >= b.max[i] + margin || a.max[i] <= b.min[i] - margin))
					return false;
			return true;
		}

		/// <summary>
		/// Sends OnTriggerEnter and OnTriggerExit to both objects when a trigger starts or stops
		/// overlapping a solid collider.
		/// </summary>
		internal static void Step()
		{
			List<Collider> all = Colliders(true);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach(Collider trigger in all)
			{
				if(!trigger.isTrigger)
					continue;
				Bounds tb = trigger.bounds;
				foreach(Collider other in all)
					if(!other.isTrigger && !ReferenceEquals(other.gameObject, trigger.gameObject) && Overlap(tb, other.bounds, -1, 1e-3f))
						now.Add((trigger, other));
			}
			foreach((Collider, Collider) pair in now)
				if(!touching.Contains(pair))
					Send(pair, "OnTriggerEnter");
			foreach((Collider, Collider) pair in touching)
				if(!now.Contains(pair) && pair.Item1 && pair.Item2)
					Send(pair, "OnTriggerExit");
			touching = now;
		}

		static void Send((Collider, Collider) pair, string message)
		{
			if(pair.Item1)
				pair.Item1.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
			if(pair.Item2)
				pair.Item2.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Distance along the ray to the box, or -1 when missed or when the ray starts inside.</summary>
		static float Intersect(Vector3 origin, Vector3 dir, Bounds b)
		{
			if(b.Contains(origin))
				return -1f;
			float tMin = 0f, tMax = float.MaxValue;
			for(int i = 0; i < 3; i++)
			{
				if(Mathf.Abs(dir[i]) < 1e-8f)
				{
					if(origin[i] < b.min[i] || origin[i] > b.max[i])
						return -1f;
					continue;
				}
				float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
				if(t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				tMin = Mathf.Max(tMin, t1);
				tMax = Mathf.Min(tMax, t2);
				if(tMin > tMax)
					return -1f;
			}
			return tMin;
		}

		static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float distance)
		{
			Vector3 dir = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach(Collider c in Colliders(true))
			{
				Bounds b = c.bounds;
				b.size += Vector3.one * (2 * radius);
				float t = Intersect(origin, dir, b);
				if(t >= 0 && t <= distance)
					hits.Add(new RaycastHit { collider = c, distance = t });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance)
		{
			return Cast(origin, 0f, direction, distance).Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			List<RaycastHit> hits = Cast(origin, 0f, direction, distance);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance)
		{
			// Hits come sorted nearest first here, whereas Unity's RaycastAll promises no order.
			return Cast(origin, 0f, direction, distance).ToArray();
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance)
		{
			// The sphere is a box grown by the radius on every side, so near box corners this
			// reports hits that a real sphere would miss.
			return Cast(origin, radius, direction, distance).ToArray();
		}
	}
}
