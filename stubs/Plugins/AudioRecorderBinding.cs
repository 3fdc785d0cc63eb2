// Stand-in for the audio recorder plug-in's AudioRecorderBinding (plain: there is no microphone here, so a recording is silence).
using System;
using System.Collections;
using System.IO;

using UnityEngine;

/// <summary>
/// Records into a file under Application.persistentDataPath. The time runs with Time.time while
/// recording; stopping writes a silent WAV of that length at the prepared path and raises
/// AudioRecorderManager.audioRecorderDidFinish with the path.
/// </summary>
public static class AudioRecorderBinding
{
	#region Fields
	// 8 kHz, 8-bit mono: silence of the longest clip (10 s) stays small.
	private const int SAMPLE_RATE = 8000;

	private static string s_FilePath = null;
	private static bool s_IsRecording = false;
	private static float s_StartTime = 0f;
	#endregion

	#region Recording
	/// <summary>
	/// Returns an error message, or "" when the file can be recorded.
	/// </summary>
	public static string prepareToRecordFile(string fileName)
	{
		if (s_IsRecording)
		{
			return "A recording is in progress.";
		}
		if (string.IsNullOrEmpty(fileName))
		{
			return "No file name given.";
		}

		string folder = Application.persistentDataPath;
		if (!Directory.Exists(folder))
		{
			return "Folder not found: " + folder;
		}

		s_FilePath = Path.Combine(folder, fileName);
		return string.Empty;
	}

	/// <summary>
	/// False when no file was prepared or a recording is already going.
	/// </summary>
	public static bool record()
	{
		if (s_FilePath == null || s_IsRecording)
		{
			return false;
		}

		s_IsRecording = true;
		s_StartTime = Time.time;
		return true;
	}

	/// <summary>
	/// The file is written whether or not finish is set; the finish event is raised on every call.
	/// </summary>
	public static void stop(bool finish)
	{
		string path = s_FilePath;
		if (s_IsRecording)
		{
			float seconds = getCurrentTime();
			s_IsRecording = false;
			WriteSilentWav(path, seconds);
			s_FilePath = null;
		}

		AudioRecorderManager.RaiseAudioRecorderDidFinish(path);
	}

	public static bool isRecording()
	{
		return s_IsRecording;
	}

	/// <summary>
	/// Seconds recorded so far; 0 when not recording.
	/// </summary>
	public static float getCurrentTime()
	{
		return s_IsRecording ? Time.time - s_StartTime : 0f;
	}
	#endregion

	#region Loading
	/// <summary>
	/// Accepts a path or a file:// URL. Calls error with a message when the file is missing or
	/// not a WAV, otherwise success with a clip as long as the recording.
	/// </summary>
	public static IEnumerator loadAudioFileAtPath(string path, Action<string> error, Action<AudioClip> success)
	{
		yield return null;

		string filePath = path.StartsWith("file://") ? path.Substring("file://".Length) : path;
		if (!File.Exists(filePath))
		{
			error("Audio file not found: " + filePath);
			yield break;
		}

		byte[] data = File.ReadAllBytes(filePath);
		if (data.Length < 44 || data[0] != 'R' || data[1] != 'I' || data[2] != 'F' || data[3] != 'F')
		{
			error("Not a WAV file: " + filePath);
			yield break;
		}

		int channels = BitConverter.ToInt16(data, 22);
		int frequency = BitConverter.ToInt32(data, 24);
		int bitsPerSample = BitConverter.ToInt16(data, 34);
		int dataSize = BitConverter.ToInt32(data, 40);
		int lengthSamples = dataSize / Math.Max(1, channels * bitsPerSample / 8);

		success(AudioClip.Create(Path.GetFileNameWithoutExtension(filePath), lengthSamples, channels, frequency, false));
	}
	#endregion

	#region WAV file
	private static void WriteSilentWav(string path, float seconds)
	{
		int samples = (int)(Math.Max(0f, seconds) * SAMPLE_RATE);
		using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
		{
			writer.Write(new char[] { 'R', 'I', 'F', 'F' });
			writer.Write(36 + samples);
			writer.Write(new char[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
			writer.Write(16);
			writer.Write((short)1);             // PCM
			writer.Write((short)1);             // mono
			writer.Write(SAMPLE_RATE);
			writer.Write(SAMPLE_RATE);          // bytes per second
			writer.Write((short)1);             // block align
			writer.Write((short)8);             // bits per sample
			writer.Write(new char[] { 'd', 'a', 't', 'a' });
			writer.Write(samples);
			for (int i = 0; i < samples; i++)
			{
				writer.Write((byte)128);        // 8-bit silence
			}
		}
	}
	#endregion
}
