// Stand-in for LuaInterface's ObjectTranslator (no LuaInterface here): only the members src calls, on NLua's own translator.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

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
		static ConditionalWeakTable<KeraLua.Lua, ObjectTranslator> translators = new ConditionalWeakTable<KeraLua.Lua, ObjectTranslator>();

		internal ObjectTranslator(NLua.ObjectTranslator translator)
		{
			inner = translator;
			objects = (Dictionary<int, object>)field("_objects");
			objectsBackMap = (Dictionary<object, int>)field("_objectsBackMap");
			assemblies = (List<Assembly>)field("assemblies");
			translators.Add(translator.Interpreter.State, this);
		}

		// LuaInterface's collectObject as the project has it (LuaState makes it NLua's __gc): an object Lua collects, on
		// whichever thread runs that Lua, goes to CFreeObjectTranslator, which drops it from the maps on the main thread.
		internal static int collectObject(IntPtr state)
		{
			KeraLua.Lua luaState = KeraLua.Lua.FromIntPtr(state);
			IntPtr udata = luaState.ToUserData(1);
			int key = udata == IntPtr.Zero ? -1 : Marshal.ReadInt32(udata);
			ObjectTranslator translator;
			object o;
			if (translators.TryGetValue(luaState.MainThread, out translator) && translator.objects.TryGetValue(key, out o))
				CFreeObjectTranslator.getInstance().freeObject(key, o, translator);
			return 0;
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
