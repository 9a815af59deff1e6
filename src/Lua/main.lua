-- Main Lua: the game logic's entry points called from C# (CLuaMain). Plainest form: logs what reaches it.
local Debug = luanet.import_type("UnityEngine.Debug")

function Execute_init()
	Debug.Log("main Lua Execute_init")
end

function Execute_eventDispatch(id, param)
	Debug.Log("main Lua Execute_eventDispatch " .. tostring(id) .. " " .. tostring(param))
end
