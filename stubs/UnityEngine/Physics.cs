// Stand-in for Unity's engine (stubs/UnityEngine): box colliders, raycasts, trigger messages and
// navigation agents that drive straight to their destination.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal virtual Vector3 boxCenter
		{
			get { return Vector3.zero; }
		}

		internal virtual Vector3 boxSize
		{
			get { return Vector3.one; }
		}

		public Bounds bounds
		{
			get
			{
				Vector3 c = boxCenter, e = boxSize * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		internal bool live
		{
			get { return enabled && !destroyed && go.activeInHierarchy; }
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Vector3 boxCenter
		{
			get { return center; }
		}

		internal override Vector3 boxSize
		{
			get { return size; }
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; set; }
		public float distance { get; internal set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}

	public static class Physics
	{
		internal static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				float d;
				// Hits are tested against each collider's world axis-aligned bounds, so a rotated
				// box is hit anywhere in its enclosing box, unlike Unity, which tests the oriented
				// collider shape.
				if (c.live && c.bounds.IntersectRay(ray, out d) && d <= distance && d < best)
				{
					best = d;
					hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(d), distance = d };
				}
			}
			return hitInfo.collider != null;
		}

		internal static void CheckTriggers()
		{
			List<Collider> all = new List<Collider>();
			List<Bounds> boxes = new List<Bounds>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.live)
					continue;
				all.Add(c);
				boxes.Add(c.bounds);
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !boxes[i].Intersects(boxes[j]))
						continue;
					now.Add((a, b));
					if (!overlaps.Contains((a, b)))
						entered.Add((a, b));
				}
			}
			overlaps = now;
			// Only OnTriggerEnter is ever sent: pairs that stop overlapping just drop out of the
			// set, with none of the OnTriggerStay or OnTriggerExit messages Unity sends, and no
			// rigidbody is needed on either side as Unity requires.
			foreach ((Collider a, Collider b) in entered)
			{
				Enter(a, b);
				Enter(b, a);
			}
		}

		static void Enter(Collider self, Collider other)
		{
			if (self.destroyed || other.destroyed)
				return;
			foreach (Component c in self.gameObject.components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed)
					Host.Send(m, "OnTriggerEnter", other);
		}
	}

	public struct NavMeshHit
	{
		public Vector3 position;
		public bool hit;
		public float distance;
	}

	public static class NavMesh
	{
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			// Always reports a hit at the given position, ignoring maxDistance and areaMask,
			// whereas Unity returns false when no navmesh point lies within maxDistance.
			hit = new NavMeshHit { position = sourcePosition, hit = true };
			return true;
		}
	}

	public sealed class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		bool moving;
		bool stopped;
		Vector3 destination;
		Vector3 lastVelocity;

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			moving = true;
			return true;
		}

		public void Stop()
		{
			stopped = true;
		}

		public void Resume()
		{
			stopped = false;
		}

		public void ResetPath()
		{
			moving = false;
		}

		public bool hasPath
		{
			get { return moving; }
		}

		public NavMeshPath path
		{
			get { return new NavMeshPath { corners = moving ? new[] { transform.position, destination } : new Vector3[0] }; }
		}

		public float remainingDistance
		{
			get { return moving ? Vector3.Distance(transform.position, destination) : 0; }
		}

		public Vector3 velocity
		{
			get { return lastVelocity; }
		}

		public Vector3 nextPosition
		{
			get { return transform.position; }
		}

		internal static void MoveAll()
		{
			foreach (NavMeshAgent a in Object.FindObjectsOfType<NavMeshAgent>())
			{
				a.lastVelocity = Vector3.zero;
				if (!a.enabled || a.stopped || !a.moving || Time.deltaTime <= 0)
					continue;
				Vector3 to = a.destination - a.transform.position;
				float step = Mathf.Min(a.speed * Time.deltaTime, to.magnitude);
				Vector3 move = to.magnitude > 0 ? to.normalized * step : Vector3.zero;
				a.transform.position += move;
				a.lastVelocity = move / Time.deltaTime;
			}
		}
	}
}
