/*
 * Runs the game's update flow against a local HTTP server and temporary folders. The UpdateServer
 * fixture serves copied stub packages for the whole class. Each test points GlobalPath and the
 * settings at its own folder through paths, starts a scene, and runs frames until a message box, a
 * label text or scene 1 shows the outcome; files are then checked on disk. Dispose puts GlobalPath
 * back on Application's folders and deletes the test folder. The zip and bsdiff tools run as
 * processes and must exit with 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The update server: a copy of stubs/UpdateServer (plus big/, listing the same package as 3 MB) served by
/// python3 -m http.server on a free port of 127.0.0.1 for the class.</summary>
public class UpdateServer : IDisposable
{
	/// <summary>
	/// One free port and one folder named by process id, shared by every test of the class.
	/// </summary>
	public readonly int Port = Engine.freePort();
	public readonly string Dir = Path.Combine(Path.GetTempPath(), "update-server-" + Process.GetCurrentProcess().Id);
	readonly Process m_proc;

	public UpdateServer()
	{
		Engine.reset(); // the paths set before GlobalPath first reads them (when a test method using it is compiled)
		string src = Path.Combine(Engine.Repo, "stubs/UpdateServer");
		foreach (string f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
		{
			// Keeps each file's path below the stub folder, so subfolders are copied as they are.
			string to = Dir + f.Substring(src.Length);
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to, true);
		}
		Directory.CreateDirectory(Dir + "/big");
		File.Copy(Dir + "/101.zip", Dir + "/big/101.zip", true);
		// The list names the same 101.zip with 3145728 bytes, 3 × 1024 × 1024, which the
		// big-update prompt shows as 3Mb.
		File.WriteAllText(Dir + "/big/version.txt", "101\n1:101.zip,3145728\n");
		m_proc = Engine.httpServer(Dir, Port);
	}

	public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
	/// <summary>
	/// The server is killed and waited for before the folder it serves is deleted.
	/// </summary>
	public void Dispose() { m_proc.Kill(); m_proc.WaitForExit(); Directory.Delete(Dir, true); }
}

public class UpdateTests : IClassFixture<UpdateServer>, IDisposable
{
	readonly UpdateServer m_server;
	/// <summary>
	/// xUnit makes a new instance per test, so each test gets its own folder.
	/// </summary>
	readonly string m_dir = Path.Combine(Path.GetTempPath(), "update-tests-" + Guid.NewGuid().ToString("N"));

	public UpdateTests(UpdateServer server) { m_server = server; }

	/// <summary>A fresh local file folder, and StreamingAssets whose settings name the update server at url.</summary>
	void paths(string url)
	{
		Engine.reset();
		string sa = m_dir + "/sa";
		Directory.CreateDirectory(sa);
		foreach (string f in new[] { "base.rev", "vendor_settings.ini", "settings.ini" })
			File.Copy(Path.Combine(Application.streamingAssetsPath, f), Path.Combine(sa, f), true);
		// The default server line is swapped for url only when written exactly with its trailing
		// newline; otherwise the file stays unchanged.
		File.WriteAllText(sa + "/settings.ini", File.ReadAllText(sa + "/settings.ini").Replace("http://127.0.0.1:8000/\n", url + "\n"));
		GlobalPath.FILE_PATH = m_dir;
		GlobalPath.FILE_CACHE_PATH = m_dir + "/cache/";
		GlobalPath.PATH_STREAMINGASSETS = sa;
		// Scene 1 is registered empty, so reaching it ends the flow without starting the game.
		PlayerLoop.registerScene(1, () => { });
	}

	public void Dispose()
	{
		GlobalPath.FILE_PATH = Application.persistentDataPath;
		GlobalPath.FILE_CACHE_PATH = Application.persistentDataPath + "/cache/";
		GlobalPath.PATH_STREAMINGASSETS = Application.streamingAssetsPath;
		GlobalPath.PATH_DATA = Application.dataPath;
		if (Directory.Exists(m_dir)) Directory.Delete(m_dir, true);
	}

	static bool startScene(int frames = 450)
	{
		PlayerLoop.loadScene(0);
		// Reports whether scene 1 is reached within the given frames.
		return Engine.runUntil(() => Application.loadedLevel == 1, frames);
	}

	static void doubleTap()
	{
		// A Began touch held for two frames, then lifted, is what these tests use as a double tap.
		Input.touches = new[] { new Touch { phase = TouchPhase.Began } };
		Engine.run(2);
		Input.touches = new Touch[0];
	}

	static void run(string dir, string file, string args)
	{
		Process p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false });
		p.WaitForExit();
		// Any nonzero exit code of the tool fails the test.
		Assert.Equal(0, p.ExitCode);
	}

	string text(string path) { return File.ReadAllText(Path.Combine(m_dir, path)); }
	bool exists(string path) { return File.Exists(Path.Combine(m_dir, path)); }

	[Fact]
	public void InstallsTheBasePackageUpdatesFromTheServerThenStartsStraightOn()
	{
		// slow/: the package with 8 MB of zeros added, so that its install lasts some frames.
		string slow = m_server.Dir + "/slow";
		Directory.CreateDirectory(slow);
		foreach (string f in new[] { "101.zip", "version.txt" }) File.Copy(m_server.Dir + "/" + f, slow + "/" + f, true);
		// 1 << 23 bytes is 8 MB of zeros; zip -m adds pad to 101.zip and deletes the loose file.
		File.WriteAllBytes(slow + "/pad", new byte[1 << 23]);
		run(slow, "zip", "-qm 101.zip pad");
		paths(m_server.Url + "slow/");
		PlayerLoop.loadScene(0);
		UILabel info = GameObject.Find("label_info").GetComponent<UILabel>();
		var shown = new List<string>();
		// The label text is recorded on every frame until scene 1 is loaded.
		Assert.True(Engine.runUntil(() => { shown.Add(info.text); return Application.loadedLevel == 1; }));
		// From the version check on: the update's install shows only its tag, there is no transfer rate then.
		shown.RemoveRange(0, shown.FindIndex(t => t.StartsWith("正在检查版本号")));
		Assert.Contains("正在安装 (此过程不消耗流量)", shown);
		Assert.DoesNotContain(shown, t => t.StartsWith("正在安装") && t.EndsWith("/s)"));
		// After the install, version reads 101 and the new bundles are in place. ui_notice is
		// absent, the cache folder is gone and all three progress values are 1.
		Assert.Equal("101", text("version"));
		Assert.Contains("clips=camera_in:1.5;camera_out:1.5", text("AssetBundles/anim/anim_camera.asset"));
		Assert.Contains("text=News", text("AssetBundles/ui/ui_news.asset"));
		Assert.False(exists("AssetBundles/ui/ui_notice.asset"));
		Assert.False(Directory.Exists(m_dir + "/cache"));
		Assert.Equal(1f, CGameFileUpdate.Total_Progress);
		Assert.Equal(1f, CGameFileUpdate.Single_Progress);
		Assert.Equal(1f, CGameFileUpdate.Install_Progress);
		Assert.Equal(m_server.Url + "slow/", GlobalPath.ASSET_UPGRADE_PATH);

		// A second start at the same version must not rewrite the version file, which its
		// unchanged write time shows.
		DateTime written = File.GetLastWriteTimeUtc(m_dir + "/version");
		Engine.reset();
		PlayerLoop.registerScene(1, () => { });
		Assert.True(startScene());
		Assert.Equal(written, File.GetLastWriteTimeUtc(m_dir + "/version"));
		Assert.Equal("101", CGameVersion.Version_Current);
	}

	[Fact]
	public void ServerDownShowsTheBoxThenADoubleTapRetriesAndABigUpdateAsksFirst()
	{
		// A fresh free port with no server behind it makes the version check fail.
		paths("http://127.0.0.1:" + Engine.freePort() + "/");
		PlayerLoop.loadScene(0);
		UILabel info = GameObject.Find("label_info").GetComponent<UILabel>();
		Assert.True(Engine.runUntil(() => Engine.messageBox() != null));
		Assert.Equal("出错了!请检查网络是否连接", Engine.messageBox());
		// The box stays open while the label already asks for a double tap, and the version file
		// keeps 100.
		Engine.run(3);
		Assert.Equal("双击屏幕开始游戏", info.text);
		Assert.Equal("100", text("version"));
		Engine.clickMessageBox();
		Assert.Null(Engine.messageBox());

		// The retry reads the server from Settings, so changing ASSET_UPGRADE_PATH there is enough
		// to reach big/.
		GlobalPath.Settings.setString(GlobalPath.Network_Selection, "ASSET_UPGRADE_PATH", m_server.Url + "big/");
		doubleTap();
		Assert.True(Engine.runUntil(() => Engine.messageBox() != null));
		Assert.Equal("本次更新包大小为 3Mb ,建议在wifi环境下更新", Engine.messageBox());
		// The size prompt holds the flow: scene 0 remains for 15 frames, and only the click lets
		// the update run to 101.
		Engine.run(15);
		Assert.Equal(0, Application.loadedLevel);
		Engine.clickMessageBox();
		Assert.True(Engine.runUntil(() => Application.loadedLevel == 1));
		Assert.Equal("101", text("version"));
	}

	[Fact]
	public void PerAssetUpdateDownloadsChangedAssetsDeletesRemovedOnesAndLoadsTheGame()
	{
		paths(m_server.Url);
		GlobalPath.readSettingFile(m_dir + "/sa/settings.ini");
		Directory.CreateDirectory(m_dir + "/AssetBundles");
		File.WriteAllText(m_dir + "/AssetBundles/old.asset", "old");
		// The local list names old.asset, which the server's list lacks, so the update deletes it.
		File.WriteAllText(m_dir + "/version.txt", "version=1.00\nAssetBundles/old.asset=1\n");
		// Scene 2 runs the per-asset update; its whole-progress slider stays hidden until the
		// double tap.
		PlayerLoop.loadScene(2);
		UISlider whole = GameObject.Find("slider_whole").GetComponent<UISlider>();
		Engine.run(3);
		Assert.False(whole.gameObject.activeSelf);
		doubleTap();
		Assert.True(Engine.runUntil(() => Application.loadedLevel == 1));
		Assert.Equal(1f, whole.value);
		Assert.Contains("text=News", text("AssetBundles/ui/ui_news.asset"));
		Assert.False(exists("AssetBundles/old.asset"));
		// The local table is rewritten to the server's version 1.01 and the one asset it lists.
		var table = CFileTable.getFileTableAtPath(m_dir + "/version.txt");
		Assert.Equal(new Dictionary<string, string> { { "version", "1.01" }, { "AssetBundles/ui/ui_news.asset", "1" } }, table);

		// Same version as the server's: nothing is fetched and the game loads after the timer.
		File.Delete(m_dir + "/AssetBundles/ui/ui_news.asset");
		Engine.reset();
		PlayerLoop.registerScene(1, () => { });
		PlayerLoop.loadScene(2);
		// With the table already at the server's version nothing is fetched, so the deleted asset
		// stays missing.
		doubleTap();
		Assert.True(Engine.runUntil(() => Application.loadedLevel == 1));
		Assert.False(exists("AssetBundles/ui/ui_news.asset"));
	}

	[Fact]
	public void LoadProgressSnapsToZeroWhenShownThenFollowsTheBundleLoads()
	{
		Engine.reset();
		GameObject go = new GameObject("progress");
		go.SetActive(false);
		UILoadProgress p = go.AddComponent<UILoadProgress>();
		p.slider = new GameObject("unit").AddComponent<UISlider>();
		p.slider2 = new GameObject("whole").AddComponent<UISlider>();
		p.slider.value = p.slider2.value = 0.5f;
		// Activating the object sets the whole slider to 0 at once, even though it was 0.5.
		go.SetActive(true);
		Assert.Equal(0f, p.slider2.value);
		// One frame later both sliders read 1.
		Engine.run(1);
		Assert.Equal(1f, p.slider.value);
		Assert.Equal(1f, p.slider2.value);
	}

	[Fact]
	public void SettingsLoadFromStreamingAssetsThePersistentFolderAndUserSetting()
	{
		paths("http://127.0.0.1:9/up/");
		// The appended sections make vendor_net the default selection, with its own upgrade path.
		File.AppendAllText(m_dir + "/sa/vendor_settings.ini", "\n[network_selections]\ndefault_settings=vendor_net\n[vendor_net]\nASSET_UPGRADE_PATH=http://127.0.0.1:9/vendor/\n");
		bool called = false;
		GameObject host = new GameObject("host");
		// init_global_path works over frames and calls back when done; the vendor file's default
		// selection and its url are the ones taken.
		GlobalPath.init_global_path(host.AddComponent<CGameVersion>(), e => called = true);
		Assert.True(Engine.runUntil(() => called));
		Assert.Equal("vendor_net", GlobalPath.Network_Selection);
		Assert.Equal("http://127.0.0.1:9/vendor/", GlobalPath.ASSET_UPGRADE_PATH);
		called = false;
		GlobalPath.reset_to_settings(host.GetComponent<CGameVersion>(), e => called = true);
		Assert.True(Engine.runUntil(() => called));

		// Reading settings.ini alone gives the url that paths wrote there.
		GlobalPath.readSettingFile(m_dir + "/sa/settings.ini");
		Assert.Equal("http://127.0.0.1:9/up/", GlobalPath.ASSET_UPGRADE_PATH);

		foreach (string f in new[] { "settings.ini", "vendor_settings.ini" })
			File.Copy(Path.Combine(Application.streamingAssetsPath, f), Path.Combine(Application.persistentDataPath, f), true);
		// With both stock files copied into the persistent folder, the no-argument
		// init_global_path picks local_network_settings and the stock 8000 url.
		GlobalPath.init_global_path();
		Assert.Equal("local_network_settings", GlobalPath.Network_Selection);
		Assert.Equal("http://127.0.0.1:8000/", GlobalPath.ASSET_UPGRADE_PATH);

		// A value set before init_setting_data is still there after it.
		GlobalConfigure.set_value("UPDATE_TEST", "on");
		GlobalConfigure.init_setting_data();
		Assert.Equal("on", GlobalConfigure.get_value("UPDATE_TEST"));
	}

	[Fact]
	public void InstallFollowsTheVersionListTags()
	{
		paths("http://127.0.0.1:9/");
		string pkg = m_dir + "/pkg", apk = m_dir + "/apk";
		Directory.CreateDirectory(pkg);
		Directory.CreateDirectory(apk + "/assets");
		// Each line after the version is tag, kind (d for a folder, f for a file) and path. A
		// adds, D deletes and M patches; an X tag, an empty path and a path leading out of m_dir
		// are included too.
		File.WriteAllText(pkg + "/version", "1\nA d made\nD d notmade\nA f made/a.txt\nD f gone.txt\nM f mod.txt\nM f bad.txt\nX f skip.txt\nA f\nA f ../outside.txt\n");
		// Patch files are named after the path with '/' written as '#', plus .patch; bad.txt's
		// patch is plain text.
		foreach (string f in new[] { "made#a.txt", "bad.txt", "skip.txt", "..#outside.txt" }) File.WriteAllText(pkg + "/" + f + ".patch", f);
		File.WriteAllText(m_dir + "/gone.txt", "gone");
		File.WriteAllText(m_dir + "/mod.txt", "the old text of a file");
		File.WriteAllText(m_dir + "/bad.txt", "kept");
		File.WriteAllText(m_dir + "/new.txt", "the new text of the file");
		// bsdiff makes a real patch from mod.txt to new.txt. The package is zipped as
		// assets/base.zip inside game.apk, and -D writes no folder entries.
		run(m_dir, "bsdiff", "mod.txt new.txt pkg/mod.txt.patch");
		run(pkg, "zip", "-q -D -r ../apk/assets/base.zip .");
		run(apk, "zip", "-q -D -r ../game.apk assets");
		// The installer reads base.zip from the file that PATH_DATA names.
		GlobalPath.PATH_DATA = m_dir + "/game.apk";

		GameObject go = new GameObject("Enter");
		go.AddComponent<CGameFileUpdate>();
		object failed = null;
		CGameFileUpdate.getInstance().start_install_game(e => failed = e);
		Assert.True(Engine.runUntil(() => failed != null));
		Assert.Equal(true, failed); // bad.txt's patch failed; the other entries are handled
		// made/a.txt is added under its folder, notmade never appears and gone.txt is deleted.
		// mod.txt is patched, while bad.txt keeps its text and the error is logged. Neither
		// skip.txt nor the file outside m_dir is written, and the cache folder is removed.
		Assert.Equal("made#a.txt", text("made/a.txt"));
		Assert.False(Directory.Exists(m_dir + "/notmade"));
		Assert.False(exists("gone.txt"));
		Assert.Equal("the new text of the file", text("mod.txt"));
		Assert.Equal("kept", text("bad.txt"));
		Assert.Contains("bad.txt.patch: not a BSDIFF40 patch", DebugConsole.msg_error);
		Assert.False(exists("skip.txt"));
		Assert.False(File.Exists(Path.GetTempPath() + "outside.txt"));
		Assert.False(Directory.Exists(m_dir + "/cache"));

		// A PATH_DATA naming no file also ends with true.
		GlobalPath.PATH_DATA = m_dir + "/none.apk";
		failed = null;
		CGameFileUpdate.getInstance().start_install_game(e => failed = e);
		Assert.True(Engine.runUntil(() => failed != null));
		Assert.Equal(true, failed);
	}
}
