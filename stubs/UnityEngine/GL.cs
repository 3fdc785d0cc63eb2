// Stand-in for the Unity engine's GL immediate drawing: there is no renderer here, so it draws nothing; GL.Clear clears the active target's pixels (members src calls only).
namespace UnityEngine
{
	public static class GL
	{
		public const int QUADS = 7;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void TexCoord2(float x, float y) { }
		public static void Vertex3(float x, float y, float z) { }

		// Clears the active render texture (or the screen) to the colour.
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
			if (clearColor) RenderTexture.Target.Fill(backgroundColor);
		}
	}
}
