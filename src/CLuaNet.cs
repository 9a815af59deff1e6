/*
 * Hosts a Lua state and passes queued data packages to its HandleDataBuffer function. sendMessage
 * adds packages under a lock on m_lstMessage. They are taken out either by onUpdate on the
 * caller's thread, or by run on the thread that start creates, which waits on the monitor until
 * sendMessage or stop pulses it. callFunction looks up each Lua function once and caches it in
 * dic_Luafunction, so buildLua must have set m_bBuild before any call succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using LuaInterface;

/// <descript>用于处理与C#函数之间的调用</descript>

public class CLuaNet
{
    private LuaState            m_Luastate;                        //LUA脚本
    private bool                m_bBuild;                          //标识Lua是否建立成功
    private ArrayList           m_lstMessage;                      //消息列表
    private bool                m_bRunflag;                        //运行标记
    private Thread              m_Thread;                          //现程
    private static CLuaNet      g_instance;
    private LuaFunction         m_luaFunction_init;
    private LuaFunction         m_luaFunction_onEvent;
    Dictionary<string, LuaFunction> dic_Luafunction;
    public CLuaNet()
    {
    }

    public bool isBuild
    {
        get { return m_bBuild; }
    }

    /// <summary>
    /// The message list and the function cache are created only here, so the public constructor
    /// alone leaves them null.
    /// </summary>
    public static CLuaNet getInstance()
    {
        if (g_instance == null)
        {
            g_instance = new CLuaNet();
            g_instance.m_lstMessage = new ArrayList();
            g_instance.m_bRunflag = false;
            g_instance.dic_Luafunction = new Dictionary<string, LuaFunction>();
        }
        return g_instance;
    }
    //清除lua文件头，以判定新lua文件头
    public void clearLuaFunctionBuffer()
    {
        // buildLua does not clear this cache, so call this after a rebuild to have names looked up
        // again in the new state.
        dic_Luafunction.Clear();
    }

    public void buildLua(String strScript)
    {
        // The old state is disposed before it is replaced. Init then runs at once in the new
        // state.
        if (m_Luastate != null) m_Luastate.Dispose();
        m_Luastate = new LuaState();
        m_Luastate.DoString(strScript);
        m_bBuild = true;
        // A bare null argument makes oParams itself null, so Init is called with no arguments.
        callFunction("Init", null);
    }

    public void setValue(String strKey, Object oValue)
    {
        if (m_Luastate != null)
            m_Luastate[strKey] = oValue;
    }

    /// <summary>
    /// </summary>WWW回调函数无法反应Lua文件，所以用这个
    public void onUpdate()
    {
        ArrayList message;
        lock (m_lstMessage)
        {
            if (m_lstMessage.Count <= 0)
                return;
            // The batch is copied and cleared under the lock, so the Lua calls below run outside
            // it and sendMessage is not blocked while they run.
            message = (ArrayList)m_lstMessage.Clone();                          //从列表中复制数据

            m_lstMessage.Clear();                                               //清空数据
        }
        for (int i = 0; i < message.Count; i++)                                //在循环中消息
        {
            var package = (CDataPackage)message[i];
            // Each package becomes one HandleDataBuffer call with two arguments: servantname minus
            // 0x80000000, then the buffer.
            callFunction("HandleDataBuffer", package.servantname - 0x80000000, package.buffer);
        }
    }
    public void run()
    {
        while (m_bRunflag)                                                  //在运行中
        {
            ArrayList message;
            lock (m_lstMessage)                                            //锁定消息列表
            {

                // Wait releases the lock until a pulse arrives. After stop the list can still be
                // empty, so the copy is empty and the loop checks m_bRunflag again.
                if (m_lstMessage.Count <= 0)                              //消息列表中消息为0条
                    Monitor.Wait(m_lstMessage);                                 //等待进程

                message = (ArrayList)m_lstMessage.Clone();                      //从列表中复制数据
                m_lstMessage.Clear();                                           //清空数据
            }

            for (int i = 0; i < message.Count; i++)                            //处理消息
            {
                var package = (CDataPackage)message[i];
                callFunction("HandleDataBuffer", package.servantname - 0x80000000, package.buffer);
            }
        }
    }

    public void start()
    {
        m_bRunflag = true;

        // The flag is set before the thread starts, so run's loop does not exit on its first
        // check.
        m_Thread = new Thread(this.run);
        m_Thread.Start();

    }

    public void stop()
    {
        // The flag is cleared before the pulse, so a run thread that wakes from Wait sees false
        // and returns.
        m_bRunflag = false;
        lock (m_lstMessage)
          Monitor.PulseAll(m_lstMessage);
    }

    public Object[] callFunction(String strFunction, params Object[] oParams)         //调用Luna函数
    {
        try
        {
            // This exception is caught below and only logged, so callers get null and not an
            // exception.
            if (!m_bBuild) throw new Exception("LuaNet isn't build");

            if (m_Luastate != null)
            {
                DebugConsole.Log("Call Lua Net Function:" + strFunction,1);
                // The first call for a name fetches and caches the function. A name that is not
                // found is never cached, so each later call looks it up again and logs an error.
                if (!dic_Luafunction.ContainsKey(strFunction))
                {
                    var fun = m_Luastate.GetFunction(strFunction);
                    if (fun != null)
                    {
                        dic_Luafunction.Add(strFunction, fun);
                        if (oParams == null)
                            return fun.Call();
                        else
                            return fun.Call(oParams);
                    }
                    else
                        UnityEngine.Debug.LogError("Can not find the lua function :" + strFunction );
                }
                else
                {
                    var fun = dic_Luafunction[strFunction];
                    if (fun != null) 
                    {
                        if (oParams == null)
                            return fun.Call();
                        else
                            return fun.Call(oParams);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError("error message : " + ex.Message);
            UnityEngine.Debug.LogError("error message : " + ex.StackTrace);
        }
        // Null is returned when the state is not built, the state is null, the function is
        // missing, or the call throws.
        return null;
    }

    public void sendMessage(CDataPackage dPackage)
    {
        lock (m_lstMessage)
        {
            m_lstMessage.Add(dPackage);             //将包加入消息列表
            // Wakes a run thread blocked in Monitor.Wait so it takes this package.
            Monitor.PulseAll(m_lstMessage);
        }
    }

    public void release()
    {
        //要先恢复线程
        if (m_Thread.ThreadState == ThreadState.Suspended)
            m_Thread.Resume();
        m_Thread.Abort();
    }

    ~CLuaNet()
    {
        release();
    }
}
