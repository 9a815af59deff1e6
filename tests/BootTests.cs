using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void SceneOneBootsBothLuaStatesAndClosesTheStartView()
	{
		Engine.reset();
		foreach (string f in new[] { "settings.ini", "vendor_settings.ini" })
			File.Copy(Path.Combine(Application.streamingAssetsPath, f), Path.Combine(Engine.Persistent, f), true);
		GlobalPath.init_global_path();
		GameObject start = new GameObject("StartView");
		start.AddComponent<CGameUIStartView>();
		Object.DontDestroyOnLoad(start);
		PlayerLoop.loadScene(1);

		Assert.True(Engine.runUntil(() => CGameUIStartView.getInstance() == null));
		string log = Engine.log;
		Assert.Contains("net Lua Execute_init 127.0.0.1:27015", log);
		Assert.Contains("main Lua Execute_init", log);
		Assert.True(log.IndexOf("main Lua Execute_init") < log.IndexOf("main Lua Execute_eventDispatch MAIN_START"));
		Assert.Equal(5000, CNetworkMonitor.heartbeat_rate);
		CMainwork.getInstance().release();
	}
}
