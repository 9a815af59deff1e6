// Stand-in for LuaInterface's LuaTable (no LuaInterface here): only the members src calls, handed on to NLua.
namespace LuaInterface
{
	public class LuaTable
	{
		internal NLua.LuaTable inner;

		internal LuaTable(NLua.LuaTable table) { inner = table; }

		public object this[string field]
		{
			get { return LuaState.wrap(inner[field]); }
			set { inner[field] = LuaState.unwrap(value); }
		}
	}
}
