// Stand-in for Unity's physics queries: Collider and BoxCollider, LayerMask with the project's layer
// names, Physics.Raycast against oriented boxes, and trigger enter/exit between overlapping boxes.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool isTrigger;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	public struct LayerMask
	{
		// Unity's built-in layers, then the project's own from 8 up.
		static readonly string[] names = {
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"Terr", "TerrHidden", "TerrExtra", "click", "Ignore Culling", "Only High Quality" };

		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

		public static int NameToLayer(string layerName) { return System.Array.IndexOf(names, layerName); }
	}

	public static class Physics
	{
		const int UILayer = 5;

		// A box in world space: centre, half-axes (each the half size along a local axis) and bounds.
		struct Box
		{
			public BoxCollider collider;
			public Vector3 center;
			public Vector3 a0, a1, a2;
			public Vector3 min, max;
			public bool receives;
			public Transform root;

			public Vector3 Axis(int i) { return i == 0 ? a0 : i == 1 ? a1 : a2; }

			public float Radius(Vector3 dir)
			{
				return Mathf.Abs(Vector3.Dot(a0, dir)) + Mathf.Abs(Vector3.Dot(a1, dir)) + Mathf.Abs(Vector3.Dot(a2, dir));
			}
		}

		static readonly List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();

		internal static void Clear() { touching.Clear(); }

		static Box MakeBox(BoxCollider c)
		{
			Transform t = c.transform;
			Vector3 h = c.size * 0.5f;
			var box = new Box { collider = c, center = t.TransformPoint(c.center), root = t.root };
			box.a0 = t.TransformPoint(c.center + new Vector3(h.x, 0f, 0f)) - box.center;
			box.a1 = t.TransformPoint(c.center + new Vector3(0f, h.y, 0f)) - box.center;
			box.a2 = t.TransformPoint(c.center + new Vector3(0f, 0f, h.z)) - box.center;
			Vector3 ext = new Vector3(box.Radius(Vector3.right), box.Radius(Vector3.up), box.Radius(Vector3.forward));
			box.min = box.center - ext;
			box.max = box.center + ext;
			return box;
		}

		// The enabled box colliders on active objects of the scene.
		static IEnumerable<BoxCollider> Colliders()
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components)
					if (c is BoxCollider box && box.enabled && !box.destroyed)
						yield return box;
			}
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		// The nearest box the ray enters from outside within maxDistance, on a layer in the mask.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
				return false;
			bool found = false;
			foreach (BoxCollider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				Box box = MakeBox(c);
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				int enterAxis = -1;
				float enterSign = 0f;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					// Along each half-axis the box spans [-1, 1] in units of that axis.
					Vector3 axis = box.Axis(i);
					float sqr = axis.sqrMagnitude;
					if (sqr < 1e-12f)
					{
						miss = true;
						break;
					}
					float o = Vector3.Dot(origin - box.center, axis) / sqr;
					float d = Vector3.Dot(dir, axis) / sqr;
					if (Mathf.Abs(d) < 1e-9f)
					{
						miss = o < -1f || o > 1f;
						continue;
					}
					float t1 = (-1f - o) / d, t2 = (1f - o) / d;
					float near = Mathf.Min(t1, t2), far = Mathf.Max(t1, t2);
					if (near > enter)
					{
						enter = near;
						enterAxis = i;
						enterSign = d > 0f ? -1f : 1f;
					}
					exit = Mathf.Min(exit, far);
				}
				if (miss || enterAxis < 0 || enter < 0f || enter > exit || enter > maxDistance)
					continue;
				if (found && enter >= hitInfo.m_Distance)
					continue;
				found = true;
				hitInfo.m_Point = origin + dir * enter;
				hitInfo.m_Normal = box.Axis(enterAxis).normalized * enterSign;
				hitInfo.m_Distance = enter;
				hitInfo.m_Collider = c;
			}
			return found;
		}

		// Separating-axis test of two oriented boxes.
		static bool Overlap(ref Box a, ref Box b)
		{
			Vector3 d = b.center - a.center;
			for (int i = 0; i < 15; i++)
			{
				Vector3 axis = i < 3 ? a.Axis(i) : i < 6 ? b.Axis(i - 3) : Vector3.Cross(a.Axis((i - 6) / 3), b.Axis((i - 6) % 3));
				if (axis.sqrMagnitude < 1e-10f)
					continue;
				if (Mathf.Abs(Vector3.Dot(d, axis)) > a.Radius(axis) + b.Radius(axis))
					return false;
			}
			return true;
		}

		static bool HasTriggerMessage(GameObject go)
		{
			foreach (Component c in go.components)
				if (c is MonoBehaviour m && (Messages.Has(m.GetType(), "OnTriggerEnter") || Messages.Has(m.GetType(), "OnTriggerExit")))
					return true;
			return false;
		}

		// After each FixedUpdate step: OnTriggerEnter(other) on both sides of each pair of boxes that
		// starts to overlap, OnTriggerExit when it stops (or one side is disabled or gone). Pairs
		// within one hierarchy are skipped (Unity's compound bodies and static scenery do not trigger
		// each other), as are boxes on the UI layer and pairs where neither side has a receiver.
		internal static void CheckTriggers()
		{
			var boxes = new List<Box>();
			foreach (BoxCollider c in Colliders())
				if (c.gameObject.layer != UILayer)
				{
					Box box = MakeBox(c);
					box.receives = HasTriggerMessage(c.gameObject);
					boxes.Add(box);
				}
			boxes.Sort((p, q) => p.min.x.CompareTo(q.min.x));
			var now = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < boxes.Count; i++)
			{
				Box a = boxes[i];
				for (int j = i + 1; j < boxes.Count && boxes[j].min.x <= a.max.x; j++)
				{
					Box b = boxes[j];
					if (!(a.receives || b.receives) || a.root == b.root)
						continue;
					if (a.min.y > b.max.y || b.min.y > a.max.y || a.min.z > b.max.z || b.min.z > a.max.z)
						continue;
					if (!Overlap(ref a, ref b))
						continue;
					now.Add(a.collider.GetInstanceID() < b.collider.GetInstanceID()
						? new KeyValuePair<Collider, Collider>(a.collider, b.collider)
						: new KeyValuePair<Collider, Collider>(b.collider, a.collider));
				}
			}
			var before = new HashSet<KeyValuePair<Collider, Collider>>(touching);
			var after = new HashSet<KeyValuePair<Collider, Collider>>(now);
			var ended = touching.FindAll(p => !after.Contains(p));
			touching.Clear();
			touching.AddRange(now);
			foreach (var pair in ended)
			{
				Deliver(pair.Key, "OnTriggerExit", pair.Value);
				Deliver(pair.Value, "OnTriggerExit", pair.Key);
			}
			foreach (var pair in now)
				if (!before.Contains(pair))
				{
					Deliver(pair.Key, "OnTriggerEnter", pair.Value);
					Deliver(pair.Value, "OnTriggerEnter", pair.Key);
				}
		}

		// Trigger messages go to every script on the collider's object, as Unity sends them.
		static void Deliver(Collider to, string message, Collider other)
		{
			if (!Object.IsAlive(to) || !to.gameObject.activeInHierarchy)
				return;
			foreach (Component c in to.gameObject.components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed)
					Messages.Call(m, message, other);
		}
	}
}
