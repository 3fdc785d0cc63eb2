// Stand-in for the Unity engine's Resources and TextAsset: prefabs come from the host's prefab table, other art is a blank placeholder (members src calls only).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	#region TextAsset
	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];

		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
	}
	#endregion

	#region Resources
	public static class Resources
	{
		private static Dictionary<string, GameObject> s_Templates = new Dictionary<string, GameObject>();
		private static Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();
		private static HashSet<string> s_Missing = new HashSet<string>();

		internal static void Reset()
		{
			s_Templates.Clear();
			s_Placeholders.Clear();
			s_Missing.Clear();
		}

		// The prefab template of a path in Host.Prefabs, built once (as an asset: out of the scene, no messages).
		private static GameObject Template(string path)
		{
			GameObject go;
			if (s_Templates.TryGetValue(path, out go) && go != null) return go;
			Func<GameObject> builder;
			if (!Host.Prefabs.TryGetValue(path, out builder) && (Host.PrefabRule == null || (builder = Host.PrefabRule(path)) == null)) return null;
			go = Engine.BuildAsset(builder);
			s_Templates[path] = go;
			return go;
		}

		private static Object AsType(GameObject go, Type type)
		{
			if (go == null) return null;
			if (type == null || type == typeof(Object) || type == typeof(GameObject)) return go;
			if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			GameObject template = Template(path);
			if (template != null) return AsType(template, type);

			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object o;
			string key = type.FullName + ":" + path;
			if (s_Placeholders.TryGetValue(key, out o)) return o;
			// A path with no prefab still yields a named blank placeholder for a Texture,
			// Texture2D, Material, TextAsset or AudioClip request, cached by type and path, unlike
			// Unity, where Load gives null when no asset is at the path.
			if (typeof(Texture2D) == type || typeof(Texture) == type) o = new Texture2D(128, 128);
			else if (typeof(Material) == type) o = new Material();
			else if (typeof(TextAsset) == type) o = new TextAsset();
			else if (typeof(AudioClip) == type) o = new AudioClip();
			if (o == null)
			{
				if (s_Missing.Add(path)) Debug.LogWarning("Resources.Load: no prefab '" + path + "' in Host.Prefabs");
				return null;
			}
			o.name = name;
			s_Placeholders[key] = o;
			return o;
		}

		// The prefab templates registered under the folder (and its subfolders), by path.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string prefix = path.TrimEnd('/') + "/";
			List<string> keys = new List<string>();
			foreach (string key in Host.Prefabs.Keys)
				if (key.StartsWith(prefix, StringComparison.Ordinal)) keys.Add(key);
			keys.Sort(StringComparer.Ordinal);
			List<Object> found = new List<Object>();
			foreach (string key in keys)
			{
				Object o = AsType(Template(key), type);
				if (o != null) found.Add(o);
			}
			Array arr = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}

		// Nothing to unload here.
		public static void UnloadUnusedAssets() { }
	}
	#endregion
}
