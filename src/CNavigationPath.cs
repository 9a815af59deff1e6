/*
 * Moves one hidden NavMeshAgent from a source point to a destination and calls back on arrival.
 * setDestination activates the object, places it at the source and sets the target. Update then
 * compares CMathX.DistanceSquare against m_offset each frame and, once it is below, stops the
 * agent, deactivates the object and calls the stored callback with its param. stop cancels a move
 * without calling the callback. The object stays inactive after Awake until a move or
 * setAcceleration activates it.
 */
using UnityEngine;

public class CNavigationPath : MonoBehaviour
{
    private static CNavigationPath g_instance;
    private NavMeshAgent m_agent;
    private bool m_isReach = true;
    EVENT_ELEMENT m_callback;
    object m_param;
    private Vector3 m_destination;
    public Vector3 Destination
    {
        get
        {
            return m_destination;
        }
    }
    /// <summary>
    /// Arrival threshold compared with CMathX.DistanceSquare in Update; each setDestination call
    /// replaces it.
    /// </summary>
    private float m_offset = 0.01f;
    public static CNavigationPath getInstance()
    {
        if (g_instance == null)
        {
            GameObject obj = new GameObject("CNavigationPath");
            g_instance = obj.AddComponent<CNavigationPath>();
        }
        return g_instance;
    }

    void Awake()
    {
        //添加寻路组件
        m_agent = this.gameObject.AddComponent<NavMeshAgent>();
        //设置偏移量高度
        m_agent.height = 0.5f;
        //设置角速度
        m_agent.angularSpeed = 720f;
        //设置加速度
        m_agent.acceleration = 16f;
        //设置技能移动偏移量
        m_agent.baseOffset = 0f;
        // While inactive, Update does not run, so no arrival check happens until setDestination or
        // setAcceleration turns the object on.
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// 设置移动速度
    /// </summary>
    public void setSpeed(float speed)
    {
        if (m_agent != null)
        {
            m_agent.speed = speed;
        }        
    }
    /// <summary>
    /// 手势以加速度方式更新移动
    /// other 搜索导航初始化
    /// </summary>
    /// <param name="acceleration"></param>
    public void setAcceleration(float acceleration)
    {
        // Also activates the object, so the agent runs even without a destination having been set.
        if (m_agent != null)
        {
            this.gameObject.SetActive(true);
            m_agent.acceleration = acceleration;
        }
    }
    public Transform getTransform()
    {
        return this.transform;
    }
    /// <summary>
    /// 寻路停止
    /// </summary>
    public void stop()
    {
        // The agent is stopped only when the object is active. Clearing the callback means a
        // pending arrival will never fire.
        if (m_agent.gameObject.activeSelf)
        {
            m_agent.Stop();
        }
        this.m_callback = null;
        this.m_isReach = true;
        this.m_param = null;

    }
    public void setDestination(Vector3 source, Vector3 dest,float offset = 0.01f, EVENT_ELEMENT eCall = null, object param = null)
    {
        this.gameObject.SetActive(true);
        // The agent is placed at the source first, then given its target; arrival is tested
        // against the destination read back from the agent.
        this.transform.position = source;
        m_agent.destination = dest;
        m_destination = m_agent.destination;
        this.m_callback = eCall;
        this.m_param = param;
        this.m_offset = offset;
        m_isReach = false;
    }
    void Update()
    {
        if (!m_isReach)
        {
            // Only checked while a move is pending, so each arrival is handled once.
            float dist = CMathX.DistanceSquare(this.transform.position, this.m_destination);
            if (dist < this.m_offset)
            {
                this.m_isReach = true;                
                m_agent.Stop();
                // Callback and param are cleared and the agent put away before the call, so each
                // arrival fires at most once and the callback may start the next move.
                EVENT_ELEMENT callback = m_callback;
                object param = m_param;
                m_callback = null;
                m_param = null;
                m_agent.Stop();
                this.gameObject.SetActive(false);
                if (callback != null)
                {
                    callback(param);
                }
            }
        }
    }

}
