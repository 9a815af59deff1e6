// Stand-in for LuaInterface's LuaState (no LuaInterface here): only the members src calls, handed on to NLua.
using System;
using System.Reflection;

namespace LuaInterface
{
	public class LuaState : IDisposable
	{
		NLua.Lua lua = new NLua.Lua();
		public ObjectTranslator translator;

		// Before NLua makes any metatable: every __gc NLua sets is this delegate.
		static LuaState() { typeof(NLua.MetaFunctions).GetField("GcFunction").SetValue(null, (KeraLua.LuaFunction)ObjectTranslator.collectObject); }

		public LuaState()
		{
			lua.State.Encoding = System.Text.Encoding.UTF8;
			translator = new ObjectTranslator((NLua.ObjectTranslator)typeof(NLua.Lua).GetField("_translator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lua));
			// NLua's import_type looks only in assemblies given to load_assembly; on a miss the AppDomain is searched.
			lua.RegisterFunction("luanet.find_assembly", this, GetType().GetMethod("findAssembly", BindingFlags.NonPublic | BindingFlags.Instance));
			lua.DoString("local it=luanet.import_type luanet.import_type=function(n) local t=it(n) if t==nil and luanet.find_assembly(n) then t=it(n) end return t end");
		}

		bool findAssembly(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				if (a.GetType(name) != null && !translator.assemblies.Contains(a))
				{
					translator.assemblies.Add(a);
					return true;
				}
			return false;
		}

		public object[] DoString(string chunk) { return wrap(lua.DoString(chunk)); }

		// NLua.GetFunction never gives null; LuaInterface gives null for a missing name.
		public LuaFunction GetFunction(string name) { return this[name] as LuaFunction; }

		public object this[string name]
		{
			get { return wrap(lua[name]); }
			set { lua[name] = unwrap(value); }
		}

		public void Dispose() { lua.Dispose(); }

		public void Close() { lua.Close(); }

		// LuaInterface gives Lua numbers as double, its own function/table types, and null for no results.
		internal static object wrap(object o)
		{
			if (o is long) return (double)(long)o;
			if (o is NLua.LuaFunction) return new LuaFunction((NLua.LuaFunction)o);
			if (o is NLua.LuaTable) return new LuaTable((NLua.LuaTable)o);
			return o;
		}

		internal static object[] wrap(object[] values)
		{
			if (values == null || values.Length == 0) return null;
			for (int i = 0; i < values.Length; i++) values[i] = wrap(values[i]);
			return values;
		}

		internal static object unwrap(object o)
		{
			if (o is LuaFunction) return ((LuaFunction)o).inner;
			if (o is LuaTable) return ((LuaTable)o).inner;
			return o;
		}
	}
}
