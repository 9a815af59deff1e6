// The start: does the host's part that Unity does for these scripts and no more. It sets the application's paths,
// registers scene 0 (the update screen), scene 1 (the game) and scene 2 (the per-asset update screen) with the
// GameObjects, components and inspector fields that the code looks up, loads the chosen scene (0 by default; another
// one after reading the settings as scene 0 reads them) and runs the player loop at 45 fps until the frame count
// given on the command line is reached (without one, until the program is stopped). It stands in for the touch
// screen: each line read from standard input is one tap at the screen's centre.
//   mono bin/Start.exe [frames] [--persistent DIR] [--scene N]
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static string Root = AppDomain.CurrentDomain.BaseDirectory;

	public static int Main(string[] args)
	{
		int frames = -1, scene = 0;
		string persistent = Path.Combine(Root, "persistent");
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--persistent") persistent = args[++i];
			else if (args[i] == "--scene") scene = int.Parse(args[++i]);
			else frames = int.Parse(args[i]);
		}
		setup(persistent);
		if (scene != 0) readSettings();
		PlayerLoop.loadScene(scene);
		int taps = 0;
		new Thread(() => { while (Console.ReadLine() != null) Interlocked.Increment(ref taps); }) { IsBackground = true }.Start();
		var clock = Stopwatch.StartNew();
		for (int f = 0; f != frames; f++)
		{
			// A tap: the touch begins on one frame and ends on the next.
			var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
			Touch[] touches = new Touch[0];
			if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began) touches = new[] { new Touch { position = centre, phase = TouchPhase.Ended } };
			else if (taps > 0) { Interlocked.Decrement(ref taps); touches = new[] { new Touch { position = centre, phase = TouchPhase.Began } }; }
			Input.touches = touches;
			PlayerLoop.step(1f / 45);
			int wait = (int)((f + 1) * 1000 / 45 - clock.ElapsedMilliseconds);
			if (wait > 0) Thread.Sleep(wait);
		}
		if (GameObject.Find("CMainwork") != null) GameObject.Find("CMainwork").SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
		return 0;
	}

	/// <summary>The settings read as scene 0 reads them: StreamingAssets' settings.ini then vendor_settings.ini.</summary>
	static void readSettings()
	{
		bool read = false;
		GlobalPath.init_global_path(new GameObject("Settings").AddComponent<Host>(), e => read = true);
		while (!read) PlayerLoop.step(1f / 45);
	}

	class Host : MonoBehaviour { }

	/// <summary>Paths as the player sets them, and the three scenes.</summary>
	public static void setup(string persistent)
	{
		Directory.CreateDirectory(persistent);
		Application.persistentDataPath = persistent;
		Application.streamingAssetsPath = Path.Combine(Root, "StreamingAssets");
		Application.dataPath = Path.Combine(Root, "game.apk");
		Application.temporaryCachePath = Path.Combine(persistent, "cache");
		Resources.path = Path.Combine(Root, "Resources");
		PlayerLoop.registerScene(0, buildUpdateScene);
		PlayerLoop.registerScene(1, buildGameScene);
		PlayerLoop.registerScene(2, buildAssetUpdateScene);
	}

	public static GameObject make(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	public static T widget<T>(string name, Transform parent) where T : Component
	{
		GameObject go = make(name, parent);
		go.SetActive(true);
		return go.AddComponent<T>();
	}

	public static GameObject uiRoot()
	{
		GameObject root = make("UI Root");
		root.AddComponent<UIPanel>();
		root.AddComponent<UIRoot>();
		GameObject cam = make("Camera", root.transform);
		Camera c = cam.AddComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = 1;
		cam.AddComponent<UICamera>();
		cam.SetActive(true);
		root.SetActive(true);
		return root;
	}

	public static void camera()
	{
		GameObject cam = make("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.SetActive(true);
	}

	/// <summary>Scene 0: the update screen.</summary>
	public static void buildUpdateScene()
	{
		camera();
		Transform ui = uiRoot().transform;
		GameObject enter = make("Enter");
		enter.AddComponent<CGameVersion>();
		enter.AddComponent<CGameFileUpdate>();
		GameObject view = make("UpdateView", ui);
		CGameUpdateView update = view.AddComponent<CGameUpdateView>();
		update.StartView = make("StartView");
		update.StartView.AddComponent<UIPanel>();
		update.StartView.SetActive(true);
		update.slider_progress = widget<UISlider>("slider_progress", ui);
		update.slider_progress_whole = widget<UISlider>("slider_progress_whole", ui);
		update.label_version = widget<UILabel>("label_version", ui);
		update.label_info = widget<UILabel>("label_info", ui);
		enter.SetActive(true);
		view.SetActive(true);
	}

	/// <summary>Scene 1: the game.</summary>
	public static void buildGameScene()
	{
		camera();
		uiRoot();
		GameObject main = make("CMainwork");
		CMainwork work = main.AddComponent<CMainwork>();
		work.LuaMainTxt = new TextAsset(File.ReadAllText(Path.Combine(Root, "Lua/main.lua")));
		work.LuaNetTxt = new TextAsset(File.ReadAllText(Path.Combine(Root, "Lua/net.lua")));
		main.SetActive(true);
	}

	/// <summary>Scene 2: the per-asset update screen: CVersionManager (started by a double tap), CAssetUpdateManager
	/// and UIDownLoadSlider.</summary>
	public static void buildAssetUpdateScene()
	{
		camera();
		Transform ui = uiRoot().transform;
		GameObject view = make("VersionManager", ui);
		CVersionManager version = view.AddComponent<CVersionManager>();
		version.label = widget<UILabel>("label", ui);
		version.label_info = widget<UILabel>("label_info", ui);
		view.AddComponent<CAssetUpdateManager>();
		UIDownLoadSlider sliders = view.AddComponent<UIDownLoadSlider>();
		sliders.slider_uint = widget<UISlider>("slider_uint", ui);
		sliders.slider_whole = widget<UISlider>("slider_whole", ui);
		view.SetActive(true);
	}
}
