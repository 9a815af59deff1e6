/*
 * Tests input handling, the debug console, HTTP and Java calls, editor tools, gizmos and data
 * helpers through Engine's frame loop. Touches and keys are placed on Input, Engine.run advances
 * frames, and GUI.clicks and GUI.drawn carry button presses and what OnGUI drew. Singletons such
 * as DebugConsole and InputMotion keep state across frames, so each test begins with Engine.reset,
 * and helpers build the main camera and open the console in a fixed order. Some tests use real
 * resources: a loopback UDP socket, a child HTTP server process, the working directory, the TZ
 * variable and wall-clock sleeps. Each of these is restored in a finally block.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using Process = System.Diagnostics.Process;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Jobs A5 and I1-I4: input, debug console, HTTP and Java bridge, editor tools and data helpers.</summary>
public class ToolsTests
{
	/// <summary>
	/// Deltas default to zero, which fits Began, Ended and Stationary touches.
	/// </summary>
	static Touch touch(float x, float y, TouchPhase phase, float dx = 0, float dy = 0)
	{
		return new Touch { position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy), phase = phase };
	}

	/// <summary>One frame with these touches held (none: no finger down).</summary>
	static void frame(params Touch[] touches) { Input.touches = touches; Engine.run(1); }

	/// <summary>
	/// Ten units back on z and tagged MainCamera, so Camera.main finds it and rays through the
	/// screen centre travel along +z.
	/// </summary>
	static GameObject mainCamera()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 0, -10);
		return cam;
	}

	/// <summary>The console built as CMainwork builds it, its trigger running and its boards shown.</summary>
	static DebugConsole openConsole()
	{
		// The first frame lets the new console start up; the frame after setActive and the flags
		// lets the trigger and boards act on them.
		DebugConsole console = DebugConsole.getInstance();
		Engine.run(1);
		console.setActive("0");
		DebugConsole.IsHide = true;
		DebugConsole.IsLogNet = false;
		Engine.run(1);
		return console;
	}

	/// <summary>
	/// A queued click is only consumed by the next frame's GUI pass, so click always runs one
	/// frame.
	/// </summary>
	static void click(string button) { GUI.clicks.Add(button); Engine.run(1); }

	[Fact]
	public void InputMotionReadsTouchesKeysAndAxes()
	{
		Engine.reset();
		frame(touch(100, 200, TouchPhase.Began));
		Assert.True(InputMotion.TouchInputDown());
		Assert.Equal(new Vector3(100, 200, 0), InputMotion.DevicePosition);
		// A Moved frame is not a new press; for deltas 10 and -30 the test expects 0.5 left-right
		// and -1 up-down.
		frame(touch(110, 170, TouchPhase.Moved, 10, -30));
		Assert.False(InputMotion.DeviceInputDown(0));
		Assert.Equal(0.5f, InputMotion.TouchDeltaLeftRight());
		Assert.Equal(-1f, InputMotion.TouchDeltaUpDown());
		Assert.Equal(new Vector3(10, -30, 0), InputMotion.DeviceDeltaPosition());
		frame(touch(110, 170, TouchPhase.Ended));
		Assert.True(InputMotion.DeviceInputUp(0));
		frame();
		// After an empty frame, TouchDownPosition still holds where the finger first came down,
		// and no touch is held.
		Assert.Equal(new Vector3(100, 200, 0), InputMotion.TouchDownPosition);
		Assert.False(InputMotion.TouchInput());

		// W reads as up and LeftArrow as left; "Mouse X" feeds the vertical axis and "Mouse Y" the
		// horizontal one.
		Input.keysDown.Add(KeyCode.W);
		Input.keysDown.Add(KeyCode.LeftArrow);
		Input.axes["Mouse X"] = 0.7f;
		Input.axes["Mouse Y"] = -0.2f;
		Assert.True(InputMotion.DeviceKeyInputUp && InputMotion.DeviceKeyInputLeft);
		Assert.False(InputMotion.DeviceKeyInputDown || InputMotion.DeviceKeyInputRight);
		Assert.Equal(0.7f, InputMotion.DeviceGetAxisVertical);
		Assert.Equal(-0.2f, InputMotion.DeviceGetAxisHorizontal);
		// With IsActive false, the key flags read false and the axes read 0 even though the input
		// is still set.
		InputMotion.IsActive = false;
		Assert.False(InputMotion.DeviceKeyInputUp);
		Assert.Equal(0f, InputMotion.DeviceGetAxisVertical);
	}

	[Fact]
	public void InputMotionZoomTakesEachAxisFromTheFingerFurtherAlong()
	{
		Engine.reset();
		// x from finger 0 (further right), y from finger 1 (further up): 5 + 7.
		frame(touch(300, 100, TouchPhase.Moved, 5, 2), touch(100, 300, TouchPhase.Moved, -4, 7));
		Assert.Equal(12f, InputMotion.MoveDelta_touch);
		frame(touch(100, 300, TouchPhase.Moved, -4, 7), touch(300, 100, TouchPhase.Moved, 5, 2));
		Assert.Equal(12f, InputMotion.MoveDelta_touch);
		// A stationary second finger, an ended finger or a single finger each give zero zoom.
		frame(touch(300, 100, TouchPhase.Moved, 5, 2), touch(100, 300, TouchPhase.Stationary));
		Assert.Equal(0f, InputMotion.MoveDelta_touch);
		frame(touch(300, 100, TouchPhase.Ended), touch(100, 300, TouchPhase.Moved, -4, 7));
		Assert.Equal(0f, InputMotion.MoveDelta_touch);
		frame(touch(300, 100, TouchPhase.Moved, 5, 2));
		Assert.Equal(0f, InputMotion.MoveDelta_touch);
	}

	[Fact]
	public void InputMotionDoubleTapNeedsTheSecondTapWithinThreeTenths()
	{
		Engine.reset();
		// The mouse and the touch detector count taps alike.
		foreach (Func<bool> detect in new Func<bool>[] { () => InputMotion.DeviceInputDoubleDown(), InputMotion.TouchInputDoubleDown })
		{
			// Twenty empty frames let any tap left over from the previous detector expire, and
			// detect runs every frame so the detector sees each one.
			for (int i = 0; i < 20; i++) { frame(); detect(); }
			Func<Touch[], bool> tap = t => { frame(t); return detect(); };
			Touch down = touch(50, 50, TouchPhase.Began);
			Assert.False(tap(new[] { down }));
			// Five empty frames fall inside 0.3 s, so the next down completes a double tap.
			for (int i = 0; i < 5; i++) Assert.False(tap(new Touch[0]));
			Assert.True(tap(new[] { down }));
			// A first tap left alone for more than 0.3 s (14 frames at 45 fps) is dropped.
			Assert.False(tap(new[] { down }));
			for (int i = 0; i < 14; i++) Assert.False(tap(new Touch[0]));
			// After the timeout this down starts a new first tap, and the next one completes the
			// pair.
			Assert.False(tap(new[] { down }));
			Assert.True(tap(new[] { down }));
			// A held finger is one tap.
			Assert.False(tap(new[] { down }));
			for (int i = 0; i < 20; i++) Assert.False(tap(new[] { touch(50, 50, TouchPhase.Stationary) }));
		}
	}

	[Fact]
	public void RayCastManagerRaisesTheHitForATouchOnACollider()
	{
		Engine.reset();
		mainCamera();
		GameObject box = new GameObject("box");
		BoxCollider collider = box.AddComponent<BoxCollider>();
		var hits = new List<RaycastHit>();
		CRayCastManager.getInstance().EventCall_RayHit += e => hits.Add((RaycastHit)e);
		// The centre ray hits the unit box at the origin: the camera is at z -10 and the near face
		// at z -0.5, which gives a distance of 9.5.
		frame(touch(Screen.width / 2, Screen.height / 2, TouchPhase.Began));
		// A held finger raises nothing, and the corner touch misses the box, so exactly one hit is
		// recorded.
		frame(touch(Screen.width / 2, Screen.height / 2, TouchPhase.Stationary));
		frame(touch(0, 0, TouchPhase.Began));
		Assert.Single(hits);
		Assert.Same(collider, hits[0].collider);
		Assert.Equal(9.5f, hits[0].distance, 3);
	}

	[Fact]
	public void DebugConsoleLogsReachItsBoardsAndTheNetLog()
	{
		Engine.reset();
		GlobalConfigure.init_setting_data();
		GlobalConfigure.set_value("NET_LOG_IP", "127.0.0.1");
		using (var net = new UdpClient(new IPEndPoint(IPAddress.Loopback, 8001)))
		{
			net.Client.ReceiveTimeout = 3000;
			openConsole();
			// The button label depends on the language, so the test clicks whichever label was
			// drawn.
			click(GUI.drawn.Contains("Button:set net log") ? "set net log" : "设置NetLog");
			Assert.True(DebugConsole.IsLogNet);
			Debug.Log("hello");
			DebugConsole.LogWarn("careful");
			Debug.LogError("broken");
			var got = new List<string>();
			for (int i = 0; i < 3; i++)
			{
				IPEndPoint from = null;
				byte[] p = net.Receive(ref from);
				// Each packet is a type byte, a 4-byte Int32 length, then UTF-8 text. "Log:
				// hello\n" is 11 bytes, so it arrives as a 16-byte packet whose length field reads
				// 11.
				Assert.Equal(p.Length - 5, BitConverter.ToInt32(p, 1));
				got.Add(p[0] + " " + Encoding.UTF8.GetString(p, 5, p.Length - 5));
			}
			// The type bytes are 1 for log, 3 for warning and 2 for error, in the order the
			// messages were sent.
			Assert.Equal(new[] { "1 Log: hello\n", "3 Warn: careful\n", "2 Error: broken\n" }, got);
			click("关闭NetLog");
			Assert.False(DebugConsole.IsLogNet);
		}
		// The same messages are also kept in the console's per-kind logs, and the log board draws
		// msg_log in a TextArea.
		Assert.EndsWith("Log: hello\n", DebugConsole.msg_log);
		Assert.EndsWith("Warn: careful\n", DebugConsole.msg_warn);
		Assert.EndsWith("Error: broken\n", DebugConsole.msg_error);
		Assert.Contains("TextArea:" + DebugConsole.msg_log, GUI.drawn);
		click("清空Log");
		// That button empties all three logs at once.
		Assert.Equal("", DebugConsole.msg_log + DebugConsole.msg_error + DebugConsole.msg_warn);
		click("关闭Console");
		Engine.run(1);
		// Once the console is closed, the "show log" button is the only thing drawn.
		Assert.Equal(new[] { "Button:show log" }, GUI.drawn.ToArray());
	}

	[Fact]
	public void DebugConsoleErrorBoxOnAnExceptionSendsBackToStartView()
	{
		Engine.reset();
		mainCamera();
		DebugConsole.getInstance();
		Engine.run(1);
		// CMainwork is disabled so it does not run its own update, but it can still be found by
		// name.
		GameObject main = new GameObject("CMainwork");
		main.AddComponent<CMainwork>().enabled = false;
		Debug.LogException(new InvalidOperationException("boom"));
		// The logged exception opens a message box with the script-exception text and is also
		// recorded in the error log.
		Assert.Equal(GlobalLanguage.LAN_ERROR_Script_Exception, Engine.messageBox());
		Assert.Contains("Error: InvalidOperationException: boom", DebugConsole.msg_error);
		Engine.clickMessageBox();
		Assert.Null(Engine.messageBox());
		// Confirming the box leads, within 200 frames, to CMainwork being removed and an "Enter"
		// object appearing.
		Assert.True(Engine.runUntil(() => GameObject.Find("CMainwork") == null, 200));
		Assert.NotNull(GameObject.Find("Enter"));
	}

	[Fact]
	public void DebugConsoleEditsServerSettingsAndItsButtonsLogInAndGoBack()
	{
		Engine.reset();
		Engine.settings();
		string section = GlobalPath.Network_Selection;
		openConsole();
		// GUI.typed maps a field's current text to its new text, so each server field takes the
		// new value on the next frame.
		GUI.typed["27015"] = "27115";
		GUI.typed["27016"] = "27116";
		GUI.typed["http://127.0.0.1:8000/login"] = "http://127.0.0.1:8000/login2";
		GUI.typed["http://127.0.0.1:8000/register"] = "http://127.0.0.1:8000/register2";
		GUI.typed["http://127.0.0.1:8000/"] = "http://127.0.0.1:8000/up/";
		Engine.run(1);
		// Saving writes user_settings.ini with the edited values plus a default_settings line
		// naming the current section.
		click("保存到User Setting");
		string saved = File.ReadAllText(Path.Combine(GlobalPath.FILE_PATH, "user_settings.ini"));
		foreach (string line in new[] { "SERVER_IP=127.0.0.1", "SERVER_PORT=27115", "QUICK_PORT=27116", "HTTP_LOGIN=http://127.0.0.1:8000/login2",
			"HTTP_REGISTER=http://127.0.0.1:8000/register2", "ASSET_UPGRADE_PATH=http://127.0.0.1:8000/up/", "default_settings=" + section })
			Assert.Contains(line, saved);
		// Resetting reloads the default settings over two frames, so the port goes back to 27015;
		// reading the user settings brings back 27115.
		click("重设Setting");
		Engine.run(2);
		Assert.Equal("27015", GlobalPath.Settings.getString(section, "SERVER_PORT"));
		click("读取User Setting");
		Assert.Equal("27115", GlobalPath.Settings.getString(section, "SERVER_PORT"));
		// Rebuilds the global paths from the restored settings before main Lua starts.
		GlobalPath.init_global_path();

		Engine.startMainLua();
		// The login button dispatches OPEN_LOGIN_VIEW to main Lua, which shows up in Engine.log;
		// the Lua state is released afterwards.
		click("SDK帐号登录");
		Assert.Contains("main Lua Execute_eventDispatch OPEN_LOGIN_VIEW 1", Engine.log);
		CLuaMain.getInstance().release();

		mainCamera();
		new GameObject("CMainwork").AddComponent<CMainwork>().enabled = false;
		// The back-to-start button removes CMainwork the same way as confirming the exception box.
		click("返回开始页面");
		Assert.True(Engine.runUntil(() => GameObject.Find("CMainwork") == null, 200));
	}

	[Fact]
	public void DebugConsoleUnlocksAfterTheFourCornerLongPress()
	{
		Engine.reset();
		// The unlock gesture is read through a camera named "UI Camera" that carries a UICamera.
		GameObject ui = new GameObject("UI Camera");
		ui.AddComponent<Camera>();
		ui.AddComponent<UICamera>();
		DebugConsole.getInstance();
		Engine.run(1);
		Assert.False(DebugConsole.IsActive);
		int w = Screen.width, h = Screen.height;
		// Top left, bottom right, bottom left, top right; each held over 4 s, the next begun within 2 s.
		foreach (Vector2 corner in new[] { new Vector2(10, h - 10), new Vector2(w - 10, 10), new Vector2(10, 10), new Vector2(w - 10, h - 10) })
		{
			Assert.False(DebugConsole.IsActive);
			frame(touch(corner.x, corner.y, TouchPhase.Began));
			// Holds are measured in wall-clock time, so the test sleeps a real 4.05 s instead of
			// running frames.
			Thread.Sleep(4050);
			frame(touch(corner.x, corner.y, TouchPhase.Stationary));
			frame(touch(corner.x, corner.y, TouchPhase.Ended));
		}
		// One more frame after the fourth release completes the unlock, and each corner has left a
		// marker named as spelled here.
		frame();
		Assert.True(DebugConsole.IsActive);
		Assert.Equal(4, UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Count(g => g.name.StartsWith("deafult_finger_point")));
		Engine.run(1);
		Assert.Contains("Button:show log", GUI.drawn);
	}

	[Fact]
	public void DebugConsoleBackKeyAsksJavaToQuitAndPauseWritesIOLogs()
	{
		Engine.reset();
		DebugConsole console = openConsole();
		// Clears the warnings so only the ones raised below are counted.
		DebugConsole.msg_warn = "";
		Input.keysDown.Add(KeyCode.Escape);
		// Off Android, the Escape key adds no warning.
		Engine.run(1);
		Assert.Equal("", DebugConsole.msg_warn);
		// On Android, each of the next two frames, with Escape still held, calls into Java. With
		// no Java object present, each call logs one "None Java Object:" warning, and the platform
		// is restored in the finally block.
		Application.platform = RuntimePlatform.Android;
		try
		{
			Engine.run(1);
			Engine.run(1);
		}
		finally { Application.platform = RuntimePlatform.LinuxPlayer; }
		Assert.Equal(2, DebugConsole.msg_warn.Split(new[] { "None Java Object:" }, StringSplitOptions.None).Length - 1);

		// logIO holds lines per file name, and the pause message writes them to io_test.txt under
		// the persistent path.
		DebugConsole.logIO("first", "io_test");
		DebugConsole.logIO("second", "io_test");
		console.gameObject.SendMessage("OnApplicationPause", true);
		Assert.Equal("first\nsecond\n", File.ReadAllText(Path.Combine(GlobalPath.PATH_PERSISTENTDATA, "io_test.txt")).Replace("\r", ""));
	}

	[Fact]
	public void CheckpointReachesSDKEnterAndItsJavaCallFailsOffAndroid()
	{
		Engine.reset();
		DebugConsole.getInstance();
		Engine.run(1);
		DebugConsole.getInstance().setActive("0");
		DebugConsole.msg_warn = "";
		// Releasing SDKEnter first means only the checkpoint below is pending.
		SDKEnter.getInstance().release();
		// Checkpoint 14 does not call Java at once. A later SDKEnter update does, and its failure
		// off Android is logged once across two updates.
		CHttpHelper.SendInformationPoint(14);
		Assert.Equal("", DebugConsole.msg_warn);
		SDKEnter.getInstance().onUpdate();
		SDKEnter.getInstance().onUpdate();
		Assert.StartsWith("Warn: None Java Object:", DebugConsole.msg_warn);
		Assert.Single(DebugConsole.msg_warn.Split('\n'), l => l.Contains("None Java Object"));
	}

	[Fact]
	public void HttpHelperGetsAFileFromALocalServer()
	{
		Engine.reset();
		string dir = Path.Combine(Engine.Persistent, "http");
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "point.txt"), "checkpoint ok");
		// Serves dir from a child process on a free port; the process is killed and awaited in the
		// finally block.
		int port = Engine.freePort();
		Process server = Engine.httpServer(dir, port);
		try
		{
			string url = "http://127.0.0.1:" + port + "/point.txt";
			object got = "none";
			// getRequest blocks, returns the body and also passes it to the callback.
			Assert.Equal("checkpoint ok", CHttpHelper.getInstance().getRequest(url, r => got = r));
			Assert.Equal("checkpoint ok", got);
			// For a missing file, both the return value and the callback get null.
			Assert.Null(CHttpHelper.getInstance().getRequest(url + ".missing", r => got = r));
			Assert.Null(got);
			var done = new ManualResetEvent(false);
			// The async call returns "" at once and delivers the body to the callback later, so
			// the test waits up to 5 s.
			Assert.Equal("", CHttpHelper.getInstance().getAsyncRequest(url, r => { got = r; done.Set(); }));
			Assert.True(done.WaitOne(5000));
			Assert.Equal("checkpoint ok", got);
		}
		finally { server.Kill(); server.WaitForExit(); }
	}

	[Fact]
	public void AvatarEditorButtonsPlayResetAndShowTheDummy()
	{
		Engine.reset();
		string cwd = Environment.CurrentDirectory, dir = Path.Combine(Engine.Persistent, "editor");
		// The editor loads anim_camera from this path relative to the working directory, so dir
		// becomes the working directory while the editor starts up.
		Directory.CreateDirectory(Path.Combine(dir, "Assets/AssetProject/Editor/PrefabBundles/anim"));
		File.WriteAllText(Path.Combine(dir, "Assets/AssetProject/Editor/PrefabBundles/anim/anim_camera.prefab"), "anim_camera\n  +Animation clips=cam_a:1\n");
		mainCamera();
		GameObject hero = new GameObject("hero");
		// The hero stays inactive while its Animation, CAvatar and two nodes are added, and it is
		// activated before createMapping.
		hero.SetActive(false);
		GameObject model = new GameObject("avatar");
		model.transform.parent = hero.transform;
		Animation anim = model.AddComponent<Animation>();
		CAvatar avatar = hero.AddComponent<CAvatar>();
		foreach (string clip in new[] { "idle", "attack" })
		{
			anim.AddClip(new AnimationClip { name = clip }, clip);
			avatar.animationMotion.addAnimationNode(clip).clipName = clip;
		}
		hero.SetActive(true);
		avatar.animationMotion.createMapping();
		GameObject editor = new GameObject("editor");
		editor.SetActive(false);
		// The editor stays inactive until its avatar is set and the working directory is switched,
		// so its start-up sees both.
		editor.AddComponent<Tool_AvatarEditor>().avatar = avatar;
		try
		{
			Environment.CurrentDirectory = dir;
			editor.SetActive(true);
			Engine.run(2);
		}
		finally { Environment.CurrentDirectory = cwd; }
		// The editor draws one action button per node, labelled with the node name.
		Assert.Contains("Button:动作: attack", GUI.drawn);
		click("动作: attack");
		Assert.Equal("attack", avatar.animationMotion.CurrentAnimation.name);
		hero.transform.position = new Vector3(3, 0, 1);
		// The reset button puts the hero back at the origin.
		click("重置");
		Assert.Equal(Vector3.zero, hero.transform.position);
		// The first press shows a second CAvatar and a slider drawn at 1; the second press removes
		// that avatar again.
		click("显示受击者");
		Engine.run(1);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(CAvatar)).Length);
		Assert.Contains("Slider:1", GUI.drawn);
		click("显示受击者");
		Engine.run(1);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(CAvatar)));
	}

	[Fact]
	public void PositionAndInfoLabelsAreDrawn()
	{
		Engine.reset();
		mainCamera();
		GameObject go = new GameObject("marker");
		go.transform.position = new Vector3(3, 4, 5);
		go.AddComponent<Tool_GetPosition>();
		go.AddComponent<GUIShowInfo>().info = "hp 10";
		Engine.run(2);
		// For position (3,4,5) the labels show it as is and as server position (101,0,90). The
		// info text is drawn at size 12, and the stable sort moves only that label to the end.
		Assert.Equal(new[] { "Label:U3D坐标", "Label:(3.0, 4.0, 5.0)", "Label:服务器坐标", "Label:(101.0, 0.0, 90.0)", "Label:<size=12>hp 10</size>" },
			GUI.drawn.Where(d => d.StartsWith("Label:")).OrderBy(d => d.Contains("size=") ? 1 : 0).ToArray());
	}

	[Fact]
	public void GizmosAndContextMenusDrawAndRun()
	{
		Engine.reset();
		new GameObject("grid").AddComponent<GizmosGrid>();
		// GizmosGrid draws only in the selected pass: 20 lines, such as the edge at z 18 running
		// from x 0 to 18, plus a unit cube at the origin.
		Gizmos.drawAll(false);
		Assert.Empty(Gizmos.drawn);
		Gizmos.drawAll(true);
		Assert.Equal(20, Gizmos.drawn.Count(d => d.StartsWith("Line ")));
		Assert.Contains("Line (0.0, 0.0, 18.0) (18.0, 0.0, 18.0)", Gizmos.drawn);
		Assert.Contains("Cube (0.0, 0.0, 0.0) (1.0, 1.0, 1.0)", Gizmos.drawn);
		// Resetting removes the grid before the GizmosTools checks.
		Engine.reset();

		Gizmos.drawn.Clear();
		// A circle takes 361 segments. The first starts and ends at the centre plus the radius
		// along z, (1,0,2), and the last ends there as well, closing the loop.
		GizmosTools.DrawCircle(new Vector3(1, 0, 0), 2);
		Assert.Equal(361, Gizmos.drawn.Count);
		Assert.Equal("Line (1.0, 0.0, 2.0) (1.0, 0.0, 2.0)", Gizmos.drawn[0]);
		Assert.EndsWith(" (1.0, 0.0, 2.0)", Gizmos.drawn[360]);
		Gizmos.drawn.Clear();
		// A cylinder is two circles plus four side lines; the first side line, at index 722, runs
		// from y 1 to y -1 at z 1.
		GizmosTools.DrawCylinder(Vector3.zero, 1, 2);
		Assert.Equal(2 * 361 + 4, Gizmos.drawn.Count);
		Assert.Equal("Line (0.0, 1.0, 1.0) (0.0, -1.0, 1.0)", Gizmos.drawn[722]);
		Gizmos.drawn.Clear();
		// A capsule is two 361-line circles and two 362-line arcs; -0.0 is rewritten as 0.0 before
		// matching.
		GizmosTools.DrawCapsule(Vector3.zero, 1, 4);
		Assert.Equal(2 * 361 + 2 * 362, Gizmos.drawn.Count);
		Assert.Contains("Line (0.0, 1.0, -1.0) (0.0, -1.0, -1.0)", Gizmos.drawn.Select(d => d.Replace("-0.0,", "0.0,")));

		GameObject battle = new GameObject("battle");
		battle.AddComponent<CBattleGrid>();
		GameObject view = new GameObject("view");
		view.transform.position = new Vector3(2, 0, 0);
		view.transform.localScale = new Vector3(1, 2, 1);
		CModelView model = view.AddComponent<CModelView>();
		Gizmos.drawAll(false);
		// The unselected pass draws 19 wire spheres and two 0.25 spheres at z ±1. The model's box
		// is scaled by y 2: a local centre at y 0.5 lands at world y 1, and a height of 1 becomes
		// 2.
		Assert.Equal(1 + 2 * 9, Gizmos.drawn.Count(d => d.StartsWith("WireSphere ")));
		Assert.Contains("Sphere (0.0, 0.0, 1.0) 0.25", Gizmos.drawn);
		Assert.Contains("Sphere (0.0, 0.0, -1.0) 0.25", Gizmos.drawn);
		Assert.Contains("WireCube (2.0, 1.0, 0.0) (0.5, 2.0, 0.5)", Gizmos.drawn);
		// The context menu attaches a collider that matches that box in local space.
		PlayerLoop.contextMenu(model, "Attach BoxCollider");
		BoxCollider box = view.GetComponent<BoxCollider>();
		Assert.Equal(new Vector3(0, 0.5f, 0), box.center);
		Assert.Equal(new Vector3(0.5f, 1, 0.5f), box.size);
		// Its world box is the gizmo's: a ray down x = 2 meets its top at y = 2.
		RaycastHit hit;
		Assert.True(Physics.Raycast(new Ray(new Vector3(2, 5, 0), new Vector3(0, -1, 0)), out hit, 10));
		Assert.Same(box, hit.collider);
		Assert.Equal(3f, hit.distance, 3);

		GameObject check = new GameObject("check");
		// Check_SomeThing's "test" menu logs each material's shader name on its own line.
		check.AddComponent<Renderer>().sharedMaterials = new[] { new Material(Shader.Find("Mobile/Diffuse")), new Material(Shader.Find("Unlit/Texture")) };
		PlayerLoop.contextMenu(check.AddComponent<Check_SomeThing>(), "test");
		Assert.Contains("Mobile/Diffuse\nUnlit/Texture\n", Engine.log.Replace("\r", ""));

		GameObject grid = new GameObject("list");
		grid.SetActive(false);
		CMonGrid mon = grid.AddComponent<CMonGrid>();
		// lineCount is set before activation; items end up 110 apart, with item1 at x 110 and
		// item2 wrapping to the next row at y -110.
		mon.lineCount = 2;
		grid.SetActive(true);
		for (int i = 0; i < 3; i++)
		{
			GameObject item = new GameObject("item" + i);
			item.transform.parent = grid.transform;
			mon.lstItems.Add(item);
		}
		PlayerLoop.contextMenu(mon, "ResetPlace");
		Assert.Equal(new Vector3(110, 0, 0), mon.lstItems[1].transform.localPosition);
		Assert.Equal(new Vector3(0, -110, 0), mon.lstItems[2].transform.localPosition);
		// With size 0, ResetAll leaves the item list empty.
		mon.size = 0;
		PlayerLoop.contextMenu(mon, "ResetAll");
		Assert.Empty(mon.lstItems);
	}

	[Fact]
	public void DataHelpersSplitCastAndMakeTables()
	{
		// StringToArray splits on ';' and drops empty parts. StringToCountArray keeps empty parts,
		// stops at count and pads with "".
		Assert.Equal(new[] { "a", "b" }, CDataTranslator.StringToArray("a;;b;"));
		Assert.Equal(new[] { "a", "", "b" }, CDataTranslator.StringToCountArray("a;;b;c", 3));
		Assert.Equal(new[] { "x", "" }, CDataTranslator.StringToCountArray("x", 2));
		// A separator is inserted before every character.
		Assert.Equal("-A-B", CDataTranslator.InsertCharInString("AB", "-"));

		// CDataRead is reached by reflection in Assembly-CSharp; getOneValue parses a string into
		// the given type.
		Type read = Type.GetType("CDataRead, Assembly-CSharp");
		Func<Type, object, object> one = (t, v) => read.GetMethod("getOneValue").Invoke(null, new[] { t, v });
		EffectsTests.commaLocale(() => Assert.Equal(new Vector3(1, 2.5f, 3), one(typeof(Vector3), "1,2.5,3")));
		// The Color string gives alpha first, so "0.5,1,0,0" becomes r 1, g 0, b 0, a 0.5.
		Assert.Equal(new Color(1, 0, 0, 0.5f), one(typeof(Color), "0.5,1,0,0"));
		Assert.Equal(7, one(typeof(int), "7"));
		Assert.Equal(200, one(typeof(byte), "200"));
		EffectsTests.commaLocale(() => Assert.Equal(2.25, one(typeof(double), "2.25")));
		// null stays null, while bool and enum names parse whatever their case.
		Assert.Null(one(typeof(string), null));
		Assert.Equal(true, one(typeof(bool), "TRUE"));
		Assert.Equal(TouchPhase.Moved, one(typeof(TouchPhase), "moved"));

		// "int" gives int keys but "Int32" gives string keys, and a negative size gives an empty
		// array.
		Assert.IsType<Dictionary<int, object>>(CMyDataTable.CreateDictionary("int"));
		Assert.IsType<Dictionary<string, object>>(CMyDataTable.CreateDictionary("Int32"));
		Assert.IsType<List<float>>(CMyDataTable.CreateList("float"));
		Assert.Empty(CMyDataTable.CreateArray(-1));
	}

	[Fact]
	public void LuaReadsACharValueAndTheTimeSinceLocalMidnight()
	{
		string tz = Environment.GetEnvironmentVariable("TZ");
		var lua = new LuaInterface.LuaState();
		try
		{
			// Through luanet, the char 'x' is expected back as the string "x".
			Assert.Equal("x", lua.DoString("return luanet.import_type('CDataRead').getOneValue(luanet.import_type('System.Type').GetType('System.Char'), 'x')")[0]);
			// Off UTC, so local midnight is not UTC midnight.
			Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
			// Clearing the cached zone data makes .NET pick up the changed TZ.
			TimeZoneInfo.ClearCachedData();
			double before = (DateTime.Now - DateTime.Today).TotalMilliseconds;
			// The value must fall between the local milliseconds since midnight read just before
			// and just after the call.
			double ms = (double)lua.DoString("return luanet.import_type('CMainwork').getSystemTimes")[0];
			Assert.InRange(ms, before, (DateTime.Now - DateTime.Today).TotalMilliseconds);
		}
		finally
		{
			// Restores TZ and clears the cache again, so later tests see the original zone.
			lua.Dispose();
			Environment.SetEnvironmentVariable("TZ", tz);
			TimeZoneInfo.ClearCachedData();
		}
	}
}
