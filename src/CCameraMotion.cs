/*
 * Singleton camera helper that drives TCameraController in two ways. The first is a decaying
 * vertical shake, applied as a position offset each Update. The second plays animation clips on a
 * child camPoint, whose position and reversed facing are copied to the controller each LateUpdate.
 * Clips are copied in Awake from the resource loaded as anim_camera, and setAnimation can add
 * more. playCameraAnimation saves the controller's pose, look target and smoothing, frees the
 * controller and locks input. When the clip ends, stopAnimation either returns the camera smoothly
 * to the saved pose or leaves it in place; either way input is unlocked and the one-shot callback
 * fires.
 */
using UnityEngine;
using System.Globalization;
public class CCameraMotion : MonoBehaviour
{
    //创造的单例
    private static CCameraMotion g_instance;
    //Camera Shake
    #region    CameraShake
    private float m_duration = 0.5f;		//继续时间
    private float m_shakeRange = 0.2f;	//振幅
    private float m_shakeRate = 0.02f;	//幅度
    private float m_attenuation = 0.02f;	//衰减率
    private float m_shakeSign = -1;
    private float buf_shakeRange;
    private float m_bufduration = 0f;
    private float m_bufRate = 0;
    private Vector3 m_shakeVector = Vector3.zero;		//偏移
    private bool m_isShake = false;
    #endregion

    //Camera Animation
    #region caneraAnimation
    private Animation camAnimation;     //镜头动画
    private GameObject camPoint;			//动画挂载点

    private bool m_isCamAnim = false;	//是否播放镜头动画

    private Vector3 m_source_pos;
    private Vector3 m_source_euler;
    private GameObject m_source_target;//用于清空动画时重叠摄影机坐标
    private bool m_bIfStay;	//镜头动画完毕是否原地复位

    private float m_fRecover = 0.3f;		//恢复平滑时间
    private float source_smooth = 0.2f;	//源镜头平滑度

    private EVENT_ELEMENT callback;
    #endregion
    //getInstance
    public static CCameraMotion getInstance()
    {
        // Lazy creation. AddComponent runs Awake immediately, so the clips are already loaded when
        // the instance is returned.
        if (g_instance == null)
        {
            GameObject obj = new GameObject("CCameraMotion");
            g_instance = obj.AddComponent<CCameraMotion>();
        }
        return g_instance;
    }
    void Awake()
    {
        //从管理器读镜头动画
        GameObject obj=(GameObject)CResourceManager.getInstance().load("anim_camera", false);
        // If the loaded object has no Animation component, camAnimation stays null and
        // playCameraAnimation then does nothing.
        Animation anims = obj.GetComponent<Animation>();
        if(anims!=null)
        {
            //添加组件管理动画
            camPoint=new GameObject("camPoint");
            camPoint.transform.parent=this.transform;
            camAnimation= camPoint.AddComponent<Animation>();
            camAnimation.playAutomatically=false;
            // Each clip is registered under its state name, which is the name playCameraAnimation
            // looks it up by.
            foreach (AnimationState ani in anims) {
                 camAnimation.AddClip(ani.clip, ani.name);
            }
        }
    }
    #region chakeControll

    //接口
    public void setShakeMotion(string param)
    {
        // Expects three ';'-separated numbers in the order range, rate, attenuation, such as
        // "0.2;0.02;0.02". They are parsed with the invariant culture, so '.' is the decimal
        // separator. With fewer than three parts the call does nothing.
        string[] strParam = CDataTranslator.StringToArray(param, ';');
        if (strParam != null && strParam.Length >= 3)
        setShakeMotion(float.Parse(strParam[0], CultureInfo.InvariantCulture),float.Parse( strParam[1], CultureInfo.InvariantCulture),float.Parse( strParam[2], CultureInfo.InvariantCulture));
    }

    public void setShakeMotion(float fRange = 0.2f, float fRate = 0.02f, float fAttenuation = 0.02f)
    {
        // Duration is the time the range takes to decay to zero, since it drops by fAttenuation
        // every fRate seconds. The defaults give 0.02*0.2/0.02 = 0.2 s, which is ten steps. A zero
        // attenuation makes this division infinite or NaN, and the shake then never times out.
        m_duration = fRate * fRange / fAttenuation;
        m_shakeRange = fRange;
        m_shakeRate = fRate;
        m_attenuation = fAttenuation;

        m_bufduration = 0f;
        // Calling this again mid-shake restarts the shake from the full range, with its timers
        // reset.
        buf_shakeRange = m_shakeRange;
        m_bufRate = 0;
        //是否开启摄影机晃动
        m_isShake = true;
        m_shakeVector = Vector3.zero;
    }
    #endregion
    //可以外界设置摄影机的动画
    public void setAnimation(Animation anima)
    {
        if(anima!=null){
            foreach (AnimationState ani in anima) {
             camAnimation.AddClip(ani.clip, ani.name);
         }
        }
    }
    #region cameraAnimation
    public bool IsAnimation
    {
        get
        {
            return m_isCamAnim;
        }
    }

