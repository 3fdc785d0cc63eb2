// Stand-in for the Unity engine's object registry and player loop: lifecycle messages, Invoke, coroutines, Instantiate, Destroy, level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	internal static class Engine
	{
		#region State
		private static List<GameObject> s_Objects = new List<GameObject>();
		private static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		private static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		private static List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static List<Object> s_PendingDestroy = new List<Object>();
		private static string s_PendingLevel;
		private static int s_AssetDepth;
		private static int s_Defer;
		private static HashSet<string> s_ReportedErrors = new HashSet<string>();

		[ThreadStatic] internal static GameObject ConstructingFor;

		// True while a prefab builder runs: what it makes is an asset, out of the scene, with no messages.
		internal static bool BuildingAsset { get { return s_AssetDepth > 0; } }
		internal static bool LevelPending { get { return s_PendingLevel != null; } }

		private class InvokeEntry
		{
			public MonoBehaviour Target;
			public string Method;
			public float Time;
			public bool Removed;
		}
		#endregion

		#region Registry
		internal static void Register(GameObject go)
		{
			if (!go.m_IsAsset) s_Objects.Add(go);
		}

		internal static GameObject[] SceneObjects()
		{
			return s_Objects.ToArray();
		}

		internal static GameObject BuildAsset(Func<GameObject> builder)
		{
			s_AssetDepth++;
			try { return builder(); }
			finally { s_AssetDepth--; }
		}

		private static Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();

		internal static Type FindType(string name)
		{
			Type t;
			if (s_TypeCache.TryGetValue(name, out t)) return t;
			foreach (Assembly asm in new Assembly[] { typeof(Engine).Assembly, Assembly.GetEntryAssembly() })
			{
				if (asm == null) continue;
				foreach (Type candidate in asm.GetTypes())
					if ((candidate.Name == name || candidate.FullName == name) && typeof(Component).IsAssignableFrom(candidate)) { t = candidate; break; }
				if (t != null) break;
			}
			s_TypeCache[name] = t;
			return t;
		}
		#endregion

		#region Components and activation
		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: " + (type != null ? type.Name : "null") + " is not a component type");
				return null;
			}
			if (type == typeof(Transform) && go.m_Transform != null) return go.m_Transform;
			GameObject prev = ConstructingFor;
			ConstructingFor = go;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException; }
			finally { ConstructingFor = prev; }
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !go.m_IsAsset)
			{
				s_Behaviours.Add(mb);
				if (s_Defer == 0 && go.activeInHierarchy) Wake(mb);
			}
			return c;
		}

		// Awake once, then OnEnable if enabled and active.
		private static void Wake(MonoBehaviour mb)
		{
			if (mb.m_Destroyed) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				CallMessage(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.m_Live && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
			{
				mb.m_Live = true;
				CallMessage(mb, "OnEnable");
			}
		}

		private static void WakeHierarchy(GameObject go)
		{
			if (s_Defer > 0 || go.m_IsAsset || go.m_Destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) Wake(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				WakeHierarchy(child.gameObject);
		}

		private static void SleepHierarchy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				StopCoroutines(mb);
				if (mb.m_Live)
				{
					mb.m_Live = false;
					CallMessage(mb, "OnDisable");
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				SleepHierarchy(child.gameObject);
		}

		// Wakes every scene object not yet awake (after a scene builder or a clone).
		private static void WakeAll()
		{
			if (s_Defer > 0) return;
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) Wake(mb);
				}
			}
		}

		internal static void HierarchyActiveChanged(GameObject go, bool was)
		{
			if (go.m_IsAsset || go.m_Destroyed) return;
			bool now = go.activeInHierarchy;
			if (now && !was) WakeHierarchy(go);
			else if (!now && was) SleepHierarchy(go);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_GameObject == null || mb.m_GameObject.m_IsAsset || mb.m_Destroyed) return;
			if (!mb.m_Awoken || !mb.m_GameObject.activeInHierarchy) return;
			if (mb.m_Enabled && !mb.m_Live)
			{
				mb.m_Live = true;
				CallMessage(mb, "OnEnable");
			}
			else if (!mb.m_Enabled && mb.m_Live)
			{
				mb.m_Live = false;
				CallMessage(mb, "OnDisable");
			}
		}
		#endregion

		#region Messages by name
		private static Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// The method of that name without parameters on the class or its base classes (private and
		// protected too), the most derived first; cached per class.
		private static MethodInfo PickMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_Methods.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				s_Methods[type] = byName;
			}
			MethodInfo found;
			if (byName.TryGetValue(name, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == 0) { found = m; break; }
			}
			byName[name] = found;
			return found;
		}

		internal static bool HasMethod(MonoBehaviour mb, string name)
		{
			return PickMethod(mb.GetType(), name) != null;
		}

		// Calls the named method if the class has it; an IEnumerator result runs as a coroutine.
		internal static bool CallMessage(MonoBehaviour mb, string name)
		{
			MethodInfo m = PickMethod(mb.GetType(), name);
			if (m == null) return false;
			object result = Call(mb, m);
			IEnumerator routine = result as IEnumerator;
			// Any message whose method returns IEnumerator is started as a coroutine here, Update,
			// LateUpdate and OnGUI included; Unity allows this for Start but refuses it for
			// Update, LateUpdate and OnGUI with an error.
			if (routine != null && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, routine);
			return true;
		}

		internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name)
		{
			MethodInfo m = PickMethod(mb.GetType(), name);
			if (m == null) return null;
			return Call(mb, m) as IEnumerator;
		}

		private static object Call(MonoBehaviour mb, MethodInfo m)
		{
			try
			{
				return m.Invoke(mb, null);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
				return null;
			}
		}

		// As the engine does, a script's exception is logged and the loop goes on; each distinct one is printed in full once.
		internal static void LogException(Exception e)
		{
			string key = e.GetType().FullName + ":" + e.Message + ":" + e.StackTrace;
			if (s_ReportedErrors.Add(key))
			{
				// The script's own frames; the reflection frames of the call are left out.
				StringBuilder trace = new StringBuilder();
				foreach (string line in (e.StackTrace ?? "").Split('\n'))
					if (line.Trim().Length > 0 && !line.Contains(" System.Reflection.") && !line.Contains(" System.RuntimeMethodHandle.")) trace.Append(Environment.NewLine).Append(line.TrimEnd('\r'));
				Host.Out.WriteLine(e.GetType().Name + ": " + e.Message + trace);
			}
			else
				Host.Out.WriteLine(e.GetType().Name + ": " + e.Message);
		}
		#endregion

		#region Invoke
		internal static void AddInvoke(MonoBehaviour mb, string name, float delay)
		{
			if (PickMethod(mb.GetType(), name) == null)
			{
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			InvokeEntry e = new InvokeEntry();
			e.Target = mb;
			e.Method = name;
			e.Time = Time.time + delay;
			s_Invokes.Add(e);
		}

		private static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.Removed) continue;
				if (e.Target.m_Destroyed) { e.Removed = true; continue; }
				if (Time.time + 1e-4f < e.Time) continue;
				e.Removed = true;
				CallMessage(e.Target, e.Method);
			}
			s_Invokes.RemoveAll(x => x.Removed);
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return null;
			if (mb.m_Destroyed || mb.m_GameObject.m_IsAsset || !mb.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = mb;
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		// Runs the coroutine up to its next yield; a yielded IEnumerator runs nested.
		private static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				if (c.m_Stack.Count == 0) { c.m_Done = true; break; }
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					LogException(e);
					c.m_Done = true;
					break;
				}
				if (c.m_Done) break;
				if (!more) { c.m_Stack.Pop(); continue; }
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { c.m_Stack.Push(nested); continue; }
				c.m_Waiting = y;
				c.m_ResumeFrame = Time.frameCount + 1;
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null) c.m_ResumeTime = Time.time + w.m_Seconds;
				return;
			}
		}

		private static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.m_Waiting;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (Time.frameCount < c.m_ResumeFrame) return false;
			if (w is WaitForSeconds) return Time.time + 1e-4f >= c.m_ResumeTime;
			Coroutine other = w as Coroutine;
			if (other != null) return other.m_Done;
			WWW www = w as WWW;
			if (www != null) return www.isDone;
			// Any other yielded value resumes on the next frame, so a yield that Unity holds until
			// the next fixed physics step, such as WaitForFixedUpdate, only waits one frame here.
			return true;
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed) { c.m_Done = true; continue; }
				if (Ready(c, endOfFrame)) Advance(c);
			}
			s_Coroutines.RemoveAll(x => x.m_Done);
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in s_Coroutines)
				if (ReferenceEquals(c.m_Owner, mb)) c.m_Done = true;
		}
		#endregion

		#region Instantiate
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
			if (srcGo == null) return original.CloneAsset();

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone;
			s_Defer++;
			try
			{
				clone = CloneTree(srcGo, null, map);
				clone.name = srcGo.name + "(Clone)";
				clone.m_Transform.m_LocalPosition = position ?? srcGo.m_Transform.position;
				clone.m_Transform.m_LocalRotation = rotation ?? srcGo.m_Transform.rotation;
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					Component src = pair.Key as Component;
					if (src != null && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
				}
			}
			finally { s_Defer--; }
			WakeHierarchy(clone);
			return original is GameObject ? clone : map[original];
		}

		private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			Transform t = go.m_Transform;
			map[src.m_Transform] = t;
			t.m_LocalPosition = src.m_Transform.m_LocalPosition;
			t.m_LocalRotation = src.m_Transform.m_LocalRotation;
			t.m_LocalScale = src.m_Transform.m_LocalScale;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				map[c] = AddComponent(go, c.GetType());
			}
			foreach (Transform child in src.m_Transform.m_Children)
				if (!child.m_Destroyed) CloneTree(child.gameObject, t, map);
			return go;
		}

		// Every instance field of the script's classes (base classes included) is copied; references into
		// the cloned hierarchy point at the clones; arrays and lists are copied; delegates are not.
		private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			// Unity clones only serialized fields, so a private field without SerializeField
			// starts at its default in the copy, a Dictionary is dropped, and an instance of a
			// serializable class is copied. Here every field carries over, and any object that is
			// not an engine Object, array or List is shared between original and clone.
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
			Behaviour b = src as Behaviour;
			if (b != null) ((Behaviour)dst).m_Enabled = b.m_Enabled;
		}

		private static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (o != null)
			{
				Object r;
				return map.TryGetValue(o, out r) ? r : o;
			}
			Array a = v as Array;
			if (a != null)
			{
				Array copy = (Array)a.Clone();
				if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(vt);
				foreach (object x in (IList)v) list.Add(Remap(x, map));
				return list;
			}
			return v;
		}
		#endregion

		#region Destroy
		internal static void Destroy(Object obj)
		{
			if (!Object.IsNull(obj) && !s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Component c = obj as Component;
			if (c != null) { DestroyComponent(c); return; }
			obj.m_Destroyed = true;
		}

		private static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroyed) return;
			if (!go.m_IsAsset && go.activeInHierarchy) SleepHierarchy(go);
			if (!go.m_IsAsset) CallOnDestroy(go);
			Transform p = go.m_Transform.m_Parent;
			if (p != null) p.m_Children.Remove(go.m_Transform);
			go.m_Transform.m_Parent = null;
			MarkDestroyed(go);
		}

		private static void CallOnDestroy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_Awoken && !mb.m_Destroyed) CallMessage(mb, "OnDestroy");
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				CallOnDestroy(child.gameObject);
		}

		private static void MarkDestroyed(GameObject go)
		{
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				MarkDestroyed(child.gameObject);
			foreach (Component c in go.m_Components)
			{
				c.m_Destroyed = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) Forget(mb);
			}
			go.m_Destroyed = true;
			s_Objects.Remove(go);
		}

		private static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !c.m_GameObject.m_IsAsset)
			{
				if (mb.m_Live)
				{
					mb.m_Live = false;
					CallMessage(mb, "OnDisable");
				}
				if (mb.m_Awoken) CallMessage(mb, "OnDestroy");
				Forget(mb);
			}
			c.m_GameObject.m_Components.Remove(c);
			c.m_Destroyed = true;
		}

		private static void Forget(MonoBehaviour mb)
		{
			mb.m_Live = false;
			s_Behaviours.Remove(mb);
			foreach (InvokeEntry e in s_Invokes)
				if (ReferenceEquals(e.Target, mb)) e.Removed = true;
			StopCoroutines(mb);
		}

		private static void RunDestroys()
		{
			while (s_PendingDestroy.Count > 0)
			{
				Object[] batch = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}
		#endregion

		#region Levels
		internal static void RequestLevel(string name)
		{
			s_PendingLevel = name;
		}

		// Destroys the scene, then builds the named one and wakes it.
		internal static void LoadLevelNow(string name)
		{
			Action builder;
			if (name == null || !Host.Scenes.TryGetValue(name, out builder))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			// This destroys every registered root object, while Unity keeps objects marked
			// DontDestroyOnLoad across a level load.
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyGameObject(go);
			Application.s_LoadedLevelName = name;
			s_Defer++;
			try { builder(); }
			catch (Exception e) { LogException(e); }
			finally { s_Defer--; }
			WakeAll();
		}
		#endregion

		#region Frame
		// One frame of the player loop.
		internal static void Frame()
		{
			Time.BeginFrame();
			Input.BeginFrame();
			GUI.BeginFrame();

			// Start, once, before the first Update of each enabled script.
			for (int pass = 0; pass < 8; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (!mb.m_Live || mb.m_Started || mb.m_Destroyed) continue;
					mb.m_Started = true;
					any = true;
					CallMessage(mb, "Start");
				}
				if (!any) break;
			}

			// No FixedUpdate phase or physics step runs in this loop, while Unity's player loop
			// calls FixedUpdate before Update.
			RunPhase("Update");
			RunInvokes();
			RunCoroutines(false);
			RunPhase("LateUpdate");
			Render();
			// OnGUI is called once per frame here, while Unity calls it several times per frame,
			// at least once for layout and once for repaint, plus once for each input event.
			RunPhase("OnGUI");
			RunCoroutines(true);
			RunDestroys();

			if (s_PendingLevel != null)
			{
				string level = s_PendingLevel;
				s_PendingLevel = null;
				LoadLevelNow(level);
			}
			GUI.EndFrame();
			Input.EndFrame();
		}

		private static void RunPhase(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) CallMessage(mb, message);
		}

		// Cameras by depth: OnPostRender on the scripts of each enabled camera's GameObject.
		private static void Render()
		{
			// Only OnPostRender is sent, and nothing is drawn; Unity also sends OnPreCull and
			// OnPreRender to the scripts on each camera.
			List<Camera> cams = new List<Camera>();
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
				{
					Camera cam = c as Camera;
					if (cam != null && cam.m_Enabled) cams.Add(cam);
				}
			}
			List<Camera> sorted = new List<Camera>(cams);
			sorted.Sort((a, b) => a.depth != b.depth ? a.depth.CompareTo(b.depth) : cams.IndexOf(a).CompareTo(cams.IndexOf(b)));
			foreach (Camera cam in sorted)
			{
				if (cam.m_Destroyed || !cam.m_GameObject.activeInHierarchy) continue;
				foreach (Component c in cam.m_GameObject.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_Live && !mb.m_Destroyed) CallMessage(mb, "OnPostRender");
				}
			}
		}
		#endregion

		#region Reset
		internal static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyGameObject(go);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Invokes.Clear();
			s_Coroutines.Clear();
			s_PendingDestroy.Clear();
			s_PendingLevel = null;
			s_AssetDepth = 0;
			s_Defer = 0;
			s_ReportedErrors.Clear();
		}
		#endregion
	}
}
