// Stand-in for the Unity engine's Texture, Texture2D and RenderTexture: real pixel buffers (rows bottom-up as Unity), PNG/JPEG decoding through StbImageSharp (members src calls only).
using System;
using StbImageSharp;

namespace UnityEngine
{
	#region Enums
	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5,
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
	}
	#endregion

	#region Texture
	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;
		internal Color32[] m_Pixels;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }

		// There is no graphics device: the id is the object's own.
		public int GetNativeTextureID() { return GetInstanceID(); }

		internal void Allocate(int w, int h)
		{
			m_Width = Math.Max(0, w);
			m_Height = Math.Max(0, h);
			m_Pixels = new Color32[m_Width * m_Height];
		}

		internal override Object CloneAsset()
		{
			Texture t = (Texture)base.CloneAsset();
			if (m_Pixels != null) t.m_Pixels = (Color32[])m_Pixels.Clone();
			return t;
		}

		// Fills the whole buffer with one colour.
		internal void Fill(Color32 c)
		{
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = c;
		}
	}
	#endregion

	#region Texture2D
	public class Texture2D : Texture
	{
		private TextureFormat m_Format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		/// <summary>
		/// There is a single level of pixels: the mipmap flag here and every miplevel argument
		/// below are ignored, whereas Unity builds a mip chain and reads or writes the level asked
		/// for.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Format = format;
			Allocate(width, height);
			if (format == TextureFormat.RGB24) Fill(new Color32(0, 0, 0, 255));
		}

		#region Pixels
		// Coordinates outside the texture repeat (the default wrap mode).
		private int Wrap(int v, int size)
		{
			if (size <= 0) return 0;
			v %= size;
			return v < 0 ? v + size : v;
		}

		private Color32 Store(Color32 c)
		{
			if (m_Format == TextureFormat.RGB24) c.a = 255;
			return c;
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Pixels.Length == 0) return Color.clear;
			return m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			m_Pixels[y * m_Width + x] = Store(color);
		}

		public Color GetPixelBilinear(float u, float v)
		{
			if (m_Pixels.Length == 0) return Color.clear;
			float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			Color a = GetPixel(x0, y0), b = GetPixel(x0 + 1, y0);
			Color c = GetPixel(x0, y0 + 1), d = GetPixel(x0 + 1, y0 + 1);
			return Color.Lerp(Color.Lerp(a, b, tx), Color.Lerp(c, d, tx), ty);
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel) { return GetPixels(x, y, blockWidth, blockHeight); }

		private Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] res = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					res[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
			return res;
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) { SetPixels(x, y, blockWidth, blockHeight, colors); }

		private void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
				{
					int px = x + i, py = y + j;
					if (px < 0 || py < 0 || px >= m_Width || py >= m_Height) continue;
					m_Pixels[py * m_Width + px] = Store(colors[j * blockWidth + i]);
				}
		}

		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
		public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }
		public void SetPixels32(Color32[] colors, int miplevel) { SetPixels32(colors); }

		public void SetPixels32(Color32[] colors)
		{
			int n = Math.Min(colors.Length, m_Pixels.Length);
			for (int i = 0; i < n; i++) m_Pixels[i] = Store(colors[i]);
		}

		// No graphics device: the pixels are already where they are read from.
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		/// <summary>
		/// makeNoLongerReadable is ignored, so the pixels stay readable after this call, unlike
		/// Unity, which discards the CPU copy so that later pixel reads fail.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		#endregion

		#region Images
		// Decodes PNG or JPEG bytes into the texture, which takes the image's size.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			ImageResult img;
			try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			if (img == null || img.Data == null) return false;
			Allocate(img.Width, img.Height);
			byte[] d = img.Data;
			for (int row = 0; row < img.Height; row++)
			{
				int dst = (img.Height - 1 - row) * img.Width;
				int src = row * img.Width * 4;
				for (int i = 0; i < img.Width; i++, src += 4)
					m_Pixels[dst + i] = Store(new Color32(d[src], d[src + 1], d[src + 2], d[src + 3]));
			}
			return true;
		}

		// Copies a block of the active render target (or the screen) into the texture at destX, destY.
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			Texture src = RenderTexture.Target;
			int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
			for (int j = 0; j < h; j++)
			{
				int ry = sy + j, dy = destY + j;
				if (ry < 0 || ry >= src.m_Height || dy < 0 || dy >= m_Height) continue;
				for (int i = 0; i < w; i++)
				{
					int rx = sx + i, dx = destX + i;
					if (rx < 0 || rx >= src.m_Width || dx < 0 || dx >= m_Width) continue;
					m_Pixels[dy * m_Width + dx] = Store(src.m_Pixels[ry * src.m_Width + rx]);
				}
			}
		}
		#endregion
	}
	#endregion

	#region RenderTexture
	public class RenderTexture : Texture
	{
		private static RenderTexture s_Active;
		private static Texture s_Screen;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			Allocate(width, height);
		}

		public static RenderTexture active
		{
			get { return s_Active; }
			set { s_Active = value; }
		}

		// What rendering and ReadPixels use: the active render texture, or the screen.
		internal static Texture Target
		{
			get
			{
				if (!IsNull(s_Active)) return s_Active;
				if (s_Screen == null)
				{
					s_Screen = new Texture();
					s_Screen.Allocate(Screen.width, Screen.height);
					s_Screen.Fill(new Color32(0, 0, 0, 255));
				}
				return s_Screen;
			}
		}

		internal static void Reset()
		{
			s_Active = null;
			s_Screen = null;
		}
	}
	#endregion
}
