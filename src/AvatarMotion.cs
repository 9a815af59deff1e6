/*
 * Moves a character each frame and turns its model toward a desired heading. Setters choose a
 * motion mode: run toward a point or through a waypoint queue, slide along an easing curve, follow
 * a tracked transform, or stay. onUpdate dispatches on that mode, then smooths the model's yaw in
 * updateCharacterTurn. Displacement goes to m_character, the parent, through Move, which uses a
 * CharacterController or adds to the transform; rotation is applied to m_avatar, the model. A
 * completion callback stored by the run setters fires when the last target is reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


//角色运动管理类
[Serializable]
public class AvatarMotion
{
    //驱动类型
    public enum EDRIVETYPE
    {
        EDRIVETYPE_CHARACTER,       //使用CharacterController的条件下
        EDRIVETYPE_TRANSFORM        //修改Transform的条件下
    }
    /// <summary>
    /// Selects how Move applies displacement; the default is the CharacterController path, which
    /// needs characterController assigned.
    /// </summary>
    [HideInInspector()]
    public EDRIVETYPE MoveDriveType = EDRIVETYPE.EDRIVETYPE_CHARACTER;

    /// <summary>
    /// When false, onUpdate neither moves nor turns the character.
    /// </summary>
    public bool m_bActive = true;
    //角色运动 滑步类型
    public enum ESLIDETYPE
    {
        ESLIDETYPE_UNIFORM,     //匀速
        ESLIDETYPE_LINER,       //线性加速
        ESLIDETYPE_LINEROP,     //线性减速
        ESLIDETYPE_SQUARE,      //平方加速
        ESLIDETYPE_SQUAREOP,    //平方减速
        ESLIDETYPE_CUBIC,       //立方加速
        ESLIDETYPE_CUBICOP      //立方减速
    }
    /// <summary>
    /// Easing curve used by updateSlide; it is set by setMotionSlide.
    /// </summary>
    protected ESLIDETYPE SLIDETYPE = ESLIDETYPE.ESLIDETYPE_UNIFORM;

    //角色运动状态
    public enum EMOVETYPE
    {
        EMOVETYPE_DIRECTION,     //行动方向
        EMOVETYPE_DIRECTIONBUFFER,
        EMOVETYPE_SLOW,          //减速
        EMOVETYPE_THROUGH        //直走
    }
    /// <summary>
    /// Sub-mode used while MOTIONTYPE is RUN; Move switches it to SLOW on a ceiling hit.
    /// </summary>
    protected EMOVETYPE MOVETYPE = EMOVETYPE.EMOVETYPE_DIRECTION;
    /// <summary>
    /// Both start true, matching the initial STAY mode.
    /// </summary>
    bool m_bIsSlow = true;
    bool m_bIsStop = true;
    
    //角色运动类型
    public enum EMOTIONTYPE
    {
        EMOTIONTYPE_STAY,   //停止
        EMOTIONTYPE_TRACK,  //跟踪 -- 目标朝向位置
        EMOTIONTYPE_RUN,    //行走
        EMOTIONTYPE_SLIDE   //滑步
    }
    /// <summary>
    /// Top-level mode dispatched by onUpdate. STAY moves nothing but still lets the turn update
    /// run.
    /// </summary>
    protected EMOTIONTYPE MOTIONTYPE = EMOTIONTYPE.EMOTIONTYPE_STAY;


    //角色对象
    protected Transform m_avatar;
    //角色的父节点
    protected Transform m_character;
    //角色Transform
    public GameObject avatar
    {
        get { return m_avatar.gameObject; }
        // Only the transform of the given object is kept, and the getters read its gameObject
        // back.
        set { m_avatar = value.transform; }
    }
    public GameObject character
    {
        get { return m_character.gameObject; }
        set { m_character = value.transform; }
    }

    //角色控制器
    protected CharacterController m_characterController;
    public CharacterController characterController
    {
        get { return m_characterController; }
        set { m_characterController = value; }
    }
    public bool IsMoveStop
    {
        get { return m_bIsStop; }
    }

    public bool IsSlowing
    {
        get { return m_bIsSlow; }
    }

    public bool IsTurnTo
    {
        get { return m_bReachTurn; }
    }

    //角色锁定转向
    protected bool m_bLockTurn = false;

    //滑步速度
    protected float m_fSpeedSlide = 6.0f;
    //行进速度
    protected float m_fSpeedMove = 10f;
    //减速系数时长
    protected float m_fRunSlowFactor = 1.0f;
    //减速时长
    protected float m_fSlideSlowTime = 1.0f;

    //行进方向
    protected Vector3 m_vDirectionSlide = Vector3.zero;
    //行进方向
    protected Vector3 m_vDirectionMove = Vector3.zero;
    //行进位置
    protected Vector3 m_vDirectionPos = Vector3.zero;
    //朝向系数
    protected float m_fAngleDesireY = 0;          //朝向角度
    /// <summary>
    /// Angular velocity carried between frames by Mathf.SmoothDampAngle in updateCharacterTurn.
    /// </summary>
    private float m_fVelocity_y = 0.0f;

    //减速计时
    private float m_fTimeBuf_runSlow = 0.0f;
    //滑步计时
    private float m_fTimeBuf_slideSlow = 0;

    /// <summary>
    /// True once the model's yaw matches m_fAngleDesireY; every turn or new-target request clears
    /// it.
    /// </summary>
    private bool m_bReachTurn = false;
    //朝向主角目标
    private Transform m_trackTransform;

    //目标点移动 减速系数计算
    public float m_fDeltaSlowDown = 2.0f;
    /// <summary>
    /// m_fSpeedDown is how much of the slow factor is removed per second once m_fDeltaSlowDown
    /// seconds have passed. m_fSpeedTurn is the smooth time, in seconds, used for turning.
    /// </summary>
    public float m_fSpeedDown = 1.0f;
    public float m_fSpeedTurn = 0.15f;
    //单步阈值
    public float m_fDistanceBounds = 0.01f;

    //目标点移动的缓存
    private List<Vector3> m_lstRunDirectionBuffer=new List<Vector3>();
    /// <summary>
    /// Distances to the current target from the previous and the current frame. A growing distance
    /// signals overshoot in runToDirection.
    /// </summary>
    private float m_fPreBuf_lastDistance = 0;
    private float m_fBuf_currentDistance = 0;
    //临时操作变量
    private EVENT_ELEMENT m_rpCallback = null;
    /// <summary>
    /// Argument passed to m_rpCallback when it fires.
    /// </summary>
    private object m_callbackparam = null;

    //跑步行走
    public void setSlideSpeed( float fSpeed )
    {
        m_fSpeedSlide = fSpeed;
    }
    public void setRunSpeed( float fSpeed )
    {
        m_fSpeedMove = fSpeed;
    }
    public void setDirectionOfRun(Vector3 _direction)
    {
        // Changes only the heading and desired yaw; no movement happens until a run mode uses it.
        this.m_vDirectionMove = _direction;
        
        //记录角色朝向
        m_fAngleDesireY = CMathX.GetEualrAngleFormDirection(this.m_vDirectionMove).y;
    }
    //滑步行走
    public void setDirectionOfSlide( Vector3 _direction )
    {
        this.m_vDirectionSlide = _direction;
    }

    //设置角色方向
    public void setRun( Vector3 _direction  )
    {
        this.m_vDirectionMove = _direction;
        //记录角色朝向
        m_fAngleDesireY = CMathX.GetEualrAngleFormDirection(this.m_vDirectionMove).y;

        // Moves one frame's worth at once without changing MOTIONTYPE. At speed 10 and deltaTime
        // 0.02, that is 0.2 units.
        Move(this.m_vDirectionMove * Time.deltaTime * this.m_fSpeedMove);
        m_bReachTurn = false;
        m_bIsSlow = false;
        m_bIsStop = false;
    }
    public void setRunPoint(Vector3 directPoint,EVENT_ELEMENT eCall=null,object param=null)
    {
        //设置运动方式
        MOTIONTYPE = EMOTIONTYPE.EMOTIONTYPE_RUN;

        //添加运动位置
        m_lstRunDirectionBuffer.Add(directPoint);
        // A null callback keeps any earlier one, so the last non-null callback fires at the end of
        // the queue.
        if (eCall != null)
        {
            m_rpCallback = eCall;
            m_callbackparam = param;
        }
        // Points added while a run is under way are only appended. Only the first point of an
        // empty queue starts the run toward it.
        if (m_lstRunDirectionBuffer.Count > 1)
        {
            return;
        }
        MOVETYPE = EMOVETYPE.EMOVETYPE_DIRECTIONBUFFER;
        updateSetMotionRun(directPoint);
    }
    //直接设置当前帧状态
    public void setRunPointEnd(bool needCallback=false)
    {
        if (m_lstRunDirectionBuffer.Count > 0)
        {
            // Jumps to the last queued point and stops there (setStay drops the queue); the
            // callback fires only when asked.
            m_character.position = m_lstRunDirectionBuffer[m_lstRunDirectionBuffer.Count-1];
            setStay();
            if (needCallback)
            {
                if (m_rpCallback != null)
                {
                    m_rpCallback(m_callbackparam);
                    m_rpCallback = null;
                }
            }
        }
    }
    public void setDestination(Vector3 destinaPos, EVENT_ELEMENT eCall = null)
    {
        MOVETYPE = EMOVETYPE.EMOVETYPE_DIRECTION;
        MOTIONTYPE = EMOTIONTYPE.EMOTIONTYPE_RUN;
        // Replaces any stored callback and its parameter, even with null, and clears the waypoint queue.
        m_rpCallback = eCall;
        m_callbackparam = null;
        m_lstRunDirectionBuffer.Clear();
        // With the queue empty, arrival takes runToDirection's no-queue branch and fires the
        // callback.
        updateSetMotionRun(destinaPos);
    }
    public void setMotionRun( Vector3 _directPos , EMOVETYPE _typeRun=EMOVETYPE.EMOVETYPE_DIRECTION)
    {
        MOVETYPE = _typeRun;
        MOTIONTYPE = EMOTIONTYPE.EMOTIONTYPE_RUN;

        // The buffer path behaves like setRunPoint without a callback. Other sub-modes aim at the
        // point directly, and THROUGH and SLOW use only the direction to it.
        if (_typeRun == EMOVETYPE.EMOVETYPE_DIRECTIONBUFFER)
        {
            //添加运动位置
            m_lstRunDirectionBuffer.Add(_directPos);
            if (m_lstRunDirectionBuffer.Count > 1)
            {
                return;
            }
            //添加位置信息
            MOVETYPE = _typeRun;
            updateSetMotionRun(_directPos);
            return;
        }
        updateSetMotionRun(_directPos);
    }
    //更新方向
    void updateSetMotionRun(Vector3 _directPos )
    {
        //计算方向
        m_vDirectionMove = CMathX.Direction(m_character.position,_directPos);

        //单步移动记录
        m_fBuf_currentDistance = Vector3.Distance(m_character.position,_directPos);
        // Both distances start equal, so the overshoot test in runToDirection starts afresh for
        // this target.
        m_fPreBuf_lastDistance = m_fBuf_currentDistance;
        
        //记录目标点
        m_vDirectionPos = _directPos;
        //记录角色朝向
        m_fAngleDesireY = CMathX.GetEualrAngleFormDirection(this.m_vDirectionMove).y;

        // Restarts the deceleration, so SLOW mode runs at full speed again.
        m_fTimeBuf_runSlow = 0.0f;
        m_fRunSlowFactor = 1.0f;
        m_bIsSlow = false;
        m_bReachTurn = false;
        m_bIsStop = false;
    }
    //水平面滑动
    public void setMotionSlide( 
        Vector3 _direction , 
        float _speed , 
        float _timeSlow , 
        ESLIDETYPE _typeSlide )
    {
        MOTIONTYPE = EMOTIONTYPE.EMOTIONTYPE_SLIDE;
        SLIDETYPE = _typeSlide;
        //滑行方向
        m_vDirectionSlide = _direction;
        //滑行速度
        m_fSpeedSlide = _speed;
        //滑行减速系数
        m_fSlideSlowTime = _timeSlow;

        //时间计数
        m_fTimeBuf_slideSlow = 0.0f;

        // The slide lasts _timeSlow seconds from this call, after which updateSlide stops the
        // character.
        m_bIsSlow = false;
        m_bReachTurn = false;
        m_bIsStop = false;
    }

    public void setStayOfRun()
    {
        this.m_vDirectionMove = Vector3.zero;
    }

    public void setStayOfSlide()
    {
        this.m_vDirectionSlide = Vector3.zero;
    }

    //角色跟踪目标
    public void setTrack(Transform target)
    {
        if (target != null)
        {
            // setStay first drops the queue and old target and resets the mode; the mode is then
            // overridden with TRACK.
            setStay();
            this.MOTIONTYPE = EMOTIONTYPE.EMOTIONTYPE_TRACK;
            this.m_trackTransform = target;
            m_bIsStop = false;
        }
    }
    //角色停下
    public void setStay()
    {
        // Directions, speeds and any stored callback are left as they are; only the queue and the
        // track target are dropped.
        m_bIsStop = true;
        m_bIsSlow = true;
        this.m_trackTransform = null;
        m_lstRunDirectionBuffer.Clear();
        MOTIONTYPE = EMOTIONTYPE.EMOTIONTYPE_STAY;
    }
    //角色旋转
    public void setTurn( Vector3 _from, Vector3 _to , float t = 0.15f)
    {
        // Both overloads point the run and slide directions the same way. A t of 0 or less snaps
        // the yaw at once; otherwise t becomes the smooth time and updateCharacterTurn eases
        // toward the new yaw.
        Vector3 direction = CMathX.Direction(_from, _to);
        //记录角色朝向
        m_fAngleDesireY = CMathX.GetEualrAngleFormDirection(direction).y;
        setDirectionOfRun(direction);
        setDirectionOfSlide(direction);
        if (t <= 0)
        {
            m_avatar.eulerAngles = new Vector3(m_avatar.eulerAngles.x, m_fAngleDesireY, m_avatar.eulerAngles.z);
        }
        else
        {
            this.m_fSpeedTurn = t;
            this.m_bReachTurn = false;
        }
    }
    public void setTurn(Vector3 _direction, float t = 0.15f)
    {
        //记录角色朝向
        m_fAngleDesireY = CMathX.GetEualrAngleFormDirection(_direction).y;
        setDirectionOfRun(_direction);
        setDirectionOfSlide(_direction);
        if (t <= 0)
        {
            m_avatar.eulerAngles = new Vector3(m_avatar.eulerAngles.x, m_fAngleDesireY, m_avatar.eulerAngles.z);
        }
        else
        {
            this.m_fSpeedTurn = t;
            this.m_bReachTurn = false;
        }
    }

    public void setAngleDesireY(float angle, float t = 0.15f)
    {
        // The angle is a yaw in degrees, used as given.
        m_fAngleDesireY = angle;
        if (t <= 0)
        {
            m_avatar.eulerAngles = new Vector3(m_avatar.eulerAngles.x, m_fAngleDesireY, m_avatar.eulerAngles.z);
        }
        else
        {
            this.m_fSpeedTurn = t;
            this.m_bReachTurn = false;
        }
    }

    //设置角色位置
    public void setPosition( Vector3 pos  )
    {
        // Teleports the parent and stops any motion.
        m_character.position = pos;
        setStay();
    }

    public void setLockTurn(bool bBlock)
    {
        m_bLockTurn = bBlock;
    }

    //角色更新

    //滑步缓动
    protected void updateSlide()
    {
        //匀速 匀减速 加减速等
        if (m_fTimeBuf_slideSlow < m_fSlideSlowTime)
        {
            // The timer advances before the rate is computed, so accelerating curves start above
            // zero. With m_fSlideSlowTime 1 and 0.5 s elapsed: LINER gives 0.5, SQUARE 0.25, CUBIC
            // 0.125, LINEROP 0.5, SQUAREOP 0.25, CUBICOP 0.125. A slide time of 0 or less goes
            // straight to setStay.
            m_fTimeBuf_slideSlow += Time.deltaTime;
            float rate = 1.0f;
            switch (this.SLIDETYPE)
            {
                case ESLIDETYPE.ESLIDETYPE_UNIFORM:
                    {
                        rate = 1.0f;
                    }
                    break;
                case ESLIDETYPE.ESLIDETYPE_LINER:
                    {
                        rate = m_fTimeBuf_slideSlow / m_fSlideSlowTime;
                    }
                    break;
                case ESLIDETYPE.ESLIDETYPE_SQUARE:
                    {
                        rate = m_fTimeBuf_slideSlow / m_fSlideSlowTime;
                        rate *= rate;
                    }
                    break;
                case ESLIDETYPE.ESLIDETYPE_CUBIC:
                    {
                        rate = m_fTimeBuf_slideSlow / m_fSlideSlowTime;
                        rate = rate * rate * rate;
                    }
                    break;
                case ESLIDETYPE.ESLIDETYPE_LINEROP:
                    {
                        rate = 1 - m_fTimeBuf_slideSlow / m_fSlideSlowTime;
                    }
                    break;
                case ESLIDETYPE.ESLIDETYPE_SQUAREOP:
                    rate = 1 - m_fTimeBuf_slideSlow / m_fSlideSlowTime;
                    rate *= rate;
                    break;
                case ESLIDETYPE.ESLIDETYPE_CUBICOP:
                    rate = 1 - m_fTimeBuf_slideSlow / m_fSlideSlowTime;
                    rate = rate * rate * rate;
                    break;
            }
            Move(m_vDirectionSlide * Time.deltaTime * m_fSpeedSlide * rate);
        }
        else
        {
            // The slide ends where it stopped.
            setStay();
        }
    }
    //角色直走
    protected void runThrough()
    {
        // Runs at constant speed, with no target or arrival check, until another mode is set.
        Move(m_vDirectionMove * Time.deltaTime * m_fSpeedMove);   
        m_bIsSlow = false;
        m_bIsStop = false;
    }
    //角色减速走
    protected void runToSlow()
    {
        // Once the factor has reached 0, the character stops in STAY mode.
        if(m_fRunSlowFactor<=0)
        {
            MOTIONTYPE = EMOTIONTYPE.EMOTIONTYPE_STAY;
            m_fRunSlowFactor = 0;
            m_bIsStop = true;
            return;
        }
        // Moves at full speed for m_fDeltaSlowDown seconds, then the factor falls by m_fSpeedDown
        // per second. With the defaults of 2 and 1, that is 2 s at full speed and about 1 s of
        // slowing.
        if ( m_fTimeBuf_runSlow < m_fDeltaSlowDown)
        {
            m_fTimeBuf_runSlow += Time.deltaTime;
            m_bIsSlow = false;
        }
        else
        {
            m_fRunSlowFactor = Mathf.Max(0, m_fRunSlowFactor - Time.deltaTime * m_fSpeedDown);
            m_bIsSlow = true;
        }
        Move(m_vDirectionMove * Time.deltaTime * m_fRunSlowFactor * m_fSpeedMove);
    }
    //角色方向
    protected void runToDirection()
    {
        // Arrival is judged by the distance measured at the end of the previous frame.
        if ( m_fBuf_currentDistance <= m_fDistanceBounds )
        {
            if (m_lstRunDirectionBuffer.Count > 0)
            {
                // The queue head is the target just reached, so removing it makes the next point
                // current.
                m_lstRunDirectionBuffer.RemoveAt(0);
                if (m_lstRunDirectionBuffer.Count > 0)
                {
                    //更新位置
                    updateSetMotionRun(m_lstRunDirectionBuffer[0]);
                }
                else
                {
                    MOTIONTYPE = EMOTIONTYPE.EMOTIONTYPE_STAY;
                    m_bIsSlow = true;
                    m_bIsStop = true;
                    //位置更新完成
                    if (m_rpCallback != null)
                    {
                        m_rpCallback(m_callbackparam);
                        m_rpCallback = null;
                        m_callbackparam = null;
                    }
                }
            }
            else
            {
                // Reached for a single-target run, where no queue was used.
                MOTIONTYPE = EMOTIONTYPE.EMOTIONTYPE_STAY;
                m_bIsSlow = true;
                m_bIsStop = true;
                //位置更新完成
                if (m_rpCallback != null)
                {
                    m_rpCallback(m_callbackparam);
                    m_rpCallback = null;
                    m_callbackparam = null;
                }
            }
        }
        else
        {
            Move(m_vDirectionMove * Time.deltaTime * m_fSpeedMove);
            m_bIsSlow = false;
        }
        // If the distance grew, the character has passed the target. It is placed on the target
        // and the distance is set to 0, so the next frame takes the arrival branch. Example: 0.05
        // away last frame and 0.15 away after this step, so it snaps.
        m_fBuf_currentDistance = Vector3.Distance(m_character.position, m_vDirectionPos);
        if (m_fPreBuf_lastDistance < m_fBuf_currentDistance)
        {
            m_character.position = m_vDirectionPos;
            this.m_fBuf_currentDistance = 0;
        }
        else
        {
            m_fPreBuf_lastDistance = m_fBuf_currentDistance;
        }

    }
    //更新角色Run
    protected void updateRun()
    {
        // DIRECTION and DIRECTIONBUFFER share runToDirection; the queue's contents decide which
        // arrival branch runs.
        switch (this.MOVETYPE)
        {
            case EMOVETYPE.EMOVETYPE_THROUGH:
                {
                    runThrough();
                }
                break;
            case EMOVETYPE.EMOVETYPE_SLOW:
                {
                    runToSlow();
                }
                break;
            case EMOVETYPE.EMOVETYPE_DIRECTION:
                {
                    runToDirection();
                }
                break;
            case AvatarMotion.EMOVETYPE.EMOVETYPE_DIRECTIONBUFFER:
                {
                    runToDirection();
                }
                break;
            default:
                {
                }
                break;
        }
    }
    //角色移动，通过characterController或modified transfzorm
    //尊重characterController中的情况和Transform的情况
    protected void Move(Vector3 _vector)
    {
        if (MoveDriveType == EDRIVETYPE.EDRIVETYPE_CHARACTER)
        {
            if (m_characterController != null)
            {
                m_characterController.Move(_vector);
                // Only a hit on the ceiling alone (flags equal to Above) switches to SLOW, and the
                // run decelerates from then on.
                if (m_characterController.collisionFlags == CollisionFlags.Above)
                {
                    MOVETYPE = EMOVETYPE.EMOVETYPE_SLOW;
                }
            }
            else
            {
                DebugConsole.Log("AvatarMotion.Move();characterController is null", 1);
            }
        }
        else if (MoveDriveType == EDRIVETYPE.EDRIVETYPE_TRANSFORM)
        {
            if (m_character != null)
            {
                // Transform drive adds the vector directly, with no collision handling.
                m_character.position += _vector;
            }
        }
    }

    //初始化
    public void onAwake()
    {
        // The default heading is forward until a direction is set.
        m_vDirectionMove = Vector3.forward;
        m_vDirectionPos = Vector3.zero;
        
        m_fTimeBuf_runSlow = 0.0f;
        m_fTimeBuf_slideSlow = 0;
    }

    //角色释放的时候
    public void reset()
    {
        m_fTimeBuf_runSlow = 0.0f;
        m_fTimeBuf_slideSlow = 0;

        // With the callback dropped, a pending run finishes without notifying anyone.
        m_callbackparam = null;
        m_rpCallback = null;

        this.setStayOfRun();
        this.setStayOfSlide();
        this.setStay();
    }

    //更新函数
    public void onUpdate()
    {
        if (!m_bActive)
        {
            return;
        }
        //根据当前角色的状态执行不同的操作
        switch (MOTIONTYPE)
        {
            case EMOTIONTYPE.EMOTIONTYPE_RUN:
                {
                    //直线行走
                    updateRun();
                }
                break;
            case EMOTIONTYPE.EMOTIONTYPE_SLIDE:
                {
                    //滑动行走
                    updateSlide();
                }
                break;
            case EMOTIONTYPE.EMOTIONTYPE_TRACK:
                {
                    updateTrack();
                }
                break;
        }

        // Turning still runs in STAY; it is skipped only when no model is set or turning is
        // locked.
        if (m_avatar != null && m_bLockTurn==false)
        {
            //角色面向
            updateCharacterTurn();
        }
    }

    //跟踪目标对象
    private void updateTrack()
    {
        if (m_trackTransform != null)
        {
            // Copies position and the full rotation each frame and keeps the desired yaw equal, so
            // updateCharacterTurn does not turn away.
            m_character.position = m_trackTransform.position;
            m_avatar.eulerAngles = m_trackTransform.eulerAngles;
            m_fAngleDesireY = m_trackTransform.eulerAngles.y;
        }
        else
        {
            // A target that is gone (null, including a destroyed Unity object) ends tracking.
            setStay();
        }
    }
    //更新转向信息
    private void updateCharacterTurn()
    {
        if (!m_bReachTurn)
        {
            // Wrapped difference, so 359 against -1 is treated as equal.
            if (Mathf.Abs(Mathf.DeltaAngle(m_avatar.eulerAngles.y, m_fAngleDesireY)) > 0.001f)
            {
                // SmoothDampAngle eases toward the desired yaw over about m_fSpeedTurn seconds.
                // Within 0.001 degrees the turn counts as done and stops until a new request
                // clears m_bReachTurn.
                float angleAvatarY = Mathf.SmoothDampAngle(m_avatar.eulerAngles.y, m_fAngleDesireY, ref m_fVelocity_y, this.m_fSpeedTurn);
                m_avatar.eulerAngles = new Vector3(m_avatar.eulerAngles.x, angleAvatarY, m_avatar.eulerAngles.z);
            }
            else
            {
                m_bReachTurn = true;
            }
        }
    }

    //释放操作
    public void dispose()
    {
        // Only the references are dropped; nothing is destroyed.
        m_avatar = null;
        m_character = null;
    }
}
