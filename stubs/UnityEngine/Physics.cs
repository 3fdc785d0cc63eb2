// Stand-in for the Unity engine's colliders and ray casts: BoxCollider boxes in their GameObject's transform, Physics.Raycast against them (members called only).
using System;

namespace UnityEngine
{
	#region Ray and hit
	public struct Ray
	{
		private Vector3 m_Origin;
		private Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
	#endregion

	#region Colliders
	public class Collider : Component
	{
		public bool enabled = true;

		internal virtual bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			return false;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d;
			if (!enabled || !Intersect(ray, out d) || d > maxDistance) return false;
			hitInfo.collider = this;
			hitInfo.distance = d;
			hitInfo.point = ray.GetPoint(d);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// Slab test in the collider's local space; the distance is measured in world units.
		internal override bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin);
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmax < 0f) return false;
			// A ray whose origin lies inside the box hits it at distance 0, unlike Unity's ray
			// casts, which do not detect a collider the ray starts inside.
			float tl = tmin >= 0f ? tmin : 0f;
			// The local parameter is the world distance along the unit world direction.
			distance = tl;
			return true;
		}
	}
	#endregion

	#region Physics
	public static class Physics
	{
		/// <summary>
		/// With no mask given, every layer is searched (-1), while Unity's default mask leaves out
		/// the Ignore Raycast layer.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, -1); }

		// The nearest enabled collider on an active GameObject whose layer is in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.m_Destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.m_Components)
				{
					Collider col = c as Collider;
					RaycastHit h;
					if (col == null || col.m_Destroyed || !col.Raycast(ray, out h, distance)) continue;
					if (!found || h.distance < hitInfo.distance)
					{
						hitInfo = h;
						found = true;
					}
				}
			}
			return found;
		}
	}
	#endregion
}
