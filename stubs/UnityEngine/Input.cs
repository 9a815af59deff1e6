// Stand-in for the Unity engine's input, screen, immediate-mode GUI, gizmos and Android bridge (no device here):
// a driver sets the input and screen values, clicks GUI buttons by their text and reads what was drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319 }

	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		/// <summary>Set by a driver: the touches, keys pressed this frame, mouse buttons held, axes.</summary>
		public static Touch[] touches = new Touch[0];
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static bool[] mouseButtons = new bool[3];
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;
		public static int touchCount { get { return touches.Length; } }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButton(int button) { return mouseButtons[button]; }
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0; }
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static int sleepTimeout;
	}


	public class GUISkin : Object
	{
		public Font font;
	}
	public sealed class GUILayoutOption { }

	/// <summary>Records the controls drawn each frame (GUI.drawn: "Button:text", "Label:text" ...); a Button whose
	/// text is in GUI.clicks returns true once; a TextField/TextArea returns GUI.typed[text] when a driver typed.</summary>
	public static class GUI
	{
		public static List<string> drawn = new List<string>();
		public static List<string> clicks = new List<string>();
		public static Dictionary<string, string> typed = new Dictionary<string, string>();
		public static Color color = Color.white;
		public static bool changed;
		public static GUISkin skin = new GUISkin();
		internal static void beginFrame() { drawn.Clear(); changed = false; }
		internal static bool button(string text)
		{
			drawn.Add("Button:" + text);
			bool hit = clicks.Remove(text);
			if (hit) changed = true;
			return hit;
		}
		internal static string field(string kind, string text)
		{
			drawn.Add(kind + ":" + text);
			string t;
			if (!typed.TryGetValue(text ?? "", out t)) return text;
			typed.Remove(text ?? "");
			changed = true;
			return t;
		}
		public static bool Button(Rect position, string text) { return button(text); }
		public static void Label(Rect position, string text) { drawn.Add("Label:" + text); }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			drawn.Add("Slider:" + value);
			return value;
		}
	}

	public static class GUILayout
	{
		static GUILayoutOption s_option = new GUILayoutOption();
		public static GUILayoutOption Width(float w) { return s_option; }
		public static GUILayoutOption Height(float h) { return s_option; }
		public static GUILayoutOption MinWidth(float w) { return s_option; }
		public static GUILayoutOption MinHeight(float h) { return s_option; }
		public static void Space(float pixels) { }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.drawn.Add("Label:" + text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.button(text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.field("TextField", text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.field("TextArea", text); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
	}

	/// <summary>Records what OnDrawGizmos draws: "Line", "Sphere", "WireSphere", "Cube", "WireCube" with their points.</summary>
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static List<string> drawn = new List<string>();
		public static void DrawLine(Vector3 from, Vector3 to) { drawn.Add("Line " + from + " " + to); }
		public static void DrawSphere(Vector3 center, float radius) { drawn.Add("Sphere " + center + " " + radius); }
		public static void DrawWireSphere(Vector3 center, float radius) { drawn.Add("WireSphere " + center + " " + radius); }
		public static void DrawCube(Vector3 center, Vector3 size) { drawn.Add("Cube " + center + " " + size); }
		public static void DrawWireCube(Vector3 center, Vector3 size) { drawn.Add("WireCube " + center + " " + size); }
		/// <summary>Runs OnDrawGizmos (and OnDrawGizmosSelected) of every live behaviour, as the editor's scene view does.</summary>
		public static void drawAll(bool selected)
		{
			drawn.Clear();
			foreach (Object o in Object.FindObjectsOfType(typeof(MonoBehaviour)))
			{
				PlayerLoop.invoke((Component)o, "OnDrawGizmos");
				if (selected) PlayerLoop.invoke((Component)o, "OnDrawGizmosSelected");
			}
		}
	}


	/// <summary>Off Android there is no Java VM: constructing a Java class throws, as the engine does there.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { throw new Exception("JNI: Unable to find " + className + " (no Android here)"); }
		public void Call(string methodName, params object[] args) { }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
