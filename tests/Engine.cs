using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Test helper: one persistent folder for the whole run (GlobalPath keeps the first one it sees), a fresh
/// engine with no input per test, the player loop stepped at 45 fps, and the console captured to read the log.</summary>
static class Engine
{
	public static readonly string Persistent = Path.Combine(Path.GetTempPath(), "game-tests-" + Process.GetCurrentProcess().Id);
	public static readonly string Repo = Path.GetDirectoryName(Path.GetDirectoryName(source()));
	/// <summary>Main and net Lua for scene 1 that log each event as "WHO ID PARAM" (arrays joined by ',', a click as
	/// view/button/param/pos); WHO is set in front.</summary>
	public const string LoggingLua = "local Debug = luanet.import_type('UnityEngine.Debug')\nlocal s\nfunction s(p)\n" +
		" if type(p) ~= 'userdata' then return tostring(p) end\n local t = p:GetType()\n" +
		" if t.IsArray then local r = {} for i = 0, p.Length - 1 do r[#r + 1] = s(p:GetValue(i)) end return table.concat(r, ',') end\n" +
		" if t.Name == 'TButtonClickData' then return p.m_strViewName .. '/' .. p.m_strBtnKey .. '/' .. s(p.param) .. '/' .. p.pos end\n" +
		" return p:ToString()\nend\nfunction Execute_init() end\nfunction Execute_protocol() end\nfunction Execute_heartbeat() end\n" +
		"function Execute_eventDispatch(id, p) Debug.Log(WHO .. ' ' .. id .. ' ' .. s(p)) end\n";
	static string source([CallerFilePath] string path = "") { return path; }
	static StringWriter s_log;

	public static void reset()
	{
		PlayerLoop.reset();
		Input.touches = new Touch[0];
		Input.keysDown.Clear();
		Input.axes.Clear();
		Input.mouseButtons = new bool[3];
		GUI.clicks.Clear();
		GUI.typed.Clear();
		InputMotion.IsActive = true;
		Program.setup(Persistent);
		s_log = new StringWriter();
		Console.SetOut(TextWriter.Synchronized(s_log));
	}

	public static string log { get { return s_log.ToString(); } }

	/// <summary>The settings as the update screen leaves them: StreamingAssets' files in the persistent folder, read.</summary>
	public static void settings()
	{
		foreach (string f in new[] { "settings.ini", "vendor_settings.ini" })
			File.Copy(Path.Combine(Application.streamingAssetsPath, f), Path.Combine(Persistent, f), true);
		GlobalPath.init_global_path();
	}

	public static void run(int frames)
	{
		for (int i = 0; i < frames; i++) PlayerLoop.step(1f / 45);
	}

	/// <summary>Steps until the condition holds (true) or the frames run out (false); waits a little each frame for
	/// work on other threads.</summary>
	public static bool runUntil(Func<bool> done, int frames = 450)
	{
		for (int i = 0; i < frames; i++)
		{
			if (done()) return true;
			PlayerLoop.step(1f / 45);
			System.Threading.Thread.Sleep(2);
		}
		return done();
	}

	/// <summary>Scene 1 as the start builds it (after the update screen read the settings), with LoggingLua as
	/// CMainwork's two TextAssets, up to "main MAIN_START".</summary>
	public static CMainwork boot()
	{
		reset();
		settings();
		PlayerLoop.loadScene(1);
		CMainwork work = GameObject.Find("CMainwork").GetComponent<CMainwork>();
		work.LuaMainTxt = new TextAsset("WHO = 'main'\n" + LoggingLua);
		work.LuaNetTxt = new TextAsset("WHO = 'net'\n" + LoggingLua);
		Assert.True(runUntil(() => log.Contains("main MAIN_START")));
		return work;
	}

	/// <summary>The main Lua (Lua/main.lua, which logs what it gets) started with the message dispatcher, as CMainwork does.</summary>
	public static void startMainLua()
	{
		CMessageTranslator.getInstance().createLuaMsgDispatcher(CLuaMessageDispatch.getInstance());
		CLuaMain.getInstance().start(File.ReadAllText(Path.Combine(Program.Root, "Lua/main.lua")));
	}

	/// <summary>A plain-text bundle persistent/AssetBundles/dir/name.asset.</summary>
	public static void bundle(string dir, string name, string text)
	{
		string path = Path.Combine(Persistent, "AssetBundles", dir, name + ".asset");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
	}

	/// <summary>The text of the message box while it is shown, else null; click presses its button.</summary>
	public static string messageBox()
	{
		GameObject label = GameObject.Find("MessageBox/label");
		return label == null ? null : label.GetComponent<UILabel>().text;
	}

	public static void clickMessageBox() { UICamera.send(GameObject.Find("MessageBox/button"), "OnClick"); }

	public static int freePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>python3 -m http.server serving dir on 127.0.0.1:port, once it takes connections.</summary>
	public static Process httpServer(string dir, int port)
	{
		Process p = Process.Start(new ProcessStartInfo("python3", "-m http.server --bind 127.0.0.1 " + port + " --directory " + dir)
			{ UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
		for (int i = 0; i < 100; i++)
		{
			try { new TcpClient("127.0.0.1", port).Close(); break; } catch (SocketException) { Thread.Sleep(50); }
		}
		return p;
	}

	public static void near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual);
	}

	public static void near(float expected, float actual)
	{
		Assert.True(Mathf.Abs(expected - actual) < 1e-3f, "expected " + expected + " got " + actual);
	}
}
