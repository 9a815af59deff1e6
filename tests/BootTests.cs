using UnityEngine;
using Xunit;

public class BootTests
{
	const string Lua = "local Debug = luanet.import_type('UnityEngine.Debug')\nfunction Execute_init() end\n" +
		"function Execute_eventDispatch(id, p) Debug.Log(WHO .. ' ' .. id .. ' ' .. tostring(p)) end\n";

	/// <summary>Scene 1 as the start builds it, after the update screen read the settings and left its start view.</summary>
	static void boot()
	{
		Engine.reset();
		Engine.settings();
		GameObject start = new GameObject("StartView");
		start.AddComponent<CGameUIStartView>();
		Object.DontDestroyOnLoad(start);
		PlayerLoop.loadScene(1);
	}

	[Fact]
	public void SceneOneBootsBothLuaStatesAndClosesTheStartView()
	{
		boot();
		Assert.True(Engine.runUntil(() => CGameUIStartView.getInstance() == null));
		string log = Engine.log;
		Assert.Contains("net Lua Execute_init 127.0.0.1:27015", log);
		Assert.Contains("main Lua Execute_init", log);
		Assert.True(log.IndexOf("main Lua Execute_init") < log.IndexOf("main Lua Execute_eventDispatch MAIN_START"));
		Assert.Equal(5000, CNetworkMonitor.heartbeat_rate);
		CMainwork.getInstance().release();
	}

	[Fact]
	public void MessagesReachTheMainLuaQueuedOrDirectAndTheNetLuaOnItsThread()
	{
		boot();
		CMainwork work = GameObject.Find("CMainwork").GetComponent<CMainwork>();
		work.LuaMainTxt = new TextAsset("WHO = 'main'\n" + Lua);
		work.LuaNetTxt = new TextAsset("WHO = 'net'\n" + Lua + "function Execute_protocol() end\nfunction Execute_heartbeat() end\n");
		Assert.True(Engine.runUntil(() => Engine.log.Contains("main MAIN_START")));
		CMessageTranslator msg = CMessageTranslator.getInstance();
		msg.passToMain("QUEUED", "1");
		msg.passToMainDirect("DIRECT", "2");
		Assert.Contains("main DIRECT 2", Engine.log);
		Assert.DoesNotContain("main QUEUED 1", Engine.log);
		msg.passToNet("NET", "3");
		Assert.True(Engine.runUntil(() => Engine.log.Contains("main QUEUED 1") && Engine.log.Contains("net NET 3")));
		work.release();
	}
}