    public void stopAnimation()
    {
        //重置
        //#cameraMotion
        m_isCamAnim = false;
        // Puts back the smoothing saved when the first clip of a chain started.
        TCameraController.getInstance().smooth = source_smooth;
        if (!m_bIfStay)
        {
            // Moves smoothly back to the saved pose over m_fRecover seconds. camAnimationRecovery
            // is passed as the completion callback, so input is unlocked and the user callback
            // fires there, not here.
            TCameraController.getInstance().setToTramsform(m_source_pos, m_source_euler, m_fRecover, camAnimationRecovery);
        }
        else
        {
            // The camera stays where the clip left it; the caller's callback fires now.
            TCameraController.getInstance().setLockInput(false);
            if (callback != null)
            {
                EVENT_ELEMENT call = callback;
                callback = null;
                call(null);
            }
        }
    }

    public void playCameraAnimation(string clipName, Vector3 pos, Vector3 euler,float recover ,bool bStay = false ,EVENT_ELEMENT eCall =null)
    {
      
        if (camAnimation != null)
        {
            if (camAnimation[clipName] != null)
            {
                // The manager object is placed at pos and euler, so the clip moves camPoint
                // relative to this placement.
                this.gameObject.transform.position = pos;
                this.gameObject.transform.eulerAngles = euler;
                //保存镜头当前状态
                if (!m_isCamAnim)
                {
                    m_source_pos = (TCameraController.getInstance().transform.position);
                    m_source_euler = (TCameraController.getInstance().transform.eulerAngles);
                    m_source_target = TCameraController.getInstance().targetLookAt;
                    source_smooth = TCameraController.getInstance().smooth;
                }

                TCameraController.getInstance().setFree();
                m_fRecover = recover;
                m_isCamAnim = true;
                // A new clip replaces any pending callback, so the callback of an interrupted clip
                // never fires.
                callback = eCall;
                m_bIfStay = bStay;
                TCameraController.getInstance().setLockInput(true);
                camAnimation.Play(clipName);
            }
            else
            {
                DebugConsole.LogWarn("can not find the animation : "+clipName, 3);

            }
        }
    }
    #endregion
    //是否让两个物件始终在镜头里
    public void setViewBetween(GameObject from,GameObject to,float distance=3,float height=3,float smooth=0.15f)
    {
        // If both objects share a position, normalized yields the zero vector.
        Vector3 between = to.transform.position - from.transform.position;
        TCameraController.getInstance().setViewBetween(from.transform.position, to.transform.position, between.normalized, distance, height, smooth);
    }


    //#shake
    private void updateShake()
    {
        if (m_isShake == true)
        {
            m_bufduration += Time.deltaTime;
            // Once m_duration has elapsed, the offset is cleared so the camera comes to rest.
            if (m_bufduration > m_duration)
            {
                m_isShake = false;
                TCameraController.getInstance().posOffset = Vector3.zero;
            }
            else
            {
                //衰减
                //evaluate offset
                m_bufRate += Time.deltaTime;
                // Every m_shakeRate seconds, the offset flips sign and shrinks by m_attenuation,
                // clamped to 0..range. With the defaults the y offset runs +0.18, -0.16, +0.14 and
                // so on down to 0. m_shakeSign is not reset, so the first direction alternates
                // between shakes.
                if (m_bufRate > m_shakeRate)
                {
                    buf_shakeRange -= m_attenuation;
                    buf_shakeRange = Mathf.Clamp(buf_shakeRange, 0, m_shakeRange);
                    m_shakeSign = -m_shakeSign;
                    m_shakeVector.y = m_shakeSign* buf_shakeRange;
                    //shake
                    TCameraController.getInstance().posOffset = m_shakeVector;
                    //reset
                    m_bufRate = 0f;
                }
            }
        }
    }
    //#camera Animation
    private void camAnimationRecovery(object e)
    {
        // The look target saved at clip start is restored, then dropped so a later recovery does
        // not apply it again.
        if (m_source_target != null)
        {
            TCameraController.getInstance().setTargetLookAt(m_source_target);
            //清空目标保存内容
            m_source_target = null;

        }
        TCameraController.getInstance().setLockInput(false);
        if (callback != null)
        {
            // Cleared first, so a clip that the callback plays keeps its own callback.
            EVENT_ELEMENT call = callback;
            callback = null;
            call(null);
        }
    }

    private void updateCamAnimation()
    {
        if (m_isCamAnim == true)
        {
            // This runs in LateUpdate so it reads the pose the Animation system set this frame.
            // The camera faces opposite to camPoint's forward axis.
            TCameraController.getInstance().setPosition(camPoint.transform.position);
            Vector3 backward = -camPoint.transform.forward;
            Vector3 lookEuler = Quaternion.LookRotation(backward).eulerAngles;
            TCameraController.getInstance().setEuler(lookEuler);
            // stopAnimation clears m_isCamAnim, so it runs only once per clip.
            if (!camAnimation.isPlaying)
            {
                //回复镜头动画前状态
                stopAnimation();
            }
        }
    }
    void Update()
    {

        updateShake();
    }

    void LateUpdate()
    {
        updateCamAnimation();
    }
}
