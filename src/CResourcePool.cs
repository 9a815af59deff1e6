/*
 * Keeps deactivated GameObjects in lists keyed by name so later requests can reuse an instance,
 * and a separate name-to-object table of global objects. Each pooled name has a GCPriority
 * tracker; a coroutine started in Start calls update_GC_Tick every m_duration_tick seconds, which
 * advances the trackers and halves the pool of every name whose level has reached LV_DELETE_NOW.
 * Returning or taking an object resets that name's tracker. The tables are static, so they outlive
 * the component; release empties them, stops the ticker and lets getInstance build a new
 * component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//资源池。
public class CResourcePool : MonoBehaviour
{
    private static CResourcePool g_instance = null;

    public static CResourcePool getInstance()
    {
        if (g_instance == null)
        {
			// Outside play mode no object is created and callers get null.
			if (!Application.isPlaying )
			{
				return null;
			}
            GameObject obj = new GameObject("CResourcePool");

            g_instance = obj.AddComponent<CResourcePool>();

            //创建一个垃圾袋
            Garbagebag = new GameObject("Garbagebag");
            Garbagebag.SetActive(false);
        }
        return g_instance;
    }

    
    /// <summary>
    /// Lists are used oldest first: addToPool appends, while findObject and the halving both take
    /// from index 0.
    /// </summary>
    private static Dictionary<string, List<GameObject>> m_dicBufferPool = new Dictionary<string, List<GameObject>>();//按照名字缓存的对象
    private static Dictionary<string, GameObject> m_dicGlobalObject = new Dictionary<string, GameObject>();//全局的对象
    /// <summary>
    /// Has a key for exactly the names that addToPool put in the buffer pool; both are removed
    /// together.
    /// </summary>
    private static Dictionary<string, GCPriority> m_dicGCTick = new Dictionary<string, GCPriority>();

    

    private static int timer;
    private static GameObject Garbagebag;


    private bool m_tickflag = true;
    /// <summary>
    /// Read again for every wait, so set_GC_tick_duration applies once the current wait ends.
    /// </summary>
    private float m_duration_tick = 15;//15秒

    
    private void Start()
    {
        m_tickflag = true;
        StartCoroutine(I_GC_Ticker());
    }

    private IEnumerator I_GC_Ticker()
    {
        if (!m_tickflag)
            yield break;

        // Ends after the current wait once release sets the flag to false.
        while (m_tickflag)
        {
            update_GC_Tick();
            yield return new WaitForSeconds(m_duration_tick);
        }
    }


    public static string logGarbagebagMember
    {
        get 
        {
            string strLog = "Garbagebag:\n";
            foreach (KeyValuePair<string, GCPriority> kvp in m_dicGCTick)
            {
                // Lists only names with a tracker and a non-empty pool, as "name<count>".
                if (m_dicBufferPool.ContainsKey(kvp.Key) && m_dicBufferPool[kvp.Key].Count > 0 && m_dicBufferPool[kvp.Key][0] != null)
                {
                    strLog += m_dicBufferPool[kvp.Key][0].name + "<" + m_dicBufferPool[kvp.Key].Count + ">\n";
                }
            }
            return strLog;
        }
        
    }



    /// <summary>
    /// 每隔 m_duration_tick 秒检查一次垃圾袋的优先级。
    /// 到期的缓存对象释放一半，其余的更新优先级。
    /// </summary>
    private static void update_GC_Tick()
    {

        if (m_dicBufferPool.Count == 0)
            return;
        
        // Keys are collected first because the dictionaries cannot change while being enumerated.
        List<string> lstDel = new List<string>();
        foreach (KeyValuePair<string,GCPriority> kvp in m_dicGCTick)
        {
            if (kvp.Value.curLevel == GCPriority.EM_Level.LV_DELETE_NOW)
            {
                lstDel.Add(kvp.Key);
            }
            else
            {
                kvp.Value.update();
            }
        }
        
       

        for (int i = 0; i < lstDel.Count; i++)
        {
            
            if (m_dicBufferPool.ContainsKey(lstDel[i]))
            {
                //释放到还剩下50%的长度
                List<GameObject> lstObject = m_dicBufferPool[lstDel[i]];
                if (lstObject.Count > 0)
                {
                    // Integer halving: 5 objects keep 2 and destroy 3, while a single object keeps
                    // 0 and the name is removed.
                    int count_keep = lstObject.Count / 2;
                    while (lstObject.Count > count_keep)
                    {
                        Destroy(lstObject[0]);
                        lstObject.RemoveAt(0);
                    }

                    if (lstObject.Count > 0)
                    {
                        // Survivors get a fresh tracker, so the next halving waits through the
                        // levels again.
                        m_dicGCTick[lstDel[i]].reset();
                    }
                    else
                    {
                        m_dicGCTick.Remove(lstDel[i]);
                        m_dicBufferPool.Remove(lstDel[i]);
                    }
                }
                else 
                {
                    m_dicGCTick.Remove(lstDel[i]);
                    m_dicBufferPool.Remove(lstDel[i]);
                }
            }
        }

        DebugConsole.msg_gcbag = logGarbagebagMember;     
    }

    public void set_GC_tick_duration(float duration)
    {
        m_duration_tick = duration;
    }


    //查找通过名称缓存起来的对象obj/已经被删除的gameobject
    public GameObject findGlobalObject(string strName)
    {
        if (m_dicGlobalObject.ContainsKey(strName))
        {
            return m_dicGlobalObject[strName];
        }
        return null;
    }

    //添加通过名称来缓存对象
    public void addToGlobal(string strName, GameObject gObj)
    {
        if (m_dicGlobalObject.ContainsKey(strName))
        {//异常
            // A duplicate name logs an error and keeps the object already stored.
            DebugConsole.LogError("CResourcePool.addToGlobal();key :" + strName + "has already in Dictionary");
        }
        else
        {
            m_dicGlobalObject.Add(strName, gObj);
        }
    }

    //删除一个全局的对象
    public void removeGlobal(string strName)
    {
        if (m_dicGlobalObject.ContainsKey(strName))
        {
            m_dicGlobalObject.Remove(strName);
        }
    }

    //查询被缓存起来的实例
    public UnityEngine.Object findObject(string strName)
    {
        if (m_dicBufferPool.ContainsKey(strName))
        {
            // Takes the oldest instance; taking the last one removes the name and its tracker.
            List<GameObject> lstObject = m_dicBufferPool[strName];
            if (lstObject.Count > 0)
            {
                GameObject gObj = lstObject[0];
                lstObject.RemoveAt(0);
                if (lstObject.Count == 0)
                {
                    m_dicBufferPool[strName] = null;
                    m_dicBufferPool.Remove(strName);
                    m_dicGCTick.Remove(strName);
                }
                else
                {
                    m_dicGCTick[strName].reset();//重置这个垃圾包的优先级标志
                }

                if (gObj != null)
                {
                    // Detached and rescaled to one but not reactivated here; the caller does that.
                    gObj.transform.parent = null;
                    gObj.transform.localScale = Vector3.one;
                }
                
                return gObj;
            }
            else
            {
                // An empty list found under the name is removed with its tracker.
                m_dicBufferPool.Remove(strName);
                m_dicGCTick.Remove(strName);
            }
        }
        return null;
    }

    /// <summary>
    /// 对象回收
    /// </summary>
    public void recoverObject(GameObject gObject, bool uninstallMonoBehaviour = false, int priorityLevel = CRecyleType.Original)
    {
        if (gObject == null)
        {
            return;
        }

        //uninstallMonoBehaviour
        if (uninstallMonoBehaviour == false)
        {
            addToPool(gObject, priorityLevel);
        }
        else
        {
            MonoBehaviour[] lstMono = gObject.GetComponents<MonoBehaviour>();
            if (lstMono != null)
            {
                for (int i = 0; i < lstMono.Length; i++)
                {
                    // Every MonoBehaviour is removed at once, before the object enters the pool.
                    DestroyImmediate(lstMono[i]);
                }
            }
            addToPool(gObject, priorityLevel);
        }
        
        DebugConsole.msg_gcbag = logGarbagebagMember;
    }

    private void addToPool(GameObject gObject, int priorityLevel = CRecyleType.Original)
    {
        gObject.SetActive(false);

        // Keyed by the object's name at recovery time, which is what findObject must be given.
        if (m_dicBufferPool.ContainsKey(gObject.name))
        {
            m_dicBufferPool[gObject.name].Add(gObject);
            // For a known name the tracker is only reset, so priorityLevel matters only the first
            // time a name is pooled.
            m_dicGCTick[gObject.name].reset();
        }
        else
        {
            List<GameObject> lstObject = new List<GameObject>();
            lstObject.Add(gObject);
            m_dicBufferPool.Add(gObject.name, lstObject);
            m_dicGCTick.Add(gObject.name, new GCPriority(priorityLevel));
        }
    }

    /// <summary>
    /// 清除所有缓存对象
    /// </summary>
    /// <returns>释放对象总数</returns>
    public int clearPool()
    {
        int iClearCount = 0;
        //销毁缓存对象
        if (m_dicBufferPool.Count > 0 || m_dicGlobalObject.Count > 0)
        {
            //delete members in pools
            foreach (List<GameObject> lst in m_dicBufferPool.Values)
            {
                for (int t = 0; t < lst.Count; t++)
                {
                    // Counts every list slot, including entries that were already null.
                    iClearCount++;
                    GameObject tmpGobj = lst[t];
                    lst[t] = null;
                    if (tmpGobj != null)
                        DestroyImmediate(tmpGobj);
                }
                lst.Clear();
            }

            //delete members in Global
            foreach (GameObject gObj in m_dicGlobalObject.Values)
            {
                if (gObj != null)
                    DestroyImmediate(gObj);
            }

            m_dicBufferPool.Clear();
            m_dicGlobalObject.Clear();
            m_dicGCTick.Clear();
        }

        return iClearCount;
    }

    public void release()
    {
        // Also destroys all global objects, which clearPool includes.
        clearPool();
        m_tickflag  = false;
        g_instance = null;
    }
}
