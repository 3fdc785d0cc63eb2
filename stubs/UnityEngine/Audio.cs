// Stand-in for the Unity engine's audio: AudioSource, AudioClip and AudioListener as plain holders; nothing is heard (members src calls only).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// The sound files are not here: a placeholder clip lasts no time.
		public float length { get { return 0f; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		// A clip of no length is over as soon as it starts.
		public bool isPlaying { get { return false; } }

		public void Play() { }
		public void Stop() { }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}
}
