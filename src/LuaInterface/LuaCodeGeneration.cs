using System;
using LuaInterface;

namespace LuaInterface
{
    /**
     * Class for generating delegates as they are used in Lua.
     * This can be used when the delegate type is unknown. A generated delegate invokes the luaFunc for all types.
     **/
    internal class DelegateGenerator
    {
        ObjectTranslator translator;
        Type delegateType;

        public DelegateGenerator(ObjectTranslator translator,Type delegateType)
        {
            this.translator = translator;
            this.delegateType = delegateType;
        }

        /// <summary>
        /// Reads the Lua function at stackPos and wraps it as a delegate of delegateType.
        /// </summary>
        public object extractGenerated(IntPtr luaState,int stackPos)
        {
            return CodeGeneration.Instance.GetDelegate(delegateType, translator.getFunction(luaState,stackPos));
        }
    }

    /**
     * Class for generating interface-based classes.
     **/
    internal class ClassGenerator
    {
        ObjectTranslator translator;
        Type klass;

        public ClassGenerator(ObjectTranslator translator, Type klass)
        {
            this.translator = translator;
            this.klass = klass;
        }

        /// <summary>
        /// Reads the Lua table at stackPos and wraps it as an instance implementing klass.
        /// </summary>
        public object extractGenerated(IntPtr luaState,int stackPos)
        {
            return CodeGeneration.Instance.GetClassInstance(klass, translator.getTable(luaState,stackPos));
        }
    }
}
