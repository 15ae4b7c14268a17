// Stand-in for Unity's engine (UnityEngine): the immediate-mode GUI (GUI, GUILayout and their styles); nothing is drawn, so each control
// returns the value it was given, and a button is pressed only by the host (EngineHost.PressGUIButton), by its text (and which of
// the buttons of that text, in the order drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

	public class Font : Object { }

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;
		public int fontSize;
		public float fixedWidth, fixedHeight;
	}

	public class GUISkin : Object
	{
		public GUIStyle button = new GUIStyle(), horizontalSlider = new GUIStyle(), horizontalSliderThumb = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly float value;
		internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
	}

	public class GUI
	{
		static GUISkin current;
		static readonly GUISkin builtin = new GUISkin();

		public delegate void WindowFunction(int id);

		// Setting null brings back the built-in skin.
		public static GUISkin skin { get { return current ?? builtin; } set { current = value; } }
		public static bool changed;

		// The buttons' texts (a line break read as a space) of the last OnGUI pass and of this one, and the one the host pressed
		// (the nth of that text).
		static List<string> shown = new List<string>(), drawing = new List<string>();
		static string press;
		static int pressNth;

		internal static void BeginPass() { drawing = new List<string>(); }
		internal static void EndPass() { shown = drawing; press = null; }

		// A press of a button that the last pass drew: it answers true in the next pass.
		internal static bool Press(string text, int nth)
		{
			if (shown.FindAll(t => t == text).Count < nth) return false;
			press = text;
			pressNth = nth;
			return true;
		}

		internal static bool Pressed(string text)
		{
			text = (text ?? "").Replace('\n', ' ');
			drawing.Add(text);
			if (text != press || drawing.FindAll(t => t == text).Count != pressNth) return false;
			press = null;
			return true;
		}

		public static bool Button(Rect position, string text) { return Pressed(text); }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { func(id); return clientRect; }
		public static void DragWindow() { }
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("MinHeight", minHeight); }

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }

		public static void Label(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
	}

	// Legacy on-screen text and the layer that drew it.
	public class GUIText : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
	}

	public class GUILayer : Behaviour { }
}
