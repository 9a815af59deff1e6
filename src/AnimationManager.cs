/*
 * Drives a Unity Animation component through named clip nodes that keep their own play time, fire
 * events once per play when a ratio is reached, and can be chained in a queue. AvatarAnimation
 * maps nodes by full name and by the tag after the last '_', resolves play requests through those
 * maps, and starts the Unity clip with Play or CrossFade. Each onUpdate advances the current node
 * by Time.deltaTime; a node whose ratio reaches one either restarts (Loop) or ends, and an ended
 * node is replaced by the head of the queue. Events leave as a ClipEventParam through
 * CMessageTranslator, and a one-shot callback runs once the ratio reaches cb_trigger.
 * createMapping must run, as onStart does for a non-empty list, before dictionary lookups by name
 * can succeed.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 动画事件的参数
/// </summary>
public struct ClipEventParam
{
    /// <summary>
    /// eventid/动画的名字。每个节点都有名字
    /// </summary>
    public string eventType;

    /// <summary>
    /// 每个动画自己的描述
    /// </summary>
    public string param;

    /// <summary>
    /// AnimationClipNode类型的实例
    /// </summary>
    public object entity;
}



/// <summary>
/// 动画事件节点
/// </summary>
[System.Serializable]
public class AnimationClipEventNode
{
    /// <summary>
    /// m_strName is the key that getClipEvent and removeClipEvent match on; getTypeEventCount
    /// matches m_strEventID instead.
    /// </summary>
    [HideInInspector]
    public string m_strName = "event";

    public string m_strEventID;//事件类型
    /// <summary>
    /// Compared with the owning node's play ratio in AnimationClipNode.update; 0.5 fires once
    /// elapsed time reaches half the speed-adjusted length, and 0 fires on the first update.
    /// </summary>
    public float m_fRateTrigger;//触发比率
    
    public string m_strParamSet;//每个动画自己的描述

    /// <summary>
    /// Makes CallEvent fire at most once until reset clears it; AnimationClipNode.reset clears
    /// every event in its list, so each replay or loop fires them again.
    /// </summary>
    private bool m_bIsTriggered = false;//是否已被触发过

    public AnimationClipEventNode(string strName, string strEventID, float fTriggerRatio)
    {
        m_strName = strName;
        m_strEventID = strEventID;
        m_fRateTrigger = fTriggerRatio;
    }

    /// <summary>
    /// Static, so setEventName changes the message name for every event node at once.
    /// </summary>
    public static string eventName = "ANIMA_EVENT";
    public bool IsTriggered
    {
        get
        {
            return m_bIsTriggered;
        }
    }

    //设置event消息的名字
    public static void setEventName(string name)
    {
        eventName = name;
    }
    
    /// <summary>
    /// The triggered flag is copied too, so a clone of an event that has already fired stays silent
    /// until reset.
    /// </summary>
    public AnimationClipEventNode clone()
    {
        AnimationClipEventNode node = new AnimationClipEventNode(m_strName, m_strEventID, m_fRateTrigger);
        node.m_strName = m_strName;
        node.m_strEventID = m_strEventID;
        node.m_fRateTrigger = m_fRateTrigger;
        node.m_strParamSet = m_strParamSet;
        node.m_bIsTriggered = m_bIsTriggered;
        return node;
    }


    //触发对应的事件 --传递到外部
    public void CallEvent(object entity)
    {
        // update calls this on every frame the ratio is past the trigger, so this flag is what
        // keeps later calls in the same play silent.
        if (!m_bIsTriggered)
        {
            ClipEventParam newparam;

            newparam.eventType = this.m_strEventID;
            newparam.param = this.m_strParamSet;
            newparam.entity = entity; //entity


            //专用消息，直接传递到Main
            CMessageTranslator.getInstance().passToMainDirect(eventName, newparam);

            // Set only after the message has been passed on.
            m_bIsTriggered = true;
        }
    }

    //一般来说，都是不进行trigger的takeback的。但是我们有需求
    public void reset()
    {
        m_bIsTriggered = false;
    }
}

/// <summary>
/// 动画节点
/// </summary>
[System.Serializable]
public class AnimationClipNode
{
    /// <summary>
    /// DIRECT is started with Animation.Play and CROSSFABE with Animation.CrossFade using
    /// m_FadeFactor as the fade length, both in AvatarAnimation.playAnimationClip.
    /// </summary>
    public enum CrossMode//渐变方式
    {
        DIRECT= 0,
        CROSSFABE = 1,    
    }

    //动画名字
    [HideInInspector]
    [SerializeField]
    private string m_strNames;

    //动画播放循环模式： Unity.animation capacity
    public WrapMode wrapMode;

    //动画播放渐变模式：
    public CrossMode crossMode;

    //动画的天然长度
    [HideInInspector]
    public float m_fLength;
    //动画播放速率
    public float m_AnimSpeed = 1;


    //动画的融合速度（状态机方法）
    public float m_FadeFactor = 0.3f;

    //动画的播放参数/有些动画可能自身携带参数可以通过这个值获取
    public string m_animParam = "1";

    //动画自行携带的事件
    public bool activeEvent = true;
    /// <summary>
    /// When several events pass their trigger in the same frame they fire in list order.
    /// </summary>
    public List<AnimationClipEventNode> m_lstClipEvent = new List<AnimationClipEventNode>();

    /// <summary>
    /// unity动画队列实际播放的动画的名字
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private string m_clipName = string.Empty;//动画的实际播放的名字


    /// <summary>
    /// 某个确定的动画节点
    /// </summary>
    /// <param name="strName"></param>
    /// <param name="fClipLength"></param>
    public AnimationClipNode(string strName, float fClipLength)
    {
        // m_curLength stays 0 here; init, setAnimationLength or setAnimationSpeed has to set it
        // before update computes a ratio.
        m_strNames = strName;
        m_fLength = fClipLength;
    }



    public string name
    {
        set
        {
            m_strNames = value;
        }
        get
        {
            return m_strNames;
        }
    }

    

    /// <summary>
    /// 获取当前的播放进度
    /// </summary>
    public float animationRatio
    {
        get
        {
            // m_fPlayRate can pass 1 in the frame the end is crossed (for example 1.05), so the
            // clamp keeps the result in [0,1] for the cb_trigger comparison.
            return Mathf.Clamp01(m_fPlayRate);
        }
    }

    /// <summary>
    /// 动画是否还在播放
    /// </summary>
    public bool IsPlaying
    {
        get
        {
            // Only the negation of m_bIsOver, so a node that was just reset counts as playing
            // before update has run.
            return !m_bIsOver;
        }
    }

    /// <summary>
    /// 动画是否播放结束
    /// </summary>
    public bool IsOver
    {
        get
        {
            return m_bIsOver;
        }
    }

    /// <summary>
    /// 实际播放的动画的名字
    /// </summary>
    public string clipName
    {
        get
        {
            // Name of the Unity AnimationState; it can differ from name, and AvatarAnimation
            // indexes m_Animation with this one.
            return m_clipName;
        }
        set
        {
            m_clipName = value;
        }
    }

    

    // 已经播放的时间
    [HideInInspector]
    public float m_fTimePlay = 0f;

    // 播放的比率
    private float m_fPlayRate = 0f;
    // 是否播放结束了
    private bool m_bIsOver = false;

    //动画加速后的当前的播放的实际时长,例如秒则需要赋值1/AnimationSpeed
    private float m_curLength = 0f;


    //通过动画的名字获取对应的动画结点中的事件
    public AnimationClipEventNode getClipEvent(string strName)
    {
        // Linear search returning the first event with a matching m_strName; null when the list is
        // null or nothing matches.
        if (m_lstClipEvent == null)
        {
            return null;
        }
        for (int i = 0; i < m_lstClipEvent.Count; i++)
        {
            if (m_lstClipEvent[i].m_strName == strName)
            {
                return m_lstClipEvent[i];
            }
        }
        return null;
    }

    public int getTypeEventCount(string sType)
    {
        // A null or empty type returns 0 without scanning.
        if (sType == null || sType == string.Empty)
        {
            return 0;
        }
        int count = 0;
        // Counts every event whose id matches, duplicates included.
        for (int i = 0; i < m_lstClipEvent.Count; i++)
        {
            if (m_lstClipEvent[i].m_strEventID == sType)
            {
                count++;
            }
        }
        return count;
    }

    //通过队列插入一个动画的事件/有些动画有特殊的意义，比如打击事件
    public void addClipEvent(string strName, string strEventID, float fTriggerRatio, string strParam = "")
    {
        if (m_lstClipEvent == null)
        {
            m_lstClipEvent = new List<AnimationClipEventNode>();
        }
        // No duplicate check: a second event with the same name is appended, and getClipEvent then
        // returns only the first.
        AnimationClipEventNode node = new AnimationClipEventNode(strName, strEventID, fTriggerRatio);
        node.m_strParamSet = strParam;
        m_lstClipEvent.Add(node);
    }
    public void addClipEvent(AnimationClipEventNode node)
    {
        // Unlike the other overload this one does not create the list, so with a null list the
        // node is dropped.
        if (node != null && m_lstClipEvent != null)
        {
            m_lstClipEvent.Add(node);
        }
    }

    public void removeClipEvent(string strName)
    {
        if (m_lstClipEvent == null)
        {
            return;
        }
        for (int i = 0; i < m_lstClipEvent.Count; i++)
        {
            if (m_lstClipEvent[i].m_strName == strName)
            {
                m_lstClipEvent.RemoveAt(i);
                // Steps back after RemoveAt so the element shifted into slot i is tested too;
                // every event with that name is removed.
                i--;
            }
        }
    }

    public void clearClipEvent()
    {
        if (m_lstClipEvent == null)
        {
            return;
        }
        m_lstClipEvent.Clear();
    }

    //更新某个动画active
    public void update(object entity)
    {
        if (!this.m_bIsOver)
        {
            // Time only advances while the ratio is below 1; the update after the ratio reaches 1
            // takes the else branch, so looping or ending happens one frame after the end is
            // crossed.
            if (this.m_fPlayRate < 1)
            {

                // Example: m_fLength 2 and speed 2 give m_curLength 1, so after 0.25 s of frames
                // the ratio is 0.25.
                this.m_fTimePlay += Time.deltaTime;
                this.m_fPlayRate = this.m_fTimePlay / m_curLength;

                //处理动画的触发事件
                if (this.activeEvent)
                {
                    for (int i = 0; i < this.m_lstClipEvent.Count; i++)
                    {
                        // Uses >=, so a trigger exactly equal to the ratio fires, and every later
                        // frame also reaches CallEvent, which ignores it.
                        if (this.m_fPlayRate >= this.m_lstClipEvent[i].m_fRateTrigger)
                        {
                             /////////////////////////继续向下传递消息的函数///////////////////////////////
                            this.m_lstClipEvent[i].CallEvent(entity);
                        }
                    }
                }
            }
            else
            {
                //播放循环方式
                if (this.wrapMode == WrapMode.Loop)
                {
                    // reset zeroes time and re-arms the events, so they fire again each cycle, and
                    // m_bIsOver stays false so a looping node never ends by itself.
                    reset();
                    return;
                }
                // Any other wrap mode ends here; AvatarAnimation.updateAnimation sees IsOver on
                // its next call.
                this.m_bIsOver = true;
            }
        }
    }

    /// <summary>
    /// Events are re-armed by reset, yet the node counts as ended.
    /// </summary>
    public void stop()
    {
        //停止播放
        reset();
        this.m_bIsOver = true;
    }

    /// <summary>
    /// Rewinds to the start and re-arms all events; m_curLength and speed are kept.
    /// </summary>
    public void reset()
    {
        this.m_bIsOver = false;
        this.m_fTimePlay = 0;
        this.m_fPlayRate = 0;

        for (int i = 0; i < this.m_lstClipEvent.Count; i++)
        {
            this.m_lstClipEvent[i].reset();
        }
    }

    public void init()
    {
        // m_curLength is m_fLength divided by the speed; a 3 s clip at speed 1.5 lasts 2 s.
        m_curLength = 1 / m_AnimSpeed * m_fLength;
    }
    public void setAnimationLength(float len)
    {
        this.m_fLength = len;
        // Recomputed at once so the ratio follows the new length on the next update.
        m_curLength = 1 / m_AnimSpeed * m_fLength;
    }

    public  void setAnimationSpeed(float speed)
    {
        m_AnimSpeed = speed;
        // m_fTimePlay is not rescaled, so the ratio jumps: 1 s into a 2 s node, changing speed
        // from 1 to 2 makes the length 1 s and the ratio 1.
        m_curLength = 1 / m_AnimSpeed * m_fLength;
    }

    //渐变模式：
    public void setCrossMode(string mode)
    {
        // Enum.Parse throws ArgumentException when the string is not a member name of CrossMode.
        crossMode = (CrossMode)System.Enum.Parse(typeof(CrossMode), mode);
    }

    /// <summary>
    /// Same parsing rule against Unity's WrapMode names.
    /// </summary>
    public void setWrapMode(string mode)
    {
        wrapMode = (WrapMode)System.Enum.Parse(typeof(WrapMode), mode);
    }

    public AnimationClipNode clone()
    {
        AnimationClipNode node = new AnimationClipNode(m_strNames, m_curLength);

        node.wrapMode =  this.wrapMode;
        node.crossMode = this.crossMode;

        node.m_animParam = this.m_animParam;
        node.m_FadeFactor = this.m_FadeFactor;
        node.activeEvent = this.activeEvent;
        node.m_fLength = this.m_fLength;
        node.m_fTimePlay = this.m_fTimePlay;
        node.m_fPlayRate = this.m_fPlayRate;

        int i = 0;
        // Each event is cloned rather than shared, so the copy keeps its own triggered flags.
        for (i = 0; i < m_lstClipEvent.Count; i++)
        {
            node.addClipEvent(m_lstClipEvent[i].clone());
        }

        node.m_clipName = this.m_clipName;

        return node;
    }

    public float getClipLength()
    {
        // Returns the speed-adjusted length, not the raw clip length.
        return m_curLength;
    }
}


/// <summary>
/// 动画组件表述，相应的会有动画的包体
/// </summary>
[System.Serializable]
public class AvatarAnimation
{
    //动画容器：animation动画类根据逻辑应该也存在与实体内。
    private Animation m_Animation;
    public Animation Animation
    {
        get
        {
            return m_Animation;
        }
        set { m_Animation = value; }

    }

    //本实体是否采用拥有独立动画包的动画控制方式
    public bool m_isUseAnimaPackage = false;
    /// <summary>
    /// While false onUpdate does nothing, so node time, events and callbacks stop advancing; the
    /// Unity component itself is not touched.
    /// </summary>
    public bool IsActive = true;

    //静态信息

    /// <summary>
    /// 动画表：按名字映射，同时按名字最后一个'_'之后的标签映射
    /// </summary>
    public List<AnimationClipNode> lstAniamtion = new List<AnimationClipNode>();
  

    //动画包的名字
    public string name_animaPackage = string.Empty;

    /// <summary>
    /// Full name to node, filled only by createMapping.
    /// </summary>
    private Dictionary<string, AnimationClipNode> m_dicAnimation = new Dictionary<string, AnimationClipNode>();

    //主动映射
    private Dictionary<string, AnimationClipNode> m_dicTagAnimation = new Dictionary<string, AnimationClipNode>();





    //////////////////////////////////////////////////////////////////////////
    //动画播放控制

    //当前正在播放的动画
    protected AnimationClipNode m_curAnimation = null;
    //动画状态
    private bool m_bIsPlaying = false;
    //动画是否暂停
    private bool m_bIsPause = false;

    //是否播放中
    public bool IsPlaying
    {
        get
        {
            return m_bIsPlaying;
        }
    }


    //回调函数：设置为null表示没有动画回调call back
    // 当前动画播放结束时做一次回调
    private float cb_trigger = 1.0f;
    /// <summary>
    /// Invoked once with null and then cleared, either when the current ratio reaches cb_trigger or
    /// when playAnimationClip finds the clip missing.
    /// </summary>
    private EVENT_ELEMENT m_callBack = null;

    /// <summary>
    /// Passed to each node's update and from there into every event's ClipEventParam.
    /// </summary>
    private object  entity;

    //通过队列方法
    private List<AnimationClipNode> m_playList = new List<AnimationClipNode>();//保存等待播放的动画信息

    //获取当前播放的动画信息
    public AnimationClipNode CurrentAnimation
    {
        get
        {
            return m_curAnimation;
        }
    }

    public void setEntity(object ent)
    {
        entity =  ent;
    }

    public void loadAnimationPackage(string packageName)
    {
        // Nothing is loaded without a component or with an empty package name.
        if (m_Animation==null||packageName== string.Empty)
        {
            return;
        }
        // Loads only into a component that has no clips yet, so a second call is a no-op.
        if (m_Animation.GetClipCount() > 0)
        {
            return;
        }

        UnityEngine.GameObject go = CResourceManager.getInstance().load(packageName, false) as UnityEngine.GameObject;

        if (go != null)
        {
            Animation packageAnimation = go.GetComponent<Animation>();
            

            if (packageAnimation != null)
            {
                int count = packageAnimation.GetClipCount();

                if (count > 0)
                {
                    // Copies clips by clip name, skipping names the component already has.
                    foreach (AnimationState state in packageAnimation)
                    {
                        if (m_Animation[state.clip.name] == null)
                        {
                            m_Animation.AddClip(state.clip, state.clip.name);
                        }
                    }
                }
            }
            else
            {
                DebugConsole.LogWarn(string.Format("AnimationPackage :{0} not contain Animation Component", packageName), 3);
            }
        }
        else
        {
            DebugConsole.LogWarn(string.Format("can not find AnimationPackage :{0}", packageName), 3);
        }
    }



    public void onAwake()
    {
    }

    public void clear()
    {
        //清楚所有动画数据
        m_dicAnimation.Clear();
        //清楚所有动画数据
        m_dicTagAnimation.Clear();
        //清除所有的动画队列 :Awake->clear
        lstAniamtion.Clear();
        // Clears the lists and the current node but not the queue or playing flag.
        m_curAnimation = null;
    }
    //以方便作为一个中介层。
    //主备查找方式：以后可以动态添加动画节点
    //编辑器模式下一定要重新createMapping();
    public void createMapping()
    {
        m_dicAnimation.Clear();
        m_dicTagAnimation.Clear();
        for (int i = 0; i < lstAniamtion.Count; i++)
        {
            // Empty names are skipped, and for duplicate names the first node in the list wins.
            if (m_dicAnimation.ContainsKey(lstAniamtion[i].name) || lstAniamtion[i].name == string.Empty)
            {
                continue;
            }
            m_dicAnimation.Add(lstAniamtion[i].name, lstAniamtion[i]);
            string str = lstAniamtion[i].name;
            int pos = str.LastIndexOf('_');
            if (pos < 0)
            {
                pos = -1;//geting all name.
            }
            // "hero_run" gives the tag "run"; with no underscore pos becomes -1 and Substring(0)
            // gives the whole name, so "idle" maps to "idle"; a name ending in '_' gives an empty
            // tag.
            str = str.Substring(pos + 1);
            // When two names produce the same tag, for example "a_run" and "b_run", the first keeps it.
            if (!m_dicTagAnimation.ContainsKey(str))
                m_dicTagAnimation.Add(str, lstAniamtion[i]);
        }
    }

    public void onStart()
    {
        if (m_isUseAnimaPackage)
        {
            // Runs before the mapping is built, so clip loading does not depend on it.
            loadAnimationPackage(name_animaPackage);
        }

        // With an empty list the old maps are left as they are.
        if (lstAniamtion.Count > 0)
        {
            createMapping();//以方便作为一个中介层。
        }
    }

    /// <summary>
    /// Returns an existing node of that name; a new node starts with length 1 and is only found by
    /// getAnimation's list scan until createMapping runs again.
    /// </summary>
    public AnimationClipNode addAnimationNode(string strName)
    {
        for (int i = 0; i < lstAniamtion.Count; i++)
        {
            if (lstAniamtion[i].name == strName)
            {
                return lstAniamtion[i];
            }
        }
        AnimationClipNode node = new AnimationClipNode(strName, 1f);
        lstAniamtion.Add(node);
        return node;
    }

    //通过动画的名字获取对应的动画结点
    public AnimationClipNode getAnimation(string strName)
    {
        // Tags are checked before full names, so a tag can shadow a name: with "a_idle" listed
        // before a node named "idle", the tag "idle" points to "a_idle" and is returned first.
        if (m_dicTagAnimation.ContainsKey(strName))
        {
            return m_dicTagAnimation[strName];
        }
        if (m_dicAnimation.ContainsKey(strName))
        {
            return m_dicAnimation[strName];
        }
        // Fallback for nodes added after the last createMapping.
        for (int i = 0; i < lstAniamtion.Count; i++)
        {
            if (lstAniamtion[i].name == strName)
            {
                return lstAniamtion[i];
            }
        }
        return null;
    }

    public bool checkIfCurrentClip(string sName)
    {
        if (sName != string.Empty && sName != null)
        {
            AnimationClipNode anim = getAnimation(sName);
            // Compares by node name, so passing a tag matches when its node is current.
            if (m_curAnimation != null && anim != null && anim.name == m_curAnimation.name)
            {
                return true;
            }
        }
        return false;
    }



    public void setAnimationSpeed(string clipName, float speed)
    {
        AnimationClipNode anim = getAnimation(clipName);
        if (anim != null)
        {
            // The Unity state is found by clipName; without one neither the state nor the node
            // speed changes.
            UnityEngine.AnimationState state = this.m_Animation[anim.clipName];
            if (state != null)
            {
                state.speed = speed;
                anim.setAnimationSpeed(speed);
            }
        }
    }

    //判断是否正在播放某个动画
    public bool checkIfPlay(string sName)
    {
        if (sName != string.Empty && sName != null && m_curAnimation != null)
        {
            // An exact name tests the current node; any other string only counts through the tag
            // map when the mapped node reports IsPlaying.
            if (m_curAnimation.name == sName)
            {
                if (m_curAnimation.IsPlaying)
                {
                    return true;
                }
            }
            else if (m_dicTagAnimation.ContainsKey(sName) && m_dicTagAnimation[sName].IsPlaying)
            {
                return true;
            }
        }
        return false;
    }


    //通过队列方法动画播放
    public void playQueueParse(string strParse)
    {
        // Empty entries are dropped, so "attack;;idle" queues attack then idle.
        string[] strArray = strParse.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);// = jump;
        playQueue(strArray);
    }
    public void playQueue(params string[] lstAnima)
    {
        if (lstAnima == null)
        {
            return;
        }
        //清除待播放的列队中所有的元素
        m_playList.Clear();

        // Unknown names are skipped with a warning, so the queue can end up shorter than the input
        // or empty.
        for (int i = 0; i < lstAnima.Length; i++)
        {
            AnimationClipNode node = getAnimation(lstAnima[i]);
            if (node != null)
            {
                m_playList.Add(node);
            }
            else
            {
                DebugConsole.LogWarn("Count not found the Animation: " + lstAnima[i], 3);
            }
        }

        if (m_playList.Count > 0)
        {
            if (m_curAnimation != null)
            {
                // A looping current node is stopped so updateAnimation sees IsOver and pulls from
                // the queue; a non-looping one finishes first.
                if (m_curAnimation.wrapMode == WrapMode.Loop)
                {
                    //通过队列方法：强制中断当前动画的循环进行切换
                    stopAnimation();
                }
            }
            else
            {
                // With no current node the head becomes current and is stopped, so the next update
                // treats it as ended and checkPlayingList starts it from the queue, where it still
                // sits.
                m_curAnimation = m_playList[0];
                m_curAnimation.stop();//Animator.getcurrent.stop
            }
            // Lets updateAnimation start working on the queue.
            m_bIsPlaying = true;
        }
    }

    /// <summary>
    /// 异步播放动画队列
    /// </summary>
    /// <param name="strName"></param>
    public void playAsyn(string strName)
    {
       playQueueParse(strName);
    }

    //外部调用播放动画接口
    public void play(string strName, bool activeEvent = true, EVENT_ELEMENT eCall = null)
    {

        if (this.m_Animation.GetClipCount() == 0)
        {
            playAsyn(strName);
            // The first queued node is the one that plays next.
            if (m_playList.Count > 0)
                m_playList[0].activeEvent = activeEvent;
            m_callBack = eCall;
            return;
        }

        // Full names are tried before tags here, the opposite order to getAnimation.
        if (m_dicAnimation.ContainsKey(strName))
        {
            //如果动画的数据包有多余的动画，则修正动画控制器的clipname，使其指向正确
            AnimationClipNode anim = m_dicAnimation[strName];

            // The node's clipName must exist on the component; otherwise the current node is left
            // untouched.
            if (this.m_Animation.GetClip(anim.clipName) == null)
            {
                DebugConsole.LogWarn(string.Format("Animation could not have clip {0}", strName), 3);
                return;
            }
            
            m_bIsPause = false;

            //没有播放完成，强制执行清除
            if (m_curAnimation != null && m_curAnimation.IsOver == false)
            {
                // The interrupted node is rewound so its events are re-armed for its next play.
                m_curAnimation.reset();
            }

            m_curAnimation = anim;

        }
        else if (m_dicTagAnimation.ContainsKey(strName))
        {
            //如果动画的数据包有多余的动画，则修正动画控制器的clipname，使其指向正确
            AnimationClipNode anim = m_dicTagAnimation[strName];

            if (this.m_Animation.GetClip(anim.clipName) == null)
            {
                DebugConsole.LogWarn(string.Format("Animation could not have clip {0}", strName), 3);
                return;
            }

            m_bIsPause = false;

            //没有播放完成，强制执行清除
            if (m_curAnimation != null && m_curAnimation.IsOver == false)
            {
                m_curAnimation.reset();
            }

            m_curAnimation = anim;
        }
        else
        {
            // An unknown name still runs the callback once, with null, before returning.
            if (eCall != null)
            {
                eCall.Invoke(null);
            }
            DebugConsole.LogWarn(string.Format("Count not found the Animation Node {0} ", strName), 3);
            return;
        }
      
        //播放单个动画
        m_playList.Clear();
        // The flag stays on the node, so it also applies to later plays of this node until
        // changed.
        m_curAnimation.activeEvent = activeEvent;
        m_curAnimation.reset();
        //保存回调
        m_callBack = eCall;

        //底层的播放器接口。
        playAnimationClip();
    }

    public void setCurrentAnimationCallBack(EVENT_ELEMENT ecall)
    {
        // Only replaces the callback while the current node is playing; a null callback is
        // ignored.
        if (m_curAnimation.IsPlaying&&ecall!=null)
        {
            m_callBack = ecall;
        }
    }

    //继续动画播放
    public void continueAnimation()
    {
        // Needs a paused, unfinished current node; re-enabling the state resumes it where it
        // stopped.
        if (m_curAnimation != null && m_curAnimation.IsOver == false && m_bIsPause)
        {
            m_bIsPause = false;

            //底层的播放器接口。
            this.m_Animation[this.CurrentAnimation.clipName].enabled = true;
        }
    }

    //暂停动画播放
    public void pauseAnimation()
    {
        if (m_curAnimation != null && m_curAnimation.IsOver == false)
        {
            // The pause flag stops node updates in updateAnimation, but the cb_trigger check there
            // still runs.
            m_bIsPause = true;

            // A disabled state keeps its time, so continueAnimation goes on from here.
            this.m_Animation[m_curAnimation.clipName].enabled = false;
        }
    }

    //停止动画播放
    public void stopAnimation()
    {
        if (m_curAnimation != null)
        {
            m_curAnimation.stop();
        }

        // Leaves the queue in place, so a later playQueue or play decides what comes next.
        m_bIsPlaying = false;
    }

    //当前动画组件失效
    public void setInvalid()
    {
        // Clears only the flag; the current node and queue keep their state.
        m_bIsPlaying = false;
    }

    public bool check_clip(string clipName)
    {
        // Unity's Object boolean conversion is false for a null or destroyed component.
        if (this.m_Animation && this.m_Animation[clipName] != null)
        {
            return true;
        }
        return false;
    }

    //播放单个动画的过程
    protected void playAnimationClip()
    {
        /////////////////////////此为底层动画渲染器接口/////////////////////////////
        if (this.m_Animation == null)
        {
            return;
        }

        //如果运行中将动画替换成无动画的，保证正确调用回调函数

        if (check_clip(m_curAnimation.clipName) == false && m_callBack != null)
        {
            // A missing clip runs the pending callback once right away, and the null check below
            // then returns without playing.
            m_callBack.Invoke(null);
            m_callBack = null;
        }

        AnimationState clip = this.m_Animation[this.m_curAnimation.clipName];

        
        if (clip == null)
        {
            return;
        }
        // The node takes the real clip length, then the speed call recomputes its scaled length: a
        // 1.2 s clip at speed 2 gives 0.6 s.
        m_curAnimation.setAnimationLength(clip.clip.length);
       
        m_curAnimation.setAnimationSpeed(m_curAnimation.m_AnimSpeed);

        //一些参数的赋值
        clip.wrapMode = m_curAnimation.wrapMode;
        // Non-looping clips restart from 0; a looping state keeps its current time.
        if (m_curAnimation.wrapMode != WrapMode.Loop)
        {
            clip.time = 0;
        }

        clip.speed = m_curAnimation.m_AnimSpeed;


        // Set before the switch so updateAnimation runs for the node from the next frame.
        m_bIsPlaying = true;

        switch (m_curAnimation.crossMode)
        {
            case AnimationClipNode.CrossMode.CROSSFABE:
            {
                //渐变播放
                this.m_Animation.CrossFade(m_curAnimation.clipName, m_curAnimation.m_FadeFactor);
                break;
            }
            case AnimationClipNode.CrossMode.DIRECT:
            {
                //直接播放
                this.m_Animation.Play(m_curAnimation.clipName);
                break;
            }
            default:
            {
                this.m_Animation.Play(m_curAnimation.clipName);
                break;
            }
        }
    }

    /// <summary>
    /// 检查当前动画是否结束，如果结束了并且有未播放的动画列表中的动画则开始播放
    /// </summary>
    /// <returns>有新的动画列表中的动画准备播放则返回true，否则返回false</returns>
    private bool checkPlayingList()
    {
        // Queued items are taken off only after they start. playAnimationClip returning early
        // still consumes the item.
        if (m_playList.Count > 0)
        {
            if (m_curAnimation != null && m_curAnimation.IsOver == false)
            {
                m_curAnimation.reset();
            }
            // The head becomes current and is rewound before playing, and is taken off the queue
            // only afterwards.
            m_curAnimation = m_playList[0];
            m_curAnimation.reset();
            playAnimationClip();
            m_playList.RemoveAt(0);
            return true;
        }
        else
        {
            return false;
        }
    }

    private void updateAnimation()
    {
        //判断动画组件是否在播放中
        if (m_bIsPlaying && m_curAnimation != null)
        {
            //检查动画是否已经结束
            if (m_curAnimation.IsOver)
            {
                //// 动画播放结束了，看是否有下一个动画要播放
                if (!checkPlayingList())
                {
                    // With an empty queue playback stops, but the ended node stays as
                    // CurrentAnimation.
                    m_bIsPlaying = false;
                }
            }
            else
            {
                //动画仍然在播放中
                if (!m_bIsPause)
                {
                    //修改动画的状态：只有实际对动画做了修改，内部的事件会触发改写实体类型。
                    m_curAnimation.update(entity);
                }
                // With cb_trigger 1 the callback runs on the update where the clamped ratio
                // reaches 1; a looping node reaches it at the end of its first cycle, since reset
                // comes one update later.
                if (m_curAnimation.animationRatio >= cb_trigger)
                {

                    if (m_callBack != null)
                    {       
                        //执行一次回调函数...
                        //中间执行会清空m_callBack依然保证一次调用
                        m_callBack.Invoke(null);
                        m_callBack = null;
                    }
                }
            }
        }
    }


    //驱动播放
    public void onUpdate()
    {
        // The only place the manager advances, so onUpdate has to be called each frame.
        if(IsActive)
        {
            //更新动画数据
            updateAnimation();
        }
    }


    public void reset()
    {
        if (m_dicAnimation == null)
        {
            return;
        }
        // Stops processing and rewinds the current node; the queue and callback are kept.
        m_bIsPlaying = false;
        if (m_curAnimation!=null)
        {
            m_curAnimation.reset();
        }
    }

    public void release()
    {
        // Empties the maps and node list and drops the entity; the current node and queue still
        // hold their references.
        m_dicAnimation.Clear();
        m_dicTagAnimation.Clear();
        lstAniamtion.Clear();
        entity = null;
    }
}
