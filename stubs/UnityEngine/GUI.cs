// Stand-in of the Unity engine (4.x API): GUI textures and texts, and the immediate-mode GUI. Not the
// engine itself: nothing is drawn, the values are kept so a host can read what would be shown, and
// controls hand back their value, or what the host entered into them.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
	}

	public sealed class GUIText : Behaviour
	{
		public string text = "";
		public int fontSize;
		public Color color = Color.white;
	}

	public sealed class GUIStyle { }

	public sealed class GUISkin : Object { }

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		// What the host entered, by control name, taken by the next such control drawn: text typed into
		// the text field named by SetNextControlName, a slider's value by the label laid out before it,
		// a toggle's state by its text.
		internal static readonly Dictionary<string, object> entered = new Dictionary<string, object>();
		static string nextControlName;

		public static GUISkin skin;

		internal static object Take(string control)
		{
			object value;
			if (control == null || !entered.TryGetValue(control, out value)) return null;
			entered.Remove(control);
			return value;
		}

		public static void SetNextControlName(string name) { nextControlName = name; }
		public static void FocusControl(string name) { }

		public static void Label(Rect position, string text) { nextControlName = null; }

		// Typed text goes at the end; the text handed back is cut to maxLength.
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			text = (text ?? "") + Take(nextControlName);
			nextControlName = null;
			return text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}
	}

	public static class GUILayout
	{
		static string lastLabel;

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }

		public static void Label(string text, params GUILayoutOption[] options) { lastLabel = text; }

		public static bool Toggle(bool value, string text)
		{
			object v = GUI.Take(text);
			return v == null ? value : (bool)v;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue)
		{
			object v = GUI.Take(lastLabel);
			return v == null ? value : Mathf.Clamp((float)v, leftValue, rightValue);
		}
	}
}
