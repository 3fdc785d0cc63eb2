// Stand-in for the Unity engine's Object base class: names, Unity's null semantics, Instantiate, Destroy, Find (plain, members src calls only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		#region State
		private static int s_NextId = 1;
		private int m_InstanceId = s_NextId++;
		private string m_Name = "";
		internal bool m_Destroyed;
		#endregion

		#region Name and identity
		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value ?? ""; }
		}

		public int GetInstanceID() { return m_InstanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && m_Destroyed); }
		public override int GetHashCode() { return m_InstanceId; }
		#endregion

		#region Unity null semantics (a destroyed object equals null)
		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		#endregion

		#region Instantiate
		public static Object Instantiate(Object original)
		{
			return Engine.Instantiate(original, null, null);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Instantiate(original, position, rotation);
		}

		// Non-scene objects (textures, materials...) are copied field by field.
		internal virtual Object CloneAsset()
		{
			Object o = (Object)MemberwiseClone();
			o.m_InstanceId = s_NextId++;
			return o;
		}
		#endregion

		#region Destroy
		// At the end of the frame.
		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		#endregion

		#region Find
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type == typeof(GameObject)) { found.Add(go); continue; }
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c) && !c.m_Destroyed) found.Add(c);
			}
			Array arr = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}
		#endregion
	}
}
