/// <summary>
/// Lua main.
/// Lua 脚本和C#交互的接口类
/// 
/// </summary>
using UnityEngine;
using LuaInterface;

public class CLuaMain{
	private static CLuaMain g_instance;

	private CLuaBase m_luaBase;

	/// <summary>
	/// Names of the Lua globals called for init and event dispatch; start registers only the
	/// dispatch one with addFunction.
	/// </summary>
	private string m_strInit = "Execute_init";
	private string m_strEventDispatch = "Execute_eventDispatch";

	private string txt_lua_script = string.Empty;

	public CLuaBase luaBase{
		get{return m_luaBase;}
	}

	public static CLuaMain getInstance(){
		if (g_instance == null){
			g_instance = new CLuaMain();
		}
		return g_instance;
	}

	public void setLua(string lua){
		txt_lua_script = lua;
	}
	
	/// <summary>
	/// Runs only when setLua has supplied non-empty script text.
	/// </summary>
	public void start(){
		if (txt_lua_script != string.Empty){
			start(txt_lua_script);
		}
	}

	/// <summary>
	/// Builds the Lua state once; later calls, even with another script, are ignored until release.
	/// </summary>
	public void start(string strScript){
		if(m_luaBase == null){
			m_luaBase = new CLuaBase();
			m_luaBase.buildLua(strScript);
			m_luaBase.addFunction(m_strEventDispatch);
		}
	}
	
	public void lua_init(){
		if (m_luaBase != null){
			m_luaBase.callFunction(m_strInit, string.Empty, null, false);
		}
	}
	
	/// <summary>
	/// Clearing the singleton makes the next getInstance start fresh.
	/// </summary>
	public void release(){
		if(m_luaBase != null){
			m_luaBase.release();
		}
		g_instance = null;
	}
	
	/// <summary>
	/// Before start, events are logged and dropped.
	/// </summary>
	public void callEventDispatch(string strFuncID, object tParam){
		if(m_luaBase != null){
			m_luaBase.callFunction(m_strEventDispatch, strFuncID, tParam, false);
		}
		else
			DebugConsole.Log ("you must start the LuaMian first");
	}
}
