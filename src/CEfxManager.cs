 /*
  * Singleton that creates, reuses and schedules FXController effects. createEfx returns a buffered
  * controller whose object name matches and that is not playing; otherwise it loads one through
  * CResourceManager, falling back to CResourceDefault, and adds it to the buffer. Each Update
  * services three queues in turn: delayed orders in lstOrder, then the execute list, which creates
  * one effect per efxListExcuteRate seconds, then the active list, which plays one held effect per
  * efxListActiveRate seconds. freeEfxBuffer stops every buffered effect and returns its object to
  * CResourcePool.
  */
 using UnityEngine;
using System.Collections.Generic;

public class CEfxManager : MonoBehaviour
{
    //单例
    private static CEfxManager g_instance;
    
    //读取资源索引
    private AssetBundle m_textureSet;

    /*************************效果排序图层***************************************/
    private float m_buf_efxExcute_time=0;
    private float m_efxListExcuteRate=0.3f;	//隔多久读取一次效果

    private List<EfxListNode> lstEfxExcute = new List<EfxListNode>();
    private List<EfxListNode> lstFloatWordExcute = new List<EfxListNode>();
	private float m_buf_efxActive_time=0;
    private float m_efxListActiveRate=0.3f;	//隔多久读取一次效果
    private List<FXController> lstActiveList = new List<FXController>();

    private List<EfxOrder> lstOrder = new List<EfxOrder>();


    //预读的缓存队列,以名称和顺序存储所有需要开始创建的特效,这个队列的主要存在是来判读是否有新的同类特效需要产生,而不是创造新的Order让UPDATE去处理他
    private List<FXController> m_lstEfxBuffer = new List<FXController>();
    /// <summary>
    /// Capacity of the active list. Adding to a full list first stops and discards every effect
    /// already held.
    /// </summary>
    public int activeListSize=5;

    #region property
    public float efxListExcuteRate
    {
        get
        {
            return m_efxListExcuteRate;
        }
        set
        {
            m_efxListExcuteRate = value;
        }
    }
    public float efxListActiveRate
    {
        get
        {
            return m_efxListActiveRate;
        }
        set
        {
            m_efxListActiveRate = value;
        }
    }
    #endregion
    #region prepare effect
    //预先读取一个同名组效果到玩家的缓存中
    public void preCreateEfx(string strName)
    {
        
        // The effect is loaded or reused, then stopped at once. This leaves a hidden, non-playing
        // controller in the buffer, which the next createEfx with that name returns.
        FXController efx = createEfx(strName);
        if (efx != null)
        {
            efx.stop();
        }

    }
    #endregion
    //把加载好的资源加载到主动表中
    #region activeList
    public void addToActiveList(FXController efx)
    {
        if (efx != null)
        {
            // The effect is hidden but marked as playing, so createEfx will not hand the same
            // controller out while it waits in this queue.
            efx.gameObject.SetActive(false);
            // With size 5, the sixth add stops the five held effects and leaves only the new one
            // queued.
            if (lstActiveList.Count >= activeListSize)
            {
                for (int i = 0; i < lstActiveList.Count; i++)
                {
                    lstActiveList[i].stop();
                }
                lstActiveList.Clear();
            }
            
			efx.setIsPlay();
            lstActiveList.Add(efx);
        }
    }

    private void updateActiveLst()
    {
        // The timer counts up to the rate and then holds there. When the list has been empty, a
        // newly added effect plays on the next Update without waiting.
        if (m_buf_efxActive_time < m_efxListActiveRate)
        {
            m_buf_efxActive_time += Time.deltaTime;
        }
        if (lstActiveList.Count > 0 && m_buf_efxActive_time >= m_efxListActiveRate)
        {
            // Oldest entry first; the timer restarts after each play.
            lstActiveList[0].play();
            lstActiveList.RemoveAt(0);
            m_buf_efxActive_time = 0;
        }
    }
    #endregion

    #region excuteList
    public void addToExcuteList(string sName, Vector3 vPos, Vector3 vEuler)
    {
        EfxListNode node = new EfxListNode();
        node.pos = vPos;
        node.euler = vEuler;
        node.name = sName;
        node.text = string.Empty;
        lstEfxExcute.Add(node);
    }

