// Stand-in for the Unity engine's immediate-mode GUI (used by the legacy front end): buttons answer the host's `click LABEL`, fields its `field INDEX TEXT`, `show` lists what was drawn (members called only).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class GUI
	{
		#region Host state
		private class Drawn
		{
			public string Kind;
			public string Text;
			public bool Enabled;
		}

		private static List<Drawn> s_Drawn = new List<Drawn>();
		private static List<Drawn> s_LastFrame = new List<Drawn>();
		private static string s_PendingClick;
		private static string s_ActiveClick;
		private static bool s_ClickUsed = true;
		private static string s_UnusedClick;
		private static int s_PendingFieldIndex = -1;
		private static string s_PendingFieldText;
		private static int s_ActiveFieldIndex = -1;
		private static string s_ActiveFieldText;
		private static int s_FieldCount;

		internal static bool Pending { get { return s_PendingClick != null || s_PendingFieldIndex >= 0; } }

		// `click LABEL`: the button of that label returns true in the next frame's OnGUI.
		internal static void QueueClick(string label)
		{
			s_PendingClick = label;
			s_UnusedClick = null;
		}

		// `field INDEX TEXT`: the INDEXth text field drawn (from 0) in the next frame's OnGUI returns TEXT.
		internal static void QueueField(int index, string text)
		{
			s_PendingFieldIndex = index;
			s_PendingFieldText = text;
		}

		internal static void BeginFrame()
		{
			s_Drawn = new List<Drawn>();
			s_ActiveClick = s_PendingClick;
			s_PendingClick = null;
			s_ClickUsed = s_ActiveClick == null;
			s_ActiveFieldIndex = s_PendingFieldIndex;
			s_ActiveFieldText = s_PendingFieldText;
			s_PendingFieldIndex = -1;
			s_FieldCount = 0;
			enabled = true;
		}

		internal static void EndFrame()
		{
			if (s_Drawn.Count > 0 || s_LastFrame.Count > 0) s_LastFrame = s_Drawn;
			if (!s_ClickUsed) s_UnusedClick = s_ActiveClick;
			if (s_ActiveFieldIndex >= 0 && s_FieldCount <= s_ActiveFieldIndex)
				Host.Out.WriteLine("field: no text field " + s_ActiveFieldIndex);
			s_ActiveClick = null;
			s_ActiveFieldIndex = -1;
		}

		internal static void ReportUnusedClick()
		{
			if (s_UnusedClick != null) Host.Out.WriteLine("click: no button '" + s_UnusedClick + "'");
			s_UnusedClick = null;
		}

		internal static void Reset()
		{
			s_Drawn = new List<Drawn>();
			s_LastFrame = new List<Drawn>();
			s_PendingClick = s_ActiveClick = s_UnusedClick = null;
			s_ClickUsed = true;
			s_PendingFieldIndex = s_ActiveFieldIndex = -1;
			enabled = true;
		}

		// What `show` prints: the labels, boxes, buttons and fields drawn in the last frame that drew any.
		internal static void PrintShown(TextWriter w)
		{
			foreach (Drawn d in s_LastFrame)
				w.WriteLine("[" + d.Kind + "] " + d.Text + (d.Enabled ? "" : " (disabled)"));
		}

		private static void Record(string kind, string text)
		{
			s_Drawn.Add(new Drawn { Kind = kind, Text = text ?? "", Enabled = enabled });
		}
		#endregion

		#region Controls
		public static bool enabled = true;

		/// <summary>
		/// Empty in this stub: Unity shifts and clips the controls drawn between BeginGroup and
		/// EndGroup to the group's rectangle, while here every rectangle is ignored anyway.
		/// </summary>
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }

		public static void Label(Rect position, string text) { Record("label", text); }
		public static void Box(Rect position, string text) { Record("box", text); }

		/// <summary>
		/// Unlike Unity, which returns true after a mouse press inside the rectangle, this returns
		/// true only for the queued click label, compared after trimming and ignoring case, and
		/// only once per frame, so a later button with the same label gets false.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			Record("button", text);
			if (s_ClickUsed || !enabled || text == null) return false;
			if (!string.Equals(text.Trim(), s_ActiveClick.Trim(), StringComparison.OrdinalIgnoreCase)) return false;
			s_ClickUsed = true;
			return true;
		}

		public static string TextField(Rect position, string text) { return Field("field", text, '\0'); }
		public static string TextField(Rect position, string text, int maxLength)
		{
			string s = Field("field", text, '\0');
			return s != null && s.Length > maxLength ? s.Substring(0, maxLength) : s;
		}

		public static string PasswordField(Rect position, string password, char maskChar) { return Field("password", password, maskChar); }
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength)
		{
			string s = Field("password", password, maskChar);
			return s != null && s.Length > maxLength ? s.Substring(0, maxLength) : s;
		}

		private static string Field(string kind, string text, char mask)
		{
			int index = s_FieldCount++;
			if (index == s_ActiveFieldIndex && enabled) text = s_ActiveFieldText;
			string shown = mask != '\0' ? new string(mask, (text ?? "").Length) : text;
			Record(kind + " " + index, shown);
			return text;
		}
		#endregion
	}
}
