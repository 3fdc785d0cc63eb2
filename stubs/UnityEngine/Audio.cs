// Stand-in for the Unity engine's audio: AudioSource, AudioClip and AudioListener as plain holders; nothing is heard (members src calls only).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float m_Length;

		public float length { get { return m_Length; } }

		// A clip of that many samples (nothing is heard here: only its length counts).
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.m_Length = frequency > 0 ? lengthSamples / (float)frequency : 0f;
			return c;
		}
	}

	public class AudioSource : Behaviour
	{
		private float m_StartTime = -1f;

		public AudioClip clip;

		// Plays for the clip's length (in frame time).
		public bool isPlaying
		{
			get
			{
				if (m_StartTime < 0f || clip == null) return false;
				return Time.time < m_StartTime + clip.length;
			}
		}

		public void Play() { m_StartTime = clip != null ? Time.time : -1f; }
		public void Stop() { m_StartTime = -1f; }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}
}
