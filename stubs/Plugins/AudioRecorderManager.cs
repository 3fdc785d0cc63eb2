// Stand-in for the audio recorder plug-in's AudioRecorderManager (plain, members src calls only: the finish event).
using System;

/// <summary>
/// Raised by AudioRecorderBinding.stop with the recorded file's path.
/// </summary>
public static class AudioRecorderManager
{
	#region Events
	public static event Action<string> audioRecorderDidFinish;

	internal static void RaiseAudioRecorderDidFinish(string path)
	{
		if (audioRecorderDidFinish != null)
		{
			audioRecorderDidFinish(path);
		}
	}
	#endregion
}
