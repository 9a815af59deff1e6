/*
 * Queues avatar create, move and remove requests in lock-guarded lists, so requests can arrive
 * between frames, and applies them in onUpdate. Each onUpdate runs creates first, raising
 * EventCall_CreateAvatar for every queued dataCreate and then EventCall_CreatePlayer for a pending
 * player record. Moves come next, driving motion and the "run" animation, then removes, which drop
 * the avatar from the registry and hand its GameObject to the resource pool. Moves and removes act
 * only on IDs already put in m_dicAvatar by registerAvatar. The instance must come from
 * getInstance, which also creates the three queues.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//==============================================================================
/// <summary>
/// 战斗中单位的管理类\n
/// 在战斗中要调用这个类,其他地方必须有广播绑定.广播传入类必须继承CEventData类\n
/// </summary> 
public class CAvatarManager
{
    /// <summary>
    /// Created lazily by getInstance together with the queues.
    /// </summary>
    private static CAvatarManager g_instance;

    /// <summary>
    /// Pending dataCreate items for non-player avatars; its lock also guards m_playerData.
    /// </summary>
    private ArrayList m_listCreate;
    /// <summary>
    /// Pending dataMove items, swapped out whole by updateMove.
    /// </summary>
    private ArrayList m_listMove;
    /// <summary>
    /// Pending avatar IDs stored as boxed ints.
    /// </summary>
    private ArrayList m_listRemove;


    /// <summary>
    /// Registry that moves and removes look up; within this class only registerAvatar adds to it
    /// and only updateRemove takes from it.
    /// </summary>
    private Dictionary<int, CAvatar> m_dicAvatar = new Dictionary<int, CAvatar>();

    /// <summary>
    /// At most one pending player request; a second createPlayer before the next onUpdate replaces
    /// the first.
    /// </summary>
    private dataCreate m_playerData;
    /// <summary>
    /// Set only through setPlayer; the create flow here never assigns it.
    /// </summary>
    private CAvatar m_playerAvatar;

    // avatar相关的事件注册
    public event EVENT_ELEMENT EventCall_CreateAvatar;
    /// <summary>
    /// Raised with the pending player dataCreate, after all queued avatar creates of the same
    /// frame.
    /// </summary>
    public event EVENT_ELEMENT EventCall_CreatePlayer;
    public void setPlayer(CAvatar avatar)
    {
        m_playerAvatar = avatar;
    }

    public CAvatar getPlayer()
    {
        return m_playerAvatar;
    }


    //------------------------------------------------------------------------------------
    // 检测ID 是否冲突
    //     做为外部接口，应该做安全处理
    //------------------------------------------------------------------------------------
    public void registerAvatar(int nID, CAvatar cAvatar)
    {
        // A null avatar is logged and never stored, so later moves and removes for that ID find
        // nothing.
        if (cAvatar == null)
        {
            DebugConsole.LogError("CAvatarManager.registerAvatar(); param cAvatar is Null ;Avatar ID :" + nID, 2, string.Empty, string.Empty);
            return;
        }
        // On a duplicate ID the first registration is kept and the new avatar is ignored apart
        // from the log.
        if (!m_dicAvatar.ContainsKey(nID))
        {
            m_dicAvatar.Add(nID, cAvatar);
        }else
        {
            DebugConsole.LogError("CAvatarManager.registerAvatar();Avatar ID :"
                + nID+" is existed! can not add the same key ID!", 2, string.Empty, string.Empty);
        }
    }


    //------------------------------------------------------------------------------------
    // 生成数据c
    public class dataCreate
    {
        /// <summary>
        /// createAvatar and createPlayer fill only id and data; name and pos keep their defaults
        /// unless a handler sets them.
        /// </summary>
        public int id;
        public string name;
        public Vector3 pos;
        public object data;
    }

    //------------------------------------------------------------------------------------
    public class dataMove
    {
        public int id;
        public Vector3 pos;
    }

    //------------------------------------------------------------------
    // 单例静态方法
    public static CAvatarManager getInstance()
    {
        // The queues are made here rather than in a constructor, so an instance built with new
        // CAvatarManager() would have null queues.
        if (g_instance == null)
        {
            g_instance = new CAvatarManager();
            g_instance.m_listCreate = new ArrayList();
            g_instance.m_listMove = new ArrayList();
            g_instance.m_listRemove = new ArrayList();
        }

        return g_instance;
    }

    //------------------------------------------------------------------------------------
    // 开启移动
    public void moveAvatar(int intID, Vector3 vPos)
    {
        // Same lock that updateMove holds while it swaps the queue out.
        lock (m_listMove)
        {
            dataMove tMove = new dataMove();
            tMove.pos = vPos;
            tMove.id = intID;
            m_listMove.Add(tMove);
        }
    }


    public void createPlayer(int intID, object tData)
    {
        lock (m_listCreate)
        {
            // Written under the m_listCreate lock because updateCreate reads and clears it under
            // that lock.
            m_playerData = new dataCreate();
            m_playerData.id = intID;
            m_playerData.data = tData;
        }

    }


    //------------------------------------------------------------------------------------
    // 增加createAvatar 的数据
    public void createAvatar(int intID, object tData)
    {
        lock (m_listCreate)
        {

            dataCreate tCreate = new dataCreate();
            tCreate.id = intID;
            tCreate.data = tData;
            m_listCreate.Add(tCreate);

        }

    }


    //------------------------------------------------------------------------------------
    // 删除avatar
    public void removeAvatar(int intID)
    {
        // Only the ID is queued; whether it is registered is checked when updateRemove runs.
        lock (m_listRemove)
        {
            m_listRemove.Add(intID);
        }
    }


    //------------------------------------------------------------------------------------
    // 刷新移动
    private void updateMove()
    {
        // onUpdate runs creates before moves, so a move for an avatar created in the same frame is
        // applied. Count is checked outside the lock; an item added just after waits for
        // the next frame.
        if (m_listMove.Count > 0)
        {
            ArrayList buf_array;

            lock (m_listMove)
            {
                // Cloning and clearing inside the lock lets the avatar calls below run unlocked
                // while new moves queue for the next frame.
                buf_array = (ArrayList)m_listMove.Clone();
                m_listMove.Clear();
            } // lock

            dataMove tMove;
            for (int i = 0; i < buf_array.Count; i++)
            {
                tMove = (dataMove)buf_array[i];
                if (m_dicAvatar.ContainsKey(tMove.id))
                {
                    // Every move uses the same run speed of 3.0 whatever the request, and restarts
                    // the "run" animation.
                    m_dicAvatar[tMove.id].moveMotion.setRunSpeed(3.0f);
                    m_dicAvatar[tMove.id].moveMotion.setMotionRun(tMove.pos, AvatarMotion.EMOVETYPE.EMOVETYPE_DIRECTIONBUFFER);                    
                    m_dicAvatar[tMove.id].animationMotion.play("run", true, null);
                }
            }
            buf_array.Clear();
        }

    }


    //------------------------------------------------------------------------------------
    // 刷新创建
    private void updateCreate()
    {
        // Same snapshot pattern as updateMove, so create handlers run without holding the queue
        // lock.
        if (m_listCreate.Count > 0)
        {
            ArrayList buf_array;

            lock (m_listCreate)
            {
                buf_array = (ArrayList)m_listCreate.Clone();
                m_listCreate.Clear();
            } // lock


            dataCreate tData;
            for (int i = 0; i < buf_array.Count; i++)
            {
                tData = (dataCreate)buf_array[i];
                // With no subscriber the queued creates are still cleared and so discarded.
                if (EventCall_CreateAvatar != null)
                    EventCall_CreateAvatar(tData);
            }
            buf_array.Clear();
        }

        // The player handler runs while the m_listCreate lock is held, so createAvatar or
        // createPlayer calls from other threads wait until it returns.
        if (m_playerData != null)
            lock (m_listCreate)
            {
                if (EventCall_CreatePlayer != null)
                {
                    EventCall_CreatePlayer(m_playerData);
                }

                // Cleared even when nobody subscribes, so a player request made without a listener
                // is lost.
                m_playerData = null;
            }
    }


    //------------------------------------------------------------------------------------
    // 删除avatar
    private void updateRemove()
    {
        // 移除单位，并且回收
        if (m_listRemove.Count > 0)
        {
            // Unlike the other queues, this one is processed while still locked, so removeAvatar
            // callers wait during recycling.
            lock (m_listRemove)
            {
                int nID;
                for (int i = 0; i < m_listRemove.Count; i++)
                {
                    nID = (int)m_listRemove[i];
                    if (m_dicAvatar.ContainsKey(nID))
                    {
                        // The GameObject is taken before the entry is removed because the
                        // dictionary is the only reference this class holds to it.
                        GameObject objAvatar = m_dicAvatar[nID].gameObject;
                        m_dicAvatar.Remove(nID);
                        CResourcePool.getInstance().recoverObject(objAvatar, false, CRecyleType.Original);
                    }

                }

                // IDs that were not registered are dropped here, not kept for retry.
                m_listRemove.Clear();
            }

        }

    }


    //------------------------------------------------------------------------------------
    // 刷新
    //------------------------------------------------------------------------------------
    public void onUpdate()
    {
        // 处理创建
        updateCreate();

        // 处理移动
        updateMove();

        // 处理删除
        updateRemove();
    }


}