    private void updateExcuteLst()
    {
        // Here the timer runs only while entries wait and resets after each one, so the first
        // entry waits a full interval. With rate 0.3, three queued entries play at about 0.3, 0.6
        // and 0.9 s.
        if (lstEfxExcute.Count > 0)
        {
            m_buf_efxExcute_time += Time.deltaTime;
            if (m_buf_efxExcute_time >= m_efxListExcuteRate)
            {
                EfxListNode temp = lstEfxExcute[0];
                lstEfxExcute.RemoveAt(0);
                createAndPlay(temp.name, temp.pos, temp.euler);
                m_buf_efxExcute_time = 0;
            }
        }
    }
    #endregion
	//读资源
	#region readRes
    public FXController createEfx(string strName)
    {
        // Null or empty names fall back to the resource efx_null.
        if (strName == null || strName == string.Empty) {
			strName="efx_null";
		}
        for (int i = 0; i < m_lstEfxBuffer.Count;i++)
        {
            if (m_lstEfxBuffer[i] == null) continue;
            // Destroyed entries compare equal to null under Unity's overloaded == and are skipped.
            // Controllers with AlwaysDone report IsPlay false, so they can be returned here even
            // while running.
            if (strName == m_lstEfxBuffer[i].name && m_lstEfxBuffer[i].IsPlay == false)
            { 
                return m_lstEfxBuffer[i];
            }
        }
        //读取的资源
        GameObject obj = (GameObject)CResourceManager.getInstance().load(strName, true);
        if (obj == null) {
            // When the resource manager returns nothing, CResourceDefault builds the effect
            // instead.
            obj=CResourceDefault.getInstance().createEffect(strName);
        }
        // If the object has no FXController, null is returned and nothing is buffered.
        FXController control = obj.GetComponent<FXController>();
        if (control != null)
        {
                // The buffer only grows here; it is emptied only by freeEfxBuffer.
                m_lstEfxBuffer.Add(control);
        }

        return control;
    }
	#endregion
	//生成
	#region play
    public FXController createAndPlay(string strName)
    {
        FXController efx=null;
        if(strName!=null)
        	 efx=createEfx(strName);
        if (efx != null)
        {
            // Plays at the local origin with zero rotation.
            efx.play(Vector3.zero, Vector3.zero);
        }
        return efx;
    }

    public FXController createAndPlay(string strName, Vector3 pos, Vector3 euler,float t_size=1f, EVENT_ELEMENT callback=null)
    {
        FXController efx=null;
        if(strName!=null)
        efx=createEfx(strName);
        if (efx != null)
        {
			// reSize ignores negative sizes and the size already applied.
			efx.reSize(t_size);
            efx.play(pos, euler, callback);
        }
        return efx;
    }

    public void batchCreateAndPlay(string param, Vector3 pos, Vector3 euler)
    {
        string[] data = CDataTranslator.StringToArray(param, ';');
        batchCreateAndPlay(data, pos, euler);
    }
	//释放
	#region remove
    public void removeEfx()
    {
  
    }
	#endregion
    public void batchCreateAndPlay(string[] strName, Vector3 pos, Vector3 euler)
    {
        if (strName == null) return;
        // Each name gets its own controller from createEfx. A null or empty entry plays efx_null.
        for(int i=0;i<strName.Length;i++)
        {
            FXController efx = createEfx(strName[i]);
            if (efx != null)
            {
                efx.play(pos, euler);
            }
        }

    }

    public void freeEfxBuffer()
    {
        for (int i = 0; i < m_lstEfxBuffer.Count;i++)
        {
            if (m_lstEfxBuffer[i] == null) continue;
            m_lstEfxBuffer[i].stop();

			GameObject obj =  m_lstEfxBuffer[i].gameObject;
			CResourcePool.getInstance().recoverObject(obj,false,CRecyleType.Original);
        }
        m_lstEfxBuffer.Clear();
    }
    #endregion
    //延时生成的管理
    #region efxCreateDelay
    private class EfxOrder
    {
        public string name;
        public float delay;
        public float buf_delay;
        public EVENT_ELEMENT callback;
    }

    //管理所有的延时播放的 特效,
    private void updateEfxCreateDelay()
    {
        if (lstOrder.Count > 0)
        {
            for (int i = 0; i < lstOrder.Count; i++)
            {
                // Each order counts its own delay. When an order is due, it is created and played,
                // its references are cleared and it is removed; i-- keeps the next order from
                // being skipped.
                lstOrder[i].buf_delay += Time.deltaTime;
                if (lstOrder[i].buf_delay >= lstOrder[i].delay)
                {
                    //延时时间到了，调用播放
                    FXController fx = createEfx(lstOrder[i].name);
                    if (fx != null)
                    {
                        // This overload leaves the position where it was.
                        fx.play( lstOrder[i].callback);
                    }
                    lstOrder[i].callback = null;
                    lstOrder[i].name = null;
                    lstOrder.RemoveAt(i--);
                }
            }
        }
    }
	#endregion
    //单例获取
    public static CEfxManager getInstance()
    {
        if (g_instance == null)
        {
            GameObject obj = new GameObject("CEfxManager");
            g_instance = obj.AddComponent<CEfxManager>();
        }
        return g_instance;
    }

    //飘字
    #region floatWord
    struct EfxListNode
    {
        public string name;
        public string text;
        public Vector3 pos;
        public Vector3 euler;
    }
    #endregion 
    /// <summary>
    /// Delayed orders are handled before the two timed queues each frame.
    /// </summary>
    void Update()
    {
        updateEfxCreateDelay();
        updateExcuteLst();
        updateActiveLst();
    }
}
