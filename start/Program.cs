// The start: does the host's part that Unity does for these scripts and no more. It sets the application's paths,
// registers scene 0 (the update screen) and scene 1 (the game) with the GameObjects, components and inspector
// fields that the code looks up, loads scene 0 and runs the player loop at 45 fps until the
// frame count given on the command line is reached (without one, until the program is stopped).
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
		PlayerLoop.loadScene(scene);
		var clock = Stopwatch.StartNew();
		for (int f = 0; f != frames; f++)
		{
			PlayerLoop.step(1f / 45);
			int wait = (int)((f + 1) * 1000 / 45 - clock.ElapsedMilliseconds);
			if (wait > 0) Thread.Sleep(wait);
		}
		if (GameObject.Find("CMainwork") != null) GameObject.Find("CMainwork").SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
		return 0;
	}

	/// <summary>Paths as the player sets them, and the two scenes.</summary>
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
}
