// Stand-in for the Unity engine's player loop, Time, Application and Debug (no engine here): the start and tests drive it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public static class Time
	{
		public static float time, deltaTime, unscaledDeltaTime, realtimeSinceStartup;
		public static float timeScale = 1f;
		public static int frameCount;
	}

	public static class Debug
	{
		static readonly object s_lock = new object();
		internal static Application.LogCallback s_callback;
		public static void Log(object message) { write(message, LogType.Log); }
		public static void LogWarning(object message) { write(message, LogType.Warning); }
		public static void LogError(object message) { write(message, LogType.Error); }
		public static void LogException(Exception e) { write(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace); }
		static void write(object message, LogType type, string stack = "")
		{
			string text = message == null ? "Null" : message.ToString();
			Application.LogCallback cb;
			lock (s_lock)
			{
				Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text + (type == LogType.Exception ? "\n" + stack : ""));
				cb = s_callback;
			}
			if (cb != null) cb(text, stack ?? "", type);
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static string persistentDataPath = "", streamingAssetsPath = "", dataPath = "", temporaryCachePath = "";
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		public static bool isPlaying = true;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static int loadedLevel { get; internal set; }
		public static void RegisterLogCallback(LogCallback handler) { Debug.s_callback = handler; }
		/// <summary>Loads the scene at the end of the frame: everything but DontDestroyOnLoad objects goes, then the
		/// scene builder that the start registered for the index runs.</summary>
		public static void LoadLevel(int index) { PlayerLoop.s_levelToLoad = index; }
	}

	/// <summary>What the engine does each frame: Start, FixedUpdate (once), Update, coroutines, LateUpdate, camera renders
	/// (OnRenderImage), OnGUI, end of frame, destroys, scene loads. Not an engine type: the start program and the tests call it.</summary>
	public static class PlayerLoop
	{
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static List<Object> s_toDestroy = new List<Object>();
		internal static int s_levelToLoad = -1;
		static Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
		static Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

		public static void registerScene(int index, Action builder) { s_scenes[index] = builder; }
		/// <summary>Empties the world and the clock, as a new player process would be (for tests).</summary>
		public static void reset()
		{
			foreach (GameObject go in GameObject.s_all.ToArray()) if (go.transform.parent == null) go.destroyTree();
			s_behaviours.Clear(); s_coroutines.Clear(); s_toDestroy.Clear();
			s_levelToLoad = -1;
			Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0;
			Time.timeScale = 1;
			Time.frameCount = 0;
			Debug.s_callback = null;
		}
		public static void loadScene(int index) { Application.LoadLevel(index); endOfFrame(); }

		/// <summary>Runs one frame of dt real seconds.</summary>
		public static void step(float dt)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.realtimeSinceStartup += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (live(b) && !b.m_started) { b.m_started = true; invoke(b, "Start"); }
			send("FixedUpdate");
			send("Update");
			runCoroutines(false);
			Ticking.tick();
			send("LateUpdate");
			foreach (Camera c in Camera.allCameras) c.Render();
			GUI.beginFrame();
			send("OnGUI");
			endOfFrame();
		}
		static void send(string message) { foreach (MonoBehaviour b in s_behaviours.ToArray()) if (live(b) && b.m_started) invoke(b, message); }
		static void endOfFrame()
		{
			runCoroutines(true);
			foreach (Object o in s_toDestroy.ToArray()) Object.DestroyImmediate(o);
			s_toDestroy.Clear();
			if (s_levelToLoad >= 0)
			{
				int level = s_levelToLoad;
				s_levelToLoad = -1;
				foreach (GameObject go in GameObject.s_all.ToArray())
					if (go.transform.parent == null && !go.m_dontDestroy) go.destroyTree();
				Application.loadedLevel = level;
				Action build;
				if (s_scenes.TryGetValue(level, out build)) build();
			}
		}
		static void runCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
				if (!c.m_done && c.ready(endOfFrame) && !c.advance()) c.m_done = true;
			s_coroutines.RemoveAll(c => c.m_done);
		}
		static bool live(MonoBehaviour b) { return !b.m_destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		/// <summary>Calls the component's method by name (public or not, 0 or 1 parameter), as the engine sends messages;
		/// a returned IEnumerator runs as a coroutine. False when the component has no such method.</summary>
		internal static bool invoke(Component c, string name, object arg = null)
		{
			MethodInfo m = method(c.GetType(), name);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (r is System.Collections.IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((System.Collections.IEnumerator)r);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}
		/// <summary>The type's method of that name (public or not, inherited too) with at most maxParameters parameters, looked
		/// up once per type.</summary>
		internal static MethodInfo method(Type t, string name, int maxParameters = 1)
		{
			var key = (t, name, maxParameters);
			MethodInfo m;
			lock (s_methods)
			{
				if (s_methods.TryGetValue(key, out m)) return m;
				for (Type b = t; b != null && m == null; b = b.BaseType)
					foreach (MethodInfo mi in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length <= maxParameters && !mi.IsGenericMethodDefinition) { m = mi; break; }
				s_methods[key] = m;
			}
			return m;
		}
		/// <summary>Calls a method marked [ContextMenu(name)], as the editor's context menu does.</summary>
		public static void contextMenu(Component c, string menuName)
		{
			for (Type b = c.GetType(); b != null; b = b.BaseType)
				foreach (MethodInfo mi in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					foreach (ContextMenu a in mi.GetCustomAttributes(typeof(ContextMenu), false))
						if (a.menuItem == menuName) { mi.Invoke(c, null); return; }
		}
		internal static Type findType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) return t;
			}
			return null;
		}
	}
}
