// Stand-in for LuaInterface's ObjectTranslator (no LuaInterface here): only the members src calls, on NLua's own translator.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace LuaInterface
{
	public class ObjectTranslator
	{
		const BindingFlags Inside = BindingFlags.NonPublic | BindingFlags.Instance;
		NLua.ObjectTranslator inner;
		// NLua's own maps, so a removal here releases the object in Lua's translator.
		public Dictionary<int, object> objects;
		public Dictionary<object, int> objectsBackMap;
		internal List<Assembly> assemblies;

		internal ObjectTranslator(NLua.ObjectTranslator translator)
		{
			inner = translator;
			objects = (Dictionary<int, object>)field("_objects");
			objectsBackMap = (Dictionary<object, int>)field("_objectsBackMap");
			assemblies = (List<Assembly>)field("assemblies");
		}

		object field(string name) { return typeof(NLua.ObjectTranslator).GetField(name, Inside).GetValue(inner); }

		object call(string name, IntPtr luaState, int stackPos)
		{
			return typeof(NLua.ObjectTranslator).GetMethod(name, Inside).Invoke(inner, new object[] { KeraLua.Lua.FromIntPtr(luaState), stackPos });
		}

		public LuaFunction getFunction(IntPtr luaState, int stackPos) { return (LuaFunction)LuaState.wrap(call("GetFunction", luaState, stackPos)); }

		public LuaTable getTable(IntPtr luaState, int stackPos) { return (LuaTable)LuaState.wrap(call("GetTable", luaState, stackPos)); }
	}
}
