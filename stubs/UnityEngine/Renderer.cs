// Stand-in for the Unity engine's Renderer, MeshRenderer, Material and Shader: plain holders (a renderer's `material` is its own copy, as Unity makes it) (members src calls only).
using System.Collections.Generic;

namespace UnityEngine
{
	#region Shader
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}
	#endregion

	#region Material
	public class Material : Object
	{
		private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		internal Renderer m_Owner;

		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
		}

		internal Material() { }

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		// Nothing sets a tiling or an offset: the defaults.
		public Vector2 GetTextureScale(string propertyName) { return new Vector2(1f, 1f); }
		public Vector2 GetTextureOffset(string propertyName) { return Vector2.zero; }

		// Nothing is drawn here: the pass is always ready.
		public bool SetPass(int pass) { return true; }

		internal override Object CloneAsset() { return new Material(this); }
	}
	#endregion

	#region Renderer
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;

		// The renderer's own copy of its material, made on first use (a clone gets its own too).
		public Material material
		{
			get
			{
				if (sharedMaterial != null && !ReferenceEquals(sharedMaterial.m_Owner, this))
				{
					sharedMaterial = new Material(sharedMaterial);
					sharedMaterial.m_Owner = this;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}
	#endregion
}
