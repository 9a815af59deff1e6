// Stand-in for LuaInterface's LuaFunction (no LuaInterface here): only the members src calls, handed on to NLua.
using System;

namespace LuaInterface
{
	public class LuaFunction : IDisposable
	{
		internal NLua.LuaFunction inner;

		internal LuaFunction(NLua.LuaFunction function) { inner = function; }

		public object[] Call(params object[] args)
		{
			args = args ?? new object[0];
			for (int i = 0; i < args.Length; i++) args[i] = LuaState.unwrap(args[i]);
			return LuaState.wrap(inner.Call(args));
		}

		public void Dispose() { inner.Dispose(); }
	}
}
