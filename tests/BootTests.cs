/*
 * Boots the engine from scene 1 and checks what start-up sets going: the net and main Lua states
 * and the order of their init, the two ways messages reach the main Lua and the threaded path to
 * the net Lua, and the release of objects the Lua side collects. Each test ends by releasing
 * CMainwork so the next one boots from scratch.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
	/// <summary>Scene 1 as the start builds it, after the update screen read the settings and left its start view.</summary>
	[Fact]
	public void SceneOneBootsBothLuaStatesAndClosesTheStartView()
	{
		Engine.reset();
		Engine.settings();
		GameObject start = new GameObject("StartView");
		start.AddComponent<CGameUIStartView>();
		// The view is kept across the load, so only scene 1's start-up can be what removes it.
		Object.DontDestroyOnLoad(start);
		PlayerLoop.loadScene(1);
		Assert.True(Engine.runUntil(() => CGameUIStartView.getInstance() == null));
		string log = Engine.log;
		Assert.Contains("net Lua Execute_init 127.0.0.1:27015", log);
		Assert.Contains("main Lua Execute_init", log);
		// The main Lua's init has to run before its first MAIN_START dispatch.
		Assert.True(log.IndexOf("main Lua Execute_init") < log.IndexOf("main Lua Execute_eventDispatch MAIN_START"));
		Assert.Equal(5000, CNetworkMonitor.heartbeat_rate);
		CMainwork.getInstance().release();
	}

	[Fact]
	public void MessagesReachTheMainLuaQueuedOrDirectAndTheNetLuaOnItsThread()
	{
		CMainwork work = Engine.boot();
		CMessageTranslator msg = CMessageTranslator.getInstance();
		msg.passToMain("QUEUED", "1");
		msg.passToMainDirect("DIRECT", "2");
		Assert.Contains("main DIRECT 2", Engine.log);
		// passToMain waits for a frame to deliver, while passToMainDirect has already logged by
		// the time it returns.
		Assert.DoesNotContain("main QUEUED 1", Engine.log);
		msg.passToNet("NET", "3");
		Assert.True(Engine.runUntil(() => Engine.log.Contains("main QUEUED 1") && Engine.log.Contains("net NET 3")));
		work.release();
	}

	/// <summary>Objects Lua collects are queued in CFreeObjectTranslator, which drops them from the translator's maps
	/// on the next frame.</summary>
	[Fact]
	public void ObjectsLuaCollectsLeaveTheTranslatorOnTheNextFrame()
	{
		CMainwork work = Engine.boot();
		var lua = new LuaInterface.LuaState();
		// No Lua variable keeps the twenty objects, so collectgarbage frees them, yet the
		// translator still holds all twenty until a frame runs.
		lua.DoString("local GameObject = luanet.import_type('UnityEngine.GameObject') for i = 1, 20 do GameObject('temp') end collectgarbage()");
		Assert.Equal(20, lua.translator.objects.Values.OfType<GameObject>().Count());
		Engine.run(1);
		Assert.Empty(lua.translator.objects.Values.OfType<GameObject>());
		Assert.Empty(lua.translator.objectsBackMap.Keys.OfType<GameObject>());
		lua.Dispose();
		work.release();
	}
}
