/*
 * A virtual joystick. A press inside rect_limit anchors the stick at the pointer, and while the
 * press is held the knob follows the pointer up to limtPointDistance pixels away. On each held
 * frame it sends a movement vector through EventCall_JoyPressMove when the pointer is beyond
 * deadZoom, or calls EventCall_JoyPress when it is inside it. On release, ReSet fades the stick
 * and tweens the knob back, then EventCall_JoyRelease fires. A press that starts outside the
 * region raises EventCall_JoyDown instead. VectorMove holds the latest vector, which is zero when
 * idle or inside the dead zone.
 */
using UnityEngine;

/// <summary>
/// 虚拟摇杆
/// </summary>
public class CJoySystem : MonoBehaviour
{
    #region 事件定义
    public event EVENT_ELEMENT EventCall_JoyDown;           //按压事件:开始按压
    public event EVENT_ELEMENT EventCall_JoyPress;          //按压事件:死区范围内按压调用
    public event EVENT_ELEMENT EventCall_JoyPressMove;      //按压事件:移动调用
    public event EVENT_ELEMENT EventCall_JoyRelease;        //按压事件:抬起
    #endregion
    #region member
    /// <summary>
    /// Set by the first Awake or by getInstance; a later instance does not replace it.
    /// </summary>
    private static CJoySystem g_instance;
    //触屏区域大小
    public Rect rect_limit = new Rect(0,0.6f,0.4f,0.4f);
    //虚拟点最大拖拽距离
    public float limtPointDistance = 150f;
    //设置灵敏度死区
    public float deadZoom = 20f;
    //重力
    public float gravity = -10f;
    /// <summary>
    /// 是否启动
    /// </summary>
    bool _isActice=true;
    GameObject m_gJoy;                              //动态摇杆
    GameObject m_gJoyPoint;                         //虚拟点
    Vector3 m_sourcePos = Vector3.zero;
    Vector3 m_targetPos = Vector3.zero;
    Vector3 m_vel = Vector3.zero;
    Vector3 m_vecMove = Vector3.zero;
    TweenAlpha tweenAlpha;
    TweenPosition tweenPosition;
    RaycastHit m_hit;
    bool m_isActive = true;
    bool m_isPress = false;
    public bool IsActive
    {
        get
        {
            return m_isActive;
        }
        set
        {
            // Deactivating the GameObject also stops Update, and turning it off resets the knob
            // and the move vector.
            m_isActive = value;
            this.gameObject.SetActive(m_isActive);
            if (!m_isActive)
            {
                ReSet();
            }
        }
    }
    /// <summary>
    ///是否在按压状态中
    /// </summary>
    public bool IsPress
    {
        get
        {
            return m_isPress;
        }
    }
    public Vector3 VectorMove
    {
        get
        {
            return m_vecMove;
        }
    }
    #endregion
    #region function
    public static CJoySystem getInstance()
    {
        if (g_instance == null)
        {
            GameObject vObj = new GameObject("CJoySystem");
            g_instance = vObj.AddComponent<CJoySystem>();
        }
        return g_instance;
    }
    void Awake()
    {
        if (g_instance == null)
        {
            g_instance = this;
        }
        m_gJoy = this.gameObject;
        // Looks only among direct children for one named "point".
        Transform trans= this.gameObject.transform.FindChild("point");
        if (trans==null)
        {
            m_gJoyPoint = new GameObject("point");
            m_gJoyPoint.transform.parent = this.gameObject.transform;
            // A newly made knob starts at the centre, where ReSet returns it.
            m_gJoyPoint.transform.localPosition = Vector3.zero;
            m_gJoyPoint.transform.localScale = Vector3.one;
        }
        else
        {
            m_gJoyPoint = trans.gameObject;
        }
        //获取tweenAlpha
        tweenAlpha = m_gJoy.gameObject.GetComponent<TweenAlpha>();
        if (tweenAlpha==null)
        {
            tweenAlpha = m_gJoy.gameObject.AddComponent<TweenAlpha>();
        }
        // Playing forward is the idle look, as ReSet does, and a new press plays it in reverse.
        tweenAlpha.Play(true);
        //获取TweenPosition
        tweenPosition = m_gJoyPoint.gameObject.GetComponent<TweenPosition>();
        if (tweenPosition==null)
        {
            tweenPosition = m_gJoyPoint.gameObject.AddComponent<TweenPosition>();
            
        }
    }
    // Use this for initialization
    void Start () {

    }
    /// <summary>
    /// set JoyStick init position
    /// </summary>
    /// <param name="viewport">viewport position</param>
    public void set_init_position(Vector3 viewport)
    {
        // Viewport values are fractions of the screen: (0.5, 0.5) on 1920x1080 gives the pixel
        // (960, 540) before conversion to world space.
        Vector3 screenPoint = new Vector3(Screen.width * viewport.x, Screen.height * viewport.y, 0);
        this.gameObject.transform.position = UICamera.currentCamera.ScreenToWorldPoint(screenPoint);
    }
    void Update()
    {
        if (!IsActive)
        {
            return;
        }
        updateInput();
    }
    /// <summary>
    /// JoyStick event handle
    /// </summary>
    void updateInput()
    {
        // This is the held state, true on every frame the pointer stays down, not only the first.
        if (InputMotion.DeviceInput(0, false))
        {
            //触碰范围内
            if (CScreenLimit.InRangeRatio(InputMotion.DevicePosition,rect_limit, CScreenLimit.BaseScaleType.Height))
            {
                // The anchor is set only on the first frame of a press, so it stays put while the
                // press is held, even if the pointer later leaves the region.
                if (!m_isPress)
                {
                    tweenAlpha.Play(false);
                    m_sourcePos = InputMotion.DevicePosition;
                    m_gJoy.gameObject.transform.position = UICamera.currentCamera.ScreenToWorldPoint(m_sourcePos);
                }
                m_isPress = true;
            }
            else
            {
                if (InputMotion.DeviceInputDown(0, false))
                {
                    if (EventCall_JoyDown!=null)
                    {
                        EventCall_JoyDown(InputMotion.DevicePosition);
                    }
                }
            }
            if (m_isPress)
            {
                m_targetPos = InputMotion.DevicePosition;
                float offset = Vector3.Distance(m_sourcePos, m_targetPos);
                //判断是否拖拽超出极限感应值
                if (offset > limtPointDistance)
                {
                    // Clamps the knob to the limit circle: anchor (100,100) with pointer (400,100)
                    // is 300 away, more than 150, so the target becomes (250,100).
                    m_targetPos = m_sourcePos + (m_targetPos - m_sourcePos).normalized * limtPointDistance;
                }
                //虚拟点更新
                m_gJoyPoint.gameObject.transform.position = UICamera.currentCamera.ScreenToWorldPoint(m_targetPos);
                //按钮死区 静止区域
                Vector3 dir = CMathX.Direction(m_sourcePos, m_targetPos);
                // The dead zone is checked against the unclamped distance. Beyond it, dir's x and
                // y become the move's x and z, and gravity fills y.
                if (offset > deadZoom)
                {
                    //按钮回调 offset存储矢量值
                    m_vecMove = new Vector3(dir.x, gravity, dir.y);
                    if (EventCall_JoyPressMove !=null)
                    {
                        EventCall_JoyPressMove(m_vecMove);
                    }
                }
                else
                {
                    m_vecMove = Vector3.zero;
                    if (EventCall_JoyPress!=null)
                    {
                        EventCall_JoyPress(null);
                    }
                }
            }
        }
        else
        {
            // Release only does something when a press was in progress, so idle frames send no
            // release events.
            if (m_isPress)
            {
                ReSet();
                if (EventCall_JoyRelease !=null)
                {
                    EventCall_JoyRelease (null);
                }
            }
        }
    }
    /// <summary>
    /// 还原摇杆
    /// </summary>
    void ReSet()
    {
        // The knob tweens from wherever it is now back to local zero; the move vector and the
        // press flag are cleared at the same time.
        tweenAlpha.Play(true);
        tweenPosition.from = m_gJoyPoint.gameObject.transform.localPosition;
        tweenPosition.to = Vector3.zero;
        tweenPosition.ResetToBeginning();
        tweenPosition.Play();
        m_vecMove = Vector3.zero;
        m_isPress = false;
    }
    #endregion
}
