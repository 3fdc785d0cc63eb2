// Stand-in for the Unity engine's Component and Behaviour: the link to the GameObject and the enabled flag (plain, members src calls only).
using System;

namespace UnityEngine
{
	#region Component
	public class Component : Object
	{
		internal GameObject m_GameObject;

		/// <summary>
		/// Made with new instead of AddComponent, this component just takes whatever
		/// ConstructingFor holds and nothing is logged, whereas Unity warns that a MonoBehaviour
		/// must not be created with new.
		/// </summary>
		public Component()
		{
			// AddComponent sets the owner before the constructor runs, so constructors see it.
			m_GameObject = Engine.ConstructingFor;
		}

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }

		public override string name
		{
			get { return m_GameObject != null ? m_GameObject.name : base.name; }
			set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
	}
	#endregion

	#region Behaviour
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Engine.EnabledChanged(this);
			}
		}
	}
	#endregion
}
