/*
 * Groups BaseEffect children into one timed effect. play activates the object, restarts every
 * effect and starts a lifetime timer. Each Update then calls every effect's Run until duration has
 * elapsed, fires the one-shot callback and calls stop. stop halts the effects, detaches the object
 * from its parent and deactivates it; IsPlay then reads false, which lets CEfxManager.createEfx
 * hand the controller out again. AlwaysDone controllers always report IsPlay as false.
 */
using UnityEngine;

public class FXController :MonoBehaviour 
{
    //是否永久特效
    public bool AlwaysDone=false;

	//是否播放动作
	public bool PlayOnStart=true;
    //判断是否优先播放
    public bool PlayOnActive=true;

    public float duration=2f;
    //特效集
    public BaseEffect[]  efxSet;

    private float m_flifeTime_buf=0f;
    private bool m_bIsPlay = false;
    private bool m_bIsOver = true;

    private float size=1;
    private EVENT_ELEMENT m_callBack=null;

    #region property
    public bool IsPlay
    {
        get { 
            if(AlwaysDone)
                return false;
   

            return m_bIsPlay; }
    }

    public bool IsOver
    {
        get { return this.m_bIsOver; }
    }
#endregion
	//缩放
    public void reSize(float tsize)
    {
		// The object is scaled uniformly, and each effect's resize hook receives the same factor.
		if(tsize<0||tsize==size) return;
		size=tsize;
		//改变外壳
		this.gameObject.transform.localScale=new Vector3(size,size,size);
		//改变效果集
		if(efxSet!=null)
		{
			for(int i=0;i<efxSet.Length;i++)
			{
				efxSet[i].resize(size);
			}
		}
    }
	//播放效果
    #region playEfx
    private void playEffect()
    {
        if (efxSet != null)
        {

            for (int i = 0; i < efxSet.Length; i++)
            {
                efxSet[i].play();
            }
        }
    
    }

    private void resetEffect()
    {
        if (efxSet != null)
        {

            for (int i = 0; i < efxSet.Length; i++)
            {
                efxSet[i].stop();
            }
        }
    }
	//仅仅激活效果集
	public void setIsPlay()
	{
		m_bIsPlay=true;
	}
	//处理自身播放状态
    public void play(EVENT_ELEMENT eCall=null)
    {
        // Activating the object can trigger OnEnable, which calls play itself when PlayOnActive is
        // set, before this call goes on.
        if(this.gameObject.activeSelf==false)
            this.gameObject.SetActive(true);
        playEffect();
        // A new call replaces any callback still pending.
        m_callBack = eCall;
        m_flifeTime_buf = 0;
        m_bIsPlay = true;
        m_bIsOver = false;
    }

    public void play(Vector3 vecPosition,EVENT_ELEMENT eCall=null)
    {
        // Sets the local position, which is relative to a parent if one was assigned since the
        // last stop.
        this.gameObject.transform.localPosition = vecPosition;
        play(eCall);
    }

    public void play(Vector3 vecPosition, Vector3 vecEular, EVENT_ELEMENT eCall = null)
    {
        this.gameObject.transform.localPosition = vecPosition;
        this.gameObject.transform.localEulerAngles = vecEular;
        play(eCall);
    }

	//效果集停止
    public void stop()
    {
        if (efxSet != null)
        {

            for (int i = 0; i < efxSet.Length; i++)
            {
                efxSet[i].stop();
            }
        }
		m_callBack=null;
        // Detaching before deactivating stops the effect from following its former parent.
        this.gameObject.transform.parent = null;
       
        this.gameObject.SetActive(false);
        
        m_bIsPlay = false;
        m_bIsOver = true;
    }
    #endregion
    //基类获取
    #region getBaseEffect
    public BaseEffect getBaseEffect(string strName)
    {
        if (efxSet != null)
        {
            for (int i = 0; i < efxSet.Length; i++)
            {
                if (efxSet[i].NameEffect == strName)
                {
                    return efxSet[i];
                }
            }
        }
        return null;
    }


    public BaseEffect getBaseEffect(int nIndex)
    {
        if (efxSet != null)
        {
            // Out-of-range indices clamp: -3 gives the first effect, and 99 in a 4-element set
            // gives the last.
            if (nIndex > efxSet.Length - 1)
            {
                return efxSet[efxSet.Length - 1];
            }
            else if (nIndex < 0)
            {
                return efxSet[0];
            }
            else
            {
                return efxSet[nIndex];
            }
        }
        else
        {
            return null;
        }
    }

    #endregion
     
    void OnEnable()
    {
        // Re-enabling the object restarts the effect when PlayOnActive is set.
        if (PlayOnActive)
        {
            play();
        }
    }
	//动作开始
    void Awake()
    {
        // With no effects assigned, every BaseEffect in the children is collected, inactive ones
        // included.
        if (efxSet == null || efxSet.Length == 0)
        {
            this.efxSet = this.gameObject.GetComponentsInChildren<BaseEffect>(true);

        }
		//PlayOnStart 只管第一次是否播放
		//启动脚本时是否播放动画
		
        if (PlayOnStart)
        {
            play();
        }
    }
	//动作更新
    void Update()
    {
      
        if (!m_bIsOver)
        {
            m_flifeTime_buf += Time.deltaTime;
            // A negative duration never expires, so the effect runs until stop is called. Duration
            // 2 ends on the first frame where the accumulated time exceeds 2.
            if (duration >= 0 && m_flifeTime_buf > duration)
            {
                //一次特效结束
                m_bIsPlay = false;
                m_bIsOver = true;
                // The callback fires before stop, which would otherwise clear it.
                if (m_callBack != null)
                {
                    m_callBack(null);
                    m_callBack = null;
                }
                stop();
            }
            else
            {
                for (int i = 0; i < efxSet.Length; i++)
                {
                    if (efxSet != null)
                    {
                        efxSet[i].Run();
                    }
                }
            }
        }
    }
}
