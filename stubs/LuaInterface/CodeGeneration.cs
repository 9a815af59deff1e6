// Stand-in for LuaInterface's CodeGeneration (no LuaInterface here): only the members src calls, on NLua's own code generation.
using System;
using System.Reflection;

namespace LuaInterface
{
	public class CodeGeneration
	{
		static readonly Type generation = typeof(NLua.Lua).Assembly.GetType("NLua.CodeGeneration");
		public static readonly CodeGeneration Instance = new CodeGeneration();
		object inner = generation.GetProperty("Instance", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null, null);

		object call(string name, Type type, object luaObject)
		{
			return generation.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(inner, new object[] { type, luaObject });
		}

		public Delegate GetDelegate(Type delegateType, LuaFunction luaFunc) { return (Delegate)call("GetDelegate", delegateType, luaFunc.inner); }

		public object GetClassInstance(Type klass, LuaTable luaTable) { return call("GetClassInstance", klass, luaTable.inner); }
	}
}
