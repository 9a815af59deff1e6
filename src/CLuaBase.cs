using System.Collections.Generic;
using LuaInterface;

public class CLuaBase
{
    private LuaState m_LuaState;
    private bool m_isBuild;
    private Dictionary<string, LuaFunction> m_dicFunctionSet = new Dictionary<string, LuaFunction>();

    private bool assertBuild
    {
        get
        {
            if (!m_isBuild)
            {
                // Log only; callers must check the returned false themselves.
                DebugConsole.Log("you must build the luastate first", 1);
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// load a lua script file
    /// </summary>
    /// <param name="strScript">reload lua file param</param>
    public void buildLua(string strScript)
    {
        if (strScript == null || strScript == string.Empty)
        {
            DebugConsole.Log("LusBase.buildLua()>lua script file param is Invalid", 1);
            return;
        }
        // The previous state, if any, is replaced without Dispose; call release first when
        // rebuilding.
        m_LuaState = new LuaState();
        m_LuaState.DoString(strScript);
        m_isBuild = true;
    }

    /// <summary>
    /// Remove the function from function set by the function name
    /// </summary>
    /// <param name="strName">function name</param>
    public void removeFunction(string strName)
    {
        if (assertBuild && m_dicFunctionSet.ContainsKey(strName))
        {
            m_dicFunctionSet[strName].Dispose();
            // Setting null before Remove has no effect beyond the Remove itself.
            m_dicFunctionSet[strName] = null;
            m_dicFunctionSet.Remove(strName);
        }
    }

    /// <summary>
    /// add a function from function set
    /// this function is useful only at update function
    /// </summary>
    /// <param name="strName">function name</param>
    public void addFunction(string strName)
    {
        if (assertBuild)
        {
            // The set is created at field initialisation and release only clears it, so it is
            // never null here.
            if (m_dicFunctionSet == null )   m_dicFunctionSet = new Dictionary<string, LuaFunction>();
            if (strName != null && strName != string.Empty)
            {
                if (!m_dicFunctionSet.ContainsKey(strName))
                {
                    LuaFunction luaFun = m_LuaState.GetFunction(strName);
                    if (luaFun != null)
                    {
                        m_dicFunctionSet.Add(strName, luaFun);
                    }
                    else
                    {
                        DebugConsole.Log("lua file count not find the function: " + strName, 1);
                    }
                }
                else
                {
                    DebugConsole.Log("can't not add the same key: " + strName + " in function set", 1);
                }
            }
        }
    }

    /// <summary>
    /// call a lua function and add a event manger
    /// </summary>
    /// <param name="strName">function name</param>
    /// <param name="eventID">for function return</param>
    public void callFunction(string strName, object eventID, object param = null, bool addToList = false)
    {
        if (assertBuild && strName != null )
        {
            if (m_dicFunctionSet.ContainsKey(strName))
            {
                // A cached function is called only when eventID is non-null; an uncached one is
                // called even with a null eventID.
                if (eventID != null)
                {
                    m_dicFunctionSet[strName].Call(eventID,param);
                }
            }
            else
            {

                LuaFunction luaFun = m_LuaState.GetFunction(strName);
                if (luaFun != null)
                {
                    luaFun.Call(eventID, param);
                    //判断是否存入集合中
                    if (addToList)
                        m_dicFunctionSet.Add(strName, luaFun);
                }
            }
            
        }
    }

    /// <summary>
    /// free all things
    /// </summary>
    public void release()
    {
        //遍历集合
        foreach(KeyValuePair<string,LuaFunction> kvFun in m_dicFunctionSet)
            {
                kvFun.Value.Dispose();
            }

        m_dicFunctionSet.Clear();

        if (m_LuaState != null)
        {
            m_LuaState.Dispose();
            m_LuaState.Close();
            m_LuaState = null;
        }

        // After release every member call fails assertBuild until buildLua runs again.
        m_isBuild = false;

    }

    /// <summary>
    /// set value to lua file
    /// </summary>
    /// <param name="strKey">key is the value name of lua file</param>
    /// <param name="oValue">the value to set to lua file</param>
    public void setValue(string strKey, object oValue)
    {
        if (assertBuild)
        {
            m_LuaState[strKey] = oValue;
        }
    }
}
