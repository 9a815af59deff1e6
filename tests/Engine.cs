using System;
using System.IO;
using UnityEngine;

/// <summary>Test helper: one persistent folder for the whole run (GlobalPath keeps the first one it sees), a fresh
/// engine per test, the player loop stepped at 45 fps, and the console captured to read the log.</summary>
static class Engine
{
	public static readonly string Persistent = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
	static StringWriter s_log;

	public static void reset()
	{
		PlayerLoop.reset();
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
}
