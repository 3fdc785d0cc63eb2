// Stand-in for the audio recorder plug-in's AudioRecorderManager (plain, members src calls only: the finish event, which no recording raises here).
using System;

public static class AudioRecorderManager
{
	#region Events
	public static event Action<string> audioRecorderDidFinish;
	#endregion
}
