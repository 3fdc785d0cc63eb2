// Stand-in for the Unity engine's Camera: view settings as plain values and real screen/world projection through its transform (members src calls only).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		#region Settings
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float depth;

		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }

		// The camera tagged MainCamera (the first enabled one).
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (go.m_Destroyed || go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		#endregion

		#region Projection
		// The camera covers the whole screen.
		private float aspect { get { return Screen.width / (float)Screen.height; } }

		// Half extents of the view at distance z in front of the camera.
		private Vector2 HalfExtents(float z)
		{
			float halfH = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(halfH * aspect, halfH);
		}

		// Screen pixels (x, y) and z = distance in front of the camera -> world point.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float nx = p.x / Screen.width * 2f - 1f;
			float ny = p.y / Screen.height * 2f - 1f;
			Vector2 half = HalfExtents(p.z);
			Vector3 local = new Vector3(nx * half.x, ny * half.y, p.z);
			return transform.position + transform.rotation * local;
		}

		// A ray from the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			if (orthographic) return new Ray(origin, transform.forward);
			Vector3 far = ScreenToWorldPoint(new Vector3(p.x, p.y, 1f));
			return new Ray(origin, far - transform.position);
		}
		#endregion
	}
}
