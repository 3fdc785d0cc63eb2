// Stand-in for the audio recorder plug-in's AudioRecorderBinding (plain: the recorder is a device, and there is none here).
using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// Answers as no recorder would: no file can be prepared, nothing is recorded, no clip loads.
/// </summary>
public static class AudioRecorderBinding
{
	#region Recording
	/// <summary>An error message: there is no recorder.</summary>
	public static string prepareToRecordFile(string fileName)
	{
		return "No audio recorder.";
	}

	public static bool record()
	{
		return false;
	}

	public static void stop(bool finish)
	{
	}

	public static bool isRecording()
	{
		return false;
	}

	public static float getCurrentTime()
	{
		return 0f;
	}
	#endregion

	#region Loading
	/// <summary>Calls error: no file was recorded.</summary>
	public static IEnumerator loadAudioFileAtPath(string path, Action<string> error, Action<AudioClip> success)
	{
		error("Audio file not found: " + path);
		yield break;
	}
	#endregion
}
