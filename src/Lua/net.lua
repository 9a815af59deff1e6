-- Net Lua: runs on the network thread (CNetworkMonitor). Connects to the selected server, sends each event to it,
-- hands each packet to the main Lua and sends the heartbeat.
local Debug = luanet.import_type("UnityEngine.Debug")
local GlobalPath = luanet.import_type("GlobalPath")
local CNetworkMonitor = luanet.import_type("CNetworkMonitor")
local CMessageTranslator = luanet.import_type("CMessageTranslator")
local Encoding = luanet.import_type("System.Text.Encoding")

local ip, port

function Execute_init()
	ip = GlobalPath.Settings:getString(GlobalPath.Network_Selection, "SERVER_IP")
	port = tonumber(GlobalPath.Settings:getString(GlobalPath.Network_Selection, "SERVER_PORT")) or 0
	Debug.Log("net Lua Execute_init " .. ip .. ":" .. port)
	CNetworkMonitor.getInstance():addSocketConnect(ip, port, function(state)
		CMessageTranslator.getInstance():passToMain("CONNECT_STATE", state.state)
	end, 5)
end

function Execute_eventDispatch(id, param)
	local text = tostring(id)
	if type(param) == "userdata" and type(param.Length) == "number" and param.GetValue then
		for i = 0, param.Length - 1 do text = text .. ";" .. tostring(param:GetValue(i)) end
	elseif param ~= nil then
		text = text .. ";" .. tostring(param)
	end
	CNetworkMonitor.getInstance():sendTo(ip, port, 1, Encoding.UTF8:GetBytes(text))
end

function Execute_protocol(id, buffer)
	CMessageTranslator.getInstance():passToMain("NET_PROTOCOL_" .. tostring(id), Encoding.UTF8:GetString(buffer.Buffer, 0, buffer.Length))
end

function Execute_heartbeat(lastexectime)
	CNetworkMonitor.getInstance():sendTo(ip, port, 0, Encoding.UTF8:GetBytes("HEARTBEAT"))
end
