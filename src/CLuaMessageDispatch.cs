using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Moves messages from other threads to the main thread; passToMain queues them and onUpdate drains
/// them once per frame.
/// </summary>
public class CLuaMessageDispatch : IMsgTranslator
{
    static CLuaMessageDispatch g_instance = null;

    private struct MsgNode
    {
        public object msg;
        public string id;
    }
    List<MsgNode> m_lstMsg = new List<MsgNode>();
    public static CLuaMessageDispatch getInstance()
    {
        if (g_instance == null)
        {
            g_instance = new CLuaMessageDispatch();
        }
        return g_instance;
    }

    /// <summary>
    /// Set under the lock but read without it in onUpdate; the check there is only a cheap pre-test
    /// before the locked copy.
    /// </summary>
    bool isGetMessage = false;

    public void passToMain(string strID, System.Object param)
    {
        lock (m_lstMsg)
        {
            MsgNode node;
            node.id = strID;
            node.msg = param;
            m_lstMsg.Add(node);
            isGetMessage = true;
        }
    }
    public void passToMainDirect(string strID, System.Object param)
    {
        // Dispatches at once on the caller's thread, bypassing the queue.
        CLuaMain.getInstance().callEventDispatch(strID, param);
    }

    public void passToNet(string strID, System.Object param)
    {
        CNetworkMonitor.getInstance().callLuaFunc(strID, param);
    }

    public void release()
    {
        lock (m_lstMsg)
        {
            m_lstMsg.Clear();
        }
        g_instance = null;
    }

    public void onUpdate()
    {
        // The messages are copied out and the list, the one object every caller locks, emptied
        // under the lock, so dispatching runs outside the lock and handlers may queue new
        // messages without deadlocking.
        if (isGetMessage && (m_lstMsg.Count > 0))
        {
            List<MsgNode> messages;
            lock (m_lstMsg)
            {
                messages = new List<MsgNode>(m_lstMsg);
                m_lstMsg.Clear();
                isGetMessage = false;
            }
        
            int nNum = messages.Count;
            for (int i = 0; i < nNum; i++)
            {
                MsgNode node = messages[i];
                CLuaMain.getInstance().callEventDispatch(node.id, node.msg);
            }
        }
       
    }
}
